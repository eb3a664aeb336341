/*
 * Sends error and log messages to handlers set on the static OnError and OnLog delegates, and
 * drops them when no handler is attached. AddError(Exception) builds one line from the reporting
 * method, the exception message and every stack frame with its file line and column.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace WelleRia
{
	public static class Error
	{
		public delegate void OnErrorEvent(string err);

		public static OnErrorEvent OnError;
		public static OnErrorEvent OnLog;

		public static void AddError(string err)
		{
			if (OnError != null)
				OnError(err);
		}

		public static void AddError(Exception ee)
		{
			OnError?.Invoke(GetCurrentMethodName() + " " + ee.Message + " " + getLineNum(ee));
		}

		public static void AddLog(string ee)
		{
			if (OnLog != null)
				OnLog(ee);
		}

		private static string getLineNum(Exception ex)
		{

			StackTrace trace = new StackTrace(ex, true);
			StackFrame[] frames = trace.GetFrames();
			string str = "";
			if (frames != null)
			{
				foreach (StackFrame frame in frames)
				{
					// Line and column are 0 when no debug symbols are available.
					str += " Method: " + frame.GetMethod().Name + " Line=" + frame.GetFileLineNumber() + " Pos=" + frame.GetFileColumnNumber() + " ; ";
				}
			}
			return str;

		}

		

		private static string GetCurrentMethodName()
		{
			try
			{


				// Frame 0 is this method and frame 1 is AddError(Exception), so frame 2 is the
				// method that reported the error.
				StackFrame sf = new StackFrame(2, true);
				Type t = sf.GetMethod().ReflectedType;
				if (t != null) return t.Name + "." + sf.GetMethod().Name + "()";
				else return sf.GetMethod().Name + "()";
			}
			catch (Exception)
			{
				return "";
			}

		}

	}
}
