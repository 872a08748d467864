/*
 * Wraps a native device pointer for managed callers and reads its IP address from native memory on
 * each access; also names the capture modes.
 */
namespace Squirrels
{
    public unsafe class SQMDNSService
    {
        public __APDevice* nativeDevice;

        public SQMDNSService(__APDevice* device)
        {
            this.nativeDevice = device;
        }

        public string Id { get; set; }

        public string IPAddress
        {
            get
            {
                // A new string is built on every read, so the value follows whatever the native
                // device currently holds.
                return new string(Module1.APDeviceGetIPAddress(this.nativeDevice));
            }
        }
    }

    public enum SQWCaptureType
    {
        SQWCaptureDisplay,
        SQWCaptureExtDisplay,
        SQWCaptureRect,
        SQWCaptureWindow,
        SQWCaptureApp
    }
}
