/*
 * Wraps a native connection controller and a native in-app ad controller, both created in the
 * constructor, and exposes them to managed callers. Almost every method forwards to a Module1
 * function with the stored controller pointer. Managed strings are copied into unmanaged ANSI
 * buffers or SQString objects on the way in, and native C strings or SQStrings are copied back
 * into managed strings on the way out. A GCHandle to this instance is handed to the controller as
 * its context, together with two callback addresses. Device lookups scan currentDevices, which is
 * null after construction, so they return null until the list is assigned.
 */
namespace AirParrotNative
{
    using Squirrels;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Net;

    public partial class AirParrotNative
    {
        // Fields
        private unsafe _SQInAppAdController* adController;
        /// <summary>
        /// Pointer to the native network client; nothing in these methods reads or writes it.
        /// </summary>
        private unsafe _APNetworkClient* airplayConnection;
        private unsafe _APAudioWinCapture* audioCaptureMethod;
        /// <summary>
        /// Callback object stored by SetNativeCallback and returned unchanged by GetNativeCallback;
        /// it stays null until set.
        /// </summary>
        private IAirParrotNativeCallback callback;
        private unsafe _APVideoWindowsCapture* captureMethod;
        /// <summary>
        /// Native connection controller created in the constructor; nearly every public method
        /// passes it to Module1, so it must exist before any of them is called.
        /// </summary>
        private unsafe __APConnectionController* controller;
        /// <summary>
        /// Devices that the lookup methods scan; while it is null or empty, both lookups return
        /// null.
        /// </summary>
        private List<SQMDNSService> currentDevices;
        private unsafe _APOHTTPHeaderSettings* httpSettings;
        private unsafe _APWindowsInputCapture* inputCapture;
        private unsafe _SQMDNSEnumerate* mdnsEnumerate;
        /// <summary>
        /// Normal GCHandle to this instance whose IntPtr is the controller's context value; it
        /// keeps the object reachable for as long as the handle stays allocated.
        /// </summary>
        private GCHandle voidContextHandle;
        /// <summary>
        /// Together with lastCaptureType, this decides IsUsingMirroringRect.
        /// </summary>
        public APRect lastActiveRect;
        public SQCaptureType lastCaptureType;
        /// <summary>
        /// Window handle returned, cast to int, by GetSelectedApplication; the constructor sets it
        /// to null.
        /// </summary>
        public unsafe HWND__* lastSelectedApplication;
        /// <summary>
        /// Returned as is by GetSelectedDisplay.
        /// </summary>
        public int lastSelectedDisplayIndex;
        public bool lastShouldRenderCursor;
        public bool lastUseClassicDesktopCapture;
        

        // Methods
        private SQMDNSService GetDeviceWithAddress(string address)
        {
            // Linear search for the first device whose IPAddress equals address. It returns null
            // when the list is null or empty, or when no entry matches.
            SQMDNSService service = null;
            if (this.currentDevices != null)
            {
                int index = 0;
                if (0 < this.currentDevices.Count)
                {
                    while (string.Compare(this.currentDevices[index].IPAddress, address) != 0)
                    {
                        index++;
                        if (index >= this.currentDevices.Count)
                        {
                            // Runs once every entry has been tried without a match, so service is
                            // still null.
                            return service;
                        }
                    }
                    service = this.currentDevices[index];
                }
            }
            return service;
        }

        public unsafe void CheckForAds()
        {
            Module1.SQInAppAdControllerCheckAds(this.adController);
        }

        public unsafe void ClearDeviceErrorState(SQMDNSService service)
        {
            Module1.APConnectionControllerClearDeviceErrorState(this.controller, service.nativeDevice);
        }

        public unsafe void ClearIgnoredAds()
        {
            Module1.SQInAppAdControllerClearIgnoredAds(this.adController);
        }

        public unsafe void ClearRecentDestinations()
        {
            Module1.APConnectionControllerClearRecentDevices(this.controller);
        }

        public unsafe void ClearRecentMediaFiles()
        {
            Module1.APConnectionControllerClearRecentMediaSources(this.controller);
        }

        public unsafe void ConnectToDevice(SQMDNSService device)
        {
            Module1.APConnectionControllerConnectToDevice(this.controller, device.nativeDevice);
        }

        public unsafe void ConnectToDeviceWithAudio(SQMDNSService device)
        {
            Module1.APConnectionControllerConnectToDeviceWithAudio(this.controller, device.nativeDevice);
        }

        public unsafe string ConvertQuickConnectCodeToIpAddress(string quickConnectCode)
        {
            // The decoder takes a C string, so the code is copied into an unmanaged ANSI buffer
            // first. The buffer has to stay allocated until the decode call returns.
            IntPtr ptr = Marshal.StringToHGlobalAnsi(quickConnectCode);
            sbyte* pointer = (sbyte*) ptr.ToPointer();
            // new string(sbyte*) copies the native C string into a managed string, so the result
            // does not depend on native memory afterwards.
            string str = new string(Module1.APRFBase30DecodeIP(pointer));
            Marshal.FreeHGlobal(ptr);
            return str;
        }

        public unsafe void DenyRemotePairing(int remoteId)
        {
            Module1.APConnectionControllerDenyRemotePairing(this.controller);
        }

        public unsafe void DisconnectAudioFromDevice(SQMDNSService device)
        {
            Module1.APConnectionControllerDisconnectAudioFromDevice(this.controller, device.nativeDevice);
        }

        public unsafe void DisconnectFromAllDevices()
        {
            Module1.APConnectionControllerDisconnectAllDevices(this.controller);
        }

        public unsafe void DisconnectFromDevice(SQMDNSService device)
        {
            Module1.APConnectionControllerDisconnectFromDevice(this.controller, device.nativeDevice);
        }

        public unsafe SQWCaptureType GetCaptureType()
        {
            // Converts the native capture type into the managed enum, case by case.
            switch (Module1.APConnectionControllerGetCaptureType(this.controller))
            {
                case SQCaptureType.kSQAppleDisplay:
                    return SQWCaptureType.SQWCaptureDisplay;

                case SQCaptureType.kSQExtDisplay:
                    return SQWCaptureType.SQWCaptureExtDisplay;

                case SQCaptureType.kSQCaptureRect:
                    return SQWCaptureType.SQWCaptureRect;

                case SQCaptureType.kSQCaptureWindow:
                    return SQWCaptureType.SQWCaptureWindow;

                case SQCaptureType.kSQCaptureApp:
                    return SQWCaptureType.SQWCaptureApp;
            }
            // Any native value not listed above, such as an unknown type, falls back to
            // whole-display capture.
            return SQWCaptureType.SQWCaptureDisplay;
        }

        public unsafe SQMDNSService GetDeviceWithNativeDevice(__APDevice* device)
        {
            // Same search as GetDeviceWithAddress, except that a match means APDeviceEquals
            // returns non-zero for the native pointers. The result is the first match, or null.
            SQMDNSService service = null;
            if (this.currentDevices != null)
            {
                int index = 0;
                if (0 < this.currentDevices.Count)
                {
                    while (Module1.APDeviceEquals(device, this.currentDevices[index].nativeDevice) == 0)
                    {
                        index++;
                        if (index >= this.currentDevices.Count)
                        {
                            return service;
                        }
                    }
                    service = this.currentDevices[index];
                }
            }
            return service;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetIsAudioOnly()
        {
            // Only a native result of exactly 1 counts as true; any other value, zero or not,
            // gives false.
            return (Module1.APConnectionControllerGetIsAudioOnly(this.controller) == 1);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetIsDeviceMediaCapable(SQMDNSService device)
        {
            // Unlike the audio-only and media checks, any non-zero native value counts as true
            // here.
            return (Module1.APDeviceIsMediaCapable(device.nativeDevice) != 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetIsMedia()
        {
            // Like GetIsAudioOnly, only a native value of exactly 1 gives true.
            return (Module1.APConnectionControllerGetIsMediaOnly(this.controller) == 1);
        }

        public unsafe double GetMediaDuration()
        {
            return Module1.APConnectionControllerGetMediaDuration(this.controller);
        }

        public unsafe string GetMediaFileName()
        {
            // Returns null when no media location is set. Otherwise the location's C string is
            // passed to SQStringLastPathComponent.
            _SQString* p = Module1.APConnectionControllerGetMediaLocation(this.controller);
            if (p != null)
            {
                _SQString* fileNameRef = Module1.SQStringLastPathComponent(Module1.SQStringCString(p));
                string str = CLRConverters.SQStringToCLRString(fileNameRef);
                // The SQString made by SQStringLastPathComponent is released once it has been
                // converted to a managed string.
                Module1.SQObjectRelease(fileNameRef);
                return str;
            }
            return null;
        }

        public unsafe string GetMediaLocation()
        {
            _SQString* p = Module1.APConnectionControllerGetMediaLocation(this.controller);
            if (p != null)
            {
                // Returns the full location, copied into a managed string, while GetMediaFileName
                // returns only its last path component.
                return new string(Module1.SQStringCString(p));
            }
            return null;
        }

        public IAirParrotNativeCallback GetNativeCallback()
        {
            return this.callback;
        }

        public unsafe List<APRemoteDevice> GetPairedRemotes()
        {
            // Always returns a list. It is empty when the controller has no paired-remotes
            // dictionary or the dictionary has no entries.
            List<APRemoteDevice> list = new List<APRemoteDevice>();
            _SQDictionary* dictionaryRef = Module1.APConnectionControllerGetPairedRemotes(this.controller);
            if (dictionaryRef != null)
            {
                int count = (int) Module1.SQDictionaryCount(dictionaryRef);
                int index = 0;
                if (0 < count)
                {
                    do
                    {
                        // Walks the dictionary by index. Each key is used to fetch its value,
                        // which is treated as a nested dictionary and wrapped in an
                        // APRemoteDevice, so the list follows the dictionary's key order.
                        void* keyRef = Module1.SQDictionaryKeyAtIndex(dictionaryRef, (uint) index);
                        APRemoteDevice item = new APRemoteDevice((_SQDictionary*) Module1.SQDictionaryObjectForKey(dictionaryRef, keyRef));
                        list.Add(item);
                        index++;
                    }
                    while (index < count);
                }
            }
            return list;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetPlayState()
        {
            return (Module1.APConnectionControllerGetPlayPauseStatus(this.controller) > 0);
        }

        public unsafe string GetQuickConnectCode()
        {
            // Encodes this machine's IP address. The result stays null when GetNativeIPAddress
            // finds no address.
            string str = null;
            string nativeIPAddress = GetNativeIPAddress();
            if (nativeIPAddress != null)
            {
                IntPtr ptr = Marshal.StringToHGlobalAnsi(nativeIPAddress);
                str = new string(Module1.APRFBase30EncodeIP((sbyte*) ptr.ToPointer()));
                Marshal.FreeHGlobal(ptr);
            }
            return str;
        }

        public unsafe string GetQuickConnectCode(string ip)
        {
            // Same encoding as the overload above, but for a caller-supplied IP. There is no null
            // check, so a null ip passes a null pointer to the encoder.
            IntPtr ptr = Marshal.StringToHGlobalAnsi(ip);
            string str = new string(Module1.APRFBase30EncodeIP((sbyte*) ptr.ToPointer()));
            Marshal.FreeHGlobal(ptr);
            return str;
        }

        public static unsafe string GetNativeIPAddress()
        {
            string str = null;
            // Static, so it can be called without a controller. It returns null when the native
            // lookup yields no string.
            _SQString* p = Module1.GetIPAddress();
            if (p != null)
            {
                str = new string(Module1.SQStringCString(p));
            }
            return str;
        }

        public unsafe List<FileInfo> GetRecentMediaFiles()
        {
            List<FileInfo> list = new List<FileInfo>();
            _SQArray* arrayRef = Module1.APConnectionControllerGetRecentMediaSources(this.controller);
            // The array count is read again on every pass. Entries that convert to null are
            // skipped, so the list can be shorter than the native array.
            for (int i = 0; i < Module1.SQArrayCount(arrayRef); i++)
            {
                string path = CLRConverters.SQStringToCLRString((_SQString*) Module1.SQArrayObjectAtIndex(arrayRef, (uint) i));
                if (path != null)
                {
                    FileInfo item = new FileInfo(path);
                    list.Add(item);
                }
            }
            return list;
        }

        public unsafe int GetSelectedApplication()
        {
            // Gives back the stored window handle cast to int; 0 while nothing is selected, as
            // after construction.
            return (int) this.lastSelectedApplication;
        }

        public int GetSelectedDisplay()
        {
            return this.lastSelectedDisplayIndex;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetShowMouseCursor()
        {
            return Module1.APConnectionControllerGetShowMouse(this.controller);
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetStretchAppsToFillScreen()
        {
            return Module1.APConnectionControllerGetStretchAppsToFillScreen(this.controller);
        }
        
        public unsafe string GetValueFromSQKVStore(string key, [MarshalAs(UnmanagedType.U1)] bool useSecure)
        {
            _SQString* strRef = Module1.dso(key);
            return Module1.dsm(Module1.APConnectionControllerGetValueFromKVStoreAsString(this.controller, strRef, useSecure));
        }

        public unsafe float GetVolumeLevel()
        {
            return Module1.APConnectionControllerGetVolumeLevel(this.controller);
        }

        public unsafe void IgnoreAd(string imageURL)
        {
            Module1.SQInAppAdControllerIgnoreAd(this.adController, Module1.dso(imageURL));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsAnyDeviceConnected()
        {
            return (Module1.APConnectionControllerIsAnyDeviceConnected(this.controller) == 1);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsRemoteConnected()
        {
            return Module1.APConnectionControllerIsRemoteConnected(this.controller);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsRemoteEnabled()
        {
            return Module1.APConnectionControllerIsRemoteEnabled(this.controller);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsUsingMirroringRect()
        {
            // True only when the last capture type is a rectangle and that rectangle is non-zero.
            // A rectangle capture with a zero rectangle gives false.
            return ((this.lastCaptureType == SQCaptureType.kSQCaptureRect) && !this.lastActiveRect.IsZeroRect());
        }

        public unsafe SQMDNSService QuickConnectWithCode(string code)
        {
            // The code buffer is freed right after the connect call returns, before the result is
            // checked.
            IntPtr ptr = Marshal.StringToHGlobalAnsi(code);
            sbyte* pointer = (sbyte*) ptr.ToPointer();
            __APDevice* device = Module1.APConnectionControllerConnectToDeviceWithCode(this.controller, pointer);
            Marshal.FreeHGlobal(ptr);
            if (device != null)
            {
                // On success the native device is wrapped and its Id is set to the code itself, so
                // the service can be told apart by code. A null native result gives null.
                SQMDNSService service = new SQMDNSService(device);
                service.Id = code;
                return service;
            }
            return null;
        }

        public unsafe void RefreshMDNS()
        {
            Module1.APConnectionControllerRefreshMDNS(this.controller);
        }

        public unsafe void RefreshRemoteBroadcast()
        {
            // The && stops early, so UpdateNetworkData is not called when the controller is null.
            // The mDNS restart happens only when it returns true.
            if ((this.controller != null) && this.UpdateNetworkData())
            {
                Module1.APConnectionControllerRestartMDNSService(this.controller, false);
            }
        }

        public unsafe void RemoveRecentDevice(SQMDNSService device)
        {
            Module1.APConnectionControllerRemoveRecentDevice(this.controller, device.nativeDevice);
        }

        public unsafe void RestartMDNS()
        {
            // Same restart that RefreshRemoteBroadcast performs, but without the controller check
            // or network-data update.
            Module1.APConnectionControllerRestartMDNSService(this.controller, false);
        }

        public unsafe void SendRemotePairCode(string remoteCode, int remoteId)
        {
            // The pairing code goes through two conversions: managed string to ANSI buffer, then
            // to an SQString for the verify call. The SQString is released before the buffer it
            // was built from is freed.
            IntPtr ptr = Marshal.StringToHGlobalAnsi(remoteCode);
            _SQString* strPtr = Module1.SQStringWithCString((sbyte*) ptr.ToPointer(), 0);
            Module1.APConnectionControllerVerifyRemoteAuthCode(this.controller, strPtr);
            Module1.SQObjectRelease(strPtr);
            Marshal.FreeHGlobal(ptr);
        }

        public unsafe void SetAudioOnly([MarshalAs(UnmanagedType.U1)] bool isAudioOnly)
        {
            // The bool becomes a byte of 1 or 0, matching the ==1 test in GetIsAudioOnly.
            Module1.APConnectionControllerSetAudioOnly(this.controller, (byte) (isAudioOnly ? 1 : 0));
        }

        public void SetAutoReconnect([MarshalAs(UnmanagedType.U1)] bool reconnect)
        {}

        public unsafe void SetDefersStatPersistance([MarshalAs(UnmanagedType.U1)] bool defer)
        {
            Module1.APConnectionControllerSetDeferStatsPersistance(this.controller, defer);
        }

        public unsafe void SetDesiredFPS(float fps)
        {
            Module1.APConnectionControllerSetDesiredFPS(this.controller, fps);
        }

        public unsafe void SetForce720p([MarshalAs(UnmanagedType.U1)] bool force)
        {
            Module1.APConnectionControllerSetForce720p(this.controller, (byte) (force ? 1 : 0));
        }

        public unsafe void SetIsMDNSListVisible([MarshalAs(UnmanagedType.U1)] bool isVisible)
        {
            Module1.APConnectionControllerSetIsDeviceListVisible(this.controller, isVisible);
        }

        public unsafe void SetMedia([MarshalAs(UnmanagedType.U1)] bool isMedia)
        {
            // Stored as 1 or 0; GetIsMedia reads it back with an ==1 test.
            Module1.APConnectionControllerSetMediaOnly(this.controller, (byte) (isMedia ? 1 : 0));
        }

        public unsafe void SetMediaLocation(string mediaUrl)
        {
            // A null result from the conversion skips the native call, so the stored location
            // stays as it was. A non-null SQString is released once it has been passed to the
            // controller.
            _SQString* p = CLRConverters.CLRStringToSQString(mediaUrl);
            if (p != null)
            {
                Module1.APConnectionControllerSetMediaOnlyLocation(this.controller, p);
                Module1.SQObjectRelease(p);
            }
        }

        public unsafe void SetMediaPosition(double position)
        {
            Module1.APConnectionControllerSetMediaPosition(this.controller, position);
        }

        public void SetNativeCallback(IAirParrotNativeCallback callback)
        {
            this.callback = callback;
        }

        public unsafe void SetPasswordForDevice(string password, SQMDNSService device, [MarshalAs(UnmanagedType.U1)] bool savePassword)
        {
            // The password goes managed string → ANSI buffer → SQString. Both the buffer and the
            // SQString are disposed of after the controller call.
            IntPtr ptr = Marshal.StringToHGlobalAnsi(password);
            sbyte* pointer = (sbyte*) ptr.ToPointer();
            _SQString* strPtr = Module1.SQStringWithCString(pointer, 0);
            Module1.APConnectionControllerSetSavedPasswordForDevice(this.controller, strPtr, device.nativeDevice, savePassword);
            Marshal.FreeHGlobal(ptr);
            Module1.SQObjectRelease(strPtr);
        }

        public unsafe void SetPlayState([MarshalAs(UnmanagedType.U1)] bool isPlaying)
        {
            Module1.APConnectionControllerSetPlayState(this.controller, (byte) (isPlaying ? 1 : 0));
        }

        public unsafe void SetPRD([MarshalAs(UnmanagedType.U1)] bool prd)
        {
            Module1.APConnectionControllerSetPRD(this.controller, prd ? 1 : 0);
        }

        public unsafe void SetRecentDevices(List<SQMDNSService> recentDevices)
        {
            if (recentDevices != null)
            {
                // Builds a native list by appending each device's native pointer in order,
                // starting from a null list. An empty input passes a null list to the controller,
                // and a null input makes no native call.
                _SQList* listRef = null;
                int index = 0;
                if (0 < recentDevices.Count)
                {
                    do
                    {
                        __APDevice* deviceRef = recentDevices[index].nativeDevice;
                        listRef = Module1.APDeviceAppend(listRef, deviceRef);
                        index++;
                    }
                    while (index < recentDevices.Count);
                }
                Module1.APConnectionControllerSetRecentDevices(this.controller, listRef);
            }
        }

        public unsafe void SetRemoteEnabled([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            Module1.APConnectionControllerSetRemoteEnabled(this.controller, enable);
        }

        public unsafe void SetResourceLocation(string resourcePath)
        {
            // Marshal.StringToHGlobalAnsi returns a zero pointer for a null string. In that case
            // the native call is skipped, and FreeHGlobal on a zero pointer does nothing.
            IntPtr ptr = Marshal.StringToHGlobalAnsi(resourcePath);
            sbyte* pointer = (sbyte*) ptr.ToPointer();
            if (pointer != null)
            {
                Module1.APConnectionControllerSetResourcePath(this.controller, pointer);
            }
            Marshal.FreeHGlobal(ptr);
        }
        public void SetStretchAppsToFillScreen([MarshalAs(UnmanagedType.U1)] bool stretchToFill)
        {
        }

        public unsafe void SetSubtitles(int subtitleOptions, string preferredLanguage)
        {
            IntPtr ptr = Marshal.StringToHGlobalAnsi(preferredLanguage);
            sbyte* pointer = (sbyte*) ptr.ToPointer();
            // The preferred language is set before the subtitle state, and each goes to the
            // controller in its own call.
            Module1.APConnectionControllerSetSubtitleLanguage(this.controller, Module1.SQStringWithCString(pointer, 0));
            Module1.APConnectionControllerSetSubtitleState(this.controller, subtitleOptions);
        }

        public unsafe void SetUnderscan(SQMDNSService device, double underscan)
        {
            // The double underscan is narrowed to float for the native call.
            Module1.APConnectionControllerSetUnderscanForDevice(this.controller, (float) underscan, device.nativeDevice);
        }

        public unsafe void SetValueInKVStore(string key, string value, [MarshalAs(UnmanagedType.U1)] bool useSecure, [MarshalAs(UnmanagedType.U1)] bool deferPersist)
        {
            // Both key and value are converted by dso before being stored under the useSecure and
            // deferPersist flags.
            _SQString* strRef = Module1.dso(key);
            _SQString* valueRef = Module1.dso(value);
            Module1.APConnectionControllerStoreValueInKVStore(this.controller, strRef, valueRef, useSecure, deferPersist);
        }

        public unsafe void SetVolumeLevel(float volumeLevel)
        {
            Module1.APConnectionControllerSetVolumeLevel(this.controller, volumeLevel);
        }

        public unsafe void SetVolumeLevelForDevice(float volumeLevel, SQMDNSService device)
        {
            Module1.APConnectionControllerSetVolumeLevelForDevice(this.controller, volumeLevel, device.nativeDevice);
        }

        public unsafe void UnPairRemote(int remoteId)
        {
            Module1.APConnectionControllerUnpairRemote(this.controller, remoteId);
        }

        public unsafe void SetNetworkReachable([MarshalAs(UnmanagedType.U1)] bool reachable)
        {
            Module1.APConnectionControllerSetIsNetworkReachable(this.controller, reachable);
        }

        public unsafe AirParrotNative()
        {
            // currentDevices starts null, so both device lookups return null until it is assigned.
            this.currentDevices = null;
            this.lastSelectedApplication = null;
            // The handle must be allocated before the controller is created, because its IntPtr is
            // the context value passed in. GCHandle.FromIntPtr can turn that value back into this
            // instance.
            this.voidContextHandle = GCHandle.Alloc(this);
            // The controller receives the context and the addresses of DeviceFoundCallback and
            // RemotePairingRequestedCallback. Every forwarding method depends on the pointer
            // stored here.
            this.controller = Module1.APConnectionControllerCreate((void*) GCHandle.ToIntPtr(this.voidContextHandle), &DeviceFoundCallback, &RemotePairingRequestedCallback);
            this.adController = Module1.SQInAppAdControllerCreate();
        }
    }


    
}
