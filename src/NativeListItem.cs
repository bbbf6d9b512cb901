using System;

public partial struct NativeListItem
{
	/// <summary>
	/// NMHDR: the window and control that sent a notification, and its code.
	/// </summary>
	public struct NativeHeader
	{
		public IntPtr Window;
		public IntPtr Id;
		public int Code;
	}

	/// <summary>
	/// RECT.
	/// </summary>
	public struct NativeBounds
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
	}
}
