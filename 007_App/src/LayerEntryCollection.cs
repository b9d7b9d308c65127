/*
 * Ordered, indexable list of LayerEntry items held by LayerDefinition.
 */
using System.Collections.ObjectModel;
using nornedex;
using nornedex.General.Forms;
namespace App
{
	public class LayerEntryCollection : Collection<LayerEntry>
	{
		public LayerEntryCollection() : base()
		{
		}
	}
}
