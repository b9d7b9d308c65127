/*
 * Keeps scan results as one string joined by a fixed separator. Add appends to it, and every query
 * splits it again to test membership or count entries.
 */
using System;
using System.Collections.ObjectModel;

namespace Annotation
{  
	public class ScanStore 
	{
		string m_value;
		public ScanStore (string value)
		{
			this.m_value = value;
		}

		static string[] SEPERATOR = new[] { "!┃#@#┃!" };

		public string Value 
		{
			get 
			{
				return m_value;
			}
		}

		public void Add (string result)
		{
			// Value "a" followed by Add("b") gives "a", separator, "b", which later splits into
			// two entries.
			m_value = m_value + SEPERATOR[0] + result;
		}

		public bool Contains (string result)
		{
			// A leading [\" is stripped before splitting. An empty value still splits into one
			// empty entry, so counts never drop below 1.
			var dataArray = m_value.Replace ("[\"", "").Split (SEPERATOR, StringSplitOptions.None);
			var data = new Collection<string>(dataArray);
			return data.IndexOf (result) != -1;

		}

		internal bool HasCount(int amount)
		{
			var dataArray = m_value.Replace ("[\"", "").Split (SEPERATOR, StringSplitOptions.None);
			var data = new Collection<string>(dataArray);
			return (data.Count == amount);

		}

		internal int CountItems()
		{
			var dataArray = m_value.Replace ("[\"", "").Split (SEPERATOR, StringSplitOptions.None);
			var data = new Collection<string>(dataArray);

			FileLogger.LogTimestampedEntry ("STORE -> " + m_value + "\nCount = " + data.Count.ToString());

			return data.Count;
		}
	}
}
