using System;
using System.Windows.Forms;

static class Program
{
    /// <summary>
    /// Started with one argument, the program only checks for updates: UpdateForm ends its whole
    /// process when it is done, so it runs in a process of its own.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        if (args.Length == 1)
        {
            Application.Run(new UpdateForm());
            return;
        }
        AppSettings.LoadSettings();
        Application.Run(new MainForm());
    }
}
