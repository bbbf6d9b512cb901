using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;

public partial struct NativeListItem
{
	/// <summary>
	/// Fields are marshalled in declaration order; reordering them changes the native layout.
	/// </summary>
	public NativeListItem.NativeHeader Header;
	public int Mask;
	/// <summary>
	/// LPTStr follows the platform character set, Unicode on current Windows.
	/// </summary>
	[MarshalAs(UnmanagedType.LPTStr)]
	public string Text;
	public IntPtr Image;
	public int State;
	public NativeListItem.NativeBounds Bounds;
	public IntPtr Param;
	public int Order;
	public int Level;
	public uint Flags;
	public IntPtr Handle;
	public uint Count;
}

/// <summary>
/// Sequential layout with Unicode strings; the field order and types define the native structure
/// and must not change.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct NativeWideInfo
{
	/// <summary>
	/// Set to the marshalled size of this struct before passing it to native code.
	/// </summary>
	public int Size;
	public NativeTimestamp Timestamp;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string Name;
	public int Attributes;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string Caption;
	public int Width;
	public int Height;
	public int Depth;
	public ListLayout Flags;
	public uint Mode;
	public IntPtr Handle;
	public uint Count;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string Label;
	public uint Offset;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string Tag;
	public uint Limit;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string Comment;
	public uint Extra;
	public int X;
	public int Y;
	public int Z;
	public IntPtr Parent;
	public IntPtr Context;
	public IntPtr Cookie;
}
