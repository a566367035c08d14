/*
 * Converts a raw handle into a native plugin link pointer and keeps it in static state for later
 * use.
 */
using System;



public class Loader
{
    /// <summary>
    /// Stays null until mInitializePluginLink is called.
    /// </summary>
    public unsafe static PLUGINLINK* pLink;
    public unsafe static void mInitializePluginLink(IntPtr ipLink)
    {
        pLink = (PLUGINLINK*)ipLink.ToPointer();

    }

}
