// Stand-in for the Win32 window calls (user32) that the parts make through Module1:
// each call is done on the Windows Forms control whose handle it gets.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace _win32
{
	/// <summary>The opaque window handle type; a pointer to it is a control's Handle.</summary>
	public struct HWND__
	{
	}
}

public static unsafe class Module1
{
	private const int SWP_NOZORDER = 0x0004;
	private const int SWP_SHOWWINDOW = 0x0040;
	private const int SWP_HIDEWINDOW = 0x0080;

	private static Control FromHandle(void* hwnd)
	{
		return hwnd == null ? null : Control.FromHandle(new IntPtr(hwnd));
	}

	public static int SetParent(_win32.HWND__* child, int parent)
	{
		return SetParent(FromHandle(child), FromHandle((void*)parent));
	}

	public static int SetParent(int child, _win32.HWND__* parent)
	{
		return SetParent(FromHandle((void*)child), FromHandle(parent));
	}

	private static int SetParent(Control child, Control parent)
	{
		if (child == null)
			return 0;
		Control old = child.Parent;
		child.Parent = parent;
		child.BringToFront();
		return old == null ? 0 : old.Handle.ToInt32();
	}

	public static int SetWindowPos(_win32.HWND__* hwnd, int insertAfter, int x, int y, int cx, int cy, int flags)
	{
		Control c = FromHandle(hwnd);
		if (c == null)
			return 0;
		c.SetBounds(x, y, cx, cy);
		if ((flags & SWP_NOZORDER) == 0)
			c.BringToFront();
		if ((flags & SWP_SHOWWINDOW) != 0)
			c.Visible = true;
		if ((flags & SWP_HIDEWINDOW) != 0)
			c.Visible = false;
		return 1;
	}

	private struct Deferred
	{
		public IntPtr hwnd;
		public int insertAfter, x, y, cx, cy, flags;
	}

	/// <summary>Opens a batch of moves, applied together by EndDeferWindowPos.</summary>
	public static void* BeginDeferWindowPos(int count)
	{
		return GCHandle.ToIntPtr(GCHandle.Alloc(new List<Deferred>(count))).ToPointer();
	}

	public static void* DeferWindowPos(void* hdwp, _win32.HWND__* hwnd, int insertAfter, int x, int y, int cx, int cy, int flags)
	{
		List<Deferred> batch = (List<Deferred>)GCHandle.FromIntPtr(new IntPtr(hdwp)).Target;
		batch.Add(new Deferred { hwnd = new IntPtr(hwnd), insertAfter = insertAfter, x = x, y = y, cx = cx, cy = cy, flags = flags });
		return hdwp;
	}

	public static int EndDeferWindowPos(void* hdwp)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(hdwp));
		foreach (Deferred d in (List<Deferred>)handle.Target)
			SetWindowPos((_win32.HWND__*)d.hwnd.ToPointer(), d.insertAfter, d.x, d.y, d.cx, d.cy, d.flags);
		handle.Free();
		return 1;
	}
}
