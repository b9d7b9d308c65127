using System;
using System.Data;
using System.Globalization;
using Mono.Data.Sqlite;
using Storage;

namespace Sqlite2
{
	/// <summary>
	/// The command and parameter helpers of the store that the sync client's command sets build
	/// their commands on. An Add form only declares the parameter, for the rows to fill in, but
	/// AddParameterWithValue, AddNullParameter and AddDateParameter with a date set its value.
	/// </summary>
	public static class CommandFactory
	{
		/// <summary>
		/// The store the commands run on; the transfer worker sets it before it builds its sets.
		/// </summary>
		public static SqliteStore Store;

		public static SqliteCommand CreateCommand(string statement)
		{
			return Store.CreateCommand(statement);
		}

		public static void AddParameter(SqliteCommand command, string name)
		{
			Store.DeclareTextParameter(command, name);
		}

		public static void AddTextParameter(SqliteCommand command, string name)
		{
			Store.DeclareTextParameter(command, name);
		}

		public static void AddStringParameter(SqliteCommand command, string name)
		{
			Store.DeclareStringParameter(command, name);
		}

		public static void AddIntParameter(SqliteCommand command, string name)
		{
			Store.DeclareInt32Parameter(command, name);
		}

		public static void AddIntegerParameter(SqliteCommand command, string name)
		{
			Store.DeclareInt32Parameter(command, name);
		}

		public static void AddParameterWithValue(SqliteCommand command, string name, int value)
		{
			Store.AddInt32Parameter(command, name, value);
		}

		public static void AddNullParameter(SqliteCommand command, string name)
		{
			Store.AddNullInt32Parameter(command, name);
		}

		public static void AddDateParameter(SqliteCommand command, string name)
		{
			Store.DeclareDateTimeParameter(command, name);
		}

		public static void AddDateParameter(SqliteCommand command, string name, DateTime value)
		{
			Store.AddDateTimeParameter(command, name, value);
		}

		public static void AddDateTimeParameter(SqliteCommand command, string name)
		{
			Store.DeclareDateTimeParameter(command, name);
		}

		public static void AddBoolParameter(SqliteCommand command, string name)
		{
			Store.DeclareBooleanParameter(command, name);
		}

		public static void AddFlagParameter(SqliteCommand command, string name)
		{
			Store.DeclareBooleanParameter(command, name);
		}

		/// <summary>
		/// A key is a row's guid.
		/// </summary>
		public static void AddKeyParameter(SqliteCommand command, string name)
		{
			Store.DeclareGuidParameter(command, name);
		}

		public static void AddLongParameter(SqliteCommand command, string name)
		{
			command.Parameters.Add(name, DbType.Int64);
		}

		/// <summary>
		/// Its one parameter, the row's content (511), is text: XmlParameterBinder reads it as a
		/// string and loads it as XML.
		/// </summary>
		public static void AddRealParameter(SqliteCommand command, string name)
		{
			Store.DeclareTextParameter(command, name);
		}

		public static void AddBinaryParameter(SqliteCommand command, string name)
		{
			command.Parameters.Add(name, DbType.Binary);
		}

		/// <summary>
		/// The text as an SQL string literal, its single quotes doubled.
		/// </summary>
		public static string QuoteText(string text)
		{
			return "'" + text.Replace("'", "''") + "'";
		}

		public static string QuoteNumber(int number)
		{
			return number.ToString(CultureInfo.InvariantCulture);
		}
	}
}
