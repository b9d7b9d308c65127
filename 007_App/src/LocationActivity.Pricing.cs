/*
 * Computes calculated values for form fields, as decimals in GetPrice and as strings in
 * GetDisplayText, by reading stored settings and walking the activity's form tree of sections,
 * controls and child nodes. GetPrice branches on the key: restriction keys read stored counts,
 * "total_pennies" keys sum option-group rows and combo selections while building an XML document
 * that replaces the TOTAL field's value, and other keys total amount fields. GetDisplayText either
 * tallies card error nodes into two error fields or formats a read value through a store lookup or
 * the settings provider's substitution.
 */
using System.Xml;
using Android.Locations;
using nornedex.General.Forms;
using Annotation;

namespace App
{
	public partial class LocationActivity : ActivityBase, ILocationListener
	{
		/// <summary>
		/// Method to work out a Calculated attribute for a given element
		/// </summary>
		public decimal GetPrice(IResultDocument settingsProvider, string key, string attribute, int index, int subIndex)
		{
			if (key.StartsWith("rcc.restrictions.num_places"))
			{
				// The key starts with "rcc.", so the first dot is always at position 3 and
				// restrictionKey always begins "restrictions.num_places"; prefix is therefore
				// always "res", and the booked key is "res.actual.booked".
				int dotIndex = key.IndexOf(".");
				string restrictionKey = key.Substring(dotIndex + 1);
				int restrictionId = ParseInt(restrictionKey);

				string prefix = restrictionKey.Substring(0, 3);

				// Any restriction id not listed here, or a listed case whose stored text is empty,
				// ends at the zero return after the switch.
				switch (restrictionId)
				{
					case 250140:
						string bookedKey = prefix + ".actual.booked";
						if (!string.IsNullOrEmpty(bookedKey))
						{
							string booked = ReadString(bookedKey);

							if (!string.IsNullOrEmpty(booked))
							{
								return ViewHelpers.ParseDecimalOrDefault(booked, decimal.Zero);
							}
						}
						return 0;
					case 250030:
						return 0;
					case 247840:
						string count = ReadString(prefix + ".count");

						if (!string.IsNullOrEmpty(count))
						{
							return ViewHelpers.ParseDecimalOrDefault(count, decimal.Zero);
						}
						break;
					case 247841:
						// Reads the ".count" setting stored for the current user rather than one
						// keyed by the prefix.
						string userCount = ConfiguredApplication.Instance.Store.GetSetting(ConfiguredApplication.Instance.CurrentUser.UserId, ".count");

						if (!string.IsNullOrEmpty(userCount))
						{
							return ViewHelpers.ParseDecimalOrDefault(userCount, decimal.Zero);
						}
						break;
				}
				return decimal.Zero;
			}
			else if (key.StartsWith("total_pennies"))
			{
				decimal total = 0;

				bool found = false;
				// TOTAL at the same index and subIndex; if it is missing or not an option group,
				// option-group rows are neither summed nor written back.
				OptionGroupControl totalField = FindField("TOTAL", index, subIndex) as OptionGroupControl;
				XmlDocument document = null;
				XmlElement root = null;

				// Rate stays 1.0 unless both the TOTAL field and a settings provider exist and a
				// stored rate text is present.
				decimal rate = 1.0m;
				if (totalField != null && settingsProvider != null)
				{
					string rateText = ConfiguredApplication.theApp.Store.GetSettingValue(settingsProvider.GetInstanceCount(), ".value");
					if (!string.IsNullOrEmpty(rateText))
					{
						ViewHelpers.TryParseDecimal(rateText, out rate, null);
					}
				}

				// Counts only rows that saved to XML; used later to trim the TOTAL field's rows.
				int rowCount = 0;
				foreach (FormSection section in this.Root.Children)
				{
					foreach (ControlNode control in section.Children)
					{
						foreach (TabNode node in control.Children)
						{
							if (node is OptionGroupControl)
							{
								OptionGroupControl group = (OptionGroupControl)node;

								bool hasValue = false;
								// Skips the TOTAL group itself so its own rows are not added into
								// the total they describe.
								if (totalField != null && node != totalField)
								{
									foreach (FieldRowPanel row in group.Rows)
									{
										// The document and its "oceq" root are created lazily by
										// whichever branch first needs them, so they stay null if
										// nothing is written.
										if (document == null)
										{
											document = new XmlDocument();
											root = document.CreateElement("oceq");
											var appendedRoot = document.AppendChild(root);
										}

										XmlElement element = document.CreateElement("ovrd");
										if (row.SaveToXml(element))
										{
											if (!element.HasAttribute("value"))
											{
												// A row saved without a value gets one from its
												// selected index: e.g. index 340 at rate 1.0 gives
												// 3.4, written as "3".
												decimal amount = row.GetSelectedIndex(0) * rate;
												element.SetAttribute("value", (amount / 100).ToString("F0"));
											}
											else
											{
												// If any saved row already carried a value, the
												// group total below is taken as is rather than
												// divided by 100.
												hasValue = true;
											}

											var appendedRow = root.AppendChild(element);

											rowCount++;
										}
									}

									if (hasValue)
									{
										total += group.GetTotal(attribute, rate);
									}
									else
									{
										// E.g. a group total of 1200 adds 12 here.
										total += group.GetTotal(attribute, rate) / 100;
									}
									found = true;
								}
							}
							else if (node is IComboHost)
							{
								// For "total_pennies_42", only a combo using list 42 with a
								// positive selection adds an XML row, carrying name and id but no
								// value, and nothing is added to the total.
								if (key.StartsWith("total_pennies_"))
								{
									string listText = key.Substring("total_pennies_".Length);
									int listId = -1;
									if (int.TryParse(listText, out listId))
									{
										if (((IComboHost)node).GetComboBox().ListIdInUse == listId)
										{
											int selectedId = ((IComboHost)node).GetComboBox().SelectedId();

											if (selectedId > 0)
											{
												if (document == null)
												{
													document = new XmlDocument();
													root = document.CreateElement("oceq");
													var appendedRoot = document.AppendChild(root);
												}
												XmlElement element = document.CreateElement("ovrd");
												element.SetAttribute("variable", ConfiguredApplication.Instance.Store.GetRecordName(selectedId));
												element.SetAttribute("unique_id", selectedId.ToString());

												root.AppendChild(element);

												found = true;
											}
										}
									}
								}
								else if (node.Element.Name == "ovrd")
								{
									int selectedId = ((IComboHost)node).GetComboBox().SelectedId();
									if (selectedId > 0 && node.IsConditionMet)
									{
										if (node.Parent.IsConditionMet)
										{
											if (document == null)
											{
												document = new XmlDocument();
												root = document.CreateElement("oceq");
												var appendedRoot = document.AppendChild(root);
											}
											XmlElement element = document.CreateElement("ovrd");
											element.SetAttribute("variable", ConfiguredApplication.Instance.Store.GetRecordName(selectedId));
											element.SetAttribute("unique_id", selectedId.ToString());

											// Prices come from the display variable when the store
											// gives a positive id for it, otherwise from the
											// selection itself.
											int displayId = ConfiguredApplication.Instance.Store.GetItemInt(selectedId, "display.variable.unique_id", 0);

											int priceId = (displayId > 0 ? displayId : selectedId);

											decimal price = ConfiguredApplication.Instance.Store.GetItemInt(priceId, "value", 0) * rate;
											if (price == 0)
											{
												// A zero stored value falls back to the default
												// price; e.g. default 500 at rate 2 gives 1000, then
												// 10 after the division below, which is both written
												// and added.
												price = ConfiguredApplication.Instance.Store.GetDefaultPrice(priceId) * rate;
											}
											price /= 100;

											element.SetAttribute("value", price.ToString("F0"));

											total += price;
											var appendedRow = root.AppendChild(element);
											found = true;
										}
									}
								}
							}
						}
					}
				}

				// When nothing contributed, control falls through to the -1 return.
				if (found)
				{
					if (totalField != null && document != null)
					{
						// Rows beyond those saved from option groups are dropped before the
						// document replaces the field's value; combo rows are not counted in
						// rowCount.
						while (totalField.Rows.Count > rowCount)
						{
							totalField.Rows.RemoveAt(totalField.Rows.Count - 1);
						}

						totalField.SetValue(document.DocumentElement);
						totalField.Root.Reposition(totalField);
					}

					return total;
				}
			}
			else
			{
				TabNode field = FindField(key, index, subIndex);
				if (field != null)
				{
					if (field is OptionGroupControl)
					{
						// An option group reports its own total and skips the display-variable and
						// index summing below.
						return ((OptionGroupControl)field).GetTotal(attribute);
					}

					if (!string.IsNullOrEmpty(attribute))
					{
						if (attribute.StartsWith("display.variable"))
						{
							int variableId = ParseInt(key);
							if (variableId > 0)
							{
								// Format is "display.variable:name"; the part after the first
								// colon names the stored decimal attribute, read for the variable
								// id parsed from the key.
								string attributeName = attribute.Split(':')[1];
								return ConfiguredApplication.theApp.Store.GetDecimalAttribute(variableId, attributeName, decimal.Zero);
							}
							return decimal.Zero;
						}
					}

					decimal sum = 0;
					// Sums positive amounts of the same key at indices 0 to 99, stopping at the
					// first index without an amount holder; zero and negative amounts are skipped.
					for (int i = 0; i < 100; i++)
					{
						IAmountHolder holder = FindField(key, i, -1) as IAmountHolder;
						if (holder == null)
						{
							break;
						}

						if (holder.Amount > decimal.Zero)
						{
							sum += holder.Amount;
						}
					}
					return sum;
				}
			}
			// -1 means no matching field, or a "total_pennies" key where nothing was found.
			return -1;
		}

		/// <summary>
		/// Method to work out a Calculated attribute for a given element
		/// - as a string
		/// </summary>
		public string GetDisplayText(IResultDocument settingsProvider, string key, int index, int subIndex, string format)
		{
			// Both error keys run the same tally and set both error fields; only the returned
			// value differs.
			if (key == "dibs.error" || key == "pay_card.error")
			{
				int card_ = 0;
				int invalidCard = 0;
				int bericalError = 0;
				foreach (FormSection section in this.Root.Children)
				{
					foreach (ControlNode control in section.Children)
					{
						foreach (TabNode node in control.Children)
						{
							if (node is IIndexed)
							{
								// Inside this switch, continue just moves to the next node; the
								// not-configured index and any other index count nothing.
								switch (((IIndexed)node).Index)
								{
									case (int)vt.creditcard_error_notconfigured:
										{
											continue;
										}
									case (int)vt.creditcard_error_data:
										{
											invalidCard++;

											// Data errors with this exact message are also counted
											// as range errors in card_.
											if (node.Element.GetAttribute("error.etr") == "Invalid range of card numbers")
											{
												card_++;
											}
										}
										break;
									case (int)vt.creditcard_error_general:
										{
											bericalError++;
										}
										break;
									default:
										continue;
								}
							}
						}
					}
				}

				UploadFieldBase dibs_error = FindField("dibs.error") as UploadFieldBase;
				UploadFieldBase pay_card_error = FindField("pay_card.error") as UploadFieldBase;

				// General plus data errors decide the codes: e.g. 3 general and 2 data make 5,
				// taking the second branch; below 5, any range error still takes the third.
				if ((bericalError + invalidCard) >= 8)
				{
					if (dibs_error != null)
					{
						dibs_error.SetValue("PAYCARD_ERROR_TOO_MANY");
					}
					if (pay_card_error != null)
					{
						pay_card_error.SetValue("DIBS_ERROR_TOO_MANY");
					}
				}
				else if ((bericalError + invalidCard) >= 5)
				{
					if (dibs_error != null)
					{
						dibs_error.SetValue("PAYCARD_ERROR_TOO_FEW");
					}
					if (pay_card_error != null)
					{
						pay_card_error.SetValue("DIBS_ERROR_TOO_MANY");
					}
				}
				else if (card_ > 0)
				{
					if (dibs_error != null)
					{
						dibs_error.SetValue("PAYCARD_ERROR_TOO_FEW");
					}
					if (pay_card_error != null)
					{
						pay_card_error.SetValue("DIBS_ERROR_TOO_MANY");
					}
				}
				else
				{
					if (dibs_error != null)
					{
						dibs_error.SetValue("PAYCARD_ERROR_NONE");
					}
					if (pay_card_error != null)
					{
						pay_card_error.SetValue("DIBS_ERROR_NONE");
					}
				}

				if (dibs_error != null)
				{
					// Only the first error field's root is repositioned.
					dibs_error.Root.Reposition(dibs_error);
				}

				// Returns an empty string when the field for the requested key is absent.
				if (key == "dibs.error" && dibs_error != null)
				{
					return dibs_error.GetValue();
				}
				else if (key == "pay_card.error" && pay_card_error != null)
				{
					return pay_card_error.GetValue();
				}
				else
				{
					return "";
				}
			}
			else
			{
				string value = ReadString(key, index, subIndex);

				if (!string.IsNullOrEmpty(format))
				{
					// Format "display.variable:attr[:max]" treats the read value as a variable id;
					// e.g. text "Ticket" with max 4 returns "Tick", while a max above the length
					// returns the full text.
					if (format.StartsWith("display.variable"))
					{
						if (!string.IsNullOrEmpty(value))
						{
							int variableId = -1;
							if (int.TryParse(value, out variableId))
							{
								if (variableId != -1)
								{
									string[] parts = format.Split(':');

									string attributeName = parts[1];
									string text = ConfiguredApplication.theApp.Store.GetItemValue(variableId, attributeName);
									if (parts.Length == 3)
									{
										int maxLength = -1;
										if (int.TryParse(parts[2], out maxLength) && maxLength > 0 && maxLength <= text.Length)
										{
											return text.Substring(0, maxLength);
										}
									}
									return text;
								}
							}
						}
						return "";
					}
				}

				if (!string.IsNullOrEmpty(format))
				{
					// Format "info.variable:id[:max]" takes the id from the format and uses the
					// read value as the name suffix of the "info.variable." item.
					if (format.StartsWith("info.variable"))
					{
						if (!string.IsNullOrEmpty(value))
						{
							string infoName = value;
							string[] parts = format.Split(':');

							string idText = parts[1];
							int variableId = -1;
							if (int.TryParse(idText, out variableId))
							{
								if (variableId != -1)
								{
									string text = ConfiguredApplication.theApp.Store.GetItemValue(variableId, "info.variable." + infoName);

									if (parts.Length == 3)
									{
										int maxLength = -1;
										if (int.TryParse(parts[2], out maxLength) && maxLength > 0 && maxLength <= text.Length)
										{
											return text.Substring(0, maxLength);
										}
									}
									return text;
								}
							}
						}
						return "";
					}
				}

				// Without a settings provider, keys matched by neither format return an empty
				// string.
				if (settingsProvider != null)
				{
					return settingsProvider.Substitute(key, value);
				}
			}
			return "";
		}
	}
}
