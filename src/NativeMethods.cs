using System;
using System.Runtime.InteropServices;

internal static class NativeMethods
{
	/// <summary>
	/// Handles are passed as IntPtr, so they keep their full width on 64-bit processes.
	/// </summary>
	[DllImport("User32.dll", EntryPoint = "SetClipboardViewer")]
	public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

	[DllImport("User32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
	public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
}
