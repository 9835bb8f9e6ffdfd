namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// The thermal and power parameters a caller can read or write through the DPTF handler of
    /// the power escape. EscapeCallYangra maps each one to the driver's parameter code.
    /// </summary>
    public enum DPTF_OPS : uint
    {
        DPTF_KPE_DGFX_GET_TEMP,
        DPTF_KPE_DGFX_GET_POWER_LIMIT_1,
        DPTF_KPE_DGFX_GET_POWER_LIMIT_2,
        DPTF_KPE_DGFX_GET_PL1_TAU,
        DPTF_KPE_DGFX_GET_PEAK_POWER_AC,
        DPTF_KPE_DGFX_GET_PEAK_POWER_LIMIT_BATTERY,
        DPTF_KPE_DGFX_GET_INSTANTANEOUS_POWER,
        DPTF_KPE_DGFX_GET_ENERGY,
        DPTF_KPE_DGFX_GET_ENERGY_UNIT,
        DPTF_KPE_DGFX_GET_ACTIVITY_BITS,
        DPTF_KPE_DGFX_GET_TIMESTAMP_BITS,
        DPTF_KPE_DGFX_GET_ACTIVITY_COUNTER,
        DPTF_KPE_DGFX_GET_TIMESTAMP_COUNTER,
        DPTF_KPE_DGFX_GET_FLIP_INFO,
        DPTF_KPE_DGFX_SET_POWER_LIMIT_1,
        DPTF_KPE_DGFX_SET_POWER_LIMIT_2,
        DPTF_KPE_DGFX_SET_PL1_TAU,
        DPTF_KPE_DGFX_SET_PEAK_POWER_AC,
        DPTF_KPE_DGFX_SET_PEAK_POWER_LIMIT_BATTERY,
        DPTF_KPE_DGFX_SET_ENERGY_THRESHOLD,
        DPTF_KPE_DGFX_SET_ENERGY_THRESH_INT_DISABLE,
    }
}
