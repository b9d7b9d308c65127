using System;
using System.Linq;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using nornedex.General;
using nornedex.General.Utilities;
using nornedex.General.Forms;
using Transfers;
using App.Configuration;

namespace App
{
	public partial class FormXmlProcessor : IPageProvider
	{
		/// <summary>
		/// Appends the selected data rows as a formatted text table with a header line.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="textToParse">Text to parse.</param>
		/// <param name="xmlDocument">The XML document.</param>
		public static void AppendTable(System.Text.StringBuilder sb, string textToParse, XmlDocument xmlDocument)
		{

			// The text is split on ':', and the parts used are 1 = table name, 2 = select clause
			// and 3 = the column list. Part 0 is ignored, and input with fewer than four parts
			// appends nothing. A ':' inside the select clause moves the column list to a different
			// part.
			string[] split = textToParse.Split(':');
			if (split.Length > 3)
			{
				if (xmlDocument != null)
				{
					string tableName = split[1];
					string selectClause = split[2];
					string[] columns = split[3].Split(';');

					// Insert header section and repeated rows
					string headerString = "";
					ArrayList headerApplyValues = new ArrayList();
					// Each column takes four ';' entries: header value, format name, field name
					// and value type. Integer division ignores any leftover entries, so
					// "a;b;c;d;e" gives one column.
					for (int columnCounter = 0; columnCounter < columns.Length / 4; columnCounter++)
					{
						string columnName = columns[columnCounter * 4 + 1];
						// The column name becomes the format specifier of the placeholder. For
						// example "{0:N2}" formats the header value and the row value the same
						// way. A name containing '{' or '}' makes string.Format throw.
						headerString += "{" + columnCounter.ToString() + ":" + columnName + "}" + "\t";
						headerApplyValues.Add(columns[columnCounter * 4]);
					}
					Object[] headerArray = new Object[headerApplyValues.Count];
					headerApplyValues.CopyTo(headerArray);

					sb.Append(string.Format(headerString, headerArray));
					sb.AppendLine();

					// Insert the data
					foreach (XmlElement dataRow in xmlDocument.SelectNodes(StringDecoder.DecodeString(3107) + tableName + StringDecoder.DecodeString(3961) + selectClause))
					{
						string dataRowString = "";
						ArrayList rowValues = new ArrayList();
						for (int columnCounter = 0; columnCounter < columns.Length / 4; columnCounter++)
						{
							string columnName = columns[columnCounter * 4 + 1];
							dataRowString += "{" + columnCounter.ToString() + ":" + columnName + "}" + "\t";

							string fieldName = columns[columnCounter * 4 + 2];
							var xmlValue = XmlHelper.GetNodeText(dataRow, fieldName);

							var valueType = columns[columnCounter * 4 + 3];
							// Empty or missing fields skip the type conversion and go into the row
							// as "".
							if (!string.IsNullOrEmpty(xmlValue))
							{
								if (valueType == "TEXT")
								{
									xmlValue = Misc.WrapInQuotes(Misc.RemoveDoubleQuotes(xmlValue));
								}
								else if (valueType == "INT")
								{
									// Only values that parse as an int are replaced by their
									// language lookup. Any other value is kept as read.
									int i = -1;

									if (int.TryParse(xmlValue, out i))
									{
										xmlValue = ConfiguredApplication.Instance.Store.GetLocalizedName(i);
									}
								}
							}

							rowValues.Add(xmlValue);
						}

						Object[] rowArray = new Object[rowValues.Count];
						rowValues.CopyTo(rowArray);

						var returnAfterDataRow = sb.Append(string.Format(dataRowString, rowArray));
						var returnAfterDataRow1 = sb.AppendLine();
					}
				}
			}
		}

		/// <summary>
		/// Appends the selected data rows as name=value lines.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="textToParse">Text to parse.</param>
		/// <param name="xmlDocument">The XML document.</param>
		public static void AppendList(System.Text.StringBuilder sb, string textToParse, XmlDocument xmlDocument)
		{

			string[] split = textToParse.Split(':');

			// List columns take three ';' entries: label, field name and value type. The label
			// comes first in each group of three, so "Qty;qty;TEXT" prints "Qty=..." for each row.
			int columnStride = 3;

			if (split.Length > 3)
			{
				if (xmlDocument != null)
				{
					string tableName = split[1];
					string selectClause = split[2];
					string[] columns = split[3].Split(';');

					ArrayList columnNames = new ArrayList();

					for (int columnCounter = 0; columnCounter < columns.Length / columnStride; columnCounter++)
					{
						columnNames.Add(columns[columnCounter * columnStride]);
					}

					object[] headerArray = new Object[columnNames.Count];
					columnNames.CopyTo(headerArray);

					bool firstRow = true;

					// Insert the data
					foreach (XmlElement dataRow in xmlDocument.SelectNodes(StringDecoder.DecodeString(3107) + tableName + StringDecoder.DecodeString(3961) + selectClause))
					{
						// A blank line separates rows. Together with the line ended after each
						// row, this leaves one empty line between records and none before the
						// first.
						if (!firstRow)
						{
							var returnAfterDataRow = sb.AppendLine();
						}

						firstRow = false;

						for (int columnCounter = 0; columnCounter < columns.Length / columnStride; columnCounter++)
						{
							// A line break is added before every column except the first, so each
							// name=value pair sits on its own line.
							if (columnCounter != 0)
							{
								var returnAfterDataRow1 = sb.AppendLine();
							}

							string columnName = columns[columnCounter * columnStride + 1];

							var xmlValue = XmlHelper.GetNodeText(dataRow, columnName);

							string valueType = columns[columnCounter * columnStride + 2];

							if (!string.IsNullOrEmpty(xmlValue))
							{
								if (valueType == "TEXT")
								{
									xmlValue = Misc.WrapInQuotes(Misc.RemoveDoubleQuotes(xmlValue));
								}
								else if (valueType == "INT")
								{
									int i = -1;

									if (int.TryParse(xmlValue, out i))
									{
										xmlValue = ConfiguredApplication.Instance.Store.GetLocalizedName(i);
									}
								}
							}

							var returnAfterDataRow = sb.Append(string.Format("{0}={1}", headerArray[columnCounter], xmlValue));
						}

						var returnAfterDataRow4 = sb.AppendLine();
					}
				}
			}
		}

		/// <summary>
		/// Appends the selected data rows as HTML table rows.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="textToParse">Text to parse.</param>
		/// <param name="xmlDocument">The XML document.</param>
		public static void AppendHeaderRows(System.Text.StringBuilder sb, string textToParse, XmlDocument xmlDocument)
		{

			string[] split = textToParse.Split(':');

			if (split.Length > 3)
			{
				if (xmlDocument != null)
				{
					string tableName = split[1];
					string selectClause = split[2];
					string[] columns = split[3].Split(';');

					ArrayList columnNames = new ArrayList();

					sb.Append(StringDecoder.DecodeString(188623));

					// Insert the data
					foreach (XmlElement dataRow in xmlDocument.SelectNodes(StringDecoder.DecodeString(3107) + tableName + StringDecoder.DecodeString(3961) + selectClause))
					{
						var returnAfterDataRow = sb.Append("<tr>");

						ArrayList rowValues = new ArrayList();

						// Here every ';' entry is a field name, with no stride and no type
						// conversion. Values are HTML encoded before they are inserted.
						for (int columnCounter = 0; columnCounter < columns.Length; columnCounter++)
						{
							string columnName = columns[columnCounter];

							var xmlValue = XmlHelper.GetNodeText(dataRow, columnName);

							sb.Append(string.Format("<td>{0}</td>", System.Net.WebUtility.HtmlEncode(xmlValue)));
						}

						var returnAfterDataRow1 = sb.Append("</tr>");
					}

					// The closing tag is written even when no rows match, so the opening markup
					// appended above is always paired with it.
					sb.Append("</table>");
				}
			}
		}

		/// <summary>
		/// Reads the configured path.
		/// </summary>
		/// <returns>System.String.</returns>
		private string ReadConfiguredPath()
		{
			// A value that is not a positive integer, or is missing, returns the "{{NO_ACK}}"
			// marker instead of a path.
			var acknowledgementValue = ConfiguredApplication.Instance.Store.GetItemValue(this.Context.SourceId, "form_seq");

			int acknowledgementId = -1;
			if (!string.IsNullOrEmpty(acknowledgementValue))
			{
				if (int.TryParse(acknowledgementValue, out acknowledgementId))
				{
					if (acknowledgementId > 0)
					{
						return ConfiguredApplication.Instance.Store.GetTaggedValue(acknowledgementId, "form_prefix");
					}
				}
			}

			return "{{NO_ACK}}";
		}

		private string ReadConfiguredSize()
		{
			// As with the path, a missing or non-positive id falls back to a fixed default string
			// instead of looking up the size.
			var acknowledgementValue = ConfiguredApplication.Instance.Store.GetItemValue(this.Context.SourceId, StringDecoder.DecodeString(63479));

			int acknowledgementId = -1;
			if (!string.IsNullOrEmpty(acknowledgementValue))
			{
				if (int.TryParse(acknowledgementValue, out acknowledgementId))
				{
					if (acknowledgementId > 0)
					{
						return ConfiguredApplication.Instance.Store.GetDecimal(acknowledgementId, StringDecoder.DecodeString(188980), decimal.Zero).ToString();
					}
				}
			}

			return StringDecoder.DecodeString(4827);
		}

		/// <summary>
		/// Renders the template.
		/// </summary>
		/// <param name="xmlSourceString">The output writer.</param>
		/// <param name="builder">The builder.</param>
		/// <param name="transferString">The transfer string.</param>
		private void RenderTemplate(IOutputWriter xmlSourceString, IAttributeWriter builder, string transferString)
		{

			int startProcessingPosition = 0;
			string startMarker1 = "##TRANS:";

			// Each marker is enclosed by two "##TRANS:" occurrences, so the second search begins
			// one character past the first match and the handler text is the part between the two
			// markers.
			while (startProcessingPosition <= transferString.Length - 1)
			{
				int startCode1 = transferString.IndexOf(startMarker1, startProcessingPosition);

				//None found, so exit the routine
				if (startCode1 == -1)
				{
					if (startProcessingPosition == 0)
					{
						//This routine was called and there was no custom logic at all
						xmlSourceString.AddItem(transferString);
					}
					else
					{
						//No other start codes were found but some logic was found at the start of the string
						//Add the rest of that logic
						xmlSourceString.AddItem(transferString.Substring(startProcessingPosition));
					}

					return;
				}

				// A start marker with no closing marker is not treated as a marker; everything
				// from the current position, including the marker, is written out unchanged.
				int stopCode1 = transferString.IndexOf(startMarker1, startCode1 + 1);
				//Has a start code been found but no end code, the rest of the string must be a part of the calculation so just exit
				if (stopCode1 == -1)
				{
					xmlSourceString.AddItem(transferString.Substring(startProcessingPosition));
					return;
				}
				else
				{
					//Some logic was found that should be added into the string
					xmlSourceString.AddItem(transferString.Substring(startProcessingPosition, startCode1 - startProcessingPosition));

					//If the logic found is an xml handler, handle it
					string xmlHandler = transferString.Substring(startCode1 + startMarker1.Length, (stopCode1) - (startCode1 + startMarker1.Length));

					//Find out what the xml handler is and create it
					if (xmlHandler.StartsWith("T"))
					{
						string myRef = xmlHandler.Substring(1);
						string cachedLangRef = null;

						// A "T" handler can take a second "T" as a separator. For "T12T5" the
						// section reference is "12" and the cached language reference is "5". A
						// lone trailing "T" gives an empty language reference.
						int indexOfT = myRef.IndexOf("T");
						if (indexOfT > 0)
						{
							// IndexOf never returns the length of the string, so this check is
							// always true once indexOfT is positive.
							if (indexOfT != myRef.Length)
							{
								cachedLangRef = myRef.Substring(indexOfT + 1);
								myRef = myRef.Substring(0, indexOfT);
							}
						}

						System.Xml.XmlNode tmp = FindSectionDeep(myRef);
						if (tmp != null)
						{
							this.WriteElementValues(builder, tmp, true, cachedLangRef, -1);
						}
					}
					else if (xmlHandler.StartsWith("$"))
					{
						string functionHandler = xmlHandler.Substring(1).ToLower();
						string trans = null;
						// The "element" handler writes its output through the group calls and
						// returns no text. Every other "$" name is resolved to a value, and that
						// value is added only if it is not empty.
						if (functionHandler != "element")
						{
							trans = ResolveValue(functionHandler);
						}
						else
						{
							foreach (XmlElement tmp in this.rootNode.SelectNodes(StringDecoder.DecodeString(188996)))
							{
								foreach (XmlNode referencedNode in tmp.SelectNodes(StringDecoder.DecodeString(117974)))
								{
									// These calls run in this order for each referenced node, so
									// every node starts its own named group and calculation before
									// its child values are written.
									xmlSourceString.EmbedStaticCalculations();
									xmlSourceString.NewItemGroup();
									xmlSourceString.SetGroupName(((XmlElement)referencedNode).GetAttribute(StringDecoder.DecodeString(2305)));
									xmlSourceString.NewCalculation();

									foreach (XmlNode childNode in referencedNode.SelectNodes(StringDecoder.DecodeString(109557)))
									{
										this.WriteElementValues(builder, childNode, false, null, -1);
									}
								}
							}
						}

						if (!string.IsNullOrEmpty(trans))
						{
							xmlSourceString.AddItem(trans);
						}
					}
				}

				// Resuming past the full closing marker carries on from the text after the
				// marker.
				startProcessingPosition = stopCode1 + startMarker1.Length;
			}

		}

		/// <summary>
		/// Finds the element.
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns>System.Xml.XmlElement.</returns>
		public System.Xml.XmlElement FindElement(string v)
		{
			System.Xml.XmlNode result;

			if (!string.IsNullOrEmpty(v))
			{
				// The name is placed straight into the XPath literal, so a name containing a
				// single quote makes the expression invalid. A null or empty name matches the
				// first element of any name.
				result = this.rootNode.SelectSingleNode("element[@name='" + v + "']/...");
			}
			else
			{
				result = this.rootNode.SelectSingleNode("element/...");
			}

			return (System.Xml.XmlElement)result;
		}

		/// <summary>
		/// Determines whether the element exists.
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns>System.Boolean.</returns>
		public bool HasElement(string v)
		{
			return this.FindElement(v) != null;
		}

		/// <summary>
		/// Embeds the element ready.
		/// </summary>
		/// <returns>System.Boolean.</returns>
		public bool EmbedElementReady()
		{
			return this.EmbedElementReady(null);
		}

		/// <summary>
		/// Embeds the element ready.
		/// </summary>
		/// <param name="v">The v.</param>
		/// <returns>System.Boolean.</returns>
		public bool EmbedElementReady(string v)
		{
			System.Xml.XmlElement el = this.FindElement(v);
			if (el != null)
			{
				string padIdString = el.GetAttribute("rows");
				string linkedPadID = null;
				// The "rows" attribute is resolved to a value. An element result supplies its id
				// attribute, and any other non-null result is used through its string form.
				object foundRow = ReadNodeValue(-1, padIdString, 0);

				if (foundRow is System.Xml.XmlElement)
				{
					linkedPadID = ((System.Xml.XmlElement)foundRow).GetAttribute(StringDecoder.DecodeString(3100));
				}
				else if (foundRow != null)
				{
					linkedPadID = foundRow.ToString();
				}

				if (!string.IsNullOrEmpty(linkedPadID))
				{
					string startAcknowledgementString = el.GetAttribute("currackno");
					if (!string.IsNullOrEmpty(startAcknowledgementString))
					{
						// int.Parse throws if either the linked id or the "currackno" attribute is
						// not an integer. An empty attribute returns false instead.
						int linkedPadId = int.Parse(linkedPadID);
						int startAcknowledgementNumber = int.Parse(startAcknowledgementString);

						return ConfiguredApplication.Instance.Store.CheckEmbedForReady(linkedPadId, startAcknowledgementNumber);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the page id.
		/// </summary>
		/// <returns>System.Int32.</returns>
		public int GetPageId()
		{
			var el = this.FindElement(null);

			if (el != null)
			{
				var padIdString = el.GetAttribute("rows");
				string linkedPadID = null;
				object foundRow = ReadNodeValue(-1, padIdString, 0);

				if (foundRow is System.Xml.XmlElement)
				{
					linkedPadID = ((System.Xml.XmlElement)foundRow).GetAttribute(StringDecoder.DecodeString(3100));
				}
				else if (foundRow != null)
				{
					linkedPadID = foundRow.ToString();
				}

				if (!string.IsNullOrEmpty(linkedPadID))
				{
					// Returns -1 when there is no element or the id resolves to empty. int.Parse
					// throws on a non-numeric id.
					return int.Parse(linkedPadID);
				}
			}
			return -1;
		}

		#region IPageProvider Members

		System.Xml.XmlDocument IPageProvider.GetDocument()
		{
			return this.rootNode;
		}

		string IPageProvider.GetPageText(int padId)
		{
			return ConfiguredApplication.Instance.Store.GetLocalizedName(padId);
		}

		string IPageProvider.GetPageTextByKey(int padId, string PadFieldDescription)
		{
			return ConfiguredApplication.Instance.Store.GetTaggedValue(padId, PadFieldDescription);
		}

		string IPageProvider.GetDetailText(int padId, string PadFieldDescription)
		{
			return ConfiguredApplication.Instance.Store.GetItemValue(padId, PadFieldDescription);
		}

		string IPageProvider.GetSummaryText(int languageOverride, string PadFieldDescription)
		{
			return ConfiguredApplication.Instance.Store.GetDisplayName(languageOverride, PadFieldDescription);
		}

		ListItemRecord IPageProvider.GetPageList()
		{
			return this.Context;
		}

		#endregion

		public void SetSortOrder(int transferFactoryID)
		{
			recordIndex = transferFactoryID;
		}

		/// <summary>
		/// Saves the pad.
		/// </summary>
		public void Save()
		{
			var application = ConfiguredApplication.theApp;
			// The session is loaded before saving, so the data written is the current state under
			// this document key and record index.
			this.LoadSession();

			application.Store.ImportDocument(this.documentKey, ImportSource.Saved, true, this.recordIndex);
		}

		/// <summary>
		/// Copies the pad.
		/// </summary>
		/// <param name="staffID">The staff ID.</param>
		/// <param name="copyReason">The copy reason.</param>
		/// <param name="copyAttachment">if set to <c>true</c> [copy attachment].</param>
		/// <param name="copiedPad">The copied pad.</param>
		public void WriteNode(int staffID, int copyReason, bool copyAttachment, FormXmlProcessor copiedPad)
		{
			var padXML = new System.Xml.XmlDocument();
			var padIdElement = padXML.CreateElement("form");
			padXML.AppendChild(padIdElement);

			XmlHelper.AppendElement(padXML, padIdElement, "guid", this.ContextId2);
			XmlHelper.AppendElement(padXML, padIdElement, "staffid", staffID);

			// A copy reason of -1 means none, and the element is left out. The copy-attachment
			// flag is written only when it is requested.
			if (copyReason != -1)
			{
				XmlHelper.AppendElement(padXML, padIdElement, "copyreason", copyReason);
			}

			if (copyAttachment)
			{
				XmlHelper.AppendElement(padXML, padIdElement, "copyattachment", StringDecoder.DecodeString(4830));
			}

			if (copiedPad != null && copiedPad.WorkingDocument != null)
			{
				XmlElement dataElement = padXML.CreateElement("data");
				// The copied document is nested inside "data" as XML markup, not as escaped text,
				// so it stays parseable as a subtree of the request.
				dataElement.InnerXml = copiedPad.WorkingDocument.OuterXml;
				padIdElement.AppendChild(dataElement);
			}

			ConfiguredApplication.Instance.Store.UpdateDocument(padXML, ConfiguredApplication.Instance.UserId);
		}

		/// <summary>
		/// Runs the pending logic when the root document asks for it.
		/// </summary>
		public void LogPending()
		{
			// The validation logic runs only when the root document reports itself as hidden.
			if (this.rootNode.IsHidden())
			{
				Navigator.Update(ConfiguredApplication.Instance.AppState);
			}
		}

		internal System.Xml.XmlElement FindNode(string path)
		{
			if (this.Document != null)
			{
				return (System.Xml.XmlElement)this.Document.SelectSingleNode(StringDecoder.DecodeString(164082) + path);
			}

			return null;
		}

		public static string GetAttributeValue(System.Xml.XmlDocument document, string name)
		{
			System.Xml.XmlElement element = FindElement(document, name);
			if (element != null)
			{
				return XmlHelper.GetNodeText(element, StringDecoder.DecodeString(68316));
			}

			return "";
		}
	}
}
