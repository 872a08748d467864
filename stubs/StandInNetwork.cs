// Stand-in for the network that AirParrot talks to: the AirPlay receivers that mDNS finds
// and the AirParrot Remote apps that ask to pair. Both are devices and are not rebuilt;
// the example and the tests put receivers here and play the Remote app's part.
using System.Collections.Generic;

public unsafe class StandInDevice
{
    public readonly string Name;
    public readonly string Address;
    public readonly bool MediaCapable;
    public readonly __APDevice* Handle;
    public readonly _SQString* AddressString;
    public bool Audio;
    public bool Error;
    public float Volume = 1;
    public float Underscan;
    public string Password;

    public StandInDevice(string name, string address, bool mediaCapable)
    {
        this.Name = name;
        this.Address = address;
        this.MediaCapable = mediaCapable;
        this.Handle = Module1.New<__APDevice>(this);
        this.AddressString = Module1.dso(address);
    }
}

public static unsafe class StandInNetwork
{
    public static readonly List<StandInDevice> Receivers = new List<StandInDevice>();
    public static readonly List<StandInController> Controllers = new List<StandInController>();

    public static void RequestRemotePairing(string remoteName, string code)
    {
        foreach (StandInController controller in Controllers.FindAll(c => c.RemoteEnabled))
        {
            controller.PendingRemotes.Add((++controller.LastRemoteId, remoteName, code));
            controller.RemotePairingRequested(controller.Context, controller.LastRemoteId);
        }
    }
}
