/*
 * Declares the interface a host implements to hear about found devices and pairing requests. Also
 * holds a rectangle value, a read-only wrapper for a paired remote read from a native dictionary,
 * and converters between CLR strings and native strings.
 */
namespace AirParrotNative
{
    using Squirrels;

    public interface IAirParrotNativeCallback
    {
        void DeviceFound(SQMDNSService device);

        void RemotePairingRequested(int remoteId);
    }

    public struct APRect
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        /// <summary>
        /// A single zero side is enough, so 640 by 0 counts as zero, while negative sizes do not.
        /// </summary>
        public bool IsZeroRect()
        {
            return ((this.Width == 0) || (this.Height == 0));
        }
    }

    public unsafe class APRemoteDevice
    {
        public APRemoteDevice(_SQDictionary* remote)
        {
            // The dictionary must hold "id" and "name" entries, and int.Parse throws if the id
            // text is absent or not a number.
            this.Id = int.Parse(Module1.dsm((_SQString*) Module1.SQDictionaryObjectForKey(remote, Module1.dso("id"))));
            this.Name = Module1.dsm((_SQString*) Module1.SQDictionaryObjectForKey(remote, Module1.dso("name")));
        }

        public int Id { get; }

        public string Name { get; }
    }

    public static unsafe class CLRConverters
    {
        public static string SQStringToCLRString(_SQString* str)
        {
            return Module1.dsm(str);
        }

        public static _SQString* CLRStringToSQString(string str)
        {
            // Null maps to a null pointer instead of a native string.
            if (str == null)
            {
                return null;
            }
            return Module1.dso(str);
        }
    }
}
