using System;
using System.Collections.Generic;
using System.IO;
using AirParrotNative;
using Squirrels;
using Xunit;
using Native = AirParrotNative.AirParrotNative;

// The stand-in network and controllers are static: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Keeps every reported device and remote id in arrival order, repeats included, so tests can count
/// reports and compare object identity.
/// </summary>
public class Recorder : IAirParrotNativeCallback
{
    public readonly List<SQMDNSService> Found = new List<SQMDNSService>();
    public readonly List<int> RemoteIds = new List<int>();

    public void DeviceFound(SQMDNSService device)
    {
        this.Found.Add(device);
    }

    public void RemotePairingRequested(int remoteId)
    {
        this.RemoteIds.Add(remoteId);
    }
}

public class AirParrotNativeTests
{
    private readonly Recorder recorder = new Recorder();
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    /// <summary>
    /// The variable is process-wide, which holds only because tests do not run in parallel.
    /// </summary>
    public AirParrotNativeTests()
    {
        // Keeps the settings store out of the user's own folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.folder);
    }

    // Puts receivers on the stand-in network (the first one media capable) and finds them.
    private Native Start(params string[] addresses)
    {
        // The list is static, so receivers left by an earlier test are cleared first.
        StandInNetwork.Receivers.Clear();
        foreach (string address in addresses)
        {
            // Count is zero only for the first address, so only that receiver is media capable.
            StandInNetwork.Receivers.Add(new StandInDevice("Receiver " + address, address, StandInNetwork.Receivers.Count == 0));
        }
        Native native = new Native();
        native.SetNativeCallback(this.recorder);
        native.RefreshMDNS();
        return native;
    }

    [Fact]
    public void QuickConnectCodesEncodeAndDecode()
    {
        Native native = new Native();
        Assert.Equal("10", native.GetQuickConnectCode("0.0.0.30"));
        Assert.Equal("0.0.0.10", native.ConvertQuickConnectCodeToIpAddress("a"));
        Assert.Equal("127.0.0.2", native.ConvertQuickConnectCodeToIpAddress(native.GetQuickConnectCode("127.0.0.2")));
        Assert.Equal("255.255.255.255", native.ConvertQuickConnectCodeToIpAddress(native.GetQuickConnectCode("255.255.255.255")));
        Assert.Equal(Native.GetNativeIPAddress(), native.ConvertQuickConnectCodeToIpAddress(native.GetQuickConnectCode()));
        // An IPv6 address has no code, and the call gives an empty string.
        Assert.Equal("", native.GetQuickConnectCode("::1"));
        Assert.Equal("", native.ConvertQuickConnectCodeToIpAddress("I0"));
        // VVVVVVV is 30 to the 7th minus 1, about 21.9 billion, which is over uint.MaxValue.
        Assert.Equal("", native.ConvertQuickConnectCodeToIpAddress("VVVVVVV"));
    }

    [Fact]
    public void QuickConnectConnectsToTheReceiverWithThatCode()
    {
        Native native = this.Start("127.0.0.2", "127.0.0.3");
        string code = native.GetQuickConnectCode("127.0.0.3");
        SQMDNSService service = native.QuickConnectWithCode(code);
        // The returned service carries the code it was reached by as its Id.
        Assert.Equal(code, service.Id);
        Assert.Equal("127.0.0.3", service.IPAddress);
        Assert.True(native.IsAnyDeviceConnected());
        // An invalid code and a valid code for an address with no receiver both give null.
        Assert.Null(native.QuickConnectWithCode("I0"));
        Assert.Null(native.QuickConnectWithCode(native.GetQuickConnectCode("127.0.0.9")));
    }

    [Fact]
    public void ConnectsAndDisconnectsWithAudio()
    {
        Native native = this.Start("127.0.0.2", "127.0.0.3");
        native.ConnectToDeviceWithAudio(this.recorder.Found[0]);
        // Dropping audio leaves the device connected.
        native.DisconnectAudioFromDevice(this.recorder.Found[0]);
        Assert.True(native.IsAnyDeviceConnected());
        native.DisconnectFromDevice(this.recorder.Found[0]);
        Assert.False(native.IsAnyDeviceConnected());
        native.ConnectToDevice(this.recorder.Found[0]);
        native.ConnectToDevice(this.recorder.Found[1]);
        // With two devices connected, removing one still leaves one.
        native.DisconnectFromDevice(this.recorder.Found[0]);
        Assert.True(native.IsAnyDeviceConnected());
        native.DisconnectFromAllDevices();
        Assert.False(native.IsAnyDeviceConnected());
    }

    [Fact]
    public void AudioOnlyAndVolume()
    {
        Native native = new Native();
        Assert.False(native.GetIsAudioOnly());
        // A fresh instance starts with audio only off and volume 1.
        Assert.Equal(1f, native.GetVolumeLevel());
        native.SetAudioOnly(true);
        native.SetVolumeLevel(0.25f);
        Assert.True(native.GetIsAudioOnly());
        Assert.Equal(0.25f, native.GetVolumeLevel());
    }

    [Fact]
    public void MirroringRectNeedsARectCaptureOfNonZeroSize()
    {
        Native native = new Native();
        // The fields are set directly; a mirroring rect needs rect capture and a rectangle with no
        // zero side.
        native.lastCaptureType = SQCaptureType.kSQCaptureRect;
        native.lastActiveRect = new APRect { Width = 640, Height = 480 };
        Assert.True(native.IsUsingMirroringRect());
        native.lastActiveRect.Height = 0;
        Assert.False(native.IsUsingMirroringRect());
        native.lastActiveRect.Height = 480;
        native.lastCaptureType = SQCaptureType.kSQCaptureWindow;
        Assert.False(native.IsUsingMirroringRect());
    }

    [Fact]
    public unsafe void DiscoveryReportsEachReceiverOnceUntilARestart()
    {
        Native native = this.Start("127.0.0.2", "127.0.0.3");
        // A second refresh reports nothing new, so only two entries follow.
        native.RefreshMDNS();
        Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, this.recorder.Found.ConvertAll(service => service.IPAddress));
        Assert.Same(this.recorder.Found[1], native.GetDeviceWithNativeDevice(this.recorder.Found[1].nativeDevice));
        Assert.True(native.GetIsDeviceMediaCapable(this.recorder.Found[0]));
        Assert.False(native.GetIsDeviceMediaCapable(this.recorder.Found[1]));
        // A restart forgets what was reported, so both receivers come again as the same wrapper
        // objects: 4 entries, with 2 and 3 matching 0 and 1.
        native.RestartMDNS();
        Assert.Equal(4, this.recorder.Found.Count);
        Assert.Same(this.recorder.Found[0], this.recorder.Found[2]);
        Assert.Same(this.recorder.Found[1], this.recorder.Found[3]);
    }

    [Fact]
    public void WithoutTheNetworkNothingIsFoundOrConnected()
    {
        Native native = this.Start("127.0.0.2");
        // While unreachable, a restart finds nothing beyond the one report from Start, and
        // connecting fails.
        native.SetNetworkReachable(false);
        native.RestartMDNS();
        Assert.Single(this.recorder.Found);
        native.ConnectToDevice(this.recorder.Found[0]);
        Assert.False(native.IsAnyDeviceConnected());
        native.SetNetworkReachable(true);
        // With the network back but the receiver gone, connecting still fails.
        StandInNetwork.Receivers.Clear();
        native.ConnectToDevice(this.recorder.Found[0]);
        Assert.False(native.IsAnyDeviceConnected());
    }

    [Fact]
    public void RemoteBroadcastRestartsOnlyWhenTheAddressChanged()
    {
        Native native = this.Start("127.0.0.2");
        // The test expects the first call to report the receiver once more and a second call, with
        // the address unchanged, to add nothing.
        native.RefreshRemoteBroadcast();
        Assert.Equal(2, this.recorder.Found.Count);
        native.RefreshRemoteBroadcast();
        Assert.Equal(2, this.recorder.Found.Count);
    }

    [Fact]
    public void RecentDestinationsAreReportedUntilRemoved()
    {
        Native native = this.Start("127.0.0.2", "127.0.0.3", "127.0.0.4");
        native.SetRecentDevices(new List<SQMDNSService> { this.recorder.Found[0], this.recorder.Found[1] });
        // Recent holds .2 and .3, and connecting to .4 adds it as well; with no receivers left,
        // the restart reports those three again: 3 + 3 = 6.
        native.ConnectToDevice(this.recorder.Found[2]);
        StandInNetwork.Receivers.Clear();
        native.RestartMDNS();
        Assert.Equal(6, this.recorder.Found.Count);
        native.RemoveRecentDevice(this.recorder.Found[0]);
        native.RestartMDNS();
        // After .2 is removed, the restart reports only .3 and .4, at indices 6 and 7.
        Assert.Equal(new[] { "127.0.0.3", "127.0.0.4" }, this.recorder.Found.GetRange(6, 2).ConvertAll(service => service.IPAddress));
        native.ClearRecentDestinations();
        native.RestartMDNS();
        // With recents cleared and no receivers, nothing is reported and the count stays at 8.
        Assert.Equal(8, this.recorder.Found.Count);
    }

    [Fact]
    public void RemotePairsWithTheRightCodeAndUnpairs()
    {
        Native native = this.Start();
        StandInNetwork.RequestRemotePairing("Phone", "1234");
        // Remote is not yet enabled, so the request reaches no callback.
        Assert.Empty(this.recorder.RemoteIds);
        native.SetRemoteEnabled(true);
        Assert.True(native.IsRemoteEnabled());
        StandInNetwork.RequestRemotePairing("Phone", "1234");
        int remoteId = Assert.Single(this.recorder.RemoteIds);
        // A wrong code leaves the request pending without pairing; the right code then pairs it
        // under the same id.
        native.SendRemotePairCode("0000", remoteId);
        Assert.Empty(native.GetPairedRemotes());
        native.SendRemotePairCode("1234", remoteId);
        APRemoteDevice remote = Assert.Single(native.GetPairedRemotes());
        Assert.Equal(remoteId, remote.Id);
        Assert.Equal("Phone", remote.Name);
        Assert.True(native.IsRemoteConnected());
        native.UnPairRemote(remoteId);
        Assert.Empty(native.GetPairedRemotes());
        Assert.False(native.IsRemoteConnected());
    }

    [Fact]
    public void DeniedRemotePairsWithNoCode()
    {
        Native native = this.Start();
        native.SetRemoteEnabled(true);
        StandInNetwork.RequestRemotePairing("Tablet", "5678");
        // Denying drops the pending request, so its own code no longer pairs anything.
        native.DenyRemotePairing(this.recorder.RemoteIds[0]);
        native.SendRemotePairCode("5678", this.recorder.RemoteIds[0]);
        Assert.Empty(native.GetPairedRemotes());
    }

    [Fact]
    public void SettingsPersistPerStoreAndDeferredValuesWaitForTheNextWrite()
    {
        Native first = new Native();
        first.SetValueInKVStore("user", "plain", false, false);
        first.SetValueInKVStore("user", "secret", true, false);
        // A deferred write (last argument true) stays in memory until the next immediate write
        // saves the whole store.
        first.SetValueInKVStore("later", "deferred", false, true);
        string file = Path.Combine(this.folder, "AirParrot", "settings.json");
        Assert.DoesNotContain("deferred", File.ReadAllText(file));
        first.SetValueInKVStore("now", "written", false, false);
        Assert.Contains("deferred", File.ReadAllText(file));
        // A new instance loads the files, and the plain and secure stores keep separate values
        // under the same key.
        Native second = new Native();
        Assert.Equal("plain", second.GetValueFromSQKVStore("user", false));
        Assert.Equal("secret", second.GetValueFromSQKVStore("user", true));
        Assert.Null(second.GetValueFromSQKVStore("missing", false));
    }

    [Fact]
    public void MediaAnswersFromTheFileItIsGiven()
    {
        Native native = new Native();
        // tone.wav must be in the working directory and last about 2 seconds; a missing file gives
        // duration 0.
        string tone = Path.GetFullPath("tone.wav");
        string missing = Path.Combine(this.folder, "missing.wav");
        Assert.Null(native.GetMediaLocation());
        native.SetMediaLocation(missing);
        Assert.Equal(0, native.GetMediaDuration());
        native.SetMediaLocation(tone);
        Assert.Equal(2, native.GetMediaDuration(), 2);
        Assert.Equal("tone.wav", native.GetMediaFileName());
        Assert.Equal(tone, native.GetMediaLocation());
        native.SetMediaLocation(missing);
        native.SetMediaLocation(tone);
        // Setting a location again moves it to the front without a duplicate, giving tone then
        // missing.
        Assert.Equal(new[] { tone, missing }, native.GetRecentMediaFiles().ConvertAll(file => file.FullName));
        native.ClearRecentMediaFiles();
        Assert.Empty(native.GetRecentMediaFiles());
        native.SetMedia(true);
        native.SetPlayState(true);
        Assert.True(native.GetIsMedia());
        Assert.True(native.GetPlayState());
        native.SetPlayState(false);
        Assert.False(native.GetPlayState());
    }
}
