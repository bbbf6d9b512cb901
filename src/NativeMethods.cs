using System;
using System.Runtime.InteropServices;

internal static class NativeMethods
{
	/// <summary>
	/// Handles are passed as int, so they are truncated on 64-bit processes.
	/// </summary>
	[DllImport("User32.dll", EntryPoint = "SetClipboardViewer")]
	public static extern int SetClipboardViewer(int hWndNewViewer);

	[DllImport("User32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
	public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
}
