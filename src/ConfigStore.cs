using Microsoft.Win32;
using System.Windows.Forms;

internal static class ConfigStore
{
    /// <summary>
    /// Sets or removes the program's entry under the current user's Run key, so that it starts
    /// with Windows or no longer does.
    /// </summary>
    public static void SetAutoStart(string name, bool enabled)
    {
        using (RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
        {
            if (enabled)
            {
                run.SetValue(name, "\"" + Application.ExecutablePath + "\"");
            }
            else
            {
                run.DeleteValue(name, false);
            }
        }
    }
}
