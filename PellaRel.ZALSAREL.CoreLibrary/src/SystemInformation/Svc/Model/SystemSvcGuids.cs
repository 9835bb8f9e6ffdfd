/*
 * Identifier strings that SystemSvcInterface compares against: one selects the ALS sensor query,
 * the other the background set request.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc.Model
{
    public class SystemSvcGuids
    {
        public const string GUID_PROCESS_ALSSENSOR = "dcc608bd-6147-4786-bb8c-dc6377831430";
        public const string GUID_SET_SYSTEM_INFO_BACKGROUND = "f8e4600c-443c-43f3-a802-a17a60cc0ec9";
    }
}
