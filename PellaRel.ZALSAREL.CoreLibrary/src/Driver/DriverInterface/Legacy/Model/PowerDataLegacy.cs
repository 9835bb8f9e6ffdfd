using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    /// <summary>
    /// The power conservation escape: its argument layout and the power feature bits it carries.
    /// </summary>
    public static class PowerDataLegacy
    {
        /// <summary>
        /// The power features and their bit in the feature words of PWRCONS_FEATURES. Bit 0 is
        /// reserved, so DPST is 0x2 and SLPM 0x8000.
        /// </summary>
        public enum PowerFeatureTypes
        {
            Reserved = 1 << 0,
            DPST = 1 << 1,
            LACE = 1 << 2,
            CXSR = 1 << 3,
            FBC = 1 << 4,
            GSV = 1 << 5,
            DPS = 1 << 6,
            RS = 1 << 7,
            PSR = 1 << 8,
            IPS = 1 << 9,
            SS = 1 << 10,
            DFPS = 1 << 11,
            ADT = 1 << 12,
            PVQC = 1 << 13,
            DCC = 1 << 14,
            SLPM = 1 << 15,
        }

        /// <summary>
        /// A feature word as flags: each property reads or writes its PowerFeatureTypes bit.
        /// </summary>
        public class PowerFeatures
        {
            private uint bits;

            public bool Reserved { get => Get(PowerFeatureTypes.Reserved); set => Set(PowerFeatureTypes.Reserved, value); }
            public bool DPST { get => Get(PowerFeatureTypes.DPST); set => Set(PowerFeatureTypes.DPST, value); }
            public bool LACE { get => Get(PowerFeatureTypes.LACE); set => Set(PowerFeatureTypes.LACE, value); }
            public bool CXSR { get => Get(PowerFeatureTypes.CXSR); set => Set(PowerFeatureTypes.CXSR, value); }
            public bool FBC { get => Get(PowerFeatureTypes.FBC); set => Set(PowerFeatureTypes.FBC, value); }
            public bool GSV { get => Get(PowerFeatureTypes.GSV); set => Set(PowerFeatureTypes.GSV, value); }
            public bool DPS { get => Get(PowerFeatureTypes.DPS); set => Set(PowerFeatureTypes.DPS, value); }
            public bool RS { get => Get(PowerFeatureTypes.RS); set => Set(PowerFeatureTypes.RS, value); }
            public bool PSR { get => Get(PowerFeatureTypes.PSR); set => Set(PowerFeatureTypes.PSR, value); }
            public bool IPS { get => Get(PowerFeatureTypes.IPS); set => Set(PowerFeatureTypes.IPS, value); }
            public bool SS { get => Get(PowerFeatureTypes.SS); set => Set(PowerFeatureTypes.SS, value); }
            public bool DFPS { get => Get(PowerFeatureTypes.DFPS); set => Set(PowerFeatureTypes.DFPS, value); }
            public bool ADT { get => Get(PowerFeatureTypes.ADT); set => Set(PowerFeatureTypes.ADT, value); }
            public bool PVQC { get => Get(PowerFeatureTypes.PVQC); set => Set(PowerFeatureTypes.PVQC, value); }
            public bool DCC { get => Get(PowerFeatureTypes.DCC); set => Set(PowerFeatureTypes.DCC, value); }
            public bool SLPM { get => Get(PowerFeatureTypes.SLPM); set => Set(PowerFeatureTypes.SLPM, value); }

            private bool Get(PowerFeatureTypes feature)
            {
                return (bits & (uint)feature) != 0;
            }

            private void Set(PowerFeatureTypes feature, bool value)
            {
                bits = value ? (bits | (uint)feature) : (bits & ~(uint)feature);
            }
        }

        public enum PWRCONS_OPERATION : uint
        {
            PWRCONS_OP_FEATURE_SETTINGS,
            PWRCONS_OP_ALS_SETTINGS,
        }

        public enum PWRCONS_OPERATION_TYPE : uint
        {
            PWRCONS_OPTYPE_GET,
            PWRCONS_OPTYPE_SET,
        }

        /// <summary>
        /// The power source whose settings the escape reads or writes.
        /// </summary>
        public enum PWR_SRC_FLAG : uint
        {
            PWR_AC,
            PWR_DC,
        }

        /// <summary>
        /// The power source a feature setting belongs to.
        /// </summary>
        public enum PWRCONS_PWR_SRC : uint
        {
            PWRCONS_PWR_AC,
            PWRCONS_PWR_DC,
        }

        /// <summary>
        /// The driver's power plans, from no power saving to the most.
        /// </summary>
        public enum PWRCONS_USER_POWER_PLAN : uint
        {
            PWRCONS_PLAN_DISABLE_POWER_SAVINGS,
            PWRCONS_PLAN_BETTER_POWER_SAVINGS,
            PWRCONS_PLAN_BEST_POWER_SAVINGS,
        }

        /// <summary>
        /// A feature word: the PowerFeatureTypes bits that are set.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_FEATURES
        {
            public int PowerFeatures;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_POLICY
        {
            public PWRCONS_FEATURES Supported;
            public PWRCONS_FEATURES Enabled;
        }

        /// <summary>
        /// Dynamic panel refresh (DRRS) parameters: up to ten refresh rates and the lowest one
        /// the panel drops to. The flags are 1 when true.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_DPS_PARAM
        {
            public uint DpsParamsReturnCode;
            public uint NumOfRefreshRates;
            public uint BaseLowRefreshRate;
            public uint DpsRefreshRate0;
            public uint DpsRefreshRate1;
            public uint DpsRefreshRate2;
            public uint DpsRefreshRate3;
            public uint DpsRefreshRate4;
            public uint DpsRefreshRate5;
            public uint DpsRefreshRate6;
            public uint DpsRefreshRate7;
            public uint DpsRefreshRate8;
            public uint DpsRefreshRate9;
            public uint LastUserSelectedModeSetRR;
            public byte IsMFD;
            public byte IsSupportForStaticDRRS;
        }

        /// <summary>
        /// Display power saving (DPST) aggressiveness and the EPSM flags (1 when true).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_DPST_PARAM
        {
            public uint NumOfAvailableAggrLevel;
            public uint UserMaximumAggrLevel;
            public byte IsEPSMSupported;
            public byte IsEPSMEnabled;
        }

        /// <summary>
        /// The feature settings of one power plan on one power source.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_OP_FEATURE_SETTINGS_PARAM
        {
            public PWRCONS_PWR_SRC PwrSrcType;
            public PWRCONS_USER_POWER_PLAN PowerPlan;
            public PWRCONS_POLICY Policy;
            public PWRCONS_DPST_PARAM DpstParams;
            public PWRCONS_DPS_PARAM DpsParams;
        }

        /// <summary>
        /// An ambient light reading in lux for LACE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PWRCONS_OP_ALS_PARAM
        {
            public uint AlsOperation;
            public uint Lux;
        }

        /// <summary>
        /// The parameters of the operation; the two share the same bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        public struct PWRCONS_OP_PARAMETERS
        {
            [FieldOffset(0)]
            public PWRCONS_OP_FEATURE_SETTINGS_PARAM FeatureSettingsParam;
            [FieldOffset(0)]
            public PWRCONS_OP_ALS_PARAM AmbientLightParam;
        }

        /// <summary>
        /// The power conservation escape argument: the operation, get or set, the power source
        /// and the operation's parameters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct COM_ESC_POWER_CONSERVATION_ARGS
        {
            public uint OldVersion;
            public PWRCONS_OPERATION Operation;
            public PWRCONS_OPERATION_TYPE OpType;
            public PWR_SRC_FLAG PwrSrcType;
            public PWRCONS_OP_PARAMETERS OpParameters;
        }
    }
}
