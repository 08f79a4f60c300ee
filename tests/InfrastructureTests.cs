/*
 * Tests the JSON serializer's typed reads and writes, and the enum description helpers. Serializer
 * tests pass a list of allowed types. Derived FeatureSettings classes must come back only when
 * their type is in that list, and a missing or malformed file must give the default. These tests
 * share the "Profile folder" collection with the profile tests, so no two of them use the
 * serializer's shared binder at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using Infrastructure.Models;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    [Collection("Profile folder")]
    public class SeltezaJsonSerializerTests : IDisposable
    {
        /// <summary>
        /// The base constructor fixes Type to ChassisLed and Brightness is the only extra member,
        /// so the round trip can check a derived value and a base one.
        /// </summary>
        [DataContract]
        private class LightSettings : FeatureSettings
        {
            public LightSettings() : base(FeatureType.ChassisLed)
            {
            }

            [DataMember]
            public int Brightness { get; set; }
        }

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder, created in the
        /// constructor and deleted with its contents in Dispose.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SeltezaJsonSerializerTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void BindingRoundTripKeepsTheDerivedTypeAndItsValues()
        {
            string path = Path.Combine(_folder, "settings.json");
            // The list holds the root list type and every class that may appear in it; the next
            // test shows a class left out of it is refused.
            var knownTypes = new List<Type> { typeof(List<FeatureSettings>), typeof(FeatureSettings), typeof(LightSettings) };
            var saved = new List<FeatureSettings> { new FeatureSettings(FeatureType.Updates), new LightSettings { Brightness = 7 } };

            SeltezaJsonSerializer.SerializeWithBinding(saved, path, knownTypes);
            var read = SeltezaJsonSerializer.DeserializeWithBinding<List<FeatureSettings>>(path, knownTypes);

            Assert.Equal(2, read.Count);
            // The base element must stay exactly FeatureSettings, not be read as the derived
            // class.
            Assert.Equal(typeof(FeatureSettings), read[0].GetType());
            var light = Assert.IsType<LightSettings>(read[1]);
            Assert.Equal(7, light.Brightness);
            Assert.Equal(FeatureType.ChassisLed, light.Type);
        }

        [Fact]
        public void AReadWithAnErrorHandlerKeepsTheDerivedType()
        {
            string path = Path.Combine(_folder, "settings.json");
            var knownTypes = new List<Type> { typeof(List<FeatureSettings>), typeof(FeatureSettings), typeof(LightSettings) };
            SeltezaJsonSerializer.SerializeWithBinding(new List<FeatureSettings> { new LightSettings { Brightness = 7 } }, path, knownTypes);

            // The empty error handler goes through the other overload, and the derived type must
            // still survive it.
            var read = SeltezaJsonSerializer.DeserializeWithBinding<List<FeatureSettings>>(path, knownTypes, (sender, e) => { });

            Assert.Equal(7, Assert.IsType<LightSettings>(Assert.Single(read)).Brightness);
        }

        [Fact]
        public void BinderRefusesATypeNotInItsList()
        {
            string path = Path.Combine(_folder, "settings.json");
            var all = new List<Type> { typeof(List<FeatureSettings>), typeof(FeatureSettings), typeof(LightSettings) };
            SeltezaJsonSerializer.SerializeWithBinding(new List<FeatureSettings> { new LightSettings() }, path, all);

            var read = SeltezaJsonSerializer.DeserializeWithBinding<List<FeatureSettings>>(
                path, new List<Type> { typeof(List<FeatureSettings>), typeof(FeatureSettings) });

            // Leaving LightSettings out of the list makes the whole read give null, not a list
            // with that element dropped or read as its base type.
            Assert.Null(read);
        }

        [Fact]
        public void MissingFileAndInvalidJsonGiveTheDefault()
        {
            string missing = Path.Combine(_folder, "missing.json");
            string invalid = Path.Combine(_folder, "invalid.json");
            File.WriteAllText(invalid, "{ not json");
            var knownTypes = new List<Type> { typeof(FeatureSettings) };

            // Each of the four reads pairs one method with one bad file, and each gives null, the
            // default for a class.
            Assert.Null(SeltezaJsonSerializer.Deserialize<FeatureSettings>(missing, knownTypes));
            Assert.Null(SeltezaJsonSerializer.Deserialize<FeatureSettings>(invalid, knownTypes));
            Assert.Null(SeltezaJsonSerializer.DeserializeWithBinding<FeatureSettings>(missing, knownTypes));
            Assert.Null(SeltezaJsonSerializer.DeserializeWithBinding<FeatureSettings>(invalid, knownTypes));
        }
    }

    public class EnumExtensionTests
    {
        /// <summary>
        /// Neither member is zero, so default(Speed) names no member, which is what the miss test
        /// expects back.
        /// </summary>
        private enum Speed
        {
            [Description("Quiet mode")]
            Quiet = 1,
            Fast = 2
        }

        [Fact]
        public void DescriptionMapsToTheValueAndBack()
        {
            Assert.Equal("Quiet mode", Speed.Quiet.GetDescription());
            Assert.Equal(Speed.Quiet, EnumExtension.GetValueFromDescription<Speed>("Quiet mode"));
            // A member without a description is found by its name and has no description.
            Assert.Equal(Speed.Fast, EnumExtension.GetValueFromDescription<Speed>("Fast"));
            Assert.Null(Speed.Fast.GetDescription());
        }

        [Fact]
        public void AMissGivesTheZeroValue()
        {
            Assert.Equal(default(Speed), EnumExtension.GetValueFromDescription<Speed>("Turbo"));
            // int is not an enum type, so this call must throw rather than give a default.
            Assert.Throws<InvalidOperationException>(() => EnumExtension.GetValueFromDescription<int>("1"));
        }
    }
}
