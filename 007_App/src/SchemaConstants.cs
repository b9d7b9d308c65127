/*
 * Groups shared values and descriptor tests: static setting texts read from the decoded payload
 * when the class is initialised, negative exit codes, and predicates that classify a descriptor
 * string. Each token or kind predicate decodes its candidate strings again on every call and
 * compares them with the argument by exact equality, returning true on the first match.
 * IsErrorCode instead tests an integer against a threshold. Any first use of this class needs
 * StringDecoder to have loaded its payload.
 */
using UtilitiesMD;
using System.Diagnostics.CodeAnalysis;



namespace App
{
	public class SchemaConstants
	{
		public const string TableSummaryKey = "tableSummary";

		public SchemaConstants()
		{
		}

		/// <summary>
		/// These are static fields, not constants, so they are filled during type initialisation of
		/// SchemaConstants, which forces StringDecoder's static constructor to load the payload
		/// first; other code can also reassign them later.
		/// </summary>
		public static string SettingText01 = StringDecoder.DecodeString(532);
		public static string SettingText02 = StringDecoder.DecodeString(589);
		public static string SettingText03 = StringDecoder.DecodeString(622);
		public static string SettingText04 = StringDecoder.DecodeString(663);
		public static string SettingText05 = StringDecoder.DecodeString(694);
		public static string SettingText06 = StringDecoder.DecodeString(719);
		public static string SettingText07 = StringDecoder.DecodeString(740);
		public static string SettingText08 = StringDecoder.DecodeString(773);
		public static string SettingText09 = StringDecoder.DecodeString(802);
		public static string SettingText10 = StringDecoder.DecodeString(843);
		public static string SettingText11 = StringDecoder.DecodeString(866);
		public static string SettingText12 = StringDecoder.DecodeString(901);
		public static string SettingText13 = StringDecoder.DecodeString(924);
		public static string SettingText14 = StringDecoder.DecodeString(959);
		public static string SettingText15 = StringDecoder.DecodeString(1109);
		public static string SettingText16 = StringDecoder.DecodeString(1170);
		public static string SettingText17 = StringDecoder.DecodeString(1211);
		public static string SettingText18 = StringDecoder.DecodeString(1343);
		public static string SettingText19 = StringDecoder.DecodeString(1533);

		/// <summary>
		/// Mutable static ints whose values equal the same-numbered StatusCode constants in
		/// ResourceNames, for example ExitCode10 and StatusCode10 are both -10.
		/// </summary>
		public static int ExitCode10		= -10;
		public static int ExitCode06		= -6;
		public static int ExitCode11		= -11;
		public static int ExitCode04		= -4;
		public static int ExitCode15		= -15;
		public static int ExitCode03		= -3;
		public static int ExitCode16		= -16;
		public static int ExitCode17		= -17;
	
		public static bool IsPrimaryKind(string parsedErrorDescriptor)
		{
			// String == compares ordinally and case-sensitively. DecodeString never returns null,
			// so a null descriptor always yields false.
			if(
				parsedErrorDescriptor == StringDecoder.DecodeString(62) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(73) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(96) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(117) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(154) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(191))
			{
				return true;
			}
			return false;
		}

		public static bool IsSpecialToken(string parsedErrorDescriptor)
		{
			// A one-value test; IsMarkerToken and IsAliasToken follow the same pattern against a
			// different payload offset.
			if(parsedErrorDescriptor == StringDecoder.DecodeString(216))
			{
				return true;
			}
			return false;
		}

		public static bool IsMarkerToken(string parsedErrorDescriptor)
		{
			if(parsedErrorDescriptor == StringDecoder.DecodeString(231))
			{
				return true;
			}
			return false;
		}

		public static bool IsAliasToken(string parsedErrorDescriptor)
		{	
			if(parsedErrorDescriptor == StringDecoder.DecodeString(240))
			{
				return true;
			}
			return false;
		}

		public static bool IsExtendedKind(string parsedErrorDescriptor)
		{	
			// Same matching as IsPrimaryKind, over four candidate strings.
			if(
				parsedErrorDescriptor == StringDecoder.DecodeString(269) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(288) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(301) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(332))
			{
				return true;
			}
			return false;
		}

		public static bool IsLegacyKind(string parsedErrorDescriptor)
		{
			if(
				parsedErrorDescriptor == StringDecoder.DecodeString(355) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(366) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(377))
			{
				return true;
			}
			return false;
		}

		public static bool IsRestrictedKind(string parsedErrorDescriptor)
		{
			if(
				parsedErrorDescriptor == StringDecoder.DecodeString(404) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(415))
			{
				return true;
			}
			return false;
		}

		public static bool IsReservedKind(string parsedErrorDescriptor)
		{
			if(
				parsedErrorDescriptor == StringDecoder.DecodeString(440) ||
				parsedErrorDescriptor == StringDecoder.DecodeString(475))
			{
				return true;
			}
			return false;
		}

		public static bool IsErrorCode(int errorCode)
		{
			// The threshold is strict: -2 returns true, while -1, 0 and any positive value return
			// false.
			if(errorCode < -1)
			{
				return true;
			}
			return false;
		}
	}
}
