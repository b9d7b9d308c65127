/*
 * A form field that shows a value taken from an XML list-view row, either passed in directly or
 * looked up from its DEFAULT reference. ResolveValue reads a reference's field part and picks one
 * of three sources: an attribute of the row root ("=NAME"), a base field ("=/"), or a child under
 * FIELDS whose first non-empty attribute decides the formatting. SetValue picks the row document
 * by activity type, resolves into currentValue, then renders it according to the kind of MainView.
 * GetValue turns currentValue back into a string, and LayoutItem sizes the same view kinds.
 * FindElementIndex and CountChildValues derive a number from a referenced node's attributes or
 * children.
 */
using System;
using System.Xml;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Configuration;
using Storage;
using Annotation;

namespace App
{
	public class PageCache : PickerFieldBase
	{
		/// <summary>
		/// Written by SetValue and read by GetValue; holds a DateTime when resolution parsed a
		/// time, and otherwise an object that both methods cast to string.
		/// </summary>
		private object currentValue;

		/// <summary>
		/// Uses a secondary label created with AlertLevel.Severe as the main view.
		/// </summary>
		public PageCache (ControlNode node, XmlElement element)
			: base (node, element, ViewHelpers.CreateSecondaryLabel(node, AlertLevel.Severe), true)
		{
		}

		/// <summary>
		/// Uses a checkable label, initially checked or not by isChecked, as the main view.
		/// </summary>
		public PageCache (ControlNode node, XmlElement element, bool isChecked)
			: base (node, element, ViewHelpers.CreateCheckableLabel(node, isChecked, element), true)
		{
		}

		/// <summary>
		/// Uses a vertical layout as the main view; that choice makes SetValue and GetValue take
		/// their FieldLayout or ComboBoxRow paths only if the created view is one of those types.
		/// </summary>
		public PageCache (ControlNode node, XmlElement element, string layoutName)
			: base (node, element, ViewHelpers.CreateVerticalLayout(node), true)
		{
		}

		/// <summary>
		/// Passes null for the base field, base document and context document, so only row-based
		/// references get those values here.
		/// </summary>
		public static object ResolveValue(string reference, XmlDocument rowDocument, int itemId)
		{
			return ResolveValue(reference, rowDocument, null, null, itemId, null);
		}

		public static object ResolveValue (string reference, XmlDocument rowDocument, string baseField, XmlDocument baseDocument, int itemId, XmlDocument contextDocument)
		{
			if (!string.IsNullOrEmpty(reference))
			{
				// Everything after the first dot is the field name: "T.NAME" gives "NAME", and
				// with no dot IndexOf returns -1, so Substring(0) keeps the whole reference.
				int dotIndex = reference.IndexOf(".");
				string fieldName = reference.Substring(dotIndex + 1);
				if (rowDocument != null)
				{
					// A leading "=" reads an attribute of the row root instead of a field; the
					// exact text "=/" reads a base field instead.
					if (fieldName.StartsWith("="))
					{
						if (fieldName != "=/")
						{
							string attributeName = fieldName.Substring(1);
							XmlElement row = (XmlElement)rowDocument.SelectSingleNode("/LISTVIEWROW");
							string attributeValue = (row != null ? row.GetAttribute(attributeName) : null);
							// A present attribute is formatted by name, while a missing or empty
							// one falls back to the cache item for itemId.
							if (!string.IsNullOrEmpty(attributeValue))
							{
								switch (attributeName)
								{
									case "SEQNO":
									case "ROW":
										{
											// A value that fails to parse becomes -1, which skips
											// formatting; so does a literal -1, and both reach the
											// break and end at the final "".
											int number;
											try
											{
												number = int.Parse(attributeValue);
											}
											catch (Exception)
											{
												number = -1;
											}
											if (number != -1)
											{
												return ConfiguredApplication.Instance.Store.FormatSequenceValue(number);
											};
										}
										break;
									case "LastModified":
									case "TIME":
										// DateTime.Parse throws FormatException on text it cannot
										// read, unlike the DEVTIME branch below.
										return DateTime.Parse(attributeValue);
								}
							}
							else
							{
								// Only CODE and BALANCE have a fallback, and any other attribute
								// name returns "".
								CacheItem item = ConfiguredApplication.Instance.Store.GetCacheItem(itemId);
								if (item != null)
								{
									switch (attributeName)
									{
										case "CODE":
											return item.Code;
										case "BALANCE":
											return Misc.GetBalance(item.Code);
									}
								}
							}
						}
						else
						{
							string path;
							// A base field such as "/X" names the path "X" in the context
							// document.
							if (baseField.StartsWith("/"))
							{
								path = baseField.Substring("/".Length);
								return FormXmlProcessor.GetAttributeValue(contextDocument, path);
							}
							else
							{
								// Otherwise the base document is read, and an empty result falls
								// back to the stored setting of the same name.
								string baseValue = FormXmlProcessor.GetAttributeValue(baseDocument, baseField);
								if (!string.IsNullOrEmpty(baseValue))
								{
									return baseValue;
								}
								else
								{
									return FormXmlProcessor.ReadSetting(baseField);
								}
							}
						}
					}
					else
					{
						// The field's attributes are tried in a fixed order: DATE, AMOUNT,
						// DEVTIME, ATIME, SERVERTIME, FLAGS, then the DATA/STRX children; the
						// first non-empty one decides the result.
						XmlNode fieldNode = rowDocument.SelectSingleNode("/LISTVIEWROW/FIELDS/" + fieldName);
						if (fieldNode != null)
						{
							XmlElement field = (XmlElement)fieldNode;
							if (field.GetAttribute("DATE") != "")
							{
								return field.GetAttribute("DATE");
							}
							else
							{
								if (field.GetAttribute("AMOUNT") != "")
								{
									int amount = int.Parse(field.GetAttribute("AMOUNT"));
									// NDP on the row root is the table id; without it, or when the
									// page element's TYPE is neither -6 nor -11, the amount goes
									// through FormatAmount.
									int tableId = XmlHelper.GetIntAttribute(rowDocument.DocumentElement, "NDP", -1);
									if (tableId != -1)
									{
										int fieldType = XmlHelper.GetIntAttribute(ConfiguredApplication.Instance.Store.ConfigStore.GetPageElement(tableId, fieldName), "TYPE", -1);
										if (fieldType == -6)
										{
											return ConfiguredApplication.Instance.Store.FormatSequenceValue(amount);
										}
										else if (fieldType == -11)
										{
											return ConfiguredApplication.Instance.Store.FormatCustomValue(amount);
										}
									}
									return ConfiguredApplication.Instance.Store.FormatAmount(amount);
								}
								else
								{
									if (field.GetAttribute("DEVTIME") != "")
									{
										string deviceTime = field.GetAttribute("DEVTIME");
										// TryParse is used here, so an unreadable device time
										// yields "" instead of throwing.
										DateTime parsedTime = DateTime.Now;
										if (DateTime.TryParse(deviceTime, out parsedTime))
										{
											return parsedTime;
										}
										else
										{
											return "";
										}
									}
									else if (field.GetAttribute("ATIME") != "")
									{
										return field.GetAttribute("ATIME");
									}
									else if (field.GetAttribute("SERVERTIME") != "")
									{
										return field.GetAttribute("SERVERTIME");
									}
									if (field.GetAttribute("FLAGS") != "")
									{
										int flags = int.Parse(field.GetAttribute("FLAGS"));
										return ConfiguredApplication.Instance.Store.FormatFlags(flags);
									}
									else
									{
										// STRX texts are joined with ";", e.g. "a","b" gives
										// "a;b"; the separator is only added after non-empty text,
										// so "", "b" gives "b".
										XmlNodeList values = field.SelectNodes("DATA/STRX");
										string text = "";
										foreach (XmlNode valueNode in values)
										{
											if (!string.IsNullOrEmpty(text))
											{
												text += ";";
											}
											text += valueNode.InnerText;
										}
										return text;
									}
								}
							}
						}
					}
				}
				else if (fieldName == "=/")
				{
					string baseValue = FormXmlProcessor.GetAttributeValue(baseDocument, baseField);
					if (!string.IsNullOrEmpty(baseValue))
					{
						return baseValue;
					}
					else
					{
						return FormXmlProcessor.ReadSetting(baseField);
					}
				}
			}
			// Every unmatched path, including an empty reference, ends here with an empty string.
			return "";
		}

		/// <summary>
		/// A non-empty value is shown as given, while an empty one resolves the DEFAULT attribute;
		/// activities of other types leave the value and view unchanged.
		/// </summary>
		public override void SetValue (string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				string reference = ReadAttribute("DEFAULT", "");
				// For document activities the processor's document is the row, and ContextId2
				// serves as the item id.
				if (this.Activity is XmlDocumentActivity)
				{
					FormXmlProcessor processor = ((XmlDocumentActivity)this.Activity).HandlerContext;
					XmlDocument document = processor.Document;
					// Only the exact reference "=/" loads BASEFIELD, the base document and the
					// stored document for ContextId.
					if (reference != "=/")
					{
						this.currentValue = ResolveValue(reference, document, processor.ContextId2);
					}
					else
					{
						string baseField = ReadAttribute("BASEFIELD", "");
						XmlDocument baseDocument = processor.BaseDocument;
						this.currentValue = ResolveValue(reference, document, baseField, baseDocument, processor.ContextId2, ConfiguredApplication.Instance.Store.LoadDocument(processor.ContextId));
					}
					// Dates use the long format only when the page element for a plain field name
					// reads "1" for NAMEDDATETIMES; attribute references never do.
					if (this.currentValue is DateTime)
					{
						int dotIndex = reference.IndexOf(".");
						string fieldName = reference.Substring(dotIndex + 1);
						bool namedDateTime = false;
						if (!fieldName.StartsWith("="))
						{
							int tableId = XmlHelper.GetIntAttribute(document.DocumentElement, "NDP", -1);
							if (tableId != -1)
							{
								if (XmlHelper.ReadAttribute(ConfiguredApplication.Instance.Store.ConfigStore.GetPageElement(tableId, fieldName), "TABLE", "NAMEDDATETIMES") == "1")
								{
									namedDateTime = true;
								}
							}
						}
						if (namedDateTime)
						{
							ViewHelpers.SetViewText(this.MainView, Misc.FormatLongDate((DateTime)this.currentValue));
						}
						else
						{
							ViewHelpers.SetViewText(this.MainView, Misc.FormatDateTime((DateTime)this.currentValue));
						}
					}
					else if (this.MainView is HostView)
					{
						ViewHelpers.SetTextViewText((HostView)this.MainView, (string)this.currentValue);
					}
					else
					{
						FieldLayout fieldLayout = this.MainView as FieldLayout;
						if (fieldLayout != null)
						{
							// AllowEmpty binds the raw text, and otherwise the text is an item id:
							// empty or "!" binds no item.
							if (fieldLayout.AllowEmpty)
							{
								fieldLayout.BindValue(this, (string)this.currentValue);
							}
							else
							{
								string text = (string)this.currentValue;
								int contextId = -1;
								if (!string.IsNullOrEmpty(text))
								{
									if (text != "!")
									{
										contextId = int.Parse(text);
									}
								}
								ContextInfo contextInfo = contextId != -1 ? ConfiguredApplication.Instance.Store.GetItem(contextId) : null;
								fieldLayout.Bind(this, false, contextInfo);
							}
						}
						else
						{
							ComboBoxRow comboBox = this.MainView as ComboBoxRow;
							if (comboBox != null)
							{
								int recordId = -1;
								ItemRecord2 record = null;
								int dotIndex = reference.IndexOf(".");
								string fieldName = reference.Substring(dotIndex + 1);
								// REF is read from LISTVIEWROW/<field> directly, not under FIELDS;
								// a missing or non-numeric value leaves record null.
								XmlNode refNode = document.SelectSingleNode("/LISTVIEWROW/" + fieldName + "/@REF");
								if (refNode != null)
								{
									if (int.TryParse(refNode.Value, out recordId))
									{
										record = ConfiguredApplication.theApp.Store.FindRecordById(recordId);
									}
								}
								comboBox.Initialize(this, false, record, -1, DrawFlags.None);
							}
						}
					}
				}
				else if (this.Activity is WorkOrderActivity2 || (this.Activity is WorkOrderActivity && ConfiguredApplication.Instance.InvokingNugget.InvokingOwnerDrawnListItem != null))
				{
					int itemId = -1;
					if (this.Activity is WorkOrderActivity2)
					{
						itemId = ((WorkOrderActivity2)this.Activity).WorkOrderId;
					}
					else
					{
						itemId = (int)ConfiguredApplication.Instance.InvokingNugget.InvokingOwnerDrawnListItem.Tag;
					}
					CacheItem item = ConfiguredApplication.Instance.Store.GetCacheItem(itemId);
					int dotIndex = reference.IndexOf(".");
					string fieldName = reference.Substring(dotIndex + 1);
					if (reference != "=/")
					{
						// The item's Index, not itemId, goes to ResolveValue here, so the "=ATTR"
						// cache-item fallback looks up that index.
						this.currentValue = ResolveValue(reference, item.Document, item.Index);
					}
					else
					{
						string baseField = ReadAttribute("BASEFIELD", "");
						// No base document or context document is passed, so a "=/" reference
						// reads its base field only.
						this.currentValue = ResolveValue(reference, item.Document, baseField, null, itemId, null);
					}
					if (this.currentValue is DateTime)
					{
						bool namedDateTime = false;
						if (!fieldName.StartsWith("="))
						{
							int tableId = XmlHelper.GetIntAttribute(item.Document.DocumentElement, "NDP", -1);
							if (tableId != -1)
							{
								if (XmlHelper.ReadAttribute(ConfiguredApplication.Instance.Store.ConfigStore.GetPageElement(tableId, fieldName), "TABLE", "NAMEDDATETIMES") == "1")
								{
									namedDateTime = true;
								}
							}
						}
						if (namedDateTime)
						{
							ViewHelpers.SetViewText(this.MainView, Misc.FormatLongDate((DateTime)this.currentValue));
						}
						else
						{
							ViewHelpers.SetViewText(this.MainView, Misc.FormatDateTime((DateTime)this.currentValue));
						}
					}
					else if (this.MainView is HostView)
					{
						ViewHelpers.SetTextViewText(this.MainView as HostView, (string)this.currentValue);
					}
					else
					{
						FieldLayout fieldLayout = this.MainView as FieldLayout;
						if (fieldLayout != null)
						{
							if (fieldLayout.AllowEmpty)
							{
								fieldLayout.BindValue(this, (string)this.currentValue);
							}
							else
							{
								string text = (string)this.currentValue;
								int contextId = -1;
								if (!string.IsNullOrEmpty(text))
								{
									if (text != "!")
									{
										contextId = int.Parse(text);
									}
								}
								ContextInfo contextInfo = contextId != -1 ? ConfiguredApplication.Instance.Store.GetItem(contextId) : null;
								fieldLayout.Bind(this, false, contextInfo);
							}
						}
						else
						{
							ComboBoxRow comboBox = this.MainView as ComboBoxRow;
							if (comboBox != null)
							{
								int recordId = -1;
								ItemRecord2 record = null;
								XmlNode refNode = item.Document.SelectSingleNode("/LISTVIEWROW/" + fieldName + "/@REF");
								if (refNode != null)
								{
									if (int.TryParse(refNode.Value, out recordId))
									{
										record = ConfiguredApplication.theApp.Store.FindRecordById(recordId);
									}
								}
								comboBox.Initialize(this, false, record, -1, DrawFlags.None);
							}
						}
					}
				}
			}
			else
			{
				// The explicit value is stored unchanged, and only the displayed copy has its line
				// breaks converted.
				this.currentValue = value;
				ViewHelpers.SetViewText(this.MainView, ViewHelpers.ConvertLineBreaks(value));
			}
		}

		/// <summary>
		/// Mirrors SetValue's view cases: HostView, ComboBoxRow and AllowEmpty layouts return the
		/// stored string, and other layouts return FirstValue of the item whose id is stored;
		/// empty, "!" or anything unmatched gives "".
		/// </summary>
		public override string GetValue ()
		{
			if (this.currentValue is DateTime)
			{
				// Dates come back as timestamps, the same form ResolveText produces.
				return Misc.FormatTimestamp((DateTime)this.currentValue);
			}
			else if (this.MainView is HostView)
			{
				return (string)this.currentValue;
			}
			else
			{
				FieldLayout fieldLayout = this.MainView as FieldLayout;
				if (fieldLayout != null)
				{
					if (fieldLayout.AllowEmpty)
					{
						return (string)this.currentValue;
					}
					else
					{
						string text = (string)this.currentValue;
						int contextId = -1;
						if (!string.IsNullOrEmpty(text))
						{
							if (text != "!")
							{
								contextId = int.Parse(text);
								if (contextId != -1)
								{
									return ConfiguredApplication.Instance.Store.GetItem(contextId).FirstValue;
								}
							}
						}
					}
				}
				else if (this.MainView is ComboBoxRow)
				{
					return (string)this.currentValue;
				}
			}
			return "";
		}

		/// <summary>
		/// HostView captions get their measured size reset before any width is applied.
		/// </summary>
		public override void LayoutItem (int position, int width)
		{
			HostView caption = this.MainView as HostView;
			if (caption != null)
			{
				caption.SetMeasuredSize(-1, -1);
			}
			// EXPAND, field layouts and combo boxes stretch to the full width minus both margins,
			// e.g. width 300 with margin 8 gives 284.
			if (this.GetBoolAttribute("EXPAND", false) || this.MainView is FieldLayout || this.MainView is ComboBoxRow)
			{
				if (caption != null && this.MainView is FieldLayout)
				{
					((FieldLayout)this.MainView).SetContentWidth(width - 2 * App.Layout.Margin);
				}
				else if (caption != null && this.MainView is ComboBoxRow)
				{
					((ComboBoxRow)this.MainView).SetLayoutWidth(width - 2 * App.Layout.Margin);
				}
				else if (caption == null)
				{
					// A main view that is not a HostView also takes the prefix view's height.
					ViewHelpers.SetSize(this.MainView, width - 2 * App.Layout.Margin, this.PrefixView.Height);
				}
				else
				{
					caption.SetWidth(width - 2 * App.Layout.Margin);
				}
				this.arrangeCaptionedWidget(position, this.PrefixView, this.MainView, width, true);
			}
			else
			{
				// Arranging once sets MainView.Left, which the width below depends on, and the
				// second pass places the view at that new width.
				this.arrangeCaptionedWidget(position, this.PrefixView, this.MainView, width, false);
				if (this.MainView is HostView)
				{
					((HostView)this.MainView).SetWidth(width - this.MainView.Left);
				}
				this.arrangeCaptionedWidget(position, this.PrefixView, this.MainView, width, false);
			}
		}

		/// <summary>
		/// Uses the three-argument ResolveValue, so "=/" references are not resolved against a base
		/// document.
		/// </summary>
		public static string ResolveText (string reference, XmlDocument rowDocument, int itemId)
		{
			object value = ResolveValue(reference, rowDocument, itemId);
			string text = "";
			if (value is DateTime)
			{
				text = Misc.FormatTimestamp((DateTime)value);
			}
			else
			{
				text = (string)value;
			}
			return text;
		}

		internal static int FindElementIndex(XmlDocumentActivity activity, string reference, int defaultIndex)
		{
			return FindElementIndex(activity.HandlerContext, reference, defaultIndex);
		}

		/// <summary>
		/// An empty reference, "!" or "=/" returns defaultIndex; otherwise a field that is not
		/// found returns -1, and a found one is counted.
		/// </summary>
		internal static int FindElementIndex(FormXmlProcessor processor, string reference, int defaultIndex)
		{
			if (!string.IsNullOrEmpty(reference))
			{
				if (reference != "!")
				{
					int dotIndex = reference.IndexOf(".");
					string fieldName = reference.Substring(dotIndex + 1);
					if (reference != "=/")
					{
						XmlElement element = processor.FindNode(fieldName);
						if (element != null)
						{
							return CountChildValues(element);
						}
						else
						{
							return -1;
						}
					}
				}
			}
			return defaultIndex;
		}

		/// <summary>
		/// Sums all non-empty attribute values as integers, e.g. A="2" B="3" gives 5, and
		/// non-numeric values make int.Parse throw. With no non-empty attributes it returns the
		/// number of child elements instead. A null element or one with no children gives -1, while
		/// attributes summing to zero give 0.
		/// </summary>
		public static int CountChildValues (XmlElement element)
		{
			if (element != null)
			{
				int total = 0;
				bool found = false;
				foreach (XmlAttribute attribute in element.SelectNodes("@*"))
				{
					if (!string.IsNullOrEmpty(attribute.Value))
					{
						total += int.Parse(attribute.Value);
						found = true;
					}
				}
				if (found)
				{
					return total;
				}
				else
				{
					int childCount = element.SelectNodes("./*").Count;
					if (childCount > 0)
					{
						return childCount;
					}
				}
			}
			return -1;
		}
	}
}
