// Stand-in for the analytics service (not a real one): each event is printed.
using System;

public static class AnalyticsService
{
	public static void LogEvent(string name)
	{
		Console.WriteLine("[analytics] " + name);
	}
}
