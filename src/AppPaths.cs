using System.Windows.Forms;

internal static class AppPaths
{
    /// <summary>
    /// The program's name.
    /// </summary>
    public static string pn()
    {
        return Application.ProductName;
    }
}
