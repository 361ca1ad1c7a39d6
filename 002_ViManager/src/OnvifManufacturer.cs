namespace ViManager
{
    /// <summary>
    /// The handler for every manufacturer type: the base class's ONVIF device-service calls serve
    /// them all.
    /// </summary>
    internal class OnvifManufacturer : Manufacturer
    {
        public OnvifManufacturer(global::VIManager.CameraManufacturer.ManufactureType manufactureType)
            : base(manufactureType)
        {
        }
    }
}
