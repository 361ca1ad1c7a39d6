namespace VIManager.DM
{
    public class ONVIFManager
    {
        /// <summary>
        /// What a ping to an address tells about its use.
        /// </summary>
        public enum PingResponseEnum
        {
            InUse,
            TimedOut,
            Available,
            Other
        }
    }
}
