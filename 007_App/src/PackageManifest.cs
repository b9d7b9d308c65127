/*
 * Holds one package's descriptive strings, keyword, dependency and property lists, and an optional
 * XML element; IsUnset reports whether any of these carries content.
 */
namespace App
{
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Xml;

	public class PackageManifest
	{
		public Guid Id;

		public XmlElement Node;

		public String Title = "";

		public String Author = "";

		public String Version = "";

		public String Publisher = "";

		public String Url = "";

		public String Category = "";

		public String Summary = "";

		public String Tag = "";

		public String Owner = "";

		public String Path = "";

		public String Reference = "";

		public String Signature = "";

		public String Hash = "";

		public String Source = "";

		public String Target = "";

		public String Platform = "";

		public String Culture = "";

		public Collection<String> Keywords = new Collection<String>();

		public Collection<String> Dependencies = new Collection<String>();

		public Collection<PropertyEntry> Properties = new Collection<PropertyEntry>();

		public PackageManifest()
		{
		}

		/// <summary>
		/// Checks title, dependencies, properties, then Node, returning false at the first sign of
		/// content; an empty record with null Node yields true.
		/// </summary>
		public Boolean IsUnset()
		{
			if (!String.IsNullOrEmpty(this.Title))
			{
				return false;
			}
			if (this.HasBlankDependency())
			{
				return false;
			}
			foreach (PropertyEntry current in this.Properties)
			{

				if (String.IsNullOrEmpty(current.Key))
				{
					// A keyless property is skipped only when its value is empty or equals the
					// decoded 2701 string; any keyed property returns false.
					if (String.IsNullOrEmpty(current.Value) || !(current.Value != StringDecoder.DecodeString(2701)))
					{
						continue;
					}
				}
				return false;
			}
			return this.Node == null;
		}

		private Boolean HasBlankDependency()
		{
			// A null or empty list gives false; otherwise any empty entry or decoded 2701 match
			// gives true.
			return this.Dependencies != null && this.Dependencies.Count > 0 && this.Dependencies.Any(dependency => String.IsNullOrEmpty(dependency) || dependency == StringDecoder.DecodeString(2701));
		}
	}
}
