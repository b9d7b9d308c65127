/*
 * Parses an operator and an expected value from an XML element, then tests a Subject string
 * against them with Evaluate. The constructor reads both attributes and keeps the element's outer
 * XML. SetOperator maps the lowercased operator text onto an ErrorCode, and text it does not
 * recognise becomes ErrorCode.ErrorNone. Subclasses set Subject, and may use SetFromParts or the
 * node lookup helpers, before calling Evaluate, which switches on Operator. A multi-valued Subject
 * is one string joined by ValueSeparator, list-style expected values are comma separated, and two
 * operators read lists from ConfiguredApplication.Instance.Store.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Storage;

namespace App
{
	public abstract class ConditionBase
	{
		public static int DefaultPriority = 5;
		/// <summary>
		/// Evaluate splits or searches on this marker for the in-list, contains, not-contains,
		/// any-of, none-of and duplicate operators. It is a mutable static, so changing it affects
		/// every instance.
		/// </summary>
		public static string ValueSeparator = "^AND^";

		/// <summary>
		/// A missing attribute reads as "", so a missing operator gives ErrorNone and Evaluate then
		/// returns false.
		/// </summary>
		public ConditionBase(XmlElement element) {
			SetOperator(element.GetAttribute(StringDecoder.DecodeString(62293), ""));
			SetExpectedValue(element.GetAttribute(StringDecoder.DecodeString(62320), ""));
			RawXml = element.OuterXml;
		}

		public ConditionBase(string definition) {}
		protected ProductCode Context;
		protected ErrorCode Operator;
		protected string ExpectedValue;
		protected string Subject;
		protected string RawXml;
		protected bool IgnoreCase;

		protected void SetExpectedValue(string value) { ExpectedValue = value; }

		/// <summary>
		/// Indexes 0 and 1 are not read here; the operator is at 2 and the expected value at 3. For
		/// example, ["a","b","gt","10"] sets Error11 and "10". With fewer than three parts both
		/// fields keep their values.
		/// </summary>
		protected void SetFromParts(string[] parts) {
			if (parts.Length > 2) {
				SetOperator(parts[2]);
				if (parts.Length > 3) { SetExpectedValue(parts[3]); }
			}
		}

		/// <summary>
		/// The name is lowercased first, so "EQ" and "eq" both map to Error1. The branches are
		/// tested in order and the first match wins.
		/// </summary>
		protected void SetOperator(string operatorName) {
			var name = operatorName.ToLower();

			if (name == "eq" || name == StringDecoder.DecodeString(61669)) {
				Operator = ErrorCode.Error1;
			} else if (name == StringDecoder.DecodeString(61590)) {
				Operator = ErrorCode.Error2;
			} else if (name == "empty") {
				Operator = ErrorCode.Error3;
			} else if (name == "in-list") {
				Operator = ErrorCode.Error4;
			} else if (name == StringDecoder.DecodeString(61624)) {
				Operator = ErrorCode.Error5;
			} else if (name == StringDecoder.DecodeString(61788)) {
				Operator = ErrorCode.Error6;
			} else if (name == StringDecoder.DecodeString(61830)) {
				Operator = ErrorCode.Error7;
			} else if (name == StringDecoder.DecodeString(61878)) {
				Operator = ErrorCode.Error8;
			} else if (name == "contains") {
				Operator = ErrorCode.Error9;
			} else if (name == StringDecoder.DecodeString(61720)) {
				Operator = ErrorCode.Error10;
			} else if (name == "gt") {
				Operator = ErrorCode.Error11;
			} else if (name == "gte") {
				Operator = ErrorCode.Error12;
			} else if (name == "lt") {
				Operator = ErrorCode.Error13;
			} else if (name == StringDecoder.DecodeString(62002)) {
				Operator = ErrorCode.Error14;
			} else if (name == StringDecoder.DecodeString(61607)) {
				Operator = ErrorCode.Error15;
			} else if (name == StringDecoder.DecodeString(61697) || name == StringDecoder.DecodeString(61743)) {
				Operator = ErrorCode.Error16;
			} else if (name == StringDecoder.DecodeString(61849)) {
				Operator = ErrorCode.Error17;
			} else if (name == StringDecoder.DecodeString(62009)) {
				Operator = ErrorCode.Error18;
			} else if (name == StringDecoder.DecodeString(62018)) {
				Operator = ErrorCode.Error19;
			} else if (name == StringDecoder.DecodeString(62072)) {
				Operator = ErrorCode.Error20;
			} else if (name == StringDecoder.DecodeString(61773)) {
				Operator = ErrorCode.Error21;
			} else if (name == StringDecoder.DecodeString(61809)) {
				Operator = ErrorCode.Error22;
			} else if (name == StringDecoder.DecodeString(62045)) {
				Operator = ErrorCode.Error23;
			} else if (name == StringDecoder.DecodeString(62138)) {
				Operator = ErrorCode.Error24;
			} else if (name == StringDecoder.DecodeString(61925)) {
				Operator = ErrorCode.Error25;
			} else if (name == StringDecoder.DecodeString(62105)) {
				Operator = ErrorCode.Error26;
			} else if (name == StringDecoder.DecodeString(61960)) {
				Operator = ErrorCode.Error27;
			} else if (name == StringDecoder.DecodeString(62163)) {
				Operator = ErrorCode.Error28;
			} else {
				Operator = ErrorCode.ErrorNone;
			}
		}

		public bool Evaluate() {
			int listId = -1;

			// This writes the lowercased text back into the fields, so it persists after the call.
			// Both fields must be non-null whenever IgnoreCase is set.
			if (IgnoreCase) {
				Subject = Subject.ToLower();
				ExpectedValue = ExpectedValue.ToLower();
			}

			switch (Operator) {
				case ErrorCode.Error2:
					return !string.IsNullOrEmpty(Subject);
				case ErrorCode.Error3:
					return string.IsNullOrEmpty(Subject);
				case ErrorCode.Error1:
					return Subject == ExpectedValue;
				case ErrorCode.Error7:
					return Subject != ExpectedValue;
				// Only Subject is lowercased, so "Abc" matches an expected value of "abc" but not
				// "ABC".
				case ErrorCode.Error16:
					return Subject?.ToLower() == ExpectedValue;
				case ErrorCode.Error17:
					return Subject?.ToLower() != ExpectedValue;
				// Commas split ExpectedValue with no trimming. A Subject without the separator
				// must equal one list item exactly; otherwise any separated part may match. For
				// example, "a^AND^b" against "x,b" is true.
				case ErrorCode.Error4:
					if (Subject != null) {
						var listValues = ExpectedValue.Split(',');

						foreach (var listValue in listValues) {
							if (Subject.IndexOf(ValueSeparator) == -1) {
								if (listValue == Subject) { return true; }
							} else {
								var subjectParts =
									Subject.Split(new[] { ValueSeparator },
									              StringSplitOptions.None);

								foreach (var subjectPart in subjectParts) {
									if (listValue == subjectPart) { return true; }
								}
							}
						}
					}

					return false;
				// The whole Subject is compared without splitting on the separator, and a null
				// Subject yields true.
				case ErrorCode.Error15:
					if (Subject != null) {
						var listValues = ExpectedValue.Split(',');

						foreach (var listValue in listValues) {
							if (listValue == Subject) { return false; }
						}
					}

					return true;
				// This returns true unless Subject parses as a date and that date plus the day
				// count is at or after now. For example, a date 3 days ago with "7" gives a point
				// 4 days ahead, so the result is false. Unparsable input yields true.
				case ErrorCode.Error8:
					if (!string.IsNullOrEmpty(Subject)) {
						var days = -1;

						if (int.TryParse(ExpectedValue, out days)) {
							var date = DateTime.Now;

							if (DateTime.TryParse(Subject, out date)) {
								if (date.AddDays(days) >= DateTime.Now) { return false; }
							}
						}
					}

					return true;
				// This is true only when the parsed date plus the hours lies before now. For
				// example, 5 hours ago with "2" is true. Each parsed pair is logged to the data
				// directory.
				case ErrorCode.Error25:
					if (!string.IsNullOrEmpty(Subject)) {
						var hours = -1;

						if (int.TryParse(ExpectedValue, out hours)) {
							var date = DateTime.Now;

							if (DateTime.TryParse(Subject, out date)) {
								Misc.WriteLog(
									ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(62204) +
									date + StringDecoder.DecodeString(62231) + hours);

								if (date.AddHours(hours) < DateTime.Now) { return true; }
							}
						}
					}

					return false;
				case ErrorCode.Error11:
				case ErrorCode.Error12:
				case ErrorCode.Error13:
				case ErrorCode.Error14:
					// Subject goes through ItemParser and ExpectedValue through
					// decimal.TryParse, so both must parse before any comparison happens. An empty
					// or unparsable side returns false for all four operators.
					if (!string.IsNullOrEmpty(Subject) && !string.IsNullOrEmpty(ExpectedValue)) {
						var subjectNumber = decimal.MinusOne;
						var expectedNumber = decimal.MinusOne;

						if (ItemParser.TryParseDecimal(Subject, out subjectNumber)) {
							if (decimal.TryParse(ExpectedValue, out expectedNumber)) {
								switch (Operator) {
									case ErrorCode.Error11:
										return subjectNumber > expectedNumber;
									case ErrorCode.Error12:
										return subjectNumber >= expectedNumber;
									case ErrorCode.Error13:
										return subjectNumber < expectedNumber;
									case ErrorCode.Error14:
										return subjectNumber <= expectedNumber;
								}
							}
						}
					}

					return false;
				case ErrorCode.Error5:
					return Subject == StringDecoder.DecodeString(4830);
				case ErrorCode.Error6:
					return Subject == StringDecoder.DecodeString(4827);
				// Without the separator this is a plain substring test. With it, ExpectedValue
				// must appear with a separator on both sides. "^AND^a^AND^b^AND^" matches "b", but
				// "a^AND^b" matches neither part.
				case ErrorCode.Error9:
					if (Subject != null) {
						if (Subject.IndexOf(ValueSeparator) == -1) {
							return Subject.IndexOf(ExpectedValue) != -1;
						}

						return Subject.IndexOf(string.Format("{0}{1}{0}", ValueSeparator, ExpectedValue)) !=
						       -1;
					}

					return false;
				// This is the inverse of the contains test, and a null Subject counts as not
				// containing.
				case ErrorCode.Error10:
					if (Subject != null) {
						if (Subject.IndexOf(ValueSeparator) == -1) {
							return Subject.IndexOf(ExpectedValue) == -1;
						}

						return Subject.IndexOf(string.Format("{0}{1}{0}", ValueSeparator, ExpectedValue)) ==
						       -1;
					}

					return true;
				// Empty list items are skipped, so "a,,b" behaves like "a,b". Each item uses the
				// same separator-wrapping rule as the contains test, and the first hit returns
				// true.
				case ErrorCode.Error19:
					if (Subject != null) {
						var listValues = ExpectedValue.Split(',');

						foreach (var listValue in listValues) {
							if (!string.IsNullOrEmpty(listValue)) {
								if (Subject.IndexOf(ValueSeparator) == -1) {
									if (Subject.IndexOf(listValue) != -1) { return true; }
								} else if (Subject.IndexOf(string.Format(
									           "{0}{1}{0}", ValueSeparator,
									           listValue)) != -1) { return true; }
							}
						}
					}

					return false;
				// This mirrors the any-of test but returns false on the first hit, and true when
				// nothing matches or Subject is null.
				case ErrorCode.Error20:
					if (Subject != null) {
						var listValues = ExpectedValue.Split(',');

						foreach (var listValue in listValues) {
							if (!string.IsNullOrEmpty(listValue)) {
								if (Subject.IndexOf(ValueSeparator) == -1) {
									if (Subject.IndexOf(listValue) != -1) { return false; }
								} else if (Subject.IndexOf(string.Format(
									           "{0}{1}{0}", ValueSeparator,
									           listValue)) != -1) { return false; }
							}
						}
					}

					return true;
				// These two ignore the separator and test the raw substring. The negated form
				// treats a null Subject as a non-match.
				case ErrorCode.Error18:
					return Subject == null ? false : Subject.IndexOf(ExpectedValue) != -1;
				case ErrorCode.Error21:
					return Subject == null ? true : Subject.IndexOf(ExpectedValue) == -1;
				case ErrorCode.Error22:
					return Subject == null ? false : Subject.StartsWith(ExpectedValue);
				case ErrorCode.Error23:
					return Subject == null ? true : !Subject.StartsWith(ExpectedValue);
				// This is true when any non-empty part occurs twice. For example, "a^AND^b^AND^a"
				// is true. Each IndexOf on the collection scans linearly.
				case ErrorCode.Error24:
					if (Subject != null) {
						var subjectParts =
							Subject.Split(new[] { ValueSeparator }, StringSplitOptions.RemoveEmptyEntries);

						var seenParts = new Collection<string>();

						foreach (var subjectPart in subjectParts) {
							if (!string.IsNullOrEmpty(subjectPart)) {
								if (seenParts.IndexOf(subjectPart) != -1) { return true; }

								seenParts.Add(subjectPart);
							}
						}
					}

					return false;
				// ExpectedValue must parse to a positive list id. The result is true when any item
				// from that list has a name equal to Subject, and zero, negative or non-numeric
				// ids give false.
				case ErrorCode.Error26:
					if (Subject != null && ExpectedValue != null && int.TryParse(ExpectedValue, out listId) &&
					    listId > 0) {
						foreach (IRecord item in ConfiguredApplication.Instance.Store.GetItems(listId, null)) {
							if (item.GetName() == Subject) { return true; }
						}
					}

					return false;
				// ExpectedValue takes the form listId:valueName with an optional third link part,
				// for example "12:Code:3". Fewer than two parts return false.
				case ErrorCode.Error27:
					var settings = ExpectedValue.Split(':');

					if (settings.Length > 1) {
						var listIdText = settings[0];
						var valueName = settings[1];
						var linkText = settings.Length > 2 ? settings[2] : "";

						if (Subject != null && listIdText != null) {
							if (int.TryParse(listIdText, out listId) && listId > 0) {
								foreach (ConfigEntry entry in
									ConfiguredApplication.Instance.Store.GetEntries(listId)) {
									var entryId = entry.Id;

									// When link text is given, the entry id is replaced by the
									// mapped id. Link text that is not an integer passes -1.
									if (!string.IsNullOrEmpty(linkText)) {
										entryId =
											ConfiguredApplication.Instance.Store.ConfigStore.ResolveMapping(
												entry.Id, ViewHelpers.ParseIntOrDefault(
													linkText, -1));
									}

									// The named value stored for the entry, or for its mapped id,
									// must equal Subject exactly.
									if (ConfiguredApplication.Instance.Store.GetItemValue(
											entryId, valueName) == Subject) { return true; }
								}
							}
						}
					}

					return false;
			}

			// This is reached for ErrorNone and for any operator without a case above.
			return false;
		}

		/// <summary>
		/// The XPath is a fixed prefix followed by name. XmlNode.Value is null for element nodes,
		/// so text comes back only when the query selects an attribute or text node. A null
		/// document or no match gives null.
		/// </summary>
		protected string GetNodeValue(XmlDocument document, string name) {
			if (document != null) {
				var node = document.SelectSingleNode(StringDecoder.DecodeString(62265) + name);

				if (node != null) { return node.Value; }
			}

			return null;
		}

		/// <summary>
		/// Here the XPath is a format string filled with controlName and name, and it follows the
		/// same null rules as GetNodeValue.
		/// </summary>
		protected string GetNodeValueByAttribute(XmlDocument document, string controlName,
		                                         string name) {
			if (document != null) {
				var node =
					document.SelectSingleNode(string.Format(StringDecoder.DecodeString(62272), controlName, name));

				if (node != null) { return node.Value; }
			}

			return null;
		}
	}
}
