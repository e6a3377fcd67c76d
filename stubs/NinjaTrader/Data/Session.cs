// Stand-in for NinjaTrader 7 (the host is not available here): a session template, one session per trading day
// (Monday to Friday) from begin to end time; a session whose end time is not after its begin time starts the day before.
// A session covers the times after its begin up to and including its end.
using System;

namespace NinjaTrader.Data
{
	public class Session
	{
		readonly TimeSpan beginTime;
		readonly TimeSpan endTime;
		readonly TimeSpan length;

		public Session(TimeSpan beginTime, TimeSpan endTime)
		{
			this.beginTime = beginTime;
			this.endTime = endTime;
			length = endTime > beginTime ? endTime - beginTime : endTime - beginTime + TimeSpan.FromDays(1);
		}

		/// <summary>Time of the latest data the owning Bars received.</summary>
		internal DateTime CurrentTime { get; set; }

		/// <summary>End of the session of the latest data (or of the next session while in a session break).</summary>
		public DateTime NextEndTime
		{
			get
			{
				DateTime begin, end;
				GetNextBeginEnd(CurrentTime, out begin, out end);
				return end;
			}
		}

		/// <summary>The session containing time, else the next one.</summary>
		public void GetNextBeginEnd(DateTime time, out DateTime sessionBegin, out DateTime sessionEnd)
		{
			for (DateTime day = time.Date; ; day = day.AddDays(1))
			{
				if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday)
				{
					continue;
				}
				sessionEnd = day + endTime;
				if (sessionEnd >= time)
				{
					sessionBegin = sessionEnd - length;
					return;
				}
			}
		}

		public Session Clone()
		{
			Session clone = new Session(beginTime, endTime);
			clone.CurrentTime = CurrentTime;
			return clone;
		}

		public override string ToString()
		{
			return "Session[" + beginTime + "-" + endTime + " Mon-Fri]";
		}
	}
}
