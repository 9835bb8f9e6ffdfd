/*
 * Holds a status flag and message text for a power service reply.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Power.Svc.Model
{
    public class PowerSvcReturnData
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }
}
