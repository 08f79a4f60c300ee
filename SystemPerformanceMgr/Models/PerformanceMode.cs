/*
 * Models a combined performance setting made of one CPU level, one discrete-GPU level and one fan
 * level, each enum member tagged with a two-character code whose first letter marks its kind. A
 * mode's code string is the three codes joined in CPU, dGPU, fan order: ToString builds it and
 * FromString parses it, while ValidateValueAddToSetting and FromList handle the same codes as
 * separate list entries. UpdateFan and UpdateValues enforce one rule, that the Quiet fan level is
 * allowed only when both CPU and dGPU are at BatterySaver. SupportedFanModes lists the fan levels
 * that pass that rule for the current state.
 */
using Infrastructure.Models;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SystemPerformanceMgr.Models
{
    /// <summary>
    /// Members start at 1, so 0 is not a defined level; FromString and FromList treat a 0 result as
    /// no match.
    /// </summary>
    public enum CpuMode
    {
        [Description("P1")]
        Performance = 1,
        [Description("P2")]
        Balanced = 2,
        [Description("P3")]
        BatterySaver = 3
    }
    public enum FanMode
    {
        [Description("F1")]
        Performance = 1,
        [Description("F2")]
        Balanced = 2,
        [Description("F3")]
        Quiet = 3
    }
    public enum dGpuMode
    {
        [Description("G1")]
        Performance = 1,
        [Description("G2")]
        Balanced = 2,
        [Description("G3")]
        BatterySaver = 3
    }
    public class PerformanceMode : BindableBase
    {
        /// <summary>
        /// First letters of the enum codes below; FromList routes each two-character entry by this
        /// letter, and ValidateValueAddToSetting prepends it to a bare one-character value.
        /// </summary>
        private const char CPU_MODE_PREFIX = 'P';
        private const char DGPU_MODE_PREFIX = 'G';
        private const char FAN_MODE_PREFIX = 'F';

        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public CpuMode Cpu { get; set; }
        [DataMember]
        public dGpuMode dGpu { get; set; }
        private FanMode _fan;

        [DataMember]
        public FanMode Fan
        {
            get { return _fan; }
            set
            {
                SetProperty(ref _fan, value);
                // Description is computed from the three levels, so bound views are told it
                // changed along with the fan.
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Computed by ToString on each read; the setter discards any value, and IgnoreDataMember
        /// keeps it out of serialized data.
        /// </summary>
        [IgnoreDataMember]
        public string Description { get => ToString(); set { } }
        /// <summary>
        /// Recomputed on each read from the current Cpu and dGpu levels; nothing in this class
        /// raises a change notification for it.
        /// </summary>
        [IgnoreDataMember]
        public List<FanMode> SupportedFanModes { get => GetSupportedFanModes(); set { } }

        /// <summary>
        /// Every level defaults to Balanced, with Index -1 and an empty name; FromString and
        /// FromList rely on this for Name.
        /// </summary>
        public PerformanceMode()
        {
            Index = -1;
            Name = "";
            Cpu = CpuMode.Balanced;
            dGpu = dGpuMode.Balanced;
            _fan = FanMode.Balanced;
        }

        public PerformanceMode(int index, string name, CpuMode cpu, dGpuMode gpu, FanMode fan)
        {
            Index = index;
            Name = name;
            Cpu = cpu;
            dGpu = gpu;
            // Writes the backing field directly, so construction raises no change notification and
            // the Quiet rule is not checked.
            _fan = fan;
        }

        public override string ToString()
        {
            // Joins the CPU, dGPU and fan descriptions in that order, the six-character layout
            // that FromString reads back.
            var cpuString = Cpu.GetDescription();
            var dGpuString = dGpu.GetDescription();
            var fanString = Fan.GetDescription();

            return cpuString + dGpuString + fanString;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            PerformanceMode pm = (PerformanceMode)obj;
            // Compares Name and the three levels but not Index, so equal values at different
            // indexes count as equal.
            return (Name.Equals(pm.Name) && Cpu.Equals(pm.Cpu) && dGpu.Equals(pm.dGpu) && Fan.Equals(pm.Fan));
        }

        public bool UpdateValues(PerformanceMode newValues)
        {
            // The new fan level is checked against the incoming CPU and dGPU levels, not the
            // current ones; on failure nothing changes and false is returned. Example: current
            // P3G3F3 and new P1G3F3 fail, because Quiet needs the CPU at BatterySaver.
            if (UpdateFan(newValues.Fan, newValues.Cpu, newValues.dGpu)) {
                Cpu = newValues.Cpu;
                dGpu = newValues.dGpu;
                // The fan raised it before CPU and dGPU changed, so it is raised again with them.
                RaisePropertyChanged("Description");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the fan level against this mode's current CPU and dGPU levels; on failure Fan is
        /// left unchanged.
        /// </summary>
        public bool UpdateFan(FanMode fan)
        {
            if (FanModeValidator(fan)) {
                Fan = fan;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same check, but against the given levels, which lets UpdateValues validate before
        /// assigning them; inside this method the parameters shadow the properties.
        /// </summary>
        public bool UpdateFan(FanMode fan, CpuMode Cpu, dGpuMode dGpu)
        {
            if (FanModeValidator(fan, Cpu, dGpu)) {
                Fan = fan;
                return true;
            }

            return false;
        }

        private List<FanMode> GetSupportedFanModes()
        {
            var supportedFanModes = new List<FanMode>();
            var fanModes = Enum.GetValues(typeof(FanMode));
            // Each FanMode value is kept only if the single-argument validator accepts it, so the
            // result is Performance and Balanced, plus Quiet only when Cpu and dGpu are both
            // BatterySaver.
            foreach (var fanMode in fanModes)
                if (FanModeValidator((FanMode)fanMode))
                    supportedFanModes.Add((FanMode)fanMode);

            return supportedFanModes;
        }

        private bool FanModeValidator(FanMode newFanMode)
        {
            // Quiet passes only when both levels are BatterySaver; every other fan value always
            // passes.
            if (newFanMode == FanMode.Quiet) {
                if (Cpu != CpuMode.BatterySaver || dGpu != dGpuMode.BatterySaver) {
                    return false;
                }
                return true;
            }

            return true;
        }

        private bool FanModeValidator(FanMode newFanMode, CpuMode Cpu, dGpuMode dGpu)
        {
            // Same rule as the overload above, read from the parameters instead of the properties.
            if (newFanMode == FanMode.Quiet) {
                if (Cpu != CpuMode.BatterySaver || dGpu != dGpuMode.BatterySaver) {
                    return false;
                }
                return true;
            }

            return true;
        }

        public static PerformanceMode FromString(string Setting, int Index)
        {
            // Only six-character input is parsed, cut into three two-character slices; a null
            // string throws here. Example: "P3G3F2" gives "P3", "G3" and "F2", the codes of
            // BatterySaver, BatterySaver and Balanced.
            if (Setting.Length != 6)
                return null;

            CpuMode cpu = EnumExtension.GetValueFromDescription<CpuMode>(Setting.Substring(0, 2));
            // A zero result is not a defined level, so the slice counts as failed and the whole
            // string yields null.
            if (cpu == 0)
                return null;

            dGpuMode gpu = EnumExtension.GetValueFromDescription<dGpuMode>(Setting.Substring(2, 2));
            if (gpu == 0)
                return null;

            FanMode fan = EnumExtension.GetValueFromDescription<FanMode>(Setting.Substring(4, 2));
            if (fan == 0)
                return null;
            // Name stays empty from the default constructor, and setting Fan through the
            // initializer does not apply the Quiet rule.
            return new PerformanceMode { Index = Index, Cpu = cpu, dGpu = gpu, Fan = fan };
        }

        public static PerformanceMode FromList(List<string> Setting, int Index)
        {
            CpuMode cpu = 0;
            dGpuMode gpu = 0;
            FanMode fan = 0;

            foreach (string setting in Setting) {
                // Entries whose length is not two are skipped, a first letter other than P, G or F
                // is ignored, and a later entry with the same letter overwrites an earlier one.
                // Example: ["P1", "X9", "G2", "F2", "P3"] yields CPU BatterySaver, dGPU Balanced
                // and fan Balanced.
                if (setting.Length == 2) {
                    char prefix = setting[0];

                    switch (prefix) {
                        case CPU_MODE_PREFIX:
                            cpu = EnumExtension.GetValueFromDescription<CpuMode>(setting);
                            break;
                        case DGPU_MODE_PREFIX:
                            gpu = EnumExtension.GetValueFromDescription<dGpuMode>(setting);
                            break;
                        case FAN_MODE_PREFIX:
                            fan = EnumExtension.GetValueFromDescription<FanMode>(setting);
                            break;
                    }
                }
            }

            // Each of the three kinds must have been found with a nonzero result; otherwise the
            // result is null.
            if (cpu == 0 || gpu == 0 || fan == 0)
                return null;
            return new PerformanceMode { Index = Index, Cpu = cpu, dGpu = gpu, Fan = fan };
        }

        /// <summary>
        /// Compares only the three levels and ignores both Name and Index, whereas Equals also
        /// compares Name.
        /// </summary>
        public static bool CompareSettings(PerformanceMode A, PerformanceMode B)
        {
            // DO NOT CHECK SUPPORTED AS THIS IS A DEEP COMPARE METHOD
            if (A.Cpu != B.Cpu)
                return false;
            if (A.dGpu != B.dGpu)
                return false;
            if (A.Fan != B.Fan)
                return false;

            return true;
        }

        /// <summary>
        /// Turns a value into an entry for FromList: for CpuMode, "2" becomes "P2". A two-character
        /// value is added unchanged without checking its letter, and other lengths, or types other
        /// than the three enums, add nothing.
        /// </summary>
        public static void ValidateValueAddToSetting(string value, Type t, List<string> setting)
        {
            char prefix = '\0';
            if (t == typeof(CpuMode)) {
                prefix = CPU_MODE_PREFIX;
            }
            else if (t == typeof(dGpuMode)) {
                prefix = DGPU_MODE_PREFIX;
            }
            else if (t == typeof(FanMode)) {
                prefix = FAN_MODE_PREFIX;
            }
            else
                return;

            if (value.Length == 2)
                setting.Add(value);
            else if (value.Length == 1)
                setting.Add(prefix.ToString() + value);
        }

        public override int GetHashCode()
        {
            // Combines Name and the three levels, the values Equals compares; the fan property and
            // Description add only values derived from these, so modes that Equals treats as equal
            // get the same hash.
            int hashCode = 1190612729;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + Cpu.GetHashCode();
            hashCode = hashCode * -1521134295 + dGpu.GetHashCode();
            hashCode = hashCode * -1521134295 + _fan.GetHashCode();
            hashCode = hashCode * -1521134295 + Fan.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
            return hashCode;
        }
    }
}
