/*
 * Times operations by id. StartTimer stores a running stopwatch under a new GUID, and StopTimer
 * stops and removes it, then returns the elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Annotation
{
	public class StopwatchTimer
	{
		static Dictionary<string, Stopwatch> sw = new Dictionary<string, Stopwatch>();
		public static string StartTimer()
		{
			var guid = Guid.NewGuid().ToString();
			var newsw = new Stopwatch();
			sw.Add(guid, newsw);
			newsw.Start();
			return guid;
		}

		public static TimeSpan StopTimer(string guid)
		{
			// An unknown or already stopped id yields zero.
			if (!sw.ContainsKey(guid))
				return TimeSpan.Zero;

			var realsw = sw[guid];
			realsw.Stop();

			sw.Remove(guid);

			return realsw.Elapsed;
		}

		public static void StopTimerAndLog(string guid, string message)
		{
			var time = StopTimer(guid);
			// Only logged when a debugger is attached. The added newline puts TIMER on its own
			// line.
			if (!message.Contains("\n"))
				message += "\n";
			if (System.Diagnostics.Debugger.IsAttached)
				FileLogger.LogTimestampedEntry(message + "TIMER = " + time.TotalMilliseconds.ToString());
		}
	}
}
