/*
 * Collects string pieces in a list and joins them only when ToString is called. After Dispose the
 * list is null, so the instance can no longer be used.
 */
using System;
using System.Collections.Generic;

namespace WelleRia
{
	public class StrBuilder : IDisposable
	{
		private List<string> list = new List<string>(1024);
		/// <summary>
		/// A single argument binds to AppendLine(string) instead. This overload adds a newline
		/// after every piece.
		/// </summary>
		public void AppendLine(params string[] p)
		{
			foreach (string s in p)
			{
				list.Add(s + Environment.NewLine);
			}
		}

		public void Add(params string[] p)
		{
			list.Add(String.Concat(p));
		}

		public void AppendLine(string s)
		{
			// Text that already ends in Environment.NewLine is not given a second one.
			if (String.IsNullOrEmpty(s))
			{
				list.Add(Environment.NewLine);
			}
			else if (s.EndsWith(Environment.NewLine, StringComparison.Ordinal))
				list.Add(s);
			else list.Add(s + Environment.NewLine);
		}

		public void Add(string s)
		{
			if (!String.IsNullOrEmpty(s)) list.Add(s);
		}

		public void AppendLine()
		{
			list.Add(Environment.NewLine);
		}

		public override string ToString()
		{
			return String.Concat(list.ToArray());
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				list.Clear();
				list = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
		}
	}
}
