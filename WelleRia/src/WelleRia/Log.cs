/*
 * Passes log messages to the static OnLog handler and drops them when none is attached.
 */
namespace WelleRia
{
	public static class Log
	{
		public delegate void OnLogEvent(string err);

		public static OnLogEvent OnLog;

		public static void AddLog(string log)
		{
			if (OnLog != null)
				OnLog(log);
		}

	}
}
