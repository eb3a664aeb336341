/*
 * Holds key=value pairs in a dictionary, loaded from the file when a name is given to the
 * constructor. Setting a value through the indexer rewrites the whole file. Remove and Deserialize
 * change only memory until the next indexer set. Each line splits at its first '=', so "a=b=c"
 * gives key "a" and value "b=c". Lines without '=' are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WelleRia
{
	public class IniFile
	{
		private string fileName;

		public Dictionary<string, string> Data = new Dictionary<string, string>(32);

		public string FileName { get { return fileName; } set { fileName = value; } }

		public IniFile(string fName) { fileName = fName; load(); }
		public IniFile() { fileName = ""; }

		public string this[string key]
		{
			get
			{

				// A missing key reads as an empty string, not null.
				return Data.ContainsKey(key) ? Data[key] : "";

			}
			set
			{
				// Key lookup is case-sensitive here, unlike in the static GetValue.
				Data[key] = value;
				save();
			}
		}

		public int GetIntValue(string key)
		{
			// Returns 0 for a missing, empty or non-numeric value.
			string val = Exists(key) ? this[key] : "";
			if (val != "")
			{
				int res;
				if (Int32.TryParse(val, out res)) return res;
			}
			return 0;
		}

		public void Remove(string key)
		{
			if (Data.ContainsKey(key))
				Data.Remove(key);
		}

		public bool Exists(string key)
		{
			return Data.ContainsKey(key);
		}

		public string Serialize()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (string key in Data.Keys)
				sb.AppendLine(key + "=" + Data[key]);
			return sb.ToString();
		}

		/// <summary>
		/// Merges into the existing data without clearing it, and a repeated key keeps its last
		/// value.
		/// </summary>
		public void Deserialize(string s)
		{
			using (StringReader reader = new StringReader(s))
			{
				while (reader.Peek() != -1)
				{
					string line = reader.ReadLine();
					if (line != null && line.IndexOf("=") > -1)
					{
						int idx = line.IndexOf("=");

						Data[line.Substring(0, idx)] = line.Substring(idx + 1, line.Length - idx - 1);
					}
				}
			}
		}


		/// <summary>
		/// Reads straight from the file without an instance, compares keys case-insensitively and
		/// returns the first match. load instead keeps the last of duplicate keys.
		/// </summary>
		public static string GetValue(string fileName, string key)
		{
			if (File.Exists(fileName))
			{
				using (StreamReader sr = new StreamReader(fileName))
				{

					while (sr.Peek() != -1)
					{
						string line = sr.ReadLine();
						if (line != null)
						{
							if (line.IndexOf("=") > -1)
							{
								int idx = line.IndexOf("=");
								if (line.Substring(0, idx).ToLower() == key.ToLower())
								{
									return line.Substring(idx + 1, line.Length - idx - 1);
								}
							}
						}
					}
				}
			}
			return "";
		}

		private void load()
		{

			if (File.Exists(fileName))
			{
				using (StreamReader sr = new StreamReader(fileName))
				{
					while (sr.Peek() != -1)
					{
						string line = sr.ReadLine();
						if (line != null)
						{
							if (line.IndexOf("=") > -1)
							{
								int idx = line.IndexOf("=");
								Data[line.Substring(0, idx)] = line.Substring(idx + 1, line.Length - idx - 1);
							}
						}
					}
				}
			}
		}

		private void save()
		{
			try
			{
				// With no keys nothing is written, so emptying the dictionary leaves the old file
				// unchanged.
				if (Data.Count > 0)
				{
					if (!String.IsNullOrEmpty(fileName))
					{
						using (StreamWriter sw = new StreamWriter(fileName))
						{
							foreach (string key in Data.Keys)
								sw.WriteLine(key + "=" + Data[key]);

							// Ends the file with a blank line, which load skips because it has no
							// '='.
							sw.WriteLine();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Write failures are reported through Error instead of being thrown.
				Error.AddError(ex);
			}
		}
	}
}
