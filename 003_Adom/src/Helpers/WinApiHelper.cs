/*
 * Logs off, shuts down or restarts Windows through Win32 calls. ExitWindows first enables the
 * shutdown privilege on the current process token, then calls ExitWindowsEx with the chosen
 * action.
 */
using System;
using System.Runtime.InteropServices;

using Telsavex.ADOM.Common.Communication.CommonTypes;

namespace Telsavex.ADOM.Common.Helpers
{
	public class WinApiHelper
	{
		// Define all WIN32 API constants here.
		internal const int SE_PRIVILEGE_ENABLED = 0x00000002;
		internal const int TOKEN_QUERY = 0x00000008;
		internal const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
		internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

		// Define all the structures required to passed into WIN32 APIs
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TokPriv1Luid
		{
			/// <summary>
			/// Pack = 1 lays Count, Luid and Attr out back to back as a privilege list with exactly
			/// one entry, which is what AdjustTokenPrivileges reads.
			/// </summary>
			public int Count;
			public long Luid;
			public int Attr;
		}

		// define all WIN32 APIs required to enable/disable shut down permissions
		[DllImport("kernel32.dll", ExactSpelling = true)]
		internal static extern IntPtr GetCurrentProcess();

		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);

		[DllImport("advapi32.dll", SetLastError = true)]
		internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);

		[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);

		[DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
		internal static extern bool ExitWindowsEx(int flg, int rea);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr handle);

		Credentials credentials;

		public WinApiHelper(Credentials credentials)
		{
			this.credentials = credentials;
		}

		/// <summary>
		/// The order matters: open the token with adjust and query rights, look up the shutdown
		/// privilege's LUID, enable it, close the token, then request the exit. Only the result of
		/// the final ExitWindowsEx call is returned.
		/// </summary>
		public static bool ExitWindows(WindowsExitAction action)
		{
			bool ok;
			TokPriv1Luid tokp;
			IntPtr hproc = GetCurrentProcess();
			IntPtr htok = IntPtr.Zero;
			ok = OpenProcessToken(hproc, (TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY), ref htok);

			tokp.Count = 1;
			tokp.Luid = 0;
			tokp.Attr = SE_PRIVILEGE_ENABLED;

			ok = LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tokp.Luid);
			ok = AdjustTokenPrivileges(htok, false, ref tokp, 0, IntPtr.Zero, IntPtr.Zero);
			CloseHandle(htok);

			// The action's numeric value is passed as the flags and the reason code is 0.
			ok = ExitWindowsEx((int)action, 0);
			return ok;
		}

		/// <summary>
		/// this is a wrapper around the following 
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/aa376868(v=vs.85).aspx
		/// </summary>
		public enum WindowsExitAction
		{
			/// <summary>
			/// Values are bit flags, so a combination such as shutdown plus force can be passed as
			/// (WindowsExitAction)5.
			/// </summary>
			EWX_LOGOFF = 0x00000000,
			EWX_SHUTDOWN = 0x00000001,
			EWX_REBOOT = 0x00000002,
			EWX_FORCE = 0x00000004,
			EWX_POWEROFF = 0x00000008,
			EWX_FORCEIFHUNG = 0x00000010,
		}
	}
}
