namespace VIManager.CameraManufacturer
{
    /// <summary>
    /// Camera families; the firmware library names them by these names. UNKNOWN is the value of an
    /// untyped device.
    /// </summary>
    public enum ManufactureType
    {
        UNKNOWN,
        Onvif,
        IP,
        Next,
        Topview,
        VALNEBEX
    }
}
