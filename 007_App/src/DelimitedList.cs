/*
 * Collects strings in a collection created on first Add and joins them into one string, writing
 * the decoded separator entry twice between neighbouring items. Merge appends another list's items
 * in their order. A boolean given to one constructor is stored and exposed through IsQuoted.
 */
using UtilitiesMD;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;



namespace App
{
	public class DelimitedList
	{
		private bool isTableForLeftJoin;
		/// <summary>
		/// Stays null until Add runs or Items is assigned, so a list built with the bool
		/// constructor returns null from Items rather than an empty collection.
		/// </summary>
		private Collection<string> scriptsIdsCollection;

		public DelimitedList(bool isTableForLeftJoin)
		{
			this.isTableForLeftJoin = isTableForLeftJoin;
		}

		public DelimitedList(string dynamicSqlScriptId)
		{
			this.isTableForLeftJoin = false;
			// Goes through Add so the collection is created on demand.
			Add(dynamicSqlScriptId);
		}

		public Collection<string> Items
			{get{return this.scriptsIdsCollection;} set{this.scriptsIdsCollection = value;}}

		public bool IsQuoted
			{get{return this.isTableForLeftJoin;} set{this.isTableForLeftJoin = value;}}

		public void Add(string dynamicSqlScriptId)
		{
			if(this.scriptsIdsCollection == null)
			{
				this.scriptsIdsCollection = new Collection<string>();
			}
			this.scriptsIdsCollection.Add(dynamicSqlScriptId);
		}

		internal void Merge(DelimitedList tableSummaryCheckRows)
		{
			// A null list, or one whose collection was never created, adds nothing; duplicate
			// entries are kept.
			if(tableSummaryCheckRows != null && tableSummaryCheckRows.Items != null)
			{
				foreach(string tableSummaryCheckRow in tableSummaryCheckRows.Items)
				{
					Add(tableSummaryCheckRow);
				}
			}
		}

		public string Serialize()
		{
            System.Text.StringBuilder detailBuilder = new System.Text.StringBuilder();
			if(this.scriptsIdsCollection != null)
			{
				foreach(string scriptId in this.scriptsIdsCollection)
				{
					// The separator is written only once the builder already holds text, so items
					// a, b, c give a, sep, sep, b, sep, sep, c. A leading empty item leaves no
					// separator before the next one.
					if(detailBuilder.Length > 0)
					{
						detailBuilder.Append(StringDecoder.DecodeString(59));
						detailBuilder.Append(StringDecoder.DecodeString(59));
					}
					detailBuilder.Append(scriptId);
				}
			}
			
            return detailBuilder.ToString();;
		}
	}
}
