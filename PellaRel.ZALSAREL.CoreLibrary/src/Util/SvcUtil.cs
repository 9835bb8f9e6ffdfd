/*
 * Serializes a ReturnData that carries only the given code into a JSON string with
 * Newtonsoft.Json.
 */
using System.Security.Principal;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Constants;

namespace PellaRel.ZALSAREL.CoreLibrary.Util;

public static class SvcUtil
{
    public static string GetCode(int code) => JsonConvert.SerializeObject(new ReturnData{ Code = code });
}
