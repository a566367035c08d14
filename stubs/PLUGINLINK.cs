// Stand-in for the host's link structure: the function pointers of the native softphone
// that the parts call. The host fills it and hands its address to each part's Loader.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct PLUGINLINK
{
}
