/*
 * Read-only app settings built by Json.NET through the private constructor, giving the default
 * language and the logo type.
 */
using Infrastructure.Enums;

using Newtonsoft.Json;

namespace NucSoftwareStudio.Models
{
    public class CustomAppSettings
    {
        public string DefaultLanguage { get; private set; }
        public AppLogoType LogoType { get; private set; }

        [JsonConstructor]
        private CustomAppSettings(string defaultLanguage, AppLogoType logoType)
        {
            DefaultLanguage = defaultLanguage;
            LogoType = logoType;
        }
    }
}
