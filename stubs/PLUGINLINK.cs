// Stand-in for the host's link structure: the function pointers of the native softphone
// that the parts call. The host fills it and hands its address to each part's Loader.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct PLUGINLINK
{
	/// <summary>Whether the host offers a service (a feature such as "Call", "VideoCall", "SMS", "Chat"): non-zero when it does.</summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public delegate int ServiceExistsFunc(string service);

	/// <summary>Asks the host for a service; wParam points at the UTF-16 number it concerns.</summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	public delegate int CallServiceFunc(string service, IntPtr wParam, IntPtr lParam);

	public IntPtr ServiceExists;
	public IntPtr CallService;
}
