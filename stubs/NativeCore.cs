// Stand-in for AirParrot's native core (the connection controller, the Squirrels foundation
// types, in-app ads), which is AirParrot's own C library and can't be had. A native object is
// a GCHandle to a managed object; a string is a pinned, NUL-terminated UTF-8 byte array.
// The AirPlay streaming engine is not rebuilt: the controller records what it is told.
// The secure settings store is only a separate JSON file: it is not encrypted.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using SQDictionaryEntries = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.IntPtr, System.IntPtr>>;

public struct _SQString { }
public struct _SQArray { }
public struct _SQDictionary { }
public struct _SQList { }
public struct __APDevice { }
public struct __APConnectionController { }
public struct _SQInAppAdController { }
public struct _APNetworkClient { }
public struct _APAudioWinCapture { }
public struct _APVideoWindowsCapture { }
public struct _APOHTTPHeaderSettings { }
public struct _APWindowsInputCapture { }
public struct _SQMDNSEnumerate { }
public struct HWND__ { }

public enum SQCaptureType
{
    kSQAppleDisplay,
    kSQExtDisplay,
    kSQCaptureRect,
    kSQCaptureWindow,
    kSQCaptureApp
}

public unsafe class StandInController
{
    public void* Context;
    public delegate*<void*, __APDevice*, void> DeviceFound;
    public delegate*<void*, int, void> RemotePairingRequested;
    public bool AudioOnly;
    public bool MediaOnly;
    public bool Playing;
    public bool Force720p;
    public bool DefersStats;
    public bool DeviceListVisible;
    public bool NetworkReachable = true;
    public bool ShowMouse = true;
    public bool StretchAppsToFill = false;
    public bool RemoteEnabled;
    public float Volume = 1;
    public float DesiredFPS;
    public int PRD;
    public int SubtitleState;
    public int LastRemoteId;
    public double MediaPosition;
    public string ResourcePath;
    public string SubtitleLanguage;
    public string MediaLocation;
    public SQCaptureType CaptureType = SQCaptureType.kSQAppleDisplay;
    public Dictionary<string, string>[] Stores = { Module1.LoadStore(false), Module1.LoadStore(true) };
    public HashSet<StandInDevice> Connected = new HashSet<StandInDevice>();
    public HashSet<StandInDevice> Reported = new HashSet<StandInDevice>();
    public List<StandInDevice> Recent = new List<StandInDevice>();
    public List<string> RecentMedia = new List<string>();
    public List<(int Id, string Name, string Code)> PendingRemotes = new List<(int Id, string Name, string Code)>();
    public SortedDictionary<int, string> PairedRemotes = new SortedDictionary<int, string>();
}

public static unsafe class Module1
{
    private const string Base30Digits = "0123456789ABCDEFGHJKLMNPQRSTUV";

    internal static T* New<T>(object target, GCHandleType type = GCHandleType.Normal) where T : unmanaged
    {
        return (T*) GCHandle.ToIntPtr(GCHandle.Alloc(target, type));
    }

    internal static T Obj<T>(void* handle)
    {
        return (T) GCHandle.FromIntPtr(new IntPtr(handle)).Target;
    }

    private static StandInController Controller(__APConnectionController* controller)
    {
        return Obj<StandInController>(controller);
    }

    private static StandInDevice Device(__APDevice* device)
    {
        return Obj<StandInDevice>(device);
    }

    private static string StorePath(bool secure)
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "AirParrot", secure ? "secure.json" : "settings.json");
    }

    internal static Dictionary<string, string> LoadStore(bool secure)
    {
        string path = StorePath(secure);
        return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
    }

    // Squirrels foundation

    public static _SQString* dso(string str)
    {
        return New<_SQString>(Encoding.UTF8.GetBytes(str + "\0"), GCHandleType.Pinned);
    }

    public static string dsm(_SQString* str)
    {
        return (str == null) ? null : new string(SQStringCString(str));
    }

    public static _SQString* SQStringWithCString(sbyte* cString, int encoding)
    {
        return dso(new string(cString));
    }

    public static sbyte* SQStringCString(_SQString* str)
    {
        return (sbyte*) GCHandle.FromIntPtr(new IntPtr(str)).AddrOfPinnedObject();
    }

    public static _SQString* SQStringLastPathComponent(sbyte* path)
    {
        return dso(Path.GetFileName(new string(path)));
    }

    public static void SQObjectRelease(void* obj)
    {
        GCHandle.FromIntPtr(new IntPtr(obj)).Free();
    }

    public static uint SQArrayCount(_SQArray* array)
    {
        return (uint) Obj<List<IntPtr>>(array).Count;
    }

    public static void* SQArrayObjectAtIndex(_SQArray* array, uint index)
    {
        return (void*) Obj<List<IntPtr>>(array)[(int) index];
    }

    public static uint SQDictionaryCount(_SQDictionary* dictionary)
    {
        return (uint) Obj<SQDictionaryEntries>(dictionary).Count;
    }

    public static void* SQDictionaryKeyAtIndex(_SQDictionary* dictionary, uint index)
    {
        return (void*) Obj<SQDictionaryEntries>(dictionary)[(int) index].Key;
    }

    public static void* SQDictionaryObjectForKey(_SQDictionary* dictionary, void* key)
    {
        string name = dsm((_SQString*) key);
        return (void*) Obj<SQDictionaryEntries>(dictionary).Find(entry => dsm((_SQString*) entry.Key) == name).Value;
    }

    // Devices and Quick Connect

    public static int APDeviceEquals(__APDevice* device, __APDevice* other)
    {
        return (Device(device).Address == Device(other).Address) ? 1 : 0;
    }

    public static int APDeviceIsMediaCapable(__APDevice* device)
    {
        return Device(device).MediaCapable ? 1 : 0;
    }

    public static sbyte* APDeviceGetIPAddress(__APDevice* device)
    {
        return SQStringCString(Device(device).AddressString);
    }

    public static _SQList* APDeviceAppend(_SQList* list, __APDevice* device)
    {
        if (list == null)
        {
            list = New<_SQList>(new List<StandInDevice>());
        }
        Obj<List<StandInDevice>>(list).Add(Device(device));
        return list;
    }

    public static sbyte* APRFBase30EncodeIP(sbyte* ip)
    {
        IPAddress address;
        if (!IPAddress.TryParse(new string(ip), out address) || (address.AddressFamily != AddressFamily.InterNetwork))
        {
            return null;
        }
        uint value = BinaryPrimitives.ReadUInt32BigEndian(address.GetAddressBytes());
        string code = "";
        do
        {
            code = Base30Digits[(int) (value % 30)] + code;
            value /= 30;
        }
        while (value > 0);
        return SQStringCString(dso(code));
    }

    public static sbyte* APRFBase30DecodeIP(sbyte* code)
    {
        ulong value = 0;
        foreach (char digit in new string(code).ToUpperInvariant())
        {
            value = (value * 30) + (ulong) Base30Digits.IndexOf(digit);
            if ((Base30Digits.IndexOf(digit) < 0) || (value > uint.MaxValue))
            {
                return null;
            }
        }
        byte[] bytes = new byte[4];
        BinaryPrimitives.WriteUInt32BigEndian(bytes, (uint) value);
        return SQStringCString(dso(new IPAddress(bytes).ToString()));
    }

    public static _SQString* GetIPAddress()
    {
        IPAddress address = NetworkInterface.GetAllNetworkInterfaces()
            .Where(network => (network.OperationalStatus == OperationalStatus.Up) && (network.NetworkInterfaceType != NetworkInterfaceType.Loopback))
            .SelectMany(network => network.GetIPProperties().UnicastAddresses)
            .Select(unicast => unicast.Address)
            .FirstOrDefault(candidate => candidate.AddressFamily == AddressFamily.InterNetwork);
        return (address == null) ? null : dso(address.ToString());
    }

    // The connection controller

    public static __APConnectionController* APConnectionControllerCreate(void* context, delegate*<void*, __APDevice*, void> deviceFound, delegate*<void*, int, void> remotePairingRequested)
    {
        StandInController controller = new StandInController { Context = context, DeviceFound = deviceFound, RemotePairingRequested = remotePairingRequested };
        StandInNetwork.Controllers.Add(controller);
        return New<__APConnectionController>(controller);
    }

    public static void APConnectionControllerRefreshMDNS(__APConnectionController* controller)
    {
        StandInController standIn = Controller(controller);
        foreach (StandInDevice device in StandInNetwork.Receivers.Concat(standIn.Recent).ToList())
        {
            if (standIn.NetworkReachable && standIn.Reported.Add(device))
            {
                standIn.DeviceFound(standIn.Context, device.Handle);
            }
        }
    }

    public static void APConnectionControllerRestartMDNSService(__APConnectionController* controller, bool unused)
    {
        Controller(controller).Reported.Clear();
        APConnectionControllerRefreshMDNS(controller);
    }

    public static void APConnectionControllerSetIsDeviceListVisible(__APConnectionController* controller, bool isVisible)
    {
        Controller(controller).DeviceListVisible = isVisible;
    }

    public static void APConnectionControllerSetIsNetworkReachable(__APConnectionController* controller, bool reachable)
    {
        Controller(controller).NetworkReachable = reachable;
    }

    public static void APConnectionControllerConnectToDevice(__APConnectionController* controller, __APDevice* device)
    {
        StandInController standIn = Controller(controller);
        StandInDevice target = Device(device);
        target.Error = !standIn.NetworkReachable || !StandInNetwork.Receivers.Exists(receiver => receiver.Address == target.Address);
        if (!target.Error)
        {
            standIn.Connected.Add(target);
            standIn.Recent.Add(target);
        }
    }

    public static void APConnectionControllerConnectToDeviceWithAudio(__APConnectionController* controller, __APDevice* device)
    {
        APConnectionControllerConnectToDevice(controller, device);
        Device(device).Audio = !Device(device).Error;
    }

    public static __APDevice* APConnectionControllerConnectToDeviceWithCode(__APConnectionController* controller, sbyte* code)
    {
        string address = new string(APRFBase30DecodeIP(code));
        StandInDevice receiver = StandInNetwork.Receivers.Find(candidate => candidate.Address == address);
        if (receiver == null)
        {
            return null;
        }
        APConnectionControllerConnectToDevice(controller, receiver.Handle);
        return receiver.Handle;
    }

    public static void APConnectionControllerDisconnectAudioFromDevice(__APConnectionController* controller, __APDevice* device)
    {
        Device(device).Audio = false;
    }

    public static void APConnectionControllerDisconnectFromDevice(__APConnectionController* controller, __APDevice* device)
    {
        Controller(controller).Connected.Remove(Device(device));
    }

    public static void APConnectionControllerDisconnectAllDevices(__APConnectionController* controller)
    {
        Controller(controller).Connected.Clear();
    }

    public static int APConnectionControllerIsAnyDeviceConnected(__APConnectionController* controller)
    {
        return (Controller(controller).Connected.Count > 0) ? 1 : 0;
    }

    public static void APConnectionControllerClearDeviceErrorState(__APConnectionController* controller, __APDevice* device)
    {
        Device(device).Error = false;
    }

    public static void APConnectionControllerSetSavedPasswordForDevice(__APConnectionController* controller, _SQString* password, __APDevice* device, bool savePassword)
    {
        Device(device).Password = savePassword ? dsm(password) : null;
    }

    public static void APConnectionControllerSetVolumeLevelForDevice(__APConnectionController* controller, float volumeLevel, __APDevice* device)
    {
        Device(device).Volume = volumeLevel;
    }

    public static void APConnectionControllerSetUnderscanForDevice(__APConnectionController* controller, float underscan, __APDevice* device)
    {
        Device(device).Underscan = underscan;
    }

    public static void APConnectionControllerSetRecentDevices(__APConnectionController* controller, _SQList* list)
    {
        Controller(controller).Recent = (list == null) ? new List<StandInDevice>() : Obj<List<StandInDevice>>(list);
    }

    public static void APConnectionControllerRemoveRecentDevice(__APConnectionController* controller, __APDevice* device)
    {
        Controller(controller).Recent.RemoveAll(recent => APDeviceEquals(recent.Handle, device) == 1);
    }

    public static void APConnectionControllerClearRecentDevices(__APConnectionController* controller)
    {
        Controller(controller).Recent.Clear();
    }

    public static int APConnectionControllerGetIsAudioOnly(__APConnectionController* controller)
    {
        return Controller(controller).AudioOnly ? 1 : 0;
    }

    public static void APConnectionControllerSetAudioOnly(__APConnectionController* controller, byte isAudioOnly)
    {
        Controller(controller).AudioOnly = isAudioOnly != 0;
    }

    public static float APConnectionControllerGetVolumeLevel(__APConnectionController* controller)
    {
        return Controller(controller).Volume;
    }

    public static void APConnectionControllerSetVolumeLevel(__APConnectionController* controller, float volumeLevel)
    {
        Controller(controller).Volume = volumeLevel;
    }

    public static void APConnectionControllerSetDesiredFPS(__APConnectionController* controller, float fps)
    {
        Controller(controller).DesiredFPS = fps;
    }

    public static void APConnectionControllerSetForce720p(__APConnectionController* controller, byte force)
    {
        Controller(controller).Force720p = force != 0;
    }

    public static void APConnectionControllerSetPRD(__APConnectionController* controller, int prd)
    {
        Controller(controller).PRD = prd;
    }

    public static void APConnectionControllerSetResourcePath(__APConnectionController* controller, sbyte* resourcePath)
    {
        Controller(controller).ResourcePath = new string(resourcePath);
    }

    public static void APConnectionControllerSetDeferStatsPersistance(__APConnectionController* controller, bool defer)
    {
        Controller(controller).DefersStats = defer;
    }

    public static SQCaptureType APConnectionControllerGetCaptureType(__APConnectionController* controller)
    {
        return Controller(controller).CaptureType;
    }

    public static bool APConnectionControllerGetShowMouse(__APConnectionController* controller)
    {
        return Controller(controller).ShowMouse;
    }

    public static bool APConnectionControllerGetStretchAppsToFillScreen(__APConnectionController* controller)
    {
        return Controller(controller).StretchAppsToFill;
    }

    // Settings store

    public static void APConnectionControllerStoreValueInKVStore(__APConnectionController* controller, _SQString* key, _SQString* value, bool useSecure, bool deferPersist)
    {
        Dictionary<string, string> store = Controller(controller).Stores[useSecure ? 1 : 0];
        store[dsm(key)] = dsm(value);
        if (!deferPersist)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath(useSecure)));
            File.WriteAllText(StorePath(useSecure), JsonSerializer.Serialize(store));
        }
    }

    public static _SQString* APConnectionControllerGetValueFromKVStoreAsString(__APConnectionController* controller, _SQString* key, bool useSecure)
    {
        string value;
        return Controller(controller).Stores[useSecure ? 1 : 0].TryGetValue(dsm(key), out value) ? dso(value) : null;
    }

    // Media

    public static void APConnectionControllerSetMediaOnly(__APConnectionController* controller, byte isMedia)
    {
        Controller(controller).MediaOnly = isMedia != 0;
    }

    public static int APConnectionControllerGetIsMediaOnly(__APConnectionController* controller)
    {
        return Controller(controller).MediaOnly ? 1 : 0;
    }

    public static void APConnectionControllerSetMediaOnlyLocation(__APConnectionController* controller, _SQString* location)
    {
        StandInController standIn = Controller(controller);
        standIn.MediaLocation = dsm(location);
        standIn.RecentMedia.Remove(standIn.MediaLocation);
        standIn.RecentMedia.Insert(0, standIn.MediaLocation);
    }

    public static _SQString* APConnectionControllerGetMediaLocation(__APConnectionController* controller)
    {
        string location = Controller(controller).MediaLocation;
        return (location == null) ? null : dso(location);
    }

    public static double APConnectionControllerGetMediaDuration(__APConnectionController* controller)
    {
        try
        {
            using (TagLib.File file = TagLib.File.Create(Controller(controller).MediaLocation))
            {
                return file.Properties.Duration.TotalSeconds;
            }
        }
        catch (Exception)
        {
            return 0;
        }
    }

    public static _SQArray* APConnectionControllerGetRecentMediaSources(__APConnectionController* controller)
    {
        return New<_SQArray>(Controller(controller).RecentMedia.ConvertAll(location => (IntPtr) dso(location)));
    }

    public static void APConnectionControllerClearRecentMediaSources(__APConnectionController* controller)
    {
        Controller(controller).RecentMedia.Clear();
    }

    public static void APConnectionControllerSetMediaPosition(__APConnectionController* controller, double position)
    {
        Controller(controller).MediaPosition = position;
    }

    public static void APConnectionControllerSetPlayState(__APConnectionController* controller, byte isPlaying)
    {
        Controller(controller).Playing = isPlaying != 0;
    }

    public static int APConnectionControllerGetPlayPauseStatus(__APConnectionController* controller)
    {
        return Controller(controller).Playing ? 1 : 0;
    }

    public static void APConnectionControllerSetSubtitleLanguage(__APConnectionController* controller, _SQString* language)
    {
        Controller(controller).SubtitleLanguage = dsm(language);
    }

    public static void APConnectionControllerSetSubtitleState(__APConnectionController* controller, int state)
    {
        Controller(controller).SubtitleState = state;
    }

    // The AirParrot Remote app

    public static void APConnectionControllerSetRemoteEnabled(__APConnectionController* controller, bool enable)
    {
        Controller(controller).RemoteEnabled = enable;
    }

    public static bool APConnectionControllerIsRemoteEnabled(__APConnectionController* controller)
    {
        return Controller(controller).RemoteEnabled;
    }

    public static bool APConnectionControllerIsRemoteConnected(__APConnectionController* controller)
    {
        return Controller(controller).PairedRemotes.Count > 0;
    }

    public static void APConnectionControllerVerifyRemoteAuthCode(__APConnectionController* controller, _SQString* code)
    {
        StandInController standIn = Controller(controller);
        string text = dsm(code);
        int index = standIn.PendingRemotes.FindIndex(remote => remote.Code == text);
        if (index >= 0)
        {
            standIn.PairedRemotes[standIn.PendingRemotes[index].Id] = standIn.PendingRemotes[index].Name;
            standIn.PendingRemotes.RemoveAt(index);
        }
    }

    public static void APConnectionControllerDenyRemotePairing(__APConnectionController* controller)
    {
        StandInController standIn = Controller(controller);
        if (standIn.PendingRemotes.Count > 0)
        {
            standIn.PendingRemotes.RemoveAt(0);
        }
    }

    public static void APConnectionControllerUnpairRemote(__APConnectionController* controller, int remoteId)
    {
        Controller(controller).PairedRemotes.Remove(remoteId);
    }

    public static _SQDictionary* APConnectionControllerGetPairedRemotes(__APConnectionController* controller)
    {
        SQDictionaryEntries remotes = new SQDictionaryEntries();
        foreach (KeyValuePair<int, string> remote in Controller(controller).PairedRemotes)
        {
            SQDictionaryEntries entries = new SQDictionaryEntries
            {
                KeyValuePair.Create((IntPtr) dso("id"), (IntPtr) dso(remote.Key.ToString())),
                KeyValuePair.Create((IntPtr) dso("name"), (IntPtr) dso(remote.Value))
            };
            remotes.Add(KeyValuePair.Create((IntPtr) dso(remote.Key.ToString()), (IntPtr) New<_SQDictionary>(entries)));
        }
        return New<_SQDictionary>(remotes);
    }

    // In-app ads: the ad service is not rebuilt

    public static _SQInAppAdController* SQInAppAdControllerCreate()
    {
        return New<_SQInAppAdController>(new HashSet<string>());
    }

    public static void SQInAppAdControllerCheckAds(_SQInAppAdController* adController)
    {
        // The stand-in ad service has no ads, so there is none to find.
    }

    public static void SQInAppAdControllerIgnoreAd(_SQInAppAdController* adController, _SQString* imageURL)
    {
        Obj<HashSet<string>>(adController).Add(dsm(imageURL));
    }

    public static void SQInAppAdControllerClearIgnoredAds(_SQInAppAdController* adController)
    {
        Obj<HashSet<string>>(adController).Clear();
    }
}
