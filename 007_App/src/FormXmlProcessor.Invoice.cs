/*
 * Turns form values into a text invoice page. BuildReport first gathers names, address, reference
 * fields and item rows into attributes of an in-memory XML header element. When prices are shown
 * it also computes the subtotal, tax and total. It then reads those attributes back and writes the
 * page through the Write helpers. Every helper appends to the shared documentPath string and most
 * also add to lineCount, which WritePageHeader uses to start a new page and bump cachedIndex.
 * BuildReport resets documentPath on entry, so one call produces one finished page.
 */
namespace App {
	using System;
	using System.Collections;
	using nornedex.General;
	using System.Xml;
	using System.Xml.XPath;
	using nornedex.General.Forms;
	
	
	public partial class FormXmlProcessor : IPageProvider {
		
		/// <summary>
		/// Null and empty text are both skipped, so nothing is appended and lineCount stays
		/// unchanged.
		/// </summary>
		private void WriteOptionalLine(String text) {
			if ((text != null)) {
				if ((text != "")) {
					WriteLine(text);
				}
			}
		}
		
		/// <summary>
		/// Flags are applied in order, so thirdVariant overrides secondVariant, which overrides the
		/// firstVariant choice. The line is written only when text is non-empty.
		/// </summary>
		private void WriteStatusLine(Boolean firstVariant, String text, Boolean secondVariant, Boolean thirdVariant) {
			String label = (firstVariant ? StringDecoder.DecodeString(184228) : StringDecoder.DecodeString(184205));
			if (secondVariant) {
				label = StringDecoder.DecodeString(184245);
			}
			if (thirdVariant) {
				label = StringDecoder.DecodeString(184264);
			}
			if ((text != null)) {
				if ((text != "")) {
					WriteLine(((label + StringDecoder.DecodeString(5396)) 
								+ text));
				}
			}
		}
		
		private void WriteLabelLine(String text) {
			if ((text != null)) {
				if ((text != "")) {
					WriteLine((StringDecoder.DecodeString(184295) 
								+ text));
				}
			}
		}
		
		/// <summary>
		/// Writes a field right-aligned to width by prefixing queryTemplate characters. Text longer
		/// than width, or a queryTemplate shorter than width minus the text length, makes Substring
		/// throw. Unlike WriteLine, this does not add to lineCount.
		/// </summary>
		private void WritePaddedField(Int32 width, String text) {
			documentPath = (documentPath 
						+ (StringDecoder.DecodeString(184322) 
							+ (queryTemplate.Substring(0, (width - text.Length)) 
								+ (text + StringDecoder.DecodeString(184381)))));
			documentPath = (documentPath + StringDecoder.DecodeString(184144));
		}
		
		/// <summary>
		/// All four lines are written only when a signature is present, and none are written
		/// otherwise.
		/// </summary>
		private void WriteSignature(String nameLine, String dateLine, String signature) {
			if (!String.IsNullOrEmpty(signature)) {
				WriteLine(StringDecoder.DecodeString(184392));
				WriteLine(signature);
				WriteLine((StringDecoder.DecodeString(184417) 
							+ dateLine));
				WriteLine((StringDecoder.DecodeString(184450) 
							+ nameLine));
			}
		}
		
		private void WriteLine(String text) {
			AppendText(text, true);
		}
		
		/// <summary>
		/// Every call counts as one line in lineCount, which WritePageHeader compares against its
		/// page limit.
		/// </summary>
		private void AppendText(String text, Boolean newLine) {
			documentPath = (documentPath + text);
			documentPath = (documentPath + StringDecoder.DecodeString(184144));
			lineCount = (lineCount + 1);
		}
		
		private String BuildReport() {
			// Starts a fresh body. Helpers called later append to this value, and the result is
			// returned wrapped in a prefix and a closing string.
			documentPath = StringDecoder.DecodeString(184473);
			XmlDocument document = new XmlDocument();
			document.LoadXml(StringDecoder.DecodeString(184530));
			// The loaded template must contain a node matching this query. Otherwise header is
			// null and the first SetAttribute fails.
			XmlElement header = (document.SelectSingleNode(StringDecoder.DecodeString(184545)) as XmlElement);
			Boolean firstVariant = false;
			Boolean secondVariant = false;
			Boolean thirdVariant = false;
			header.SetAttribute(StringDecoder.DecodeString(184554), Context.Timestamp.ToShortDateString());
			Boolean isAlternative = (ReadValue(StringDecoder.DecodeString(184581), 0, -1) == StringDecoder.DecodeString(62431));
			Boolean usesFormAddress = false;
			// For these two primary names the address comes from form fields instead of Context,
			// and usesFormAddress later forces prices to be shown.
			if (((Context.PrimaryName == StringDecoder.DecodeString(184598)) 
						|| (Context.PrimaryName == StringDecoder.DecodeString(184621)))) {
				usesFormAddress = true;
				header.SetAttribute(StringDecoder.DecodeString(184654), ReadValue(StringDecoder.DecodeString(184956), 0, -1));
				String address = ReadValue(StringDecoder.DecodeString(184979), 0, -1);
				String addressPart2 = ReadValue(StringDecoder.DecodeString(185004), 0, -1);
				String addressPart3 = ReadValue(StringDecoder.DecodeString(185029), 0, -1);
				String addressPart4 = ReadValue(StringDecoder.DecodeString(185038), 0, -1);
				String addressPart5 = ReadValue(StringDecoder.DecodeString(185051), 0, -1);
				// Parts are joined with a separator only when non-empty. For example, parts "A",
				// "", "C", "" yield "A" + separator + "C".
				if (!String.IsNullOrEmpty(addressPart2)) {
					address = (address 
								+ (StringDecoder.DecodeString(59) + addressPart2));
				}
				if (!String.IsNullOrEmpty(addressPart3)) {
					address = (address 
								+ (StringDecoder.DecodeString(59) + addressPart3));
				}
				if (!String.IsNullOrEmpty(addressPart4)) {
					address = (address 
								+ (StringDecoder.DecodeString(59) + addressPart4));
				}
				if (!String.IsNullOrEmpty(addressPart5)) {
					address = (address 
								+ (StringDecoder.DecodeString(59) + addressPart5));
				}
				header.SetAttribute(StringDecoder.DecodeString(184702), address);
				header.SetAttribute(StringDecoder.DecodeString(184733), "");
				header.SetAttribute(StringDecoder.DecodeString(184898), "");
			}
			else {
				header.SetAttribute(StringDecoder.DecodeString(184654), Context.PrimaryName);
				header.SetAttribute(StringDecoder.DecodeString(184679), Context.SecondaryName);
				header.SetAttribute(StringDecoder.DecodeString(184702), Context.SecondaryDetail);
				header.SetAttribute(StringDecoder.DecodeString(184733), ReadValue(StringDecoder.DecodeString(184756), 0, -1));
				// Uses a details line built from two fields plus an optional range. Otherwise a
				// single form value is used.
				if ((ReadValue(StringDecoder.DecodeString(184779), 0, -1) == StringDecoder.DecodeString(119920))) {
					String details = ReadValue(StringDecoder.DecodeString(184814), 0, -1);
					String detailsExtra = ReadValue(StringDecoder.DecodeString(184837), 0, -1);
					if (!String.IsNullOrEmpty(detailsExtra)) {
						details = (details 
									+ (StringDecoder.DecodeString(68040) + detailsExtra));
					}
					String rangeStart = ReadValue(StringDecoder.DecodeString(184860), 0, -1);
					String rangeEnd = ReadValue(StringDecoder.DecodeString(184875), 0, -1);
					// The range is added when either end is present. A start of "1" with an empty
					// end still appends the separator, "1", the range separator and "".
					if ((!String.IsNullOrEmpty(rangeStart) || !String.IsNullOrEmpty(rangeEnd))) {
						details = (details 
									+ (StringDecoder.DecodeString(68040) + (rangeStart + (StringDecoder.DecodeString(5396) + rangeEnd))));
					}
					header.SetAttribute(StringDecoder.DecodeString(184898), details);
				}
				else {
					header.SetAttribute(StringDecoder.DecodeString(184898), ReadValue(StringDecoder.DecodeString(184927), 0, -1));
				}
			}
			header.SetAttribute(StringDecoder.DecodeString(185068), ReadValue(StringDecoder.DecodeString(5887), 0, -1));
			header.SetAttribute(StringDecoder.DecodeString(185083), ReadValue(StringDecoder.DecodeString(185106), 0, -1));
			header.SetAttribute(StringDecoder.DecodeString(174979), ReadValue(StringDecoder.DecodeString(185129), 0, -1));
			String storeValue = nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetItemValue(Context.SecondaryId, StringDecoder.DecodeString(106299));
			// The non-short-circuit | evaluates every operand. Prices are shown when the store
			// value matches either string, when the form address is used, or when the alternative
			// layout is chosen.
			Boolean showPrices = ((((storeValue == StringDecoder.DecodeString(4833)) 
						|| (storeValue == StringDecoder.DecodeString(106314))) 
						| (usesFormAddress | isAlternative)));
			Object itemsNode = ReadNodeValue(-1, StringDecoder.DecodeString(96999), 0);
			XmlElement itemsElement = (document.CreateElement(StringDecoder.DecodeString(182704)) as XmlElement);
			header.AppendChild(itemsElement);
			if ((itemsNode is XmlElement)) {
				// Prices also require at least one node in the items element matching this query.
				// The resulting flag is stored on the header for WriteElement.
				Boolean pricesShown = (showPrices 
							&& (((XmlElement)(itemsNode)).SelectNodes(StringDecoder.DecodeString(185140)).Count > 0));
				header.SetAttribute(StringDecoder.DecodeString(185157), pricesShown.ToString());
				decimal subtotal = decimal.Zero;
				// The enumerator is walked by hand and disposed in the finally block when it
				// implements IDisposable, the same as a foreach would do.
				IEnumerator items = ((XmlElement)(itemsNode)).SelectNodes(StringDecoder.DecodeString(63472)).GetEnumerator();
				try {
					while (items.MoveNext()) {
						XmlElement item = ((XmlElement)(items.Current));
						String itemId = item.GetAttribute(StringDecoder.DecodeString(136034));
						String itemName = "";
						String itemAttribute = "";
						if (!String.IsNullOrEmpty(itemId)) {
							// Int32.Parse throws on a non-numeric id. An empty id leaves the name
							// and attribute empty.
							Int32 itemNumber = Int32.Parse(itemId);
							itemName = nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetRecordName(itemNumber);
							itemAttribute = nornedex.General.Forms.ConfiguredApplication.theApp.Store.GetItemValue(itemNumber, StringDecoder.DecodeString(135601));
						}
						String quantity = item.GetAttribute(StringDecoder.DecodeString(169549));
						String extraQuantity = item.GetAttribute(StringDecoder.DecodeString(179133));
						String price = item.GetAttribute(StringDecoder.DecodeString(136287));
						XmlElement line = (document.CreateElement(StringDecoder.DecodeString(63472)) as XmlElement);
						itemsElement.AppendChild(line);
						line.SetAttribute(StringDecoder.DecodeString(185178), itemName);
						line.SetAttribute(StringDecoder.DecodeString(94536), itemAttribute);
						line.SetAttribute(StringDecoder.DecodeString(185191), quantity);
						line.SetAttribute(StringDecoder.DecodeString(179133), extraQuantity);
						// Price attributes and subtotal accumulation happen only when prices are
						// shown, so otherwise subtotal stays zero.
						if (pricesShown) {
							line.SetAttribute(StringDecoder.DecodeString(136287), price);
							Int32 count = 0;
							// Both quantities add to the count. For example, quantity 2, extra 1
							// and price 10 add 30 to subtotal. A non-numeric quantity makes
							// Int32.Parse throw.
							if (!String.IsNullOrEmpty(quantity)) {
								count = (count + Int32.Parse(quantity));
							}
							if (!String.IsNullOrEmpty(extraQuantity)) {
								count = (count + Int32.Parse(extraQuantity));
							}
							subtotal = (subtotal + (count * ViewHelpers.ParseDecimalInCulture(price, decimal.Zero, null)));
						}
					}
				}
				finally {
					IDisposable dispose = (items as IDisposable);
					if ((dispose != null)) {
						dispose.Dispose();
					}
				}
				if (pricesShown) {
					itemsElement.SetAttribute(StringDecoder.DecodeString(185204), subtotal.ToString());
					// decimal(150, 0, 0, false, 1) is 15.0, used when the section has no rate
					// attribute.
					decimal rate = new decimal(150, 0, 0, false, 1);
					String rateText = FindSectionDeep(StringDecoder.DecodeString(96999)).GetAttribute(StringDecoder.DecodeString(128282));
					if (!String.IsNullOrEmpty(rateText)) {
						// Passes the current rate as the second argument, matching how the price
						// parse passes zero.
						rate = ViewHelpers.ParseDecimalInCulture(rateText, rate, null);
					}
					// The rate is a percentage. A subtotal of 200 at 15.0 gives a tax of 30 and a
					// total of 230.
					decimal taxAmount = (subtotal * rate / 100);
					itemsElement.SetAttribute(StringDecoder.DecodeString(133329), rate.ToString());
					itemsElement.SetAttribute(StringDecoder.DecodeString(185225), taxAmount.ToString(StringDecoder.DecodeString(94708)));
					itemsElement.SetAttribute(StringDecoder.DecodeString(185244), ((subtotal + taxAmount).ToString(StringDecoder.DecodeString(94708))));
				}
			}
			// Logs the whole assembled XML before the text page is written.
			ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), (StringDecoder.DecodeString(185265) + document.OuterXml));
			String title = StringDecoder.DecodeString(185318);
			if (isAlternative) {
				title = StringDecoder.DecodeString(185361);
			}
			// The title is inserted into a format string to form the prefix placed before the body
			// on return.
			String prefix = String.Format(StringDecoder.DecodeString(185404), title);
			String nameLine = (firstVariant ? StringDecoder.DecodeString(186227) : StringDecoder.DecodeString(186210));
			String dateLine = (firstVariant ? StringDecoder.DecodeString(186261) : StringDecoder.DecodeString(186244));
			String signature = (firstVariant ? StringDecoder.DecodeString(186309) : StringDecoder.DecodeString(186278));
			if (secondVariant) {
				nameLine = StringDecoder.DecodeString(186350);
				dateLine = StringDecoder.DecodeString(186367);
				signature = StringDecoder.DecodeString(186384);
			}
			if (thirdVariant) {
				nameLine = StringDecoder.DecodeString(186405);
				dateLine = StringDecoder.DecodeString(186422);
				signature = StringDecoder.DecodeString(183927);
			}
			// From here on, the page is written only from header attributes, so anything not set
			// above reads back as an empty string.
			XmlElement source = header;
			WriteHeader(firstVariant, source.GetAttribute(StringDecoder.DecodeString(184554)), source.GetAttribute(StringDecoder.DecodeString(184654)), source.GetAttribute(StringDecoder.DecodeString(184702)), secondVariant, thirdVariant);
			AppendLine(source.GetAttribute(StringDecoder.DecodeString(184733)));
			AppendLabeledLine(source.GetAttribute(StringDecoder.DecodeString(184679)));
			AppendMultiline(source.GetAttribute(StringDecoder.DecodeString(184898)));
			WriteBlankLine();
			WriteOptionalLine(title);
			WriteStatusLine(firstVariant, source.GetAttribute(StringDecoder.DecodeString(185068)), secondVariant, thirdVariant);
			WriteLabelLine(source.GetAttribute(StringDecoder.DecodeString(185083)));
			// This text goes around the item block without touching lineCount.
			documentPath = (documentPath + StringDecoder.DecodeString(186439));
			WriteElement(source.GetAttribute(StringDecoder.DecodeString(185157)), itemsElement, isAlternative);
			documentPath = (documentPath + StringDecoder.DecodeString(186550));
			// The standard layout ends with a signature block, and the alternative layout ends
			// with the remark footer instead.
			if ((isAlternative == false)) {
				WriteBlankLine();
				WriteSignature(nameLine, dateLine, signature);
			}
			else {
				WriteFooter(source.GetAttribute(StringDecoder.DecodeString(174979)));
			}
			return (((prefix + documentPath) + StringDecoder.DecodeString(186575)));
		}
		
		/// <summary>
		/// The remark and its blank line are written only when non-empty. The two closing lines are
		/// always written.
		/// </summary>
		private void WriteFooter(String remark) {
			if (!String.IsNullOrEmpty(remark)) {
				WriteBlankLine();
				WriteLine(remark);
			}
			WriteBlankLine();
			WriteLine(StringDecoder.DecodeString(186616));
			WriteLine(StringDecoder.DecodeString(186725));
		}
		
		private void WritePageHeader(String code, String description, String quantity, String unitPrice, String amount) {
			// Past 51 lines, eight line breaks are appended, lineCount restarts at 3 and
			// cachedIndex advances to the next page.
			if ((lineCount > 51)) {
				documentPath = (documentPath + StringDecoder.DecodeString(184144));
				documentPath = (documentPath + StringDecoder.DecodeString(184144));
				documentPath = (documentPath + StringDecoder.DecodeString(184144));
				documentPath = (documentPath + StringDecoder.DecodeString(184144));
				documentPath = (documentPath + StringDecoder.DecodeString(184144));
				documentPath = (documentPath + StringDecoder.DecodeString(184144));
				documentPath = (documentPath + StringDecoder.DecodeString(184144));
				documentPath = (documentPath + StringDecoder.DecodeString(184144));
				lineCount = 3;
				cachedIndex = (cachedIndex + 1);
			}
			String padding = StringDecoder.DecodeString(186865);
			// Builds fixed columns of widths 11, 28, 13, 13 and 12. Code and description are cut
			// from the left after padding on the right. The three numbers keep their last 13, 13
			// and 12 characters after padding on the left, so longer values lose their leading
			// characters. The padding must be long enough for each Substring.
			String row = ((((((code + padding).Substring(0, 11) + (description + padding).Substring(0, 28)) + (padding + quantity).Substring(((padding + quantity).Length - 13)) + (padding + unitPrice).Substring(((padding + unitPrice).Length - 13))) + (padding + amount).Substring(((padding + amount).Length - 12)))));
			documentPath = (documentPath + (StringDecoder.DecodeString(184322) + (row + StringDecoder.DecodeString(184381))));
			documentPath = (documentPath + StringDecoder.DecodeString(184144));
			lineCount = (lineCount + 1);
		}
		
		/// <summary>
		/// Adds an empty line and counts it like a written line.
		/// </summary>
		private void WriteBlankLine() {
			documentPath = (documentPath + StringDecoder.DecodeString(184144));
			lineCount = (lineCount + 1);
		}
	}
}
