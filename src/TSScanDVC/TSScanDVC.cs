/*
 * Declares managed views of the Remote Desktop dynamic virtual channel COM interfaces, stdcall
 * delegates for crossing into native code, and kernel32 imports for loading a DLL at runtime.
 * Through these interfaces a plug-in gets a channel manager in Initialize and registers a listener
 * callback with CreateListener. It is told of each new channel by OnNewChannelConnection, then
 * exchanges bytes through Write and OnDataReceived until OnClose.
 */
using System;
using System.Runtime.InteropServices;
using BelreTo.Interface;
using DaldeRex;
using System.Windows.Forms;
using TwLanguage;

namespace TSScanDVC
{
    /// <summary>
    /// The GUID must equal the identifier native code queries for; on IUnknown interfaces the order
    /// of declared methods fixes the vtable slots, so DispId has no effect and members must not be
    /// reordered.
    /// </summary>
    [Guid("A1230203-d6a7-11d8-b9fd-000bdbd1f198")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWTSListenerCallback
    {
        /// <summary>
        /// Setting pbAccept to false refuses the channel; once it is accepted, ppCallback receives
        /// that channel's data and close notifications.
        /// </summary>
        [DispId(1)]
        void OnNewChannelConnection([In][MarshalAs(UnmanagedType.Interface)] IWTSVirtualChannel pChannel, [In][MarshalAs(UnmanagedType.BStr)] String upnPtr, [MarshalAs(UnmanagedType.Bool)] out bool pbAccept, [MarshalAs(UnmanagedType.Interface)] out IWTSVirtualChannelCallback ppCallback);
    }

    [Guid("A1230206-9a39-4d58-8674-cdb4dff4e73b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWTSListener
    {
        [DispId(1)]
        void GetConfiguration([Out, MarshalAs(UnmanagedType.Interface)] out IPropertyBag channelName);
    }


    [Guid("A1230207-d6a7-11d8-b9fd-000bdbd1f198")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWTSVirtualChannel
    {
        [DispId(1)]
        void Write([In] int cbSize, [In] IntPtr pBuffer, [In, MarshalAs(UnmanagedType.Interface)] Object pReserved);
        [DispId(2)]
        void Close();
    }

    [Guid("A1230205-d6a7-11d8-b9fd-000bdbd1f198")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWTSVirtualChannelManager
    {
        /// <summary>
        /// pszChannelName is a raw pointer, so the caller marshals the name to unmanaged memory
        /// itself.
        /// </summary>
        [DispId(1)]
        void CreateListener([In] IntPtr pszChannelName, [In] int uFlags, [In, MarshalAs(UnmanagedType.Interface)] IWTSListenerCallback pListenerCallback, [Out, MarshalAs(UnmanagedType.Interface)] out IWTSListener ppListener);
    }

    [Guid("A1230204-d6a7-11d8-b9fd-000bdbd1f198")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWTSVirtualChannelCallback
    {
        [DispId(1)]
        void OnDataReceived([In] int cbSize, [In] IntPtr pBuffer);
        [DispId(2)]
        void OnClose();
    }

    [Guid("A1230201-1439-4e62-a414-190d0ac3d40e")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWTSPlugin
    {
        [DispId(1)]
        void Initialize([In, MarshalAs(UnmanagedType.Interface)] IWTSVirtualChannelManager pChannelMgr);
        [DispId(2)]
        void Connected();
        [DispId(3)]
        void Disconnected([In] uint dwDisconnectCode);
        [DispId(4)]
        void Terminated();


    }



    [Guid("55272A00-42CB-11CE-8135-00AA004BB851")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyBag
    {
        /// <summary>
        /// Property names are raw pointers rather than marshaled strings, so callers allocate them.
        /// </summary>
        void Read([In] IntPtr propName, [Out] out object ptrVar, int errorLog);
        void Write([In] IntPtr propName, [In] ref object ptrVar);
    }

    /// <summary>
    /// StdCall function-pointer marshaling lets native code call these delegates; a delegate passed
    /// out must stay referenced, or the collector can reclaim it while native code still holds the
    /// pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void AsyncWriteCallback(Guid vcGuid, IntPtr value, int size);
    /// <summary>
    /// The native side takes its reply through returnBuffer and bufferSize.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void DVCDataReceived(int cbSize, IntPtr pBuffer, Guid channelGuid, ref IntPtr returnBuffer, ref int bufferSize);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void InitMethod(AsyncWriteCallback asynWriteCallback);

    internal static class NativeMethods
    {
        // Loads an unmanaged DLL into the application's virtual address space.
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);


        // Retrieves the address of an exported function or variable from the specified dynamic-link library (DLL).
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        // Frees the loaded dynamic-link library (DLL) module and, if necessary, decrements its reference count.
        [DllImport("kernel32.dll")]
        public static extern Boolean FreeLibrary(IntPtr hModule);
    }

}
