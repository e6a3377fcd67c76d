/*
 * Measures a sequence of named intervals with one Stopwatch and reports them in milliseconds. New
 * closes the running interval, stores its elapsed time in the last Timer entry and starts a fresh
 * one. Stop, Continue and Split pause, resume or divide the current interval, and GetTimers hands
 * back the list and empties it. The static helpers average timers by tag and format lists as text
 * to nine decimal places. Only the last entry can be live, since an entry's time is written when
 * the stopwatch stops.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Com.CalriNo.Util
{
    internal class TimingTicks
    {
        internal class Timer
        {
            internal Timer (string tag)             { this.Tag = tag; }
            internal Timer (string tag, double time) { this.Tag = tag; this.Time = time; }
            internal string Tag  { get; private set; } // string identifier
            internal double Time { get; set; }        // in milliseconds

            public override string ToString()
            {
                return "TimingTicks.Timer[" + this.Tag + ": " + TimingTicks.FormatMsecs(this.Time) + "].";
            }
        }

        /// <summary>
        /// Holds a running sum in average until the second loop of GetAverages divides it by count.
        /// </summary>
        private class TicksAverage
        {
            internal double average;
            internal int count;
        }

        /// <summary>
        /// Groups by tag and returns one Timer per distinct tag holding the mean; e.g. A 2 ms, A 4
        /// ms, B 3 ms gives A 3 ms and B 3 ms.
        /// </summary>
        internal static List<Timer> GetAverages (List<Timer> timers)
        {
            Dictionary<string, TicksAverage> averages = new Dictionary<string, TicksAverage>();
            TicksAverage avgTime;

            foreach (Timer timeSetting in timers)
            {
                if (!averages.TryGetValue (timeSetting.Tag, out avgTime))
                {
                    avgTime = new TicksAverage();
                    averages.Add (timeSetting.Tag, avgTime);
                }
                avgTime.average += timeSetting.Time;
                avgTime.count++;
            }

            foreach (TicksAverage averageTime in averages.Values)
                averageTime.average = averageTime.average / averageTime.count;


            var returnStatsList = new List<Timer> (averages.Count);
            foreach (var kvp in averages)
                returnStatsList.Add (new Timer (kvp.Key, kvp.Value.average));
            return returnStatsList;
        }

        /// <summary>
        /// Averages every timer, whatever its tag, under the given tag; an empty list divides 0.0
        /// by 0 and yields NaN.
        /// </summary>
        internal static Timer GetAverage (List<Timer> timers, string averageTag)
        {
            Timer avgTime = new Timer (averageTag, 0.0);

            foreach (Timer timeSetting in timers)
                avgTime.Time += timeSetting.Time;

            avgTime.Time = avgTime.Time / timers.Count;

            return avgTime;
        }

        internal static string GetString (List<Timer> timers)
        {
            bool firstItem = true;
            var retVal = new StringBuilder ("TimingTicks[ ");

            foreach (Timer timeSetting in timers)
            {
                if (!firstItem)
                    retVal.Append (", ");
                retVal.Append (timeSetting.Tag).Append (": ").Append (FormatMsecs (timeSetting.Time));
                firstItem = false;
            }

            return retVal.Append (" ]").ToString();
        }

        internal static string GetStringWithTotal (List<Timer> timers)
        {
            double totalTime = 0.0;
            var retVal = new System.Text.StringBuilder ("TimingTicks[ ");
            bool firstItem = true;

            foreach (Timer timeSetting in timers)
            {
                if (!firstItem)
                    retVal.Append (", ");
                retVal.Append (timeSetting.Tag).Append (": ").Append (FormatMsecs (timeSetting.Time));
                totalTime += timeSetting.Time;
                firstItem = false;
            }
            // The total is appended only when at least one timer was listed.
            if (!firstItem)
                retVal.Append (", Total: ").Append (FormatMsecs (totalTime));

            return retVal.Append (" ]").ToString();
        }

        /// <summary>
        /// Digit grouping plus nine fixed decimals, e.g. 1234.5 becomes 1,234.500000000 under a
        /// culture that uses commas and periods.
        /// </summary>
        internal static string FormatMsecs (double msecs)
        {
            return msecs.ToString ("#,##0.000000000");
        }


        private List<Timer>  timers    = new List<Timer>();
        private Stopwatch    stopwatch = new Stopwatch();

        internal TimingTicks ()
        {
            // Converts tick counts to time: with a Frequency of 10,000,000 ticks per second, a
            // tick is 100 ns or 0.0001 ms.
            this.NanosecPerTick = 1000000000.0 / Stopwatch.Frequency;
            this.MillisecPerTick = 1000.0 / Stopwatch.Frequency;
        }
        internal TimingTicks (string tag) : this() { this.New (tag); }

        internal bool IsHighResolution   { get { return Stopwatch.IsHighResolution; } }
        internal long Frequency          { get { return Stopwatch.Frequency; } }
        internal double NanosecPerTick   { get; private set; }
        internal double MillisecPerTick  { get; private set; }

        private double getStopwatchElapsedMillisecs ()
        {
            // Uses the raw ElapsedTicks with the precomputed factor, e.g. 50,000 ticks at 0.0001
            // ms per tick gives 5 ms.
            return this.stopwatch.ElapsedTicks * this.MillisecPerTick;
        }

        internal void New (string tag)
        {
            if (this.stopwatch.IsRunning)
            {
                this.stopwatch.Stop();
                this.timers[this.timers.Count - 1].Time = this.getStopwatchElapsedMillisecs();
            }
            // Reset zeroes the elapsed count so each new entry starts from zero; without it, the
            // previous interval's time would carry over.
            this.stopwatch.Reset();
            this.timers.Add (new Timer (tag));
            this.stopwatch.Start();
        }

        internal void Stop ()
        {
            if (this.stopwatch.IsRunning)
            {
                this.stopwatch.Stop();
                this.timers[this.timers.Count - 1].Time = this.getStopwatchElapsedMillisecs();
            }
        }

        /// <summary>
        /// Start resumes without resetting, so the paused and resumed spans add up in the last
        /// entry when it is next stopped; nothing happens before the first New.
        /// </summary>
        internal void Continue ()
        {
            if ((this.timers.Count > 0) && (!this.stopwatch.IsRunning))
                this.stopwatch.Start();
        }

        /// <summary>
        /// Stops the stopwatch without resetting it. With a count above 1 the elapsed time is split
        /// evenly: 12 ms with count 3 sets the last entry to 4 ms and appends two more 4 ms entries
        /// under the same tag.
        /// </summary>
        internal void Split (int count)
        {
            this.stopwatch.Stop();
            // With no entries there is nothing to record, so the elapsed time is discarded.
            if (this.timers.Count == 0)
            {
                this.stopwatch.Reset();
                return;
            }

            if (count <= 1)
                this.timers[this.timers.Count - 1].Time = this.getStopwatchElapsedMillisecs();
            else
            {
                Timer cloneTimer = this.timers[this.timers.Count - 1];
                double splitTime = this.getStopwatchElapsedMillisecs() / count;
                cloneTimer.Time = splitTime;
                for (int i = 0; i < count - 1; i++)
                    this.timers.Add (new Timer (cloneTimer.Tag, splitTime));
            }
        }

        /// <summary>
        /// Returns a copy, so clearing the internal list afterwards leaves the caller's list
        /// intact; the running interval is stored first.
        /// </summary>
        internal List<Timer> GetTimers ()
        {
            this.Stop();
            this.stopwatch.Reset();

            List<Timer> retVal = new List<Timer> (this.timers);
            this.timers.Clear();
            return retVal;
        }

        internal void Clear ()
        {
            this.Stop();
            this.stopwatch.Reset();
            this.timers.Clear();
        }

        public override string ToString ()
        {
            bool firstItem = true;
            var retVal = new StringBuilder ("TimingTicks[ ");

            foreach (Timer timeSetting in this.timers)
            {
                if (!firstItem)
                    retVal.Append (", ");
                retVal.Append (timeSetting.Tag).Append (": ");
                // The running last entry has no stored time yet, so the live elapsed time is shown
                // instead; the check compares references.
                if (this.stopwatch.IsRunning && (timeSetting == this.timers[this.timers.Count - 1]))
                    retVal.Append (FormatMsecs (this.getStopwatchElapsedMillisecs()));
                else
                    retVal.Append (FormatMsecs (timeSetting.Time));
                firstItem = false;
            }
            if (this.stopwatch.IsRunning)
                retVal.Append (" (running)");

            return retVal.Append (" ]").ToString();
        }
    }
}
