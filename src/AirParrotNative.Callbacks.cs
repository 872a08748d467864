/*
 * Native callbacks arrive here with a context pointer that is a GCHandle to the owning
 * AirParrotNative, and FromContext turns it back into that object. A found device is looked up
 * among currentDevices by its native pointer and wrapped in a new SQMDNSService only the first
 * time it is seen. That wrapper is then passed to the registered callback, while pairing requests
 * go straight to it. UpdateNetworkData remembers the local IP address between calls.
 */
namespace AirParrotNative
{
    using Squirrels;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public partial class AirParrotNative
    {
        private bool networkDataRead;
        private string networkAddress;

        /// <summary>
        /// Returns true on the first call and whenever GetNativeIPAddress differs from the last
        /// stored value. string.Compare counts two nulls as equal, so a null address that stays
        /// null reads as unchanged.
        /// </summary>
        private bool UpdateNetworkData()
        {
            string address = GetNativeIPAddress();
            bool changed = !this.networkDataRead || (string.Compare(address, this.networkAddress) != 0);
            this.networkDataRead = true;
            this.networkAddress = address;
            return changed;
        }

        /// <summary>
        /// The handle behind context must still be allocated, and its target must be an
        /// AirParrotNative, or the cast throws.
        /// </summary>
        private static unsafe AirParrotNative FromContext(void* context)
        {
            return (AirParrotNative) GCHandle.FromIntPtr(new IntPtr(context)).Target;
        }

        private static unsafe void DeviceFoundCallback(void* context, __APDevice* device)
        {
            AirParrotNative native = FromContext(context);
            // Reusing the stored wrapper hands the callback the same object each time a device is
            // reported again.
            SQMDNSService service = native.GetDeviceWithNativeDevice(device);
            if (service == null)
            {
                service = new SQMDNSService(device);
                if (native.currentDevices == null)
                {
                    native.currentDevices = new List<SQMDNSService>();
                }
                native.currentDevices.Add(service);
            }
            // With no callback set, the device is still recorded in currentDevices.
            native.callback?.DeviceFound(service);
        }

        private static unsafe void RemotePairingRequestedCallback(void* context, int remoteId)
        {
            FromContext(context).callback?.RemotePairingRequested(remoteId);
        }
    }
}
