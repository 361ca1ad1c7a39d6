
/*
 * Declares callback signatures for camera status changes, discovery results, uptime text and
 * interrupting an operation, plus a static class of fixed user-facing message strings; nothing
 * here holds state or runs logic, so other code supplies the handlers and decides where each
 * message appears.
 */
namespace MiviTix.Utils
{
    public delegate void CameraStatusChangeDelegate(Camera camera);

    public delegate void ProcessCamerasDelegate(System.Collections.Generic.List<Camera> discoveryResult);

    /// <summary>
    /// Uptime is passed as a string, not as a numeric duration.
    /// </summary>
    public delegate void UptimeRefreshedDelegate(string uptime);

    /// <summary>
    /// Takes and returns nothing, so a handler gets no detail about the operation being
    /// interrupted.
    /// </summary>
    public delegate void InterruptOpDelegate();

    /// <summary>
    /// Because these are const fields, their values are copied into calling assemblies at compile
    /// time, so editing one requires rebuilding those callers.
    /// </summary>
    public static class DisplayMessages
    {
        public const string EnterCredentials = "Enter User Credentials";

        public const string IPMultiSelectRange = "The number of IP addresses provided in this range is smaller than the number of selected cameras. If you proceed without increasing the IP address range or reducing the number of devices, only the first 'n' devices will be assigned on IP address";
        public const string IPAddressesListAlreadyUsed = "IP Addresses below are in used and could not be assigned";
        public const string IPAddressesAlreadyUsed = "Entered IP Address is already in use";
        public const string PingResponseTimedOut = "Ping response timed out";

        public const string IPModeSelection = "Please select IP Mode";
        public const string IPAddressesEmpty = "Please enter IP Address";
        public const string IPAddressesIncorrect = "Invalid IP Address";
        public const string GatewayIncorrect = "Invalid IP Gateway";
        public const string PortEmpty = "Please enter Port";
        public const string PortInvalid = "Invalid Port";
        public const string SubnetMaskEmpty = "Please enter Subnet Mask";
        public const string GatewayEmpty = "Please enter Gateway";
        public const string InvalidSubnetMaskAddress = "Invalid ip Subnet Mask";

        public const string StartIPRangeEmpty = "Please enter start IP address range";
        /// <summary>
        /// Begins with "is" and has no subject, so on its own it is not a complete sentence.
        /// </summary>
        public const string InvalidIPAddress = "is invalid IP address";
        public const string EndIPRangeEmpty = "Please enter end IP address range";
        public const string InvalidIPAddressFamily = "End IP Address does not belong to Start IP Address' family";
        public const string StartIPShouldBeLessThanEndIP = "Start IP address range should be less than End IP address range";

        public const string LoadingLibrary = "Loading files to Library";
        public const string FirmwareProgress = "Firmware Upgrade Progress";
    }
}
