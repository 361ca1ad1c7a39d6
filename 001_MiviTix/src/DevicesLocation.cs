namespace MiviTix
{
    /// <summary>
    /// A place where devices are searched for, shown as a root of the location tree.
    /// </summary>
    public class DevicesLocation
    {
        public DevicesLocation(string locationName)
        {
            LocationName = locationName;
        }

        public string LocationName { get; }
    }
}
