/*
 * Tests a database row against a limited rule built from the rule text and the row's integer page
 * id. A row without a readable page id, or one where building the rule throws, never matches.
 */
namespace App
{
	using Mono.Data.Sqlite;
	using System;

	public class PageNameFilter
	{

		private string ruleText;

		public PageNameFilter(string rule) : base()
		{
			ruleText = rule;
		}

		public bool Matches(global::Mono.Data.Sqlite.SqliteDataReader reader)
		{
			App.LimitedRule limitedRule = null;
			try
			{
				if (0 <= reader.GetOrdinal(App.StringDecoder.DecodeString(3934)))
				{
					int pageId = Storage.SqliteStore.ToInt32(reader[App.StringDecoder.DecodeString(3934)]);
					limitedRule = new App.LimitedRule(ruleText, pageId);
				}
			}
			catch (global::System.Exception)
			{
				// Do nothing.
			}
			return limitedRule != null && limitedRule.Evaluate();
		}
	}
}
