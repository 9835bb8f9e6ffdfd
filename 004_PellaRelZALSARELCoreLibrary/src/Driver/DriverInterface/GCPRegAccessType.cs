namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    /// <summary>
    /// Values are passed on as numbers, so existing members keep their numbers.
    /// </summary>
    public enum GCPRegAccessType
    { 
        GET_REG_VALUE = 0, 	// use get only for getting reg data
        SET_REG_VALUE = 1, 	// use set to set reg value
        SET_MEDIA_DWORD_VALUE = 2, 
    }
}
