/*
 * Contract for a display setting identified by a settable integer Id.
 */
namespace GCP.Service.Display
{
    public interface IBaseDisplaySetting
    {
        int Id { get; set; }
    }
}
