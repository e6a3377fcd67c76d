/*
 * Declares the Win32 mouse_event call and its button flags, so code can synthesize mouse button
 * presses. A full click takes a DOWN flag followed by the matching UP flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Com.AuctionDashboard {
	internal static class UnsafeNativeMethods {

		internal const uint MOUSEEVENTF_LEFTDOWN   = 0x0002;
		internal const uint MOUSEEVENTF_LEFTUP     = 0x0004;
		internal const uint MOUSEEVENTF_RIGHTDOWN  = 0x0008;
		internal const uint MOUSEEVENTF_RIGHTUP    = 0x0010;
		internal const uint MOUSEEVENTF_MIDDLEDOWN = 0x0020;
		internal const uint MOUSEEVENTF_MIDDLEUP   = 0x0040;

		[DllImport("user32.dll")]
		internal static extern void mouse_event(uint dwFlags, int dx, int dy, int dwData, IntPtr dwExtraInfo);
	}
}
