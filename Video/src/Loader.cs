/*
 * Holds the plugin link pointer that the host passes in as an IntPtr.
 */
using System;
using VippieCommon;


public class Loader
{
    //Link to Main
    unsafe static public PLUGINLINK* pLink = null;
    unsafe static public void mInitializePluginLink(IntPtr ipLink)
    {
        pLink = (PLUGINLINK*)ipLink.ToPointer();
    }
}
