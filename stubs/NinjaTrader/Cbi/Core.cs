// Stand-in for NinjaTrader 7 (the host is not available here): the folders of this installation.
using System;
using System.IO;

namespace NinjaTrader.Cbi
{
	public static class Core
	{
		/// <summary>NT7_INSTALLDIR, else the program's folder. Its "sounds" folder is created when missing.</summary>
		public static string InstallDir
		{
			get
			{
				string dir = setting("NT7_INSTALLDIR", AppDomain.CurrentDomain.BaseDirectory);
				Directory.CreateDirectory(Path.Combine(dir, "sounds"));
				return dir;
			}
		}

		/// <summary>NT7_USERDATADIR, else "UserData" in the program's folder.</summary>
		public static string UserDataDir
		{
			get { return setting("NT7_USERDATADIR", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserData")); }
		}

		static string setting(string variable, string defaultValue)
		{
			string value = Environment.GetEnvironmentVariable(variable);
			return string.IsNullOrEmpty(value) ? defaultValue : value;
		}
	}
}
