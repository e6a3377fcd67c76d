using System;
using System.Linq;
using NinjaTrader.Data;

// This file holds session related utility methods for Auction Dashboard.

namespace Com.CalriNo.MarketData {
    internal static class SessionLengthUtil {

        // This takes Bars (with Period and Session defined) and returns the most natural SessionLength for the Period.

        internal static SessionLength GetSessionLengthFor(Bars bars) {
            PeriodType pt;
            int pv;
            // These three types take their period from BasePeriodType and BasePeriodValue instead
            // of Id and Value.
            if (bars.Period.Id == PeriodType.Renko || bars.Period.Id == PeriodType.Final0 || bars.Period.Id == PeriodType.LineBreak) {
                pt = bars.Period.BasePeriodType;
                pv = bars.Period.BasePeriodValue;
            } else {
                pt = bars.Period.Id;
                pv = bars.Period.Value;
            }
            switch (pt) {
                case PeriodType.Second:
                    // 86400 seconds is one day, and 28 * 13 days (364) is the last bound, so a
                    // 364-day period already maps to Year.
                    if (pv < 60 * 60 * 24) {
                        return SessionLength.Session;
                    } else if (pv < 60 * 60 * 24 * 7) {
                        return SessionLength.Week;
                    } else if (pv < 60 * 60 * 24 * 28) {
                        return SessionLength.Month;
                    } else if (pv < 60 * 60 * 24 * 28 * 13) {
                        return SessionLength.Quarter;
                    }
                    return SessionLength.Year;
                case PeriodType.Minute:
                    // Same thresholds in minutes: under 1440 gives Session, and exactly 1440 gives
                    // Week.
                    if (pv < 60 * 24) {
                        return SessionLength.Session;
                    } else if (pv < 60 * 24 * 7) {
                        return SessionLength.Week;
                    } else if (pv < 60 * 24 * 28) {
                        return SessionLength.Month;
                    } else if (pv < 60 * 24 * 28 * 13) {
                        return SessionLength.Quarter;
                    }
                    return SessionLength.Year;
                case PeriodType.Day:
                    return SessionLength.Week;
                case PeriodType.Week:
                    return SessionLength.Month;
                case PeriodType.Month:
                    return SessionLength.Quarter;
                case PeriodType.Year:
                    return SessionLength.Year;
                // Any other period type falls back to Session.
                default:
                    return SessionLength.Session;
            }
        }

        // This returns the natural start time of the day (or session if SessionLength.Session) containing barId.
        // Note: If time falls exactly on the start of a session, then the prior session begin time will be returned.
        // The objective is to get the session begin time that includes the specified time or is that time.

        internal static DateTime GetSessionBegin(Bars bars, SessionLength sessionLength, int barId) {
            // One tick earlier places a bar stamped exactly on a boundary in the session ending
            // there.
            DateTime res = GetSessionBegin(bars, sessionLength, bars.GetTime(barId).AddTicks(-1));
            // A begin at or after the bar time lies ahead of the bar, so step back one session.
            if (res.CompareTo(bars.GetTime(barId)) >= 0) {
                return getPriorSessionBegin(bars, sessionLength, res);
            }
            return res;
        }

        internal static DateTime GetSessionBegin(Bars bars, SessionLength sessionLength, DateTime time) {
            DateTime sessionBegin, sessionEnd;
            if (sessionLength == SessionLength.Session) {
                bars.Session.GetNextBeginEnd(time, out sessionBegin, out sessionEnd);
                return sessionBegin;
            }
            // Non-Session lengths work on calendar days. Time moves to the day's last tick, then
            // back to the period's first day, and keeps that last-tick time of day.
            time = time.Date.AddDays(1).AddTicks(-1); // End of current day.
            if (sessionLength == SessionLength.Week) {
                // Weeks start on Sunday (DayOfWeek 0), so this takes at most six steps.
                for (; time.DayOfWeek != 0; time = time.AddDays(-1)) { }; // Count days back to start of week (Sunday).
            } else if (sessionLength == SessionLength.Month) {
                time = time.AddDays(-(time.Day - 1));
            } else if (sessionLength == SessionLength.Quarter) {
                // Note: The quarter start is NAMED.
                time = time.AddDays(-(time.Day - 1));
                // Runs at most twice, stopping at January, April, July or October.
                while (true) {
                    if (time.Month == 1 || time.Month == 4 || time.Month == 7 || time.Month == 10) {
                        break;
                    }
                    time = time.AddMonths(-1);
                }
            } else if (sessionLength == SessionLength.Year) {
                time = time.AddDays(-(time.DayOfYear - 1));
            } else {
                throw new InvalidOperationException("SessionLengthUtil.GetSessionBegin: Got unknown SessionLength: " + sessionLength);
            }
            // The period begin is the session begin reported from the last tick of the period's
            // first day.
            bars.Session.GetNextBeginEnd(time, out sessionBegin, out sessionEnd);
            return sessionBegin;
        }

        // This returns the barId of the first bar in the day (or session if SessionLength.Session) containing barId.
        // Note: Returns the same barId if it is the first bar in the session.

        internal static int GetFirstBarOfSession(Bars bars, SessionLength sessionLength, int barId) {
            // Looking one tick past the begin matches the minus-one-tick rule that gives a
            // boundary-stamped bar to the session it ends.
            return bars.GetBar(GetSessionBegin(bars, sessionLength, barId).AddTicks(1));
        }

        internal static int GetFirstBarOfSession(Bars bars, SessionLength sessionLength, DateTime time) {
            return bars.GetBar(GetSessionBegin(bars, sessionLength, time).AddTicks(1));
        }

        // This computes the start of the next day (or session) when time is during a session.
        // If time is during a session break this will just return the start of that session.

        internal static DateTime FindNextSessionBegin(Bars bars, SessionLength sessionLength, DateTime time) {
            // The tick after the end belongs to the next period, so its begin is the next begin.
            return GetSessionBegin(bars, sessionLength, GetSessionEnd(bars, sessionLength, time).AddTicks(1));
        }

        // This returns the session begin of the prior day (or session if SessionLength.Session), relative to sessionBegin.

        private static DateTime getPriorSessionBegin(Bars bars, SessionLength sessionLength, DateTime sessionBegin) {
            double jump;
            DateTime res;
            if (sessionLength == SessionLength.Session) {
                // Steps back 45, 90, 135 minutes and so on until a begin strictly earlier than
                // sessionBegin appears. The loop ends only if such a begin exists.
                jump = -45; // This is longer than any known session break, but could be quite wrong!
                res = GetSessionBegin(bars, sessionLength, sessionBegin.AddMinutes(jump)); // Aims just before prior session.
                while (res.CompareTo(sessionBegin) >= 0) {
                    jump -= 45;
                    res = GetSessionBegin(bars, sessionLength, sessionBegin.AddMinutes(jump));
                }
                return res;
            }
            if (sessionLength == SessionLength.Week) {
                // From a period's first day each jump lands in the prior period. One day back from
                // the 1st is the previous month, or the last month of the previous quarter.
                jump = -7; // days
            } else if (sessionLength == SessionLength.Month) {
                jump = -1; // days
            } else if (sessionLength == SessionLength.Quarter) {
                jump = -1; // days
            } else {
                jump = -365; // days
            }
            double jumpBase = jump;
            res = GetSessionBegin(bars, sessionLength, sessionBegin.AddDays(jump)); // Aims just before prior session.
            // If the lookup still lands at or after sessionBegin, widen by the same step, e.g. -7,
            // -14, -21 days for weeks.
            while (res.CompareTo(sessionBegin) >= 0) {
                jump += jumpBase;
                res = GetSessionBegin(bars, sessionLength, sessionBegin.AddDays(jump));
            }
            return res;
        }

        // This returns the natural end time of the day (or session if SessionLength.Session) containing barId.
        // Note: If time falls exactly on the end of a session, then the next session end will be returned.
        // The purpose of this is so GetSessionBegin(GetSessionEnd(t)) = GetSessionBegin(t).

        internal static DateTime GetSessionEnd(Bars bars, SessionLength sessionLength, int barId) {
            DateTime priorBegin = GetSessionBegin(bars, sessionLength, bars.GetTime(barId).AddTicks(-1));
            // Same boundary rule as GetSessionBegin(barId): a begin at or after the bar time means
            // the bar belongs to the prior session, so take that session's end.
            if (priorBegin.CompareTo(bars.GetTime(barId)) >= 0) {
                return GetSessionEnd(bars, sessionLength, getPriorSessionBegin(bars, sessionLength, priorBegin));
            }
            return GetSessionEnd(bars, sessionLength, bars.GetTime(barId).AddTicks(-1));
        }

        // This returns the end time of the day (or session if SessionLength.Session) containing a time.

        internal static DateTime GetSessionEnd(Bars bars, SessionLength sessionLength, DateTime time) {
            DateTime sessionBegin, sessionEnd;
            if (sessionLength == SessionLength.Session) {
                bars.Session.GetNextBeginEnd(time, out sessionBegin, out sessionEnd);
                return sessionEnd;
            }
            // Time moves to the last tick of the next period's first day, and the loop below walks
            // back from there.
            time = time.Date.AddDays(1).AddTicks(-1); // End of current day.
            if (sessionLength == SessionLength.Week) {
                for (; time.DayOfWeek != 0; time = time.AddDays(-1)) { }; // Count days back to end of week (Sunday).
                // Sunday of the current week plus seven days is the first day of the next week.
                time = time.AddDays(7); // Sunday of next week.
            } else if (sessionLength == SessionLength.Month) {
                // Day is set to 1 before AddMonths, so no month-end clamping can occur.
                time = time.AddDays(-(time.Day - 1)).AddMonths(1); // First day of next month.
            } else if (sessionLength == SessionLength.Quarter) {
                // Note: The quarter start is NAMED, not the calendar quarter.
                time = time.AddDays(-(time.Day - 1));
                while (true) {
                    if (time.Month == 1 || time.Month == 4 || time.Month == 7 || time.Month == 10) {
                        break;
                    }
                    time = time.AddMonths(-1);
                }
                time = time.AddMonths(3); // First day of next quarter.
            } else if (sessionLength == SessionLength.Year) {
                time = time.AddDays(-(time.DayOfYear - 1)).AddYears(1); // First day of next year.
            } else {
                throw new InvalidOperationException("SessionLengthUtil.GetNextSessionEnd: Got unknown SessionLength: " + sessionLength);
            }
            DateTime curBegin, curEnd;
            // curEnd is the end of the session found from the next period's first day. Stepping
            // back an hour at a time until a different end appears yields the last session end of
            // this period.
            bars.Session.GetNextBeginEnd(time, out curBegin, out curEnd);
            DateTime prevEnd = curEnd;
            do {
                time = time.AddHours(-1);
                bars.Session.GetNextBeginEnd(time, out curBegin, out prevEnd);
            } while (prevEnd.CompareTo(curEnd) == 0);
            return prevEnd;
        }

        // This returns the barId of the last bar in the day (or session if SessionLength.Session) containing specified bar.

        internal static int GetLastBarOfSession(Bars bars, SessionLength sessionLength, int barId) {
            return GetLastBarOfSession(bars, sessionLength, bars.GetTime(barId).AddTicks(-1));
        }

        internal static int GetLastBarOfSession(Bars bars, SessionLength  sessionLength, DateTime time) {
            time = GetSessionEnd(bars, sessionLength, time);
            // Starts from the bar found one tick before the end.
            int barId = bars.GetBar(time.AddTicks(-1));
            // Bars stamped up to and including the next period's begin still count as this
            // period's. The loop stops at the last bar.
            time = GetSessionBegin(bars, sessionLength, time.AddTicks(1));
            while (barId < bars.Count - 1) {
                if (bars.GetTime(barId + 1).CompareTo(time) > 0) {
                    break;
                }
                ++barId;
            }
            return barId;
        }

        // This returns the barId of first bar sessionCount back from last bar of Bars.

        internal static int CountBackSessions(Bars bars, SessionLength sessionLength, int sessionCount) {
            // Zero or negative counts are rejected, and 1 means the period of the last bar.
            if (sessionCount < 1) {
                throw new ArgumentOutOfRangeException("sessionCount", sessionCount, "SessionLengthUtil.CountBackSessions: sessionCount must be > 0.");
            }
            DateTime sessionBegin;
            if (sessionLength == SessionLength.Session) {
                sessionBegin = GetSessionBegin(bars, sessionLength, bars.Count - 1);
                // Walks back sessionCount - 1 sessions, so 3 gives the begin two sessions before
                // the last bar's.
                while (sessionCount > 1) {
                    sessionBegin = getPriorSessionBegin(bars, sessionLength, sessionBegin);
                    --sessionCount;
                }
                return bars.GetBar(sessionBegin.AddTicks(1));
            }
            // Other lengths use calendar arithmetic from the last bar's day instead of walking
            // sessions.
            DateTime time = bars.TimeLastBar.Date.AddDays(1).AddTicks(-1); // End of day containing TimeLastBar.
            if (sessionLength == SessionLength.Week) {
                for (; time.DayOfWeek != 0; time = time.AddDays(-1)) { }; // Count days back to end of week (Sunday).
                // sessionCount 3 moves 14 days back from the current week's Sunday.
                time = time.AddDays(-(sessionCount - 1) * 7);
            } else if (sessionLength == SessionLength.Month) {
                // Go to last day of month just prior to next month, then back to first day of that month.
                time = time.AddDays(-(time.Day - 1)).AddMonths(1 - sessionCount);
            } else if (sessionLength == SessionLength.Quarter) {
                 // Note: The quarter start is NAMED, so get first month of that named quarter.
                time = time.AddDays(-(time.Day - 1));
                while (true) {
                    if (time.Month == 1 || time.Month == 4 || time.Month == 7 || time.Month == 10) {
                        break;
                    }
                    time = time.AddMonths(-1);
                }
                // sessionCount 2 moves 3 months back from the first month of the current quarter.
                time = time.AddMonths(-(sessionCount - 1) * 3);
            } else if (sessionLength == SessionLength.Year) {
                // From the first day of the year, sessionCount 1 keeps this year and 2 gives the
                // year before.
                time = time.AddDays(-(time.DayOfYear - 1)).AddYears(1 - sessionCount);
            } else {
                throw new InvalidOperationException("SessionLengthUtil.CountBackSessions: Got unknown SessionLength: " + sessionLength);
            }
            DateTime sessionEnd;
            bars.Session.GetNextBeginEnd(time, out sessionBegin, out sessionEnd);
            return bars.GetBar(sessionBegin.AddTicks(1));
        }

        // This returns true if the time falls during a session break.
        // nextEndTime will be updated to time the break ends (or the next session if not in a break).
        // Note: The most efficient way to call this method is only update the nextEndTime when not already in session,
        // So beginning of each session set nextEndTime = default(Datetime)!
        // Note: This uses the tick before the most recent bar on the time in case of DST change.

        internal static bool InSessionBreak(Bars bars, DateTime time, ref DateTime nextEndTime) {
            // default(DateTime) marks nextEndTime as unset. It is also refreshed once time passes
            // it.
            if (nextEndTime.Equals(default(DateTime)) || time.CompareTo(nextEndTime) > 0) {
                nextEndTime = bars.Session.NextEndTime;
            }
            // Past the cached end means a break. Bars.Count is checked only when this does not
            // return.
            if (time.CompareTo(nextEndTime) > 0) {
                return true;
            } else if (bars.Count <= 0) {
                throw new ArgumentException("SessionLengthUtil.InSessionBreak: Bars.Count must be > 0 (was: " + bars.Count + ").", "bars");
            } else if (time.CompareTo(bars.GetTime(bars.Count - 1)) < 0) {
                return false;
            }
            // Time is at or after the last bar. If the session holding the tick before that bar
            // ends earlier than nextEndTime, that session has closed.
            DateTime curBegin, curEnd;
            bars.Session.GetNextBeginEnd(bars.GetTime(bars.Count - 1).AddTicks(-1), out curBegin, out curEnd);
            return curEnd.CompareTo(nextEndTime) < 0;
        }

        internal static int CompareSessions(Bars bars, SessionLength sessionLength, int barId1, int barId2) {
            // Compares session begins, so 0 means both bars fall in the same session.
            return GetSessionBegin(bars, sessionLength, barId1).CompareTo(GetSessionBegin(bars, sessionLength, barId2));
        }

        internal static int CompareSessions(Bars bars, SessionLength sessionLength, DateTime time1, DateTime time2) {
            return GetSessionBegin(bars, sessionLength, time1).CompareTo(GetSessionBegin(bars, sessionLength, time2));
        }
    }
}
