namespace Dorsaria.Droid
{
    /// <summary>
    /// Device_Info.Type values that the pages and the hub client pick devices by.
    /// </summary>
    public enum DeviceType
    {
        Mobile = 1,
        AirCondition1 = 60,
        GarageThreeButtons = 71,
    }

    /// <summary>
    /// The deviceTypeID that a hub message carries.
    /// </summary>
    public enum SensorAndDevicesTypeInfo
    {
        Blind = 59,
        AirconditionRemote = 60,
        GarageDoor = 67,
        GarageThreeButtons = 71,
    }
}
