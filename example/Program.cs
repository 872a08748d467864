// The host's part: puts two receivers on the stand-in network, finds them,
// and connects to one of them by its quick connect code.
using System;
using AirParrotNative;
using Squirrels;

/// <summary>
/// Writes each discovery and pairing event to the console as it arrives.
/// </summary>
public class PrintingCallback : IAirParrotNativeCallback
{
    public void DeviceFound(SQMDNSService device)
    {
        Console.WriteLine("Found receiver " + device.IPAddress);
    }

    public void RemotePairingRequested(int remoteId)
    {
        Console.WriteLine("Remote " + remoteId + " asks to pair");
    }
}

public static class Program
{
    public static void Main()
    {
        // Receivers go on the network before discovery runs; only the first is media capable
        // (third argument).
        StandInNetwork.Receivers.Add(new StandInDevice("Living Room", "127.0.0.2", true));
        StandInNetwork.Receivers.Add(new StandInDevice("Office", "127.0.0.3", false));
        AirParrotNative.AirParrotNative airParrot = new AirParrotNative.AirParrotNative();
        // The callback is set before RefreshMDNS, since DeviceFoundCallback skips reporting when
        // no callback is registered.
        airParrot.SetNativeCallback(new PrintingCallback());
        airParrot.RefreshMDNS();
        Console.WriteLine("This machine's quick connect code: " + airParrot.GetQuickConnectCode());
        SQMDNSService receiver = airParrot.QuickConnectWithCode(airParrot.GetQuickConnectCode("127.0.0.3"));
        Console.WriteLine("Connected to " + receiver.IPAddress + " with code " + receiver.Id + ": " + airParrot.IsAnyDeviceConnected());
        airParrot.SetVolumeLevel(0.5f);
        Console.WriteLine("Volume: " + airParrot.GetVolumeLevel());
        // Office was the only connected receiver, so the next line prints False.
        airParrot.DisconnectFromDevice(receiver);
        Console.WriteLine("Connected after disconnecting: " + airParrot.IsAnyDeviceConnected());
    }
}
