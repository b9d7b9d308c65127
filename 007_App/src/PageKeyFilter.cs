/*
 * Decides whether a database row passes a rule by building a token resolver from the rule text and
 * a key from the row. It tries the integer page id first and falls back to the row's GUID.
 */
namespace App
{
	using System;
	using Mono.Data.Sqlite;

	public class PageKeyFilter
	{

		private string ruleText;

		public PageKeyFilter(string rule) : base()
		{
			ruleText = rule;
		}

		public bool Matches(global::Mono.Data.Sqlite.SqliteDataReader reader)
		{
			App.TokenResolver resolver = null;
			// If the lookup or conversion throws, the exception is swallowed and resolver stays
			// null, so the GUID fallback runs.
			try
			{
				if (0 <= reader.GetOrdinal(App.StringDecoder.DecodeString(3934)))
				{
					int pageId = Storage.SqliteStore.ToInt32(reader[App.StringDecoder.DecodeString(3934)]);
					resolver = new App.TokenResolver(ruleText, pageId);
				}
			}
			catch (global::System.Exception)
			{
				// Do nothing.
			}
			if (resolver == null)
			{
				global::System.Guid referenceId = Storage.SqliteStore.ToGuid(reader[App.StringDecoder.DecodeString(7309)]);
				// An empty GUID counts as no key, and a row with neither key fails.
				if (referenceId != global::System.Guid.Empty)
				{
					resolver = new App.TokenResolver(ruleText, referenceId);
				}
			}
			if (resolver != null)
			{
				return resolver.Evaluate();
			}
			return false;
		}
	}
}
