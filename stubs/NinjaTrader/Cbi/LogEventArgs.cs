// Stand-in for NinjaTrader 7 (the host is not available here): the host's log (Control Center "Log" tab),
// written to <UserDataDir>/log/log.txt and to the standard error stream.
using System;
using System.IO;

namespace NinjaTrader.Cbi
{
	public class LogEventArgs : EventArgs
	{
		static readonly object logLock = new object();
		readonly string message;
		readonly LogLevel logLevel;
		readonly DateTime time;

		public LogEventArgs(string message, LogLevel logLevel)
		{
			this.message = message;
			this.logLevel = logLevel;
			time = DateTime.Now;
		}

		public static void ProcessEventArgs(LogEventArgs e)
		{
			string line = e.time.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\t" + e.logLevel + "\t" + e.message;
			lock (logLock)
			{
				string dir = Path.Combine(Core.UserDataDir, "log");
				Directory.CreateDirectory(dir);
				File.AppendAllText(Path.Combine(dir, "log.txt"), line + Environment.NewLine);
				Console.Error.WriteLine(line);
			}
		}
	}
}
