/*
 * Each method returns its argument unchanged, so an IPing caller gets back exactly the string,
 * double or int it sent.
 */
namespace PellaRel.ZALSAREL.CommunicationService
{
    public class PingService : IPing
    {
        public string PingStr(string str)
        {
            return str;
        }

        public double PingDouble(double n1)
        {
            return n1;
        }

        public int PingInt(int n1)
        {
            return n1;
        }
    }
}
