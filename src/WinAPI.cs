/*
 * Declares value types for native calls: a list item record and the Win32 LVGROUP structure that
 * describes list-view groups.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;

public partial struct NativeListItem
{
	public NativeListItem.NativeHeader Header;
	public int Mask;
	/// <summary>
	/// LPTStr marshals the text as a pointer to a platform-dependent string, which is Unicode on
	/// current Windows.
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
/// LVGROUP, in sequential layout with Unicode strings; the field order and types define the native
/// structure and must not change.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct ListViewGroupInfo
{
	/// <summary>
	/// Must be set to Marshal.SizeOf of this struct before use, since Win32 reads it to tell which
	/// version of the structure it was given.
	/// </summary>
	public int Size;
	public ListViewGroupMask Mask;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string Header;
	public int HeaderLength;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string Footer;
	public int FooterLength;
	public int GroupId;
	public int StateMask;
	/// <summary>
	/// Only the bits that are also set in StateMask are applied or reported.
	/// </summary>
	public ListViewGroupState State;
	public uint Align;
	public IntPtr Subtitle;
	public uint SubtitleLength;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string Task;
	public uint TaskLength;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string DescriptionTop;
	public uint DescriptionTopLength;
	[MarshalAs(UnmanagedType.LPWStr)]
	public string DescriptionBottom;
	public uint DescriptionBottomLength;
	public int TitleImage;
	public int ExtendedImage;
	public int FirstItem;
	public IntPtr ItemCount;
	public IntPtr SubsetTitle;
	public IntPtr SubsetTitleLength;
}
