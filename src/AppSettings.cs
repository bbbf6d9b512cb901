/*
 * Holds the program's persisted options as static fields, loaded from and saved to an INI file
 * beside the executable through the Windows private-profile API. It also reads and writes a host
 * list, with encrypted passwords, in an XML file in the same folder. LoadSettings must run before
 * the getters return stored values; until then each field holds its type's default. Three page
 * parsers derived from HosterDownloadJob pull a download link out of fetched HTML, and one also
 * rewrites the request link itself. A static palette supplies shared colors, and SystemPower
 * enables the shutdown privilege on the current process token before asking Windows to shut down
 * or restart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using TinyDownloader.Data;

internal sealed class AppSettings
{
	/// <summary>
	/// Built from the executable's folder, so every setting is read from and written to the same
	/// file whatever the working directory is.
	/// </summary>
	private static string iniPath = Application.StartupPath + "/TinyDownloader.ini";

	/// <summary>
	/// Backing store for the Get/Set pairs below; LoadSettings fills these fields from the INI file
	/// and SaveSettings writes them back, so changes made through the setters persist only after
	/// SaveSettings runs.
	/// </summary>
	private static string downloadPath;
	private static int threadCount;
	private static int maxConnections;
	private static int retryCount;
	private static bool autoStart;
	private static bool minimizeToTray;
	private static int interval;
	private static bool showNotifications;
	private static bool playSound;
	private static bool checkUpdates;
	private static bool enableProxy;
	private static bool closeToTray;
	private static bool startMinimized;
	private static int bufferSize;
	private static int panelWidth;
	private static int pollInterval;
	private static int refreshDelay;
	private static int sortColumn;
	private static bool showHidden;
	private static bool autoHide;
	private static bool confirmExit;
	private static int layout;
	private static int defaultPriority;
	private static int concurrentLimit;
	private static int retries;
	private static string lastUrl;

	[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
	private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnedString, int size, string fileName);

	[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
	private static extern int WritePrivateProfileString(string section, string key, string value, string fileName);

	[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
	private static extern int GetPrivateProfileInt(string section, string key, int defaultValue, string fileName);

	/// <summary>
	/// Reads into a 10000-character buffer and keeps only as many characters as the API reports
	/// copying. When the API copies no characters, null comes back instead of defval, so callers
	/// must be ready for null.
	/// </summary>
	private static string GetStringOption(string section, string name, string defval)
	{
		string result = null;
		int num = 0;
		StringBuilder stringBuilder = new StringBuilder(10000);
		num = GetPrivateProfileString(section, name, defval, stringBuilder, stringBuilder.Capacity, AppSettings.iniPath);
		if (num > 0)
		{
			result = stringBuilder.ToString().Substring(0, num);
		}
		else
		{
			return null;
		}
		return result;
	}

	/// <summary>
	/// GetPrivateProfileInt returns defval when the key is missing, and the result is then clamped
	/// into minval..maxval. For example, with the range 1 to 30 a stored 45 becomes 30 and a stored
	/// 0 becomes 1; most callers pass the full int range, so for them nothing changes.
	/// </summary>
	private static int GetIntOption(string section, string name, int defval, int minval, int maxval)
	{
		int num = GetPrivateProfileInt(section, name, defval, AppSettings.iniPath);
		if (num < minval)
		{
			return minval;
		}
		if (num > maxval)
		{
			return maxval;
		}
		return num;
	}

	private static void SetStringOption(string section, string name, string value)
	{
		WritePrivateProfileString(section, name, value, AppSettings.iniPath);
	}

	/// <summary>
	/// Integers are stored as decimal text, which GetPrivateProfileInt parses back on load.
	/// </summary>
	private static void SetIntOption(string section, string name, int value)
	{
		AppSettings.SetStringOption(section, name, value.ToString());
	}

	/// <summary>
	/// Reads every option into the static fields. Each boolean is true only when the stored integer
	/// is exactly 1, so 2 or -1 load as false; every flag defaults to false except
	/// AlwaysQuickQuality, whose default of 1 makes ConfirmExit true when that key is absent.
	/// Fields pair with keys exactly as written here, and SaveSettings must use the same section
	/// and key for each field or values will not round-trip.
	/// </summary>
	public static void LoadSettings()
	{
		string stringOption = GetStringOption("General", "SaveDir", string.Empty);
		// A missing key yields null from GetStringOption, and Directory.Exists returns false for
		// null, so a missing entry and a folder that no longer exists both fall back to the user's
		// Personal folder.
		if (!Directory.Exists(stringOption))
		{
			AppSettings.SetDownloadPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
		}
		else
		{
			AppSettings.SetDownloadPath(stringOption);
		}
		AppSettings.SetThreadCount(GetIntOption("General", "RetryCount", 10, int.MinValue, 2147483647));
		// This is the only clamped value: anything outside 1 to 30 is pulled to the nearest bound,
		// and 8 is used when the key is missing.
		AppSettings.SetMaxConnections(GetIntOption("General", "RetryInterval", 8, 1, 30));
		AppSettings.SetRetryCount(GetIntOption("General", "RetryStyle", 0, int.MinValue, 2147483647));
		AppSettings.SetAutoStart(GetIntOption("MiscPage", "OpenFolderAfterDownload", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetMinimizeToTray(GetIntOption("MiscPage", "CloseUACIfClean", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetStartMinimized(GetIntOption("MainPage", "AlwaysContinue", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetCloseToTray(GetIntOption("MainPage", "AlwaysOverwrite", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetEnableProxy(GetIntOption("MainPage", "AlwaysAccept", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetCheckUpdates(GetIntOption("MainPage", "Notified", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetPlaySound(GetIntOption("MainPage", "PlaySound", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetShowNotifications(GetIntOption("MainPage", "ShowNotifications", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetBufferSize(GetIntOption("MainPage", "MaxAutoVideoHeight", 1200, int.MinValue, 2147483647));
		AppSettings.SetPanelWidth(GetIntOption("MainPage", "MaxRecommendedVideoHeight", 850, int.MinValue, 2147483647));
		AppSettings.SetPollInterval(GetIntOption("MainPage", "MaxHalfHourVideoHeight", 200, int.MinValue, 2147483647));
		AppSettings.SetRefreshDelay(GetIntOption("MainPage", "MaxSingleKbpsRequirement", 500, int.MinValue, 2147483647));
		AppSettings.SetShowHidden(GetIntOption("MiscPage", "ManualThreadCountMode", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetSortColumn(GetIntOption("MainPage", "DefaultMaxConnections", 1, int.MinValue, 2147483647));
		AppSettings.SetAutoHide(GetIntOption("MiscPage", "AutomaticThreadCountMode", 0, int.MinValue, 2147483647) == 1);
		AppSettings.SetConcurrentLimit(GetIntOption("MainPage", "DefaultThreadCount", 0, int.MinValue, 2147483647));
		AppSettings.SetDefaultPriority(GetIntOption("MainPage", "MMS_throttle", -1, int.MinValue, 2147483647));
		// The remainder keeps Layout in -2..2, because the C# remainder takes the sign of the
		// dividend; for example, a stored 5 loads as 2 and a stored -4 loads as -1.
		AppSettings.SetLayout(GetIntOption("MainPage", "CurrentThreadCountMode", 0, int.MinValue, 2147483647) % 3);
		// The same reduction with 6: a stored 14 loads as 2, keeping Interval in -5..5.
		AppSettings.SetInterval(GetIntOption("MiscPage", "MMS_batchSize", 0, int.MinValue, 2147483647) % 6);
		AppSettings.SetRetries(GetIntOption("MiscPage", "MMS_timeout", 0, int.MinValue, 2147483647));
		// LastUrl can become null here, because GetStringOption returns null when no characters
		// are copied.
		AppSettings.SetLastUrl(GetStringOption("MainPage", "LastKeyword", string.Empty));
		AppSettings.SetConfirmExit(GetIntOption("MainPage", "AlwaysQuickQuality", 1, int.MinValue, 2147483647) == 1);
	}

	/// <summary>
	/// Writes each field back under the key LoadSettings reads it from, with booleans as 1 or 0 so
	/// they load back unchanged. Layout and Interval are already reduced, so they reload as the
	/// same values. A null LastUrl deletes its key in the profile API, which loads back as null
	/// again.
	/// </summary>
	public static void SaveSettings()
	{
		SetStringOption("General", "SaveDir", GetDownloadPath());
		SetIntOption("General", "RetryCount", AppSettings.GetThreadCount());
		SetIntOption("General", "RetryInterval", AppSettings.GetMaxConnections());
		SetIntOption("General", "RetryStyle", AppSettings.GetRetryCount());
		SetIntOption("MiscPage", "OpenFolderAfterDownload", AppSettings.GetAutoStart() ? 1 : 0);
		SetIntOption("MiscPage", "CloseUACIfClean", AppSettings.GetMinimizeToTray() ? 1 : 0);
		SetIntOption("MainPage", "Notified", AppSettings.GetCheckUpdates() ? 1 : 0);
		SetIntOption("MainPage", "AlwaysContinue", AppSettings.GetStartMinimized() ? 1 : 0);
		SetIntOption("MainPage", "AlwaysAccept", AppSettings.GetEnableProxy() ? 1 : 0);
		SetIntOption("MainPage", "AlwaysOverwrite", AppSettings.GetCloseToTray() ? 1 : 0);
		SetIntOption("MainPage", "PlaySound", AppSettings.GetPlaySound() ? 1 : 0);
		SetIntOption("MainPage", "ShowNotifications", AppSettings.GetShowNotifications() ? 1 : 0);
		SetIntOption("MainPage", "MaxAutoVideoHeight", GetBufferSize());
		SetIntOption("MainPage", "MaxRecommendedVideoHeight", GetPanelWidth());
		SetIntOption("MainPage", "MaxHalfHourVideoHeight", GetPollInterval());
		SetIntOption("MainPage", "MaxSingleKbpsRequirement", GetRefreshDelay());
		SetIntOption("MainPage", "DefaultMaxConnections", GetSortColumn());
		SetIntOption("MiscPage", "ManualThreadCountMode", AppSettings.GetShowHidden() ? 1 : 0);
		SetIntOption("MiscPage", "AutomaticThreadCountMode", AppSettings.GetAutoHide() ? 1 : 0);
		SetIntOption("MainPage", "DefaultThreadCount", GetConcurrentLimit());
		SetIntOption("MainPage", "MMS_throttle", GetDefaultPriority());
		SetIntOption("MainPage", "CurrentThreadCountMode", GetLayout());
		SetIntOption("MiscPage", "MMS_batchSize", GetInterval());
		SetIntOption("MiscPage", "MMS_timeout", GetRetries());
		SetStringOption("MainPage", "LastKeyword", GetLastUrl());
		SetIntOption("MainPage", "AlwaysQuickQuality", AppSettings.GetConfirmExit() ? 1 : 0);
	}

	public static string GetDownloadPath()
	{
		return AppSettings.downloadPath;
	}

	public static void SetDownloadPath(string newValue)
	{
		AppSettings.downloadPath = newValue;
	}

	public static int GetThreadCount()
	{
		return AppSettings.threadCount;
	}

	public static void SetThreadCount(int newValue)
	{
		AppSettings.threadCount = newValue;
	}

	public static int GetMaxConnections()
	{
		return AppSettings.maxConnections;
	}

	public static void SetMaxConnections(int newValue)
	{
		AppSettings.maxConnections = newValue;
	}

	public static int GetRetryCount()
	{
		return AppSettings.retryCount;
	}

	public static void SetRetryCount(int newValue)
	{
		AppSettings.retryCount = newValue;
	}

	public static bool GetAutoStart()
	{
		return AppSettings.autoStart;
	}

	public static void SetAutoStart(bool newValue)
	{
		AppSettings.autoStart = newValue;
	}

	public static bool GetMinimizeToTray()
	{
		return AppSettings.minimizeToTray;
	}

	public static void SetMinimizeToTray(bool newValue)
	{
		AppSettings.minimizeToTray = newValue;
	}

	public static int GetInterval()
	{
		return AppSettings.interval;
	}

	public static void SetInterval(int newValue)
	{
		AppSettings.interval = newValue;
	}

	public static bool GetShowNotifications()
	{
		return AppSettings.showNotifications;
	}

	public static void SetShowNotifications(bool newValue)
	{
		AppSettings.showNotifications = newValue;
	}

	public static bool GetPlaySound()
	{
		return AppSettings.playSound;
	}

	public static void SetPlaySound(bool newValue)
	{
		AppSettings.playSound = newValue;
	}

	public static bool GetCheckUpdates()
	{
		return AppSettings.checkUpdates;
	}

	public static void SetCheckUpdates(bool newValue)
	{
		AppSettings.checkUpdates = newValue;
	}

	public static bool GetEnableProxy()
	{
		return AppSettings.enableProxy;
	}

	public static void SetEnableProxy(bool newValue)
	{
		AppSettings.enableProxy = newValue;
	}

	public static bool GetCloseToTray()
	{
		return AppSettings.closeToTray;
	}

	public static void SetCloseToTray(bool newValue)
	{
		AppSettings.closeToTray = newValue;
	}

	public static bool GetStartMinimized()
	{
		return AppSettings.startMinimized;
	}

	public static void SetStartMinimized(bool newValue)
	{
		AppSettings.startMinimized = newValue;
	}

	public static int GetBufferSize()
	{
		return AppSettings.bufferSize;
	}

	public static void SetBufferSize(int newValue)
	{
		AppSettings.bufferSize = newValue;
	}

	public static int GetPanelWidth()
	{
		return AppSettings.panelWidth;
	}

	public static void SetPanelWidth(int newValue)
	{
		AppSettings.panelWidth = newValue;
	}

	public static int GetPollInterval()
	{
		return AppSettings.pollInterval;
	}

	public static void SetPollInterval(int newValue)
	{
		AppSettings.pollInterval = newValue;
	}

	public static int GetRefreshDelay()
	{
		return AppSettings.refreshDelay;
	}

	public static void SetRefreshDelay(int newValue)
	{
		AppSettings.refreshDelay = newValue;
	}

	public static int GetSortColumn()
	{
		return AppSettings.sortColumn;
	}

	public static void SetSortColumn(int newValue)
	{
		AppSettings.sortColumn = newValue;
	}

	public static bool GetShowHidden()
	{
		return AppSettings.showHidden;
	}

	public static void SetShowHidden(bool newValue)
	{
		AppSettings.showHidden = newValue;
	}

	public static bool GetAutoHide()
	{
		return AppSettings.autoHide;
	}

	public static void SetAutoHide(bool newValue)
	{
		AppSettings.autoHide = newValue;
	}

	public static bool GetConfirmExit()
	{
		return AppSettings.confirmExit;
	}

	public static void SetConfirmExit(bool newValue)
	{
		AppSettings.confirmExit = newValue;
	}

	/// <summary>
	/// Encrypts each password in place before writing, so after the call the caller's HostData
	/// objects hold the encrypted form rather than plain text; call LoadHosts to get plain
	/// passwords back. A null list throws at the foreach before anything is written.
	/// </summary>
	public static void SaveHosts(List<HostData> fileHistory)
	{
		foreach (HostData item in fileHistory)
		{
			item.Password = PasswordCipher.EncryptString(item.Password);
		}
		string text = Application.StartupPath + "/FileHistory.xml";
		HostStore.WriteXML(text, fileHistory);
	}

	/// <summary>
	/// Reads the file anew on every call and decrypts each password, so callers see plain passwords
	/// as of the last SaveHosts.
	/// </summary>
	public static List<HostData> LoadHosts()
	{
		string text = Application.StartupPath + "/FileHistory.xml";
		List<HostData> list = HostStore.ReadXML<HostData>(text);
		foreach (HostData item in list)
		{
			item.Password = PasswordCipher.DecryptString(item.Password);
		}
		return list;
	}

	/// <summary>
	/// Reloads and decrypts the whole list on each call, then returns the first entry whose
	/// HostName equals host under ordinal, case-sensitive comparison, or null when none does.
	/// </summary>
	public static HostData FindHost(string host)
	{
		foreach (HostData item in LoadHosts())
		{
			if (item.HostName == host)
			{
				return item;
			}
		}
		return null;
	}

	public static int GetLayout()
	{
		return AppSettings.layout;
	}

	public static void SetLayout(int newValue)
	{
		AppSettings.layout = newValue;
	}

	public static int GetDefaultPriority()
	{
		return AppSettings.defaultPriority;
	}

	public static void SetDefaultPriority(int newValue)
	{
		AppSettings.defaultPriority = newValue;
	}

	public static int GetConcurrentLimit()
	{
		return AppSettings.concurrentLimit;
	}

	public static void SetConcurrentLimit(int newValue)
	{
		AppSettings.concurrentLimit = newValue;
	}

	public static int GetRetries()
	{
		return AppSettings.retries;
	}

	public static void SetRetries(int newValue)
	{
		AppSettings.retries = newValue;
	}

	public static string GetLastUrl()
	{
		return AppSettings.lastUrl;
	}

	public static void SetLastUrl(string newValue)
	{
		AppSettings.lastUrl = newValue;
	}
}
/// <summary>
/// One site-specific parser: GetHostName identifies the site, and ParseDownloadUrl picks the link
/// out of the page source.
/// </summary>
internal sealed class LinkParser : HosterDownloadJob
{
	public override string GetHostName()
	{
		return "CineHindi.io";
	}

	/// <summary>
	/// Decodes HTML entities first so that markers written as entities still match, then asks
	/// ExtractMatches for pieces keyed on the closing bracket and returns the first piece that
	/// contains either marker. No match, or any exception, yields an empty string, so callers test
	/// for empty rather than catching.
	/// </summary>
	public override string ParseDownloadUrl(string pageSource)
	{
		string result;
		try
		{
			string htmlDecode = HttpUtility.HtmlDecode(pageSource);
			List<string> list = this.ExtractMatches(htmlDecode, ">", false);
			foreach (string current in list)
			{
				if (current.Contains("#download\">") || current.Contains("HD\">"))
				{
					return current;
				}
			}
			result = string.Empty;
		}
		catch (Exception)
		{
			result = string.Empty;
		}
		return result;
	}
}
/// <summary>
/// Shared colors; the fields are static and not readonly, so an assignment anywhere changes the
/// color every later reader sees.
/// </summary>
internal static class Palette
{
	public static Color AccentBlue = Color.FromArgb(255, 107, 173, 246);

	public static Color AccentGreen = Color.FromArgb(255, 150, 200, 100);

	public static Color MutedGray = Color.Gray;

	/// <summary>
	/// The three-argument FromArgb gives an opaque color, matching the explicit alpha of 255 on the
	/// accents.
	/// </summary>
	public static Color ErrorRed = Color.FromArgb(164, 11, 11);
}
internal sealed class NameParser : HosterDownloadJob
{
	public override string GetHostName()
	{
		return "VidUpme.me";
	}

	/// <summary>
	/// Decodes HTML entities and then percent-encoding, so links escaped either way match;
	/// UrlDecode also turns '+' into a space. Takes the pieces ExtractMatches finds around the
	/// target="ifr" marker, strips the button-class fragment and surrounding whitespace from each,
	/// and returns the first. An empty match list makes list2[0] throw, and the catch turns that
	/// into an empty string.
	/// </summary>
	public override string ParseDownloadUrl(string pageSource)
	{
		string result;
		try
		{
			string htmlDecode = HttpUtility.HtmlDecode(pageSource);
			htmlDecode = HttpUtility.UrlDecode(htmlDecode);
			List<string> list = this.ExtractMatches(htmlDecode, "target=\"ifr\"", false);
			List<string> list2 = new List<string>();
			foreach (string current in list)
			{
				list2.Add(current.Replace("\"btn btn-agree\">", string.Empty).Trim());
			}
			result = list2[0];
		}
		catch (Exception)
		{
			result = string.Empty;
		}
		return result;
	}
}
internal sealed class SizeParser : HosterDownloadJob
{
	public override string GetHostName()
	{
		return "xsharez";
	}

	/// <summary>
	/// Turns a page link into a direct file URL: the fixed site prefix is removed, and the
	/// remainder must parse as a whole number. For example, a link ending in 12345 sets the partial
	/// referer to "12345k/" and returns the file URL for id 12345. If the remainder is not a plain
	/// number, such as a value with an extra path segment, a query string or one beyond long's
	/// range, the catch falls back to the base class's request URL.
	/// </summary>
	protected override string BuildRequestUrl(string link)
	{
		string result;
		try
		{
			string text = link.Replace("https://xsharez.com/", string.Empty);
			long id = long.Parse(text);
			// Built from id.ToString(), so leading zeros in the link are dropped: a link ending in
			// 007 gives "7k/" and a file URL for id 7.
			GetItem().SetPartialRefererUri(id.ToString() + "k/");
			result = "https://srv4.xsharez.com/dl/file/" + id.ToString() + "/video.mp4";
		}
		catch
		{
			return base.BuildRequestUrl(link);
		}
		return result;
	}

	/// <summary>
	/// Cuts everything before the download variable's assignment and returns the first piece
	/// ExtractMatches yields for the single-quote argument. Nothing here catches. A page without
	/// the marker makes IndexOf return -1 and Remove throw ArgumentOutOfRangeException, and an
	/// empty match list makes list[0] throw. Both exceptions reach the caller, unlike the other
	/// parsers, which return an empty string.
	/// </summary>
	public override string ParseDownloadUrl(string pageSource)
	{
		pageSource = pageSource.Remove(0, pageSource.IndexOf("var download = "));
		List<string> list = this.ExtractMatches(pageSource, "'", false);
		return list[0];
	}
}
/// <summary>
/// Ends the Windows session from this process. The shutdown privilege must be enabled on the
/// process token before the request, and ExitWindows does that on every call.
/// </summary>
internal static class SystemPower
{
	/// <summary>
	/// Pack = 1 lays out a 4-byte count, an 8-byte LUID and a 4-byte attribute word back to back in
	/// 16 bytes, a one-entry privilege list passed by reference to AdjustTokenPrivileges.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct TokenPrivileges
	{
		public int PrivilegeCount;

		public long Luid;

		public int Attributes;
	}

	[DllImport("kernel32.dll", ExactSpelling = true)]
	private static extern IntPtr GetCurrentProcess();

	[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
	private static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, ref IntPtr tokenHandle);

	[DllImport("advapi32.dll", SetLastError = true)]
	private static extern bool LookupPrivilegeValue(string systemName, string name, ref long luid);

	[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
	private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokenPrivileges newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

	[DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
	private static extern bool ExitWindowsEx(int flags, int reason);

	/// <summary>
	/// Shutdown and Reboot differ only in the flag value passed through to ExitWindowsEx.
	/// </summary>
	public static void Shutdown()
	{
		ExitWindows(1);
	}

	public static void Reboot()
	{
		ExitWindows(2);
	}

	/// <summary>
	/// The steps must run in this order: open the token, look up the shutdown privilege's LUID into
	/// the struct, enable it with AdjustTokenPrivileges, and only then call ExitWindowsEx. No
	/// call's result is used, so ExitWindowsEx runs whether or not the earlier steps succeeded.
	/// </summary>
	private static void ExitWindows(int nType)
	{
		TokenPrivileges privileges = default(TokenPrivileges);
		IntPtr process = SystemPower.GetCurrentProcess();
		IntPtr token = IntPtr.Zero;
		SystemPower.OpenProcessToken(process, 40, ref token);
		privileges.PrivilegeCount = 1;
		// Zeroed before the lookup, which writes the real LUID into this field by reference.
		privileges.Luid = 0L;
		privileges.Attributes = 2;
		SystemPower.LookupPrivilegeValue(null, "SeShutdownPrivilege", ref privileges.Luid);
		// A buffer length of 0 with null previous-state pointers asks for no copy of the old
		// privilege state, so nothing is kept for restoring it afterwards.
		SystemPower.AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero);
		SystemPower.ExitWindowsEx(nType, 0);
	}
}
