/*
 * Tests for the performance mode manager and the mode type, covering three behaviours. A manager
 * built with a new event aggregator and null as its second argument reports no power or fan
 * support and rejects every attempt to set a mode. A mode's code string parses back to equal
 * settings, and a mode updated to new values raises its new code as Description.
 */
using System;
using Prism.Events;
using SystemPerformanceMgr.Models;
using Xunit;
using PowerProfile = PerformanceTuningLibrary.PowerProfile;

namespace NucSoftwareStudio.Tests
{
    /// <summary>
    /// xUnit runs test classes that share a named collection one after another, never in parallel.
    /// </summary>
    [Collection("Profile folder")]
    public class SystemPerformanceMgrTests
    {
        // Here neither the firmware's WMI class nor the driver exists, as on a machine without them.
        [Fact]
        public void WithoutWmiAndDriverPowerAndFanModesAreUnsupportedAndNoModeIsApplied()
        {
            var manager = new SeltezaPerformanceModeManager(new EventAggregator(), null);
            // Its finalizer would save the modes into the user's profile folder.
            GC.SuppressFinalize(manager);

            Assert.False(manager.PowerModesSupported);
            Assert.False(manager.FanModesSupported);
            Assert.Null(manager.SupportedCpuModes);
            Assert.Null(manager.SupportedFanModes);
            // Both a custom profile with explicit limits and a profile given only by name are
            // refused.
            Assert.False(manager.SetPowerMode(new PowerProfile { Name = "Custom", PL1 = 28, PL2 = 64, Tau = 28 }));
            Assert.False(manager.SetPowerMode(new PowerProfile { Name = "Balanced" }));
            Assert.False(manager.SetFanMode("Balanced"));
        }

        [Fact]
        public void AModesCodeMapsBackToTheModeAndAnUnknownCodeToNone()
        {
            var mode = new PerformanceMode(0, "", CpuMode.BatterySaver, dGpuMode.Performance, FanMode.Quiet);

            // Worked example: CPU BatterySaver gives P3, dGPU Performance gives G1 and fan Quiet
            // gives F3.
            Assert.Equal("P3G1F3", mode.ToString());
            // The index comes from the second argument, not from the code, which is why the parsed
            // mode has 4 while the original has 0.
            PerformanceMode parsed = PerformanceMode.FromString(mode.ToString(), 4);
            // The comparison ignores the index, because the two modes' indices differ and the
            // result is still true.
            Assert.True(PerformanceMode.CompareSettings(mode, parsed));
            Assert.Equal(4, parsed.Index);
            // G4 is an unknown dGPU code, so parsing yields null instead of a partial mode.
            Assert.Null(PerformanceMode.FromString("P3G4F3", 4));
        }

        [Fact]
        public void AModeUpdatedToOtherCpuAndDgpuModesRaisesItsNewCodes()
        {
            var mode = new PerformanceMode(0, "", CpuMode.Balanced, dGpuMode.Balanced, FanMode.Balanced);
            string raised = null;
            // Captures Description when the Description notification fires, so if it fires more
            // than once, the last value wins.
            mode.PropertyChanged += (sender, e) => { if (e.PropertyName == "Description") raised = mode.Description; };

            Assert.True(mode.UpdateValues(new PerformanceMode(0, "", CpuMode.BatterySaver, dGpuMode.BatterySaver, FanMode.Quiet)));

            // CPU BatterySaver is P3 and fan Quiet is F3, as in the code test, and dGPU
            // BatterySaver is G3.
            Assert.Equal("P3G3F3", raised);
        }
    }
}
