/*
 * Gathers static helpers for rounding, date and number formatting, file naming, logging,
 * directories and string splitting. The date formatters chain together: FormatDateTime defers to
 * FormatDateWithPattern, and FormatDate cuts that result to ten characters. Each log writer builds
 * a file name, either stamped with the current time or fixed, and hands it to AppendLogText, which
 * appends under a log subfolder obtained through GetDirectoryAndMakeItIfNeeded. The same directory
 * helper also backs the app-data and cache folders and lowercases every path it returns. Patterns,
 * separators and folder names come from StringTable by number.
 */
using App.Files;
using System;
using System.Drawing;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using nornedex.General.Utilities;

namespace nornedex.General.Utilities
{
public class Misc
{
	public Misc()
	{
	}

	/// <summary>
	/// Adds 0.5 and then truncates toward zero, so halves round up for non-negative products: 7 *
	/// 1.5m = 10.5 gives 11, while -2.6 becomes -2.1 and then -2. A product outside the int range
	/// throws OverflowException at the cast.
	/// </summary>
	public static int MultiplyAndRound(int value, decimal decNum)
	{
		// Round off
		return (int)((value * decNum) + .5m);
	}

	/// <summary>
	/// Divides in decimal so the fraction survives, then rounds as MultiplyAndRound does: 7 / 2 =
	/// 3.5 gives 4. A zero denominator throws DivideByZeroException.
	/// </summary>
	public static int DivideAndRound(int value, int denominator)
	{
		// Round off
		return (int)((value / (decimal) denominator) + .5m);
	}

	/// <summary>
	/// The pattern is table string 63. FormatDateTime, FormatDate and FormatUtcDateTime all format
	/// through here.
	/// </summary>
	public static string FormatDateWithPattern(DateTime date)
	{
		return date.ToString(StringTable.GetString(63));
	}

	public static string FormatDate(DateTime date)
	{
		// Substring throws ArgumentOutOfRangeException if the pattern yields fewer than ten
		// characters.
		string dte = FormatDateTime(date).Substring(0, 10);
		return dte;
	}

	public static string ToShortDateCompactFromString(string date)
	{
		return ToShortDateCompact(ParseDate(date));
	}

	public static string FormatParsedShortDateTime(string date)
	{
		return FormatShortDateAndTime(DateTime.Parse(date));
	}

	/// <summary>
	/// Parses with the current culture. Unparsable text throws FormatException and null throws
	/// ArgumentNullException, and both callers above inherit this.
	/// </summary>
	public static DateTime ParseDate(string date)
	{
		return DateTime.Parse(date);
	}

	public static string FormatShortDateAndTime(DateTime date)
	{
		// Places table string 92 between the compact date and the current culture's short time.
		return ToShortDateCompact(date) + StringTable.GetString(92) + date.ToShortTimeString();
	}

	public static string FormatDateTime(DateTime date)
	{
		return FormatDateWithPattern(date);
	}

	public static string ToShortDateCompact(DateTime date)
	{
		string shortDate = date.ToShortDateString();
		// A ten-character short date loses positions 6 and 7. A dd/MM/yyyy text therefore keeps
		// dd/MM/ followed by the last two digits of the year. Other lengths pass through
		// unchanged.
		if (shortDate.Length == 10)
		{
			shortDate = shortDate.Substring(0, 6) + shortDate.Substring(8, 2);
		}
		return shortDate;
	}

	public static string FormatLongDate(DateTime date)
	{
		return date.ToLongDateString();
	}

	public static string FormatUtcDateTime(DateTime date)
	{
		// ToUniversalTime treats a date of unspecified kind as local time before shifting it.
		return FormatDateTime(date.ToUniversalTime());
	}

	public static string FormatPadL(int value, int width, string pad)
	{
		// Only the first character of pad is used, and an empty pad throws
		// IndexOutOfRangeException. For example, 42 with width 5 and pad "0" gives 00042, and a
		// value longer than width is not cut.
		return value.ToString(CultureInfo.InvariantCulture).PadLeft(width, pad[0]);
	}
	
	public static string FormatTimestamp(DateTime date)
	{
		return date.ToString(StringTable.GetString(2236));
	}

	public static string FormatDateTimeCompact(DateTime date)
	{
		return date.ToString(StringTable.GetString(113));
	}

	public static string WrapInQuotes(string query)
	{
		// Table string 1694 goes on both sides, and the query between them is left unaltered.
		return StringTable.GetString(1694) + query + StringTable.GetString(1694);
	}

	public static string BuildTimestampedPath(string text)
	{
		// The stamp is table string 2253 followed by the local time in pattern 2256; a null
		// provider means the current culture. The variant below differs only in using pattern
		// 2287.
		string stamp = StringTable.GetString(2253) + DateTime.Now.ToString(StringTable.GetString(2256), null);
		return BuildFileName(text, stamp);
	}

	public static string BuildTimestampedPathVariant(string text)
	{
		string stamp = StringTable.GetString(2253) + DateTime.Now.ToString(StringTable.GetString(2287), null);
		return BuildFileName(text, stamp);
	}

	public static string BuildFileName(string text, string insert)
	{
		// Inserts before the last occurrence of table string 1002, so for text A, marker m and
		// text B the result is A, insert, m, B. With no occurrence, the insert is appended at the
		// end.
		int idx = text.LastIndexOf(StringTable.GetString(1002));
		if (idx != -1)
		{
			return text.Insert(idx, insert);
		}
		else
		{
			return text += insert;
		}
	}

	public static void ArchiveOrDeleteFile(string fileName, bool makeDatedBackup)
	{
		// An absent file is left alone. File.Move throws IOException when a file with the stamped
		// backup name already exists.
		if (File.Exists(fileName))
		{
			if (makeDatedBackup)
			{
				string backupName = BuildTimestampedPath(fileName);
				File.Move(fileName, backupName);
			}
			else
			{
				FileHelper.DeleteFile(fileName);
			}
		}
	}

	public static void DeleteOldFiles(String aCompleteFilename, int secondsToDelete)
	{
		// Gathers every file in the directory whose full path contains the given name without its
		// extension, then deletes the old ones after the scan ends. A missing directory deletes
		// nothing.
		String dir = Path.GetDirectoryName(aCompleteFilename);
		String fileNameWithoutExt = Path.GetFileNameWithoutExtension(aCompleteFilename);
		Collection<String> deleteThese = new Collection<String>();
		if (Directory.Exists(dir))
		{
			foreach (String nextFile in Directory.GetFiles(dir))
			{
				if (nextFile.IndexOf(fileNameWithoutExt) != -1)
				{
					int nameInd = nextFile.IndexOf(fileNameWithoutExt);
					// The stamp starts one character past the name. Math.Min keeps the start in
					// range when the name ends the path, which leaves an empty remainder.
					String fileNameOnly = nextFile.Substring(Math.Min(nextFile.Length, nameInd + fileNameWithoutExt.Length + 1));
					int dotSepatatorInd = fileNameOnly.LastIndexOf(StringTable.GetString(1002));
					// With no table string 1002 in the remainder, the stamp is empty and the
					// length check below skips the file.
					String ext = dotSepatatorInd == -1 ? "" : fileNameOnly.Substring(0, dotSepatatorInd);
					DateTime fileDate;
					// Reads fixed positions: four digits of year, two of month, two of day, one
					// skipped separator, then hour and minute; a shorter stamp is skipped.
					if (ext.Length >= 13 && DateTime.TryParse(ext.Substring(0, 4) + StringTable.GetString(2304) + ext.Substring(4, 2) + StringTable.GetString(2304) + ext.Substring(6, 2) + StringTable.GetString(2307) + ext.Substring(9, 2) + StringTable.GetString(2310) + ext.Substring(11, 2), out fileDate))
					{
						// Compares against local now, so a limit of zero removes any file whose
						// stamp lies in the past.
						if ((DateTime.Now - fileDate).TotalSeconds > secondsToDelete)
						{
							deleteThese.Add(nextFile);
						}
					}
				}
			}
		}
		foreach (String deleteMe in deleteThese)
		{
			FileHelper.DeleteFile(deleteMe);
		}
	}

	public static string AppendSuffix(string text, string suffix)
	{
		return text + suffix;
	}

	public static string AddTrailingSeparator(string path)
	{
		// Adds the platform separator only when it is missing, so a second call adds nothing.
		return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
	}

	/// <summary>
	/// Replaces each character that a file name may not hold with an underscore.
	/// </summary>
	public static string ToFileName(string text)
	{
		// The set of invalid characters comes from the running platform, so the same text can map
		// differently on different systems.
		foreach (char c in Path.GetInvalidFileNameChars())
		{
			text = text.Replace(c, '_');
		}
		return text;
	}

	/// <summary>
	/// Escapes the characters that XML markup reserves; FromStoredText turns them back.
	/// </summary>
	public static string AttributeToXmlString(string text)
	{
		return SecurityElement.Escape(text);
	}

	public static string FromStoredText(string text)
	{
		// Decodes both named and numeric entities, so &lt; becomes < again.
		return WebUtility.HtmlDecode(text);
	}

	/// <summary>
	/// The plain text of rich text: its markup tags are dropped and its entities decoded.
	/// </summary>
	public static string ConvertRichText(string text)
	{
		// Tags are stripped before decoding. An encoded &lt;b&gt; therefore survives as literal
		// <b> rather than being removed.
		return FromStoredText(Regex.Replace(text, "<[^>]*>", ""));
	}

	public static string ToDisplayText(object value)
	{
		// A null value gives an empty string.
		return Convert.ToString(value, CultureInfo.CurrentCulture);
	}

	public static string RemoveDoubleQuotes(string text)
	{
		return text.Replace("\"", "");
	}

	/// <summary>
	/// True for "true" in any case and for "1"; every other text is false.
	/// </summary>
	public static bool ToBool(string text)
	{
		return string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase) || text == "1";
	}

	public static string ToBitString(bool value)
	{
		return value ? "1" : "0";
	}

	public static string ToIntegerString(int value)
	{
		return value.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Unpacks a stored blob. The blobs are gzip streams; the extension and key that callers pass
	/// along name the stored file and are not needed to inflate it. No blob (null) unpacks to none.
	/// </summary>
	public static byte[] Decompress(byte[] data, string extension, string key)
	{
		if (data == null)
		{
			return null;
		}
		using (MemoryStream output = new MemoryStream())
		{
			// Input that is not gzip throws InvalidDataException while it is being copied.
			using (GZipStream input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
			{
				input.CopyTo(output);
			}
			return output.ToArray();
		}
	}

	public static String GetExceptionDetails(Exception e)
	{
		// Joins the message, the stack trace and, recursively, the details of each inner
		// exception, using table string 2313 between them. An outer exception with a trace and a
		// traceless inner one gives M1, separator, T1, separator, M2. A null exception yields an
		// empty string.
		String retVal = "";
		if (e != null)
		{
			retVal += e.Message;
			if (e.StackTrace != null)
			{
				retVal += StringTable.GetString(2313) + e.StackTrace;
			}
			if (e.InnerException != null)
			{
				retVal += StringTable.GetString(2313) + GetExceptionDetails(e.InnerException);
			}
		}

		return retVal;
	}

	public static void WriteLog(String aDir, String aLogData)
	{
		// The file name is table string 2316 with the current time inserted, so entries land in
		// whichever file the stamp pattern selects at the moment of the call.
		AppendLogText(aDir, BuildTimestampedPath(StringTable.GetString(2316)), aLogData);
	}

	public static void WriteLogEntryVariant(String aDir, String aLogData)
	{
		AppendLogText(aDir, BuildTimestampedPathVariant(StringTable.GetString(2316)), aLogData);
	}

	public static void WriteLogEntryWithTimestamp(String aDir, String aLogData)
	{
		// Writes to the fixed file name 2335 and puts the current time and table string 2354 in
		// front of each entry.
		AppendLogText(aDir, StringTable.GetString(2335), DateTime.Now.ToString() + StringTable.GetString(2354) + aLogData);
	}

	private static void AppendLogText(String aDir, String aFileName, String aLogData)
	{
		// Any exception raised while creating the directory, opening the file or writing is caught
		// here and discarded, so the caller never sees it.
		try
		{
			using (StreamWriter sw = File.AppendText(GetLogDirectoryChecked(aDir, true) + Path.DirectorySeparatorChar + aFileName))
			{
				sw.WriteLine(aLogData);
				sw.Close();
			}
		}
		catch (Exception e) { }
	}

	// Overload for exception objects
	public static void LogException(String aDir, Exception e)
	{
		// A null exception logs an empty line.
		WriteLog(aDir, GetExceptionDetails(e));
	}

	public static String GetLogDirectory(String dir)
	{
		return GetLogDirectoryChecked(dir, true);
	}

	public static String GetLogDirectoryChecked(String dir, bool cacheIt)
	{
		return GetDirectoryAndMakeItIfNeeded(dir, cacheIt, StringTable.GetString(2359));
	}

	public static double BytesToMegabytes(long bytes)
	{
		// Divides in float before widening to double, so precision is float's: 1,572,864 bytes
		// gives 1.5.
		return (bytes / 1024f) / 1024f;
	}

	public static String FormatMegabytes(long bytes)
	{
		double mem = BytesToMegabytes(bytes);
		// Formats with pattern 2372 and appends table string 2381.
		return mem.ToString(StringTable.GetString(2372)) + StringTable.GetString(2381);
	}

	public static String GetBalance(String aFileName)
	{
		GetCurrentDirectory();
		throw new Exception(StringTable.GetString(2386));
	}

	public static String NewTempFileName()
	{
		return StringTable.GetString(2485);
	}

	public static Byte[] ResolveBinaryContent(Byte[] doc, String fileName, String aFolderDir)
	{
		// A doc of exactly one zero byte is replaced by the bytes of the named file in aFolderDir
		// when that file exists. Otherwise, including when no folder is given, the input comes
		// back unchanged. A null doc throws NullReferenceException.
		if (doc.Length == 1 && doc[0] == 0 && !String.IsNullOrEmpty(aFolderDir))
		{
			String checkFilename = BuildFilePath(aFolderDir, fileName);
			if (!String.IsNullOrEmpty(checkFilename) &&
				File.Exists(checkFilename))
			{
				return FileHelper.ReadAllBytes(checkFilename);
			}
		}

		return doc;
	}

	public static string BuildFilePath(string aFolderDir, string fileName)
	{
		if (!String.IsNullOrEmpty(aFolderDir))
		{
			// Pattern 2506 receives the folder, the file name and the separator as arguments 0, 1
			// and 2. An empty or null folder gives null, which ResolveBinaryContent checks for.
			return String.Format(StringTable.GetString(2506), aFolderDir, fileName, Path.DirectorySeparatorChar);
		}
		return null;
	}

	public static Color ParseColor(string colorString)
	{
		// An unknown name does not throw; it yields a color carrying that name with IsKnownColor
		// false.
		return Color.FromName(colorString);
	}

	public static String CombinePath(String aDir, String aFileName)
	{
		// The whole result, file name included, is lowercased, which matches the lowercased folder
		// from GetDirectoryAndMakeItIfNeeded.
		return (GetStoragePath(aDir) + Path.DirectorySeparatorChar + aFileName).ToLower();
	}

	public static String GetStoragePath(String dir)
	{
		return GetAppDataDirectoryChecked(dir, true);
	}

	public static String GetAppDataDirectoryChecked(String dir, bool cacheIt)
	{
		return GetDirectoryAndMakeItIfNeeded(dir, cacheIt, StringTable.GetString(2533));
	}

	public static String GetCacheDirectory(String dir)
	{
		return GetDirectoryAndMakeItIfNeeded(dir, true, StringTable.GetString(2556));
	}

	private static String GetDirectoryAndMakeItIfNeeded(String dir, bool cacheIt, String subFolder)
	{
		// cacheIt true builds on PathHelper.GetDirectory(dir); false ignores dir and uses the base
		// directory. The lowercased path is both passed to FileHelper.EnsureDirectory and
		// returned, so callers see the same form.
		String sPath = (cacheIt ? PathHelper.GetDirectory(dir) : PathHelper.GetBaseDirectory()) + Path.DirectorySeparatorChar + subFolder;
		sPath = sPath.ToLower();
		FileHelper.EnsureDirectory(sPath);
		return sPath;
	}

	public static String GetConfigDirectory()
	{
		// No separator is added here; table string 2591 is appended directly, and
		// GetImagesDirectory does the same with 2606.
		return GetCurrentDirectory() + StringTable.GetString(2591);
	}

	public static String GetImagesDirectory()
	{
		return GetCurrentDirectory() + StringTable.GetString(2606);
	}

	public static String GetCurrentDirectory()
	{
		// Returns the Personal special folder, not the process working directory.
		return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
	}

	/// <summary>
	/// Splits given string to array of non-overlapping substrings,
	/// using specified string as separator.
	/// </summary>
	/// <param name="str">String to operate on.</param>
	/// <param name="separator">Separator.</param>
	/// <returns>Array of substrings.</returns>
	public static string[] SplitString(string str, string separator)
	{
		if (str == null)
		{
			throw new ArgumentNullException(StringTable.GetString(2621));
		}

		if (separator == null)
		{
			throw new ArgumentNullException(StringTable.GetString(2670)); 
		}
       
		// l holds the sum of the separator's character codes, and r holds the sum over the current
		// window of sepLen characters of str. Equal sums mark a candidate, which is then confirmed
		// by comparing substrings.
		int l = 0;
		int r = 0;
		int sepLen = separator.Length;
		int strLen = str.Length;

		// An empty separator, empty text, or text shorter than the separator comes back whole as
		// the only element.
		if (sepLen == 0 || strLen == 0 || strLen < sepLen)
		{
			return new string[] { str };
		}

		char[] sepChars = separator.ToCharArray();
		char[] strChars = str.ToCharArray();

		List<string> substrings = new List<string>();
		int lStart;

		for (int i = 0; i < sepLen; i++)
		{        
			l += sepChars[i];
			r += strChars[i];
		}

		lStart = 0;
		// Stops one window before the end and slides r by adding the entering character and
		// subtracting the leaving one; the final window is tested after the loop. For example,
		// "a,,b" split on "," gives "a", "" and "b".
		for (int pos = lStart; pos < strLen - sepLen; pos++)
		{
			// pos >= lStart skips windows that overlap a separator just matched, which keeps
			// matches from overlapping.
			if (pos >= lStart && l == r)
			{
				// same sum of chars - verify
				if (str.Substring(pos, sepLen) == separator)
				{
					substrings.Add(str.Substring(lStart, pos - lStart));
					lStart = pos + sepLen;
				}
			}

			r += strChars[pos + sepLen] - strChars[pos];
		}

		// A separator at the very end closes the last piece without adding an empty element after
		// it, so "a," gives only "a".
		if (l == r && strLen - sepLen >= lStart)
		{
			if (str.Substring(strLen - sepLen, sepLen) == separator)
			{
				substrings.Add(str.Substring(lStart, strLen - sepLen - lStart));
				return substrings.ToArray();
			}
		}

		substrings.Add(str.Substring(lStart, strLen - lStart));
		return substrings.ToArray();
	}

	/// <summary>
	/// Splits the given text into its lines.
	/// </summary>
	/// <param name="aRawInputString">Text to split.</param>
	public static string[] SplitLines(string aRawInputString)
	{
		string[] alterString = null;

		// When the text holds a carriage return, occurrences of table string 2313 are removed and
		// the text is split on '\r'; otherwise it is split on '\n'. Null text throws
		// NullReferenceException.
		if (aRawInputString.IndexOf('\r') != -1)
		{
			alterString = aRawInputString.Replace(StringTable.GetString(2313), "").Split('\r');
		}
		else
		{
			alterString = aRawInputString.Split('\n');
		}

		return alterString;
	}
}
}
