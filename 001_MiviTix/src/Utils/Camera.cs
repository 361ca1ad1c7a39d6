/*
 * Wraps one DEVICE_INFO row as a camera, with its MAC address exposed as text and its identity
 * taken from that row. The text form is built on first read and cached. Equals and GetHashCode
 * both defer to the default comparer of DEVICE_INFO, so equal cameras always share a hash code and
 * work as keys in sets and dictionaries.
 */
using System;
using System.Collections.Generic;

namespace MiviTix.Utils
{
    [System.Diagnostics.DebuggerDisplay("{MacAddr}")]
    public class Camera
    {
        /// <summary>
        /// Identity and equality both come from this row.
        /// </summary>
        public DEVICE_INFO Info;

        private string macAddr;
        public string MacAddr
        {
            get
            {
                // The string is cached after the first read, so a later change to Info does not
                // change the returned value.
                if (macAddr == null)
                {
                    macAddr = Util.GetMACString(Info.MacAddress);
                }
                return macAddr;
            }
        }

        private CameraStatusChangeDelegate notifyMissingDelegate;
       
        public void AddNotifyConfiguredCallback(CameraStatusChangeDelegate callback)
        {

        }

        public void AddUptimeRefreshedCallback(UptimeRefreshedDelegate callback)
        {

        }

        public void RemoveUptimeRefresheCallback(UptimeRefreshedDelegate callback)
        {

        }

        public void AddInterruptOpStartCallbacl(InterruptOpDelegate callback)
        {

        }

        public void RemoveInterruptOpStartCallbacl(InterruptOpDelegate callback)
        {

        }

        public void AddInterruptOpDoneCallbacl(InterruptOpDelegate callback)
        {

        }

        public void RemoveInterruptOpDoneCallbacl(InterruptOpDelegate callback)
        {

        }

        public void AddNotifyMissingCallback(CameraStatusChangeDelegate callback)
        {
            // Delegates combine, so each call adds another listener, and a callback added twice
            // runs twice.
            notifyMissingDelegate += callback;
        }
        
        /// <summary>
        /// Equality compares the DEVICE_INFO instance (DEVICE_INFO keeps reference equality), not the MAC address.
        /// </summary>
        public override bool Equals(object obj)
        {
            var device = obj as Camera;
            // Null, or any object that is not a Camera, compares unequal.
            return device != null &&
                   EqualityComparer<DEVICE_INFO>.Default.Equals(Info, device.Info);
        }

        public override int GetHashCode()
        {
            var hashCode = 1340155117;
            hashCode = hashCode + EqualityComparer<DEVICE_INFO>.Default.GetHashCode(Info);
            return hashCode;
        }
    }
}
