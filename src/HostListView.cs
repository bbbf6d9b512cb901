using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// A ListView whose groups can take states that Windows Forms does not offer, such as collapsible.
/// </summary>
internal sealed class HostListView : ListView
{
    private const int LVM_SETGROUPINFO = 0x1000 + 147;

    /// <summary>
    /// Sets the state of one group through LVM_SETGROUPINFO, which takes the group's id.
    /// </summary>
    public void SetGroupState(ListViewGroup group, ListViewGroupState state)
    {
        // Windows Forms keeps the id of a group internal.
        int id = (int)typeof(ListViewGroup).GetProperty("ID", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(group, null);
        ListViewGroupInfo info = new ListViewGroupInfo();
        info.Size = Marshal.SizeOf(typeof(ListViewGroupInfo));
        info.Mask = ListViewGroupMask.State;
        info.StateMask = (int)state;
        info.State = state;
        IntPtr buffer = Marshal.AllocHGlobal(info.Size);
        try
        {
            Marshal.StructureToPtr(info, buffer, false);
            NativeMethods.SendMessage(this.Handle, LVM_SETGROUPINFO, (IntPtr)id, buffer);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }
}

/// <summary>
/// The group state flags of LVGROUP (LVGS_*).
/// </summary>
[Flags]
public enum ListViewGroupState
{
    Collapsible = 0x8
}

/// <summary>
/// The mask flags of LVGROUP (LVGF_*), which say what fields are set.
/// </summary>
[Flags]
public enum ListViewGroupMask
{
    State = 0x4
}
