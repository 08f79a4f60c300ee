/*
 * Supplies fixed feature lists chosen by the machine's product name instead of querying the
 * capability method. GetSupportedFeatures reads SystemProductName from MS_SystemInformation in
 * root\WMI and tests substrings in a fixed order, "NUC", "BC", "QC", then "MC", each match
 * returning the list built by one of four private methods. A failed query, a missing name or no
 * match falls back to the GeneralNuc list. The third and fourth Feature arguments are the region
 * and priority, as in WmiClient's conversion.
 */
using Infrastructure.Models;
using FeatureMgr.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Management;


namespace FeatureMgr.Models
{
    public class WmiClientMock : IWmiClient
    {

        /// <summary>
        /// Seven features; CpuPowerMode and FanPowerMode share region 2 and priority 0, and
        /// ChassisLed is the only one reached through Mmio rather than Wmi.
        /// </summary>
        private List<Feature> GeneralNuc()
        {
            return new List<Feature>
            {
                new Feature(
                    FeatureType.NucWakeSleepSettings,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    2,
                    2),
                new Feature(
                    FeatureType.DisplaySettings,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    2,
                    1),
                new Feature(
                    FeatureType.SystemMonitor,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    0,
                    1),
                new Feature(
                    FeatureType.CpuPowerMode,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    2,
                    0),
                new Feature(
                    FeatureType.FanPowerMode,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    2,
                    0),
                new Feature(
                    FeatureType.ChassisLed,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Mmio
                    },
                    1,
                    0),
                new Feature(
                    FeatureType.Updates,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    0,
                    0)
            };
        }

        /// <summary>
        /// Two features, both also in GeneralNuc with the same region and priority.
        /// </summary>
        private List<Feature> MonsterCove()
        {
            return new List<Feature>
            {
                new Feature(
                    FeatureType.DisplaySettings,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    2,
                    1),
                new Feature(
                    FeatureType.SystemMonitor,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    0,
                    1)
            };
        }

        /// <summary>
        /// All three features sit in region 1 with priorities 1, 2 and 0; LightbarMultiColor lists
        /// two interface types, Arduino and Usb.
        /// </summary>
        private List<Feature> BishopCounty()
        {
            return new List<Feature>
            {
                new Feature(
                    FeatureType.LightbarMultiColor,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Arduino,
                        FeatureInterfaceType.Usb
                    },
                    1,
                    1),
                new Feature(
                    FeatureType.SystemMonitor,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    1,
                    2),
                new Feature(
                    FeatureType.UserPresence,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    1,
                    0)
            };
        }

        /// <summary>
        /// Two features in region 1, SystemMonitor at priority 2 and Updates at priority 0.
        /// </summary>
        private List<Feature> QueensCounty()
        {
            return new List<Feature>
            {
                new Feature(
                    FeatureType.SystemMonitor,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    1,
                    2),
                new Feature(
                    FeatureType.Updates,
                    new List<FeatureInterfaceType>
                    {
                        FeatureInterfaceType.Wmi
                    },
                    1,
                    0)
            };
        }
        /// <summary>
        /// Each call builds fresh lists, so a caller may change the returned list without affecting
        /// later calls.
        /// </summary>
        public List<Feature> GetSupportedFeatures()
        {
            string systemProductName = null;
            try
            {
                // The using block disposes the searcher even when the query throws.
                using (var searcher = new ManagementObjectSearcher(@"root\WMI", @"SELECT * FROM MS_SystemInformation"))
                {
                    // With several instances the last one's name wins; with none the name stays
                    // null.
                    foreach (var queryObj in searcher.Get())
                    {
                        // A null SystemProductName makes ToString throw, which the catch turns
                        // into the GeneralNuc list.
                        systemProductName = queryObj["SystemProductName"].ToString();
                    }
                }
            }
            catch
            {
                return GeneralNuc();
            }

            if (systemProductName == null)
            {
                return GeneralNuc();
            }

            // Order matters: a name containing both "NUC" and "BC" returns GeneralNuc, and
            // matching is case-sensitive, so "nuc" does not match.
            if (systemProductName.Contains("NUC"))
            {
                return GeneralNuc();
            }
            else if (systemProductName.Contains("BC"))
            {
                return BishopCounty();
            }
            else if (systemProductName.Contains("QC"))
            {
                return QueensCounty();
            }
            else if (systemProductName.Contains("MC"))
            {
                return MonsterCove();
            }
            else
            {
                return GeneralNuc();
            }
        }

    }
}
