/*
 * WCF contract with three synchronous operations, each taking and returning one value of the same
 * type: int, double or string.
 */
using System.ServiceModel;

namespace PellaRel.ZALSAREL.CommunicationService
{
    [ServiceContract]
    public interface IPing
    {
        [OperationContract]
        int PingInt(int n1);

        [OperationContract]
        double PingDouble(double n1);

        [OperationContract]
        string PingStr(string str);
    }

}
