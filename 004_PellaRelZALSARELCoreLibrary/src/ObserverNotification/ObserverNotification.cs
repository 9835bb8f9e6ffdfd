/*
 * Declares an empty notification type with only a parameterless constructor.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.ObserverNotification
{
    public class ObserverNotification
    {
        public ObserverNotification()
        {
        }
    }
}
