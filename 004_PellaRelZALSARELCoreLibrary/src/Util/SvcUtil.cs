/*
 * Wraps a numeric code in an SvcReturnData and returns it serialized as a JSON string with
 * Newtonsoft.Json.
 */
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using Newtonsoft.Json;

namespace PellaRel.ZALSAREL.CoreLibrary.Util
{
    public static class SvcUtil
    {
        public static string GetCode(int code)
        {
            SvcReturnData retData = new SvcReturnData();
            retData.Code = code;
            return JsonConvert.SerializeObject(retData);
        }
    }
}
