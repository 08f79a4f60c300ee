/*
 * Builds paths under the user's local application data and creates their folders on demand: the
 * app's profile folder, a folder for the multicore JIT startup profile, and two locations for the
 * Alexa settings file. The internal Alexa path sits under the profile folder. The external one
 * goes through the Packages folder, where CheckBetaProdAppPath picks a matching package directory.
 * When no package is found, it returns an empty string and creates nothing.
 */
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Collections.Generic;
using System.Linq;

namespace Infrastructure.Models
{
    public static class ApplicationConstants
    {
        private const string NUC_SOFTWARE_FOLDER = "NucSoftwareStudio";
        private const string ALEXA_SETTINGS_FILENAME = "SeltezaAlexaStateHandlerSettings.json";
        private const string ALEXA_DIRECTORY_NAME = "Alexa";
        private const string UWP_PACKAGES_DIRECTORY_NAME = "Packages";
        private const string UWP_LOCAL_APPDATA_Path = "\\LocalCache\\Local";

        private const string NUC_SOFTWARE_STUDIO_TOKEN = "NUCSoftwareStudio";
        private const string BETA_TOKEN = "Beta";
        private const string INTEL_TOKEN = "Intel";
        
        private const string UWP_BETA_LOCAL_APP_DATA = "Packages\\MelriVia.IntelNUCSoftwareStudioBeta_8j3eq9eme6ctt\\LocalCache\\Local";
        private const string UWP_PROD_LOCAL_APP_DATA = "Packages\\MelriVia.IntelNUCSoftwareStudio_8j3eq9eme6ctt\\LocalCache\\Local";

        /// <summary>
        /// Folder of the process's entry executable, computed once when the class is first used.
        /// </summary>
        public static readonly string ASSEMBLY_PATH = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

        private const string OPTIMIZED_MULTICORE_JIT_DIRECTORY = "\\Optimizations\\";
        private const string OPTIMIZED_MULTICORE_JIT_FILENAME = "Startup.Profile";

        /// <summary>
        /// CreateDirectory does nothing when the folder already exists, so repeated calls are
        /// harmless.
        /// </summary>
        public static string GetProfileFolderPath()
        {
            string profileFolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), NUC_SOFTWARE_FOLDER);
            Directory.CreateDirectory(profileFolderPath);
            return profileFolderPath;
        }

        public static void CreateOptimizationsFolderWithMulticoreJIT()
        {
            // The one-element Path.Combine simply yields the concatenation, and the constant's
            // backslashes give a path such as <profile>\Optimizations\ with its trailing
            // separator.
            string optimizationsDirectory = Path.Combine(new string[] { GetProfileFolderPath() + OPTIMIZED_MULTICORE_JIT_DIRECTORY });
            Directory.CreateDirectory(optimizationsDirectory);
            // SetProfileRoot must come before StartProfile; the runtime then records JIT activity
            // to Startup.Profile in that folder and uses it on later starts to compile methods in
            // the background.
            ProfileOptimization.SetProfileRoot(optimizationsDirectory);
            ProfileOptimization.StartProfile(OPTIMIZED_MULTICORE_JIT_FILENAME);
        }

        ///////////
        // Alexa Settings - Internal (Can Be Shared With Desktop)
        public static string GetAlexaSettingsPath_Internal()
        {
            string profileFolderPath = GetProfileFolderPath();
            if (!string.IsNullOrEmpty(profileFolderPath))
            {
                string alexaDirectoryPath = Path.Combine(profileFolderPath, ALEXA_DIRECTORY_NAME);
                Directory.CreateDirectory(alexaDirectoryPath);
                return Path.Combine(alexaDirectoryPath, ALEXA_SETTINGS_FILENAME);
            }
            else
            {
                return "";
            }
        }
        ///////////
        // Alexa Settings - External (UWP Only)
        public static string GetAlexaSettingsPath_External()
        {
            string uwpAppDataPath = CheckBetaProdAppPath();
            if (string.IsNullOrEmpty(uwpAppDataPath))
            {
                return "";
            }

            // The leading backslash is trimmed because Path.Combine drops all earlier parts when a
            // later one is rooted; the result is
            // <package>\LocalCache\Local\NucSoftwareStudio\Alexa\<settings file>.
            string uwpApplicationComDirectoryPath = Path.Combine(uwpAppDataPath, UWP_LOCAL_APPDATA_Path.TrimStart('\\'), NUC_SOFTWARE_FOLDER);
            Directory.CreateDirectory(uwpApplicationComDirectoryPath);
            string uwpAlexaDirectoryPath = Path.Combine(uwpApplicationComDirectoryPath, ALEXA_DIRECTORY_NAME);
            Directory.CreateDirectory(uwpAlexaDirectoryPath);
            return Path.Combine(uwpAlexaDirectoryPath, ALEXA_SETTINGS_FILENAME);
        }

        private static string CheckBetaProdAppPath()
        {
            DirectoryInfo root = new DirectoryInfo(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), UWP_PACKAGES_DIRECTORY_NAME));
            // The wildcard match on folder names is case-insensitive, but Contains for the Intel
            // token is an ordinal, case-sensitive test.
            IEnumerable<DirectoryInfo> directories = root.GetDirectories("*" + NUC_SOFTWARE_STUDIO_TOKEN + "*").Where(d => d.Name.Contains(INTEL_TOKEN));
            var count = directories.Count();
            // No match gives an empty string, and a single match is used as is. With several
            // matches, the first name without Beta wins, or the first entry if every name has
            // Beta. So with one Beta and one non-Beta package, the non-Beta one is returned.
            switch (count)
            {
                case 0:
                    return "";
                case 1:
                    return directories.First().FullName;
                default:
                    foreach (var directory in directories)
                    {
                        if (directory.Name.Contains(BETA_TOKEN)) continue;
                        return directory.FullName;
                    }
                    return directories.First().FullName;
            }

        }
    }
}
