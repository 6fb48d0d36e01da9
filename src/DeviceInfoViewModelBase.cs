namespace Dorsaria
{
    /// <summary>
    /// Base of the device and settings view models.
    /// </summary>
    public class DeviceInfoViewModelBase
    {
    }
}
