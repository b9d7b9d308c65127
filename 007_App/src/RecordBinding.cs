using System;

namespace App
{
	/// <summary>
	/// What a button panel is bound to: the record (RecordId), or the stored config entry
	/// (ConfigId) whose primary, secondary or tertiary record the source kind names. Written from
	/// ButtonPanel and NuggetListField, its readers; nothing in the tree binds a panel yet.
	/// </summary>
	public class RecordBinding
	{
		public Guid RecordId { get; set; }

		public string SourceKind { get; set; }

		public int ConfigId { get; set; }
	}
}
