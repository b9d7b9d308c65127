/*
 * Accumulates strings in a collection created on first Add and renders them as one string, with
 * the decoded separator entry written twice between neighbouring items. Merge copies another
 * list's items onto the end in their order.
 */
using UtilitiesMD;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;



namespace App
{
	public class SimpleList
	{
		/// <summary>
		/// Null until Add or the Items setter runs, so a list from the parameterless constructor
		/// reports Items as null, not as an empty collection.
		/// </summary>
		private Collection<string> errorMessagesCollection = null;

        /// <summary>
        /// Constructor without parameters.
        /// </summary>
		public SimpleList()
		{
		}

        /// <summary>
        /// Constructor with a single item.
        /// </summary>
		public SimpleList(string errorMessage)
		{
			Add(errorMessage);			
		}

		public Collection<string> Items
			{get{return this.errorMessagesCollection;} set{this.errorMessagesCollection = value;}}

		public void Add(string errorMessage)
		{
			if(this.errorMessagesCollection == null)
			{
				this.errorMessagesCollection = new Collection<string>();
			}
			this.errorMessagesCollection.Add(errorMessage);
		}

		internal void Merge(SimpleList connectionFailureInformationToAdd)
		{
			// Skips a null source or one whose collection was never created; entries are appended
			// as they are, duplicates included.
			if(connectionFailureInformationToAdd != null && connectionFailureInformationToAdd.Items != null)
			{
				foreach(string errorMessage in connectionFailureInformationToAdd.Items)
				{
					Add(errorMessage);
				}
			}
		}

		public string Serialize()
		{
            System.Text.StringBuilder detailBuilder = new System.Text.StringBuilder();
			if(this.errorMessagesCollection != null)
			{
				foreach(string errorMessage in this.errorMessagesCollection)
				{
					// Testing the builder length rather than the position in the loop means a
					// leading empty message suppresses the separator before the next message.
					if(detailBuilder.Length > 0)
					{
						detailBuilder.Append(StringDecoder.DecodeString(59));
						detailBuilder.Append(StringDecoder.DecodeString(59));
					}
					detailBuilder.Append(errorMessage);
				}
			}
			
            return detailBuilder.ToString();;
		}
	}
}
