using System;
using System.Globalization;
using System.Xml;

namespace App.Configuration
{
	/// <summary>
	/// Durations and time stamps as the configuration XML writes them: an xs:duration such as "PT1H30M", and a
	/// date and time to the millisecond.
	/// </summary>
	public class TimeHelper
	{
		public static TimeSpan durStringToTimespan( string duration )
		{
			return XmlConvert.ToTimeSpan( duration );
		}

		public static string formatDateTimeExacterCanon( DateTime time )
		{
			return time.ToString( "yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture );
		}
	}
}
