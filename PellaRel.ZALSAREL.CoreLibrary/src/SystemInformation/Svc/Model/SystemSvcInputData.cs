/*
 * Carries a single database path string as request input data.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc.Model
{
    public class SystemSvcInputData
    {
        public string DBPath { get; set; }
    }
}
