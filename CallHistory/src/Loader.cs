using System;
using System.Windows.Forms;

/// <summary>
/// Holds the unmanaged plugin link handed over by the host; needs compiling with unsafe code
/// enabled.
/// </summary>
public unsafe class Loader
{
    public static PLUGINLINK* pLink = null;//The exported plugin link data.

    //--------------------------------------------------------------
    // Method:mInitializePluginLink
    // Purpose:    To intialize the plugin with plugin link. 
    //--------------------------------------------------------------
    public static void mInitializePluginLink(IntPtr ipLink)
    {
        // Only reinterprets the host's pointer; the memory stays owned by the host and must
        // outlive every use of pLink.
        pLink = (PLUGINLINK*)ipLink.ToPointer();
    }
}
