/*
 * String constants that SystemCOMInterface.GetSystemData matches in its switch to pick a query;
 * the temperature identifier has no case there, so it gets NOT_SUPPORTED.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SDK.Model
{
    public class SystemGuids
    {
        public const string GUID_GET_DRIVER_VERSION = "04122a87-275c-4f3a-948f-bebd0cae593d";
        public const string GUID_GET_CORE_FAMILY = "230a1eed-9284-4363-a18a-f49bfde4dc9e";
        public const string GUID_GET_GFX_ADAPTERS = "89ccc8d0-772a-4366-950f-93f3b6a6756c";
        public const string GUID_GET_TEMPERATURE = "88d5175c-8f6b-42cc-a85f-5cb77563d996";
    }
}
