/*
 * Wraps an XML settings document and reads attributes of its
 * workforce:IntelliWorker/workforce:IwParameters element, turning them into strings, integers,
 * flags, credentials and a compressor object. Most accessors go through ReadAttribute, which
 * returns null for a missing attribute; the typed readers map that to -1, false, true or null
 * depending on the member. FromId loads a document from the application store and records its id
 * in Index, which FormName later uses to look up the page name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;


namespace App
{
	public class SettingsDocument2 : XmlDocument
	{
		/// <summary>
		/// Store id recorded by FromId; stays 0 unless set.
		/// </summary>
		private int index;
		public SettingsDocument2() : base()
		{
		}
		
		public static string[] PageKeys = new string[] { "workforce:Iw1", 
			"workforce:Iw2", "workforce:Iw3", "workforce:Iw4", 
			"workforce:Iw5" };

		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}
		
		public string ReadAttribute(string parameterName)
		{
			// The workforce prefix is bound to whatever URI the root element declares for it, so
			// the query matches regardless of that URI; a document with no root element throws
			// here. The name is pasted into the XPath, so prefixed names such as workforce:Iw1
			// match namespaced attributes and bare names such as IwForward match attributes with
			// no namespace.
			XmlNamespaceManager namespaces = new XmlNamespaceManager(base.NameTable);
			namespaces.AddNamespace("workforce", base.DocumentElement.GetNamespaceOfPrefix("workforce"));
			XmlAttribute attribute = base.SelectSingleNode("workforce:IntelliWorker/workforce:IwParameters/@" + parameterName, namespaces) as XmlAttribute;
			if (attribute == null)
			{
				return null;
			}
			return attribute.Value;
		}
		
		public ImageCompressor GetImageCompressor()
		{
			// Missing integer settings arrive as -1 and missing flags as false.
			return new ImageCompressor(
				this.ReadInt("IwPromptID"),
				this.ReadInt("IwIndex"),
				this.ReadInt("IwRepeatingAlias"),
				this.ReadInt("IwRepeatingIndex"),
				this.IsFlagSet("IwForceSkip"),
				this.ReadInt("IwDeformID"),
				this.ReadInt("IwSectionBreakID"),
				this.ReadInt("IwOutputState"),
				this.IsFlagSet("IwMustAnsByDate")
			);
		}
		
		public System.Net.NetworkCredential GetCredentials()
		{
			string xUnits = this.ReadAttribute("IwXUnits");
			string yUnits = this.ReadAttribute("IwYUnits");
			// Both parts must be non-empty, the same test HasCredentials applies; otherwise the
			// result is null.
			if (!string.IsNullOrEmpty(xUnits) && !string.IsNullOrEmpty(yUnits))
			{
				return new System.Net.NetworkCredential(xUnits, yUnits);
			}
			return null;
		}
		
		public string Description
		{
			get
			{
				return this.ReadAttribute("IwMediaOutputFormat");
			}
		}
		
		public bool HasCredentials
		{
			get
			{
				return !string.IsNullOrEmpty(this.ReadAttribute("IwXUnits")) && !string.IsNullOrEmpty(this.ReadAttribute("IwYUnits"));
			}
		}
		
		public bool IsEnabled()
		{
			// Default-true reader: only a value equal to true ignoring case turns it off, so
			// IwForward="TRUE" gives false while a missing value or "yes" gives true. IsVisible,
			// IsIndexable and IsAllowed follow the same pattern.
			string setting = this.ReadAttribute("IwForward");
			if (string.IsNullOrEmpty(setting))
			{
				return true;
			}
			return "true" != setting.ToLower();
		}
		
		public bool IsVisible()
		{
			string setting = this.ReadAttribute("IwBackward");
			if (string.IsNullOrEmpty(setting))
			{
				return true;
			}
			return "true" != setting.ToLower();
		}
		
		public bool IsIndexable()
		{
			string setting = this.ReadAttribute("IwAllowInterrupt");
			if (string.IsNullOrEmpty(setting))
			{
				return true;
			}
			return "true" != setting.ToLower();
		}
		
		public bool IsSecure()
		{
			// Default-false reader: true only for a value equal to true ignoring case; the other
			// default-false flags below, and IsFlagSet, work the same way.
			string setting = this.ReadAttribute("IwShowOutput");
			if (!string.IsNullOrEmpty(setting) && "true" == setting.ToLower())
			{
				return true;
			}
			return false;
		}
		
		public bool IsCached()
		{
			string setting = this.ReadAttribute("IwShowResponseCorrect");
			if (!string.IsNullOrEmpty(setting) && "true" == setting.ToLower())
			{
				return true;
			}
			return false;
		}
		
		public bool IsAllowed()
		{
			string setting = this.ReadAttribute("IwRemoveValidationErrors");
			if (string.IsNullOrEmpty(setting))
			{
				return true;
			}
			return "true" != setting.ToLower();
		}
		
		public bool IsFeatured()
		{
			string setting = this.ReadAttribute("IwExitVisible");
			if (string.IsNullOrEmpty(setting))
			{
				return false;
			}
			return "true" == setting.ToLower();
		}
		
		public bool IsHidden()
		{
			string setting = this.ReadAttribute("IwHideBorder");
			if (string.IsNullOrEmpty(setting))
			{
				return false;
			}
			return "true" == setting.ToLower();
		}
		
		public bool IsRequired()
		{
			string setting = this.ReadAttribute("IwUseSingleSide");
			if (!string.IsNullOrEmpty(setting) && "true" == setting.ToLower())
			{
				return true;
			}
			return false;
		}
		
		public bool IsDefault()
		{
			string setting = this.ReadAttribute("IwUseManualDebug");
			if (!string.IsNullOrEmpty(setting) && "true" == setting.ToLower())
			{
				return true;
			}
			return false;
		}
		
		public List<string> PageValues
		{
			get
			{
				List<string> values = new List<string>();
				// Keys are read in array order and missing or empty ones are skipped, so Iw1="a"
				// and Iw3="c" give ["a", "c"].
				string[] pageKeys = SettingsDocument2.PageKeys;
				foreach (string key in pageKeys)
				{
					string pageValue = this.ReadAttribute(key);
					if (!string.IsNullOrEmpty(pageValue) && "" != pageValue)
					{
						values.Add(pageValue);
					}
				}
				return values;
			}
		}
		public static SettingsDocument2 FromId(int id)
		{
			// A null result from the store is passed straight through, with no Index to set.
			SettingsDocument2 document = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadDocument(id);
			if (null != document)
			{
				document.Index = id;
			}
			return document;
		}

		public Collection<string> GetAliases()
		{
			Collection<string> aliases = null;
			foreach (XmlAttribute attribute in base.SelectNodes("workforce:IntelliWorker/workforce:IwParameters/volatile:IwVolatileParams"))
			{
				// Each $-separated piece starting with data: contributes the text between its
				// first and second colon; for "x$data:foo:bar$data:foo" the alias list is just
				// foo.
				IEnumerable<string> parts = attribute.Value.Split(new char[] { '$' });
				foreach (string part in parts)
				{
					if (part.StartsWith("data:"))
					{
						string alias = part.Split(new char[] { ':' })[1];
						if (!string.IsNullOrEmpty(alias))
						{
							// The collection is created only when the first alias is found, so the
							// method returns null, not an empty collection, when there are none.
							if (null == aliases)
							{
								aliases = new Collection<string>();
							}
							else if (-1 != aliases.IndexOf(alias))
							{
								continue;
							}
							aliases.Add(alias);
						}
					}
				}
			}
			return aliases;
		}

		public bool IsPrimary()
		{
			string setting = this.ReadAttribute("IwIgnoreForChanges");
			if (string.IsNullOrEmpty(setting))
			{
				return false;
			}
			return setting.ToLower() == "true";
		}
		
		public bool IsMirror()
		{
			string setting = this.ReadAttribute("IwCachedTextOnly");
			if (string.IsNullOrEmpty(setting))
			{
				return false;
			}
			return "true" == setting.ToLower();
		}

		public bool IsFlagSet(string parameterName)
		{
			string setting = this.ReadAttribute(parameterName);
			if (string.IsNullOrEmpty(setting))
			{
				return false;
			}
			return setting.ToLower() == "true";
		}

		/// <summary>
		/// The name of the form these settings belong to (the page they were loaded from by
		/// FromId); empty when they were not loaded by id.
		/// </summary>
		public string FormName
		{
			get
			{
				return index > 0 ? nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetPageNameById(index) : "";
			}
		}

		// The three flags below have no parameter among those read above; they are read under
		// parameter names of their own, so a form without them gets false.

		/// <summary>Whether the form records where it is filled in (it then needs location access).</summary>
		public bool RequiresLocation()
		{
			return IsFlagSet("IwRequiresLocation");
		}

		/// <summary>Whether the form is shown in its restricted (custom) colour scheme.</summary>
		public bool IsRestricted()
		{
			return IsFlagSet("IwRestricted");
		}

		/// <summary>Whether the user is asked before a list of the form is reloaded.</summary>
		public bool AskBeforeReload()
		{
			return IsFlagSet("IwAskBeforeReload");
		}

		public int ReadInt(string parameterName)
		{
			string setting = this.ReadAttribute(parameterName);
			if (!string.IsNullOrEmpty(setting))
			{
				// int.Parse throws on text that is not a whole number; an absent or empty
				// attribute gives -1 instead.
				return int.Parse(setting);
			}
			return -1;
		}
		
		public string GetElementName(string groupName)
		{
			// groupName is pasted into the path after the volatile prefix; the result is the
			// qualified name of the element holding the first matching Formula, or null with no
			// match.
			XmlElement element = base.SelectSingleNode("workforce:IntelliWorker/workforce:IwParameters/volatile:" + groupName + "/item/ns5:Formulas/ns5:Formula") as XmlElement;
			if (null != element)
			{
				return element.ParentNode.Name;
			}
			return null;
		}
		
		public bool HasItems()
		{
			// True if either the IwVolatileParams path has a Formula or the Extension2 path has an
			// item under its Formulas.
			return base.SelectNodes("workforce:IntelliWorker/workforce:IwParameters/volatile:IwVolatileParams/item/ns5:Formulas/ns5:Formula").Count > 0 || base.SelectNodes("workforce:IntelliWorker/workforce:IwParameters/volatile:Extension2/item/ns5:Formulas/item").Count > 0;
		}
	}

}
