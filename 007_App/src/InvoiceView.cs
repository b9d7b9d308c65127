/*
 * An editable table of line items that keeps a running sum of row totals, derives a VAT amount
 * from that sum, and shows net, VAT and total labels below the rows. Row edits, row removals and
 * loaded XML all lead to UpdateTotals, where two boolean attributes choose between one percent for
 * the whole sum or a per-item percent looked up in the application store, and between adding VAT
 * on top or extracting it from a gross amount. BuildSection can rebuild the rows from matching
 * controls elsewhere on the owning form and reloads them through LoadFromXml in calculated mode.
 * BuildXml writes the rows and totals back out, and the vatPercent and vatIncluded values set
 * during loading drive both column widths and label layout.
 */
using System;
using System.Xml;
using nornedex.General.Forms;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Data;
using App.Configuration;

namespace App 
{
	public class InvoiceView : OptionGroupControl, IAmountHolder
	{

		/// <summary>
		/// Maps each column index to the XML attribute name that is read and written for that cell.
		/// ReadRowValues, BuildXml and LoadFromXml all index it by column, so its order must match
		/// the row cells.
		/// </summary>
		public static string[] ColumnKeys = new string[] { StringDecoder.DecodeString(7156), StringDecoder.DecodeString(137123), StringDecoder.DecodeString(119669), StringDecoder.DecodeString(137185), StringDecoder.DecodeString(137258) };

		private SecondaryNuggetLabel netLabel;

		private SecondaryNuggetLabel vatLabel;

		private SecondaryNuggetLabel totalLabel;

		/// <summary>
		/// Set by LoadFromXml when the values it sums come to more than zero. When false,
		/// CountVisibleColumns drops one column and column 3 gets zero width.
		/// </summary>
		private bool vatIncluded;

		/// <summary>
		/// Price-only mode, taken from a boolean attribute in the constructor. It removes two
		/// visible columns and widens column 0.
		/// </summary>
		private bool priceAlone;

		/// <summary>
		/// Raised while BuildSection notifies the page layout, so any listener call that arrives
		/// during that notification returns without rebuilding.
		/// </summary>
		private bool isRecalculating;

		/// <summary>
		/// Percent used by ComputeVat and ExtractVat. It starts from the attribute default and is
		/// overwritten by each LoadFromXml.
		/// </summary>
		private decimal vatPercent;

		private bool reservedFlag;

		public InvoiceView(ControlNode owner, XmlElement element)
			: base(owner, element, true)
		{
			netLabel = createSecondaryNuggetLabel(AlertLevel.Severe);
			totalLabel = createSecondaryNuggetLabel(AlertLevel.Severe);
			vatLabel = createSecondaryNuggetLabel(AlertLevel.Severe);
			ViewHelpers.ConfigureTextLayout(totalLabel);
			ViewHelpers.ConfigureTextLayout(vatLabel);
			ViewHelpers.ConfigureTextLayout(netLabel);
			// Rows that already exist are wired here so every edit refreshes the totals. Rows
			// added later are wired in OnAddRowClick or LoadFromXml.
			foreach (FieldRowPanel item in rows)
			{
				item.ValueChanged += new EventHandler(OnRowValueChanged);
			}
			if (firstButton != null)
			{
				((View)firstButton).Click += new EventHandler(OnAddRowClick);
			}
			// When a source control name is configured, BuildSection is registered as a form
			// listener so the rows can be regenerated from that control's fields.
			if (ReadAttribute(StringDecoder.DecodeString(136178), "") != "")
			{
				OwnerForm.AddListener(new ScoreSelector(BuildSection), false, null, this);
			}
			if (GetBoolAttribute(StringDecoder.DecodeString(137505), defaultvalue: false))
			{
				priceAlone = true;
				// The null sender only refreshes the labels and skips the per-row layout in
				// OnRowValueChanged.
				OnRowValueChanged(null, null);
			}
			// Marks each column whose key starts with the same key that ColumnKeys[2] holds, so
			// column 2 is always marked.
			for (int i = 0; i < ColumnKeys.GetLength(0); i++)
			{
				if (ColumnKeys[i].StartsWith(StringDecoder.DecodeString(119669)))
				{
					if (markedColumns == null)
					{
						markedColumns = new System.Collections.ObjectModel.Collection<int>();
					}
					markedColumns.Add(i);
					hasMarkedRows = true;
				}
			}
			vatPercent = DefaultVatPercent;
		}

		/// <summary>
		/// Column 0 holds the item selector, and its SelectedId is the detail id used for per-item
		/// VAT in UpdateTotals.
		/// </summary>
		private static int typeColumnIndex = 0;

		private decimal DefaultVatPercent
		{
			get
			{
				// Parsed again on every read, with 0 passed as the fallback.
				return ViewHelpers.ParseDecimalInCulture(ReadAttribute(StringDecoder.DecodeString(137001), ""), 0, null);
			}
		}

		/// <summary>
		/// Scans every control of every section of the owning form and builds one XML row for each
		/// control whose Name equals the configured source name. Rows whose item count is not
		/// positive are dropped. The method always returns null.
		/// </summary>
		public FormSection BuildSection(TabNode context, int index)
		{
			if (!isRecalculating)
			{
				// Height before the rebuild; if it changes, this control is set as the selection
				// object.
				int v_typdet_cnt_start = TotalHeight;

				string v_ca_id = ReadAttribute(StringDecoder.DecodeString(136178), "");
				XmlDocument xmlDocument = new XmlDocument();

				XmlElement returnValue = xmlDocument.CreateElement(StringDecoder.DecodeString(115579));
				decimal v_sum = 0;
				decimal v_vat = 0;
				// Snapshot so that a change in vatIncluded caused by the reload can be detected
				// and reported to the page.
				bool v_alreadyHasVAT = vatIncluded;
				bool v_priceIncVAT = GetBoolAttribute(StringDecoder.DecodeString(137016), defaultvalue: false);
				foreach (ConfigurableNode child in OwnerForm.Children)
				{
					foreach (ConfigurableNode grandChild in ((FormSection)child).Children)
					{
						ControlNode typeDetForm = (ControlNode)grandChild;
						if (typeDetForm.Name == v_ca_id)
						{
							XmlElement typeDetNode = xmlDocument.CreateElement(StringDecoder.DecodeString(63472));
							int v_n_of_items = 0;
							decimal v_item_price = 0;
							int v_item_det_id = -1;
							foreach (ConfigurableNode control in typeDetForm.Children)
							{
								if (!string.IsNullOrEmpty(control.Name))
								{
									UploadFieldBase field = control as UploadFieldBase;
									if (field != null)
									{
										string v_forAttrName = "";
										string v_forAttrVal = "";
										// The four branches map matched fields to ColumnKeys[0],
										// [1], [3] and [2], in that order; fields that match no
										// configured name are ignored.
										if (field.Name == ReadAttribute(StringDecoder.DecodeString(137053), ""))
										{
											v_forAttrName = StringDecoder.DecodeString(7156);
											v_forAttrVal = field.GetValue();
										}
										else if (field.Name == ReadAttribute(StringDecoder.DecodeString(137090), ""))
										{
											v_forAttrName = StringDecoder.DecodeString(137123);
											v_forAttrVal = field.GetValue();
											if (!string.IsNullOrEmpty(v_forAttrVal))
											{
												// The field holds a store id, and the store's text
												// for that id is parsed as the unit price.
												v_item_price = ViewHelpers.ParseDecimalInCulture(ConfiguredApplication.Instance.Store.GetValueText(v_forAttrVal), 0, null);
											}
										}
										else if (field.Name == ReadAttribute(StringDecoder.DecodeString(137142), ""))
										{
											v_forAttrName = StringDecoder.DecodeString(137185);
											v_forAttrVal = field.GetValue();
										}
										else if (field.Name == ReadAttribute(StringDecoder.DecodeString(137206), ""))
										{
											v_forAttrName = StringDecoder.DecodeString(119669);
											v_forAttrVal = field.GetValue();
											if (!string.IsNullOrEmpty(v_forAttrVal))
											{
												// The count is read as an integer through the field
												// cast to RangedIntegerEditor.
												v_n_of_items = ((RangedIntegerEditor)field).GetIntValue();
											}
										}

										if (v_forAttrName != "")
										{
											typeDetNode.SetAttribute(v_forAttrName, v_forAttrVal);
											if (v_forAttrName == StringDecoder.DecodeString(7156))
											{
												// The column-0 value is also stored under the
												// attribute that LoadFromXml uses as the cell tag,
												// and it is parsed as the detail id for per-item VAT
												// (-1 when it is not an integer).
												typeDetNode.SetAttribute(StringDecoder.DecodeString(137245), v_forAttrVal);

												v_item_det_id = ViewHelpers.ParseIntOrDefault(v_forAttrVal, -1);
											}
										}
									}
								}
							}

							if (v_n_of_items > 0)
							{
								// Example: a count of 3 at a price of 12.50 gives 37.50, which is
								// written under ColumnKeys[4] and added to v_sum.
								decimal v_item_sum = v_n_of_items * v_item_price;
								typeDetNode.SetAttribute(StringDecoder.DecodeString(137258), v_item_sum.ToString(StringDecoder.DecodeString(94708)));
								v_sum += v_item_sum;
								if (v_priceIncVAT)
								{
									v_vat += GetBoolAttribute(StringDecoder.DecodeString(137277), defaultvalue: false) ? ExtractDetailVat(v_item_sum, v_item_det_id) : ComputeDetailVat(v_item_sum, v_item_det_id);
								}
								XmlNode node = returnValue.AppendChild(typeDetNode);
							}

						}
					}
				}
				returnValue.SetAttribute(StringDecoder.DecodeString(128964), v_sum.ToString(StringDecoder.DecodeString(94708)));
				// Without per-item VAT, the VAT is computed once on the whole sum instead of per
				// row.
				if (!v_priceIncVAT)
				{
					v_vat = GetBoolAttribute(StringDecoder.DecodeString(137277), defaultvalue: false) ? ExtractVat(v_sum) : ComputeVat(v_sum);
				}
				returnValue.SetAttribute(StringDecoder.DecodeString(63479), v_vat.ToString(StringDecoder.DecodeString(94708)));

				// The old rows are disposed first, then the rows are reloaded with
				// calculated=true, so cell ids are resolved through the store and the total comes
				// from the sum attribute.
				rows.DisposeAll();
				LoadFromXml(returnValue, true);

				LayoutItem(Height, MainView.Width + 2 * App.Layout.Margin);

				// If the reload flipped vatIncluded, the visible column set changed, so the
				// PageLayout three parents up is notified while the guard is raised.
				if (v_alreadyHasVAT != vatIncluded)
				{
					var PA = (PageLayout)((FormSection)parent.Parent).Parent;
					isRecalculating = true;
					PA.NotifyChanged(this, index);
					isRecalculating = false;
				}

				if (TotalHeight != v_typdet_cnt_start)
				{
					SetSelectionObject(this);
				}
			}
			return null;
		}

		private void OnAddRowClick(object sender, EventArgs e)
		{
			// Wires the last row in rows to total updates.
			rows[(rows.Count) - 1].ValueChanged += new EventHandler(OnRowValueChanged);
		}

		protected override void OnRemoveConfirmed(object sender, DialogClickEventArgs args)
		{
			// Only the positive button removes the row; the totals are then recomputed from the
			// remaining rows.
			if (args.Which == (int)DialogButtonType.Positive)
			{
				base.OnRemoveConfirmed(sender, args);
				UpdateTotals(RowsTotal);
			}
		}

		private void OnRowValueChanged(object sender, EventArgs e)
		{
			UpdateTotals(RowsTotal);
			// A FieldRowPanel sender also triggers a relayout that passes that row's index.
			if (sender != null)
			{
				if (sender is FieldRowPanel)
				{
					LayoutItem(Height, MainView.Width + 2 * App.Layout.Margin, (FieldRowPanel)sender);
				}
			}
		}

		/// <summary>
		/// With per-item VAT, each row's Total is taxed at the percent of the item selected in
		/// column 0, and rows with no selection (-1) add nothing. Otherwise one percent is applied
		/// to sum. In extraction mode the labels show total = sum plus the VAT part; otherwise they
		/// show net = sum, the VAT, and total = sum + VAT. Example: sum 100 at 20% in add mode
		/// gives VAT 20 and total 120.
		/// </summary>
		private void UpdateTotals(decimal sum)
		{
			bool defaultValue = GetBoolAttribute(StringDecoder.DecodeString(137016), defaultvalue: false);
			decimal num = 0;
			if (!defaultValue)
			{
				num = (!GetBoolAttribute(StringDecoder.DecodeString(137277), defaultvalue: false)) ? ComputeVat(sum) : ExtractVat(sum);
			}
			else
			{
				foreach (FieldRowPanel item in rows)
				{
					if (item.Cells[typeColumnIndex] is IFormHost)
					{
						int num2 = ((IFormHost)item.Cells[typeColumnIndex]).SelectedId();
						if (num2 != -1)
						{
							if (defaultValue)
							{
								num += GetBoolAttribute(StringDecoder.DecodeString(137277), defaultvalue: false) ? ExtractDetailVat(item.Total, num2) : ComputeDetailVat(item.Total, num2);
							}
						}
					}
				}
			}
			if (GetBoolAttribute(StringDecoder.DecodeString(137277), defaultvalue: false))
			{
				((TextView)totalLabel).Text = StringDecoder.DecodeString(137310) + ReadAttribute(StringDecoder.DecodeString(137325), "") + sum.ToString(StringDecoder.DecodeString(94708));
				((TextView)vatLabel).Text = StringDecoder.DecodeString(137354) + ReadAttribute(StringDecoder.DecodeString(137325), "") + num.ToString(StringDecoder.DecodeString(94708));
			}
			else
			{
				((TextView)netLabel).Text = StringDecoder.DecodeString(137365) + ReadAttribute(StringDecoder.DecodeString(137325), "") + sum.ToString(StringDecoder.DecodeString(94708));
				((TextView)vatLabel).Text = StringDecoder.DecodeString(137354) + ReadAttribute(StringDecoder.DecodeString(137325), "") + num.ToString(StringDecoder.DecodeString(94708));
				((TextView)totalLabel).Text = StringDecoder.DecodeString(137310) + ReadAttribute(StringDecoder.DecodeString(137325), "") + (sum + num).ToString(StringDecoder.DecodeString(94708));
				
			}
		}

		/// <summary>
		/// Pre-VAT sum of every row's Total; it is 0 when there are no rows.
		/// </summary>
		private decimal RowsTotal
		{
			get
			{
				decimal num = 0;
				foreach (FieldRowPanel item in rows)
				{
					num += item.Total;
				}
				return num;
			}
		}

		/// <summary>
		/// Treats amount as gross: net = 100*amount/(100+p). Example: 120 at 20% gives 120 -
		/// 12000/120 = 20.
		/// </summary>
		private decimal ExtractVat(decimal amount)
		{
			return amount - new decimal(100) * amount / (new decimal(100) + VatPercent);
		}

		private decimal ComputeVat(decimal amount)
		{
			// Adds on top: 100 at 20% gives 20.
			return VatPercent * amount / new decimal(100);
		}

		/// <summary>
		/// Resolves the detail id to a linked store id, then reads that id's percent attribute. A
		/// non-positive id at either step yields 0.
		/// </summary>
		private decimal GetDetailVatPercent(int detailId)
		{
			decimal result = 0;
			if (detailId > 0)
			{
				int wd = ConfiguredApplication.Instance.Store.GetItemInt(detailId, StringDecoder.DecodeString(137388), -1);
				if (wd > 0)
				{
					result = ConfiguredApplication.Instance.Store.GetDecimalAttribute(wd, StringDecoder.DecodeString(137001), 0);
				}

			}
			return result;
		}

		private decimal ExtractDetailVat(decimal amount, int detailId)
		{
			return amount - new decimal(100) * amount / (new decimal(100) + GetDetailVatPercent(detailId));
		}

		private decimal ComputeDetailVat(decimal amount, int detailId)
		{
			return GetDetailVatPercent(detailId) * amount / new decimal(100);
		}

		private decimal VatPercent => vatPercent;

		/// <summary>
		/// Example: with 5 columns, VAT included and not price-only, v = 5, so column 0 gets 40 and
		/// columns 1 to 4 each get 60/4 = 15, for a total of 100. Column 3 gets 0 without VAT, and
		/// columns 1 and 2 get 0 in price-only mode.
		/// </summary>
		public override int GetColumnWidth(int column)
		{
			int v = CountVisibleColumns();
			int result = 0;
			if (column == 0)
			{
				if (!priceAlone)
				{
					result = 40;
				}
				else
				{
					result = 80;
				}
			}
			else if (column == 1 || column == 2)
			{
				if (!priceAlone)
				{
					result = 60 / (v - 1);
				}
			}
			else if (column == 3 && vatIncluded)
			{
				result = 60 / (v - 1);
			}
			else if (column > 3)
			{
				if (!priceAlone)
				{
					result = 60 / (v - 1);
				}
				else
				{
					result = 20;
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Starts from columnCount, subtracts one when VAT is not included, and subtracts two in
		/// price-only mode (for columns 1 and 2).
		/// </summary>
		public int CountVisibleColumns()
		{
			int v = columnCount;
			if (!vatIncluded)
			{
				v--;
			}
			if (priceAlone)
			{
				v -= 2;
			}
			return v;
		}

		protected override void LayoutRows(int width)
		{
			int v = CountVisibleColumns();
			// Spacing is reserved only between visible columns, but every column, including the
			// zero-width ones, is still passed to ApplyColumnWidth.
			int availableWidth = width - (v - 1) * App.Layout.ColumnSpacing;
			for (int i = 0; i < columnCount; i++)
			{
				int v2 = GetColumnWidth(i);
				ApplyColumnWidth(i, v2, availableWidth);
			}
		}

		public static string[] ReadRowValues(XmlElement field, XmlElement data, int index)
		{
			// Picks the index-th row element and returns its attributes in ColumnKeys order; an
			// absent attribute comes back as an empty string from GetAttribute.
			XmlElement c = (XmlElement)data.SelectNodes(StringDecoder.DecodeString(63472))[index];
			string[] array = new string[ColumnKeys.Length];
			for (int i = 0; i < ColumnKeys.Length; i++)
			{
				string key = ColumnKeys[i];
				array[i] = c.GetAttribute(key);
			}
			return array;
		}

		/// <summary>
		/// Writes one element per row that has at least one non-empty cell. Selector cells also
		/// record their id under the key plus a suffix, and action-button cells embed their tagged
		/// XML. With per-item VAT, the VAT is accumulated row by row; otherwise it is computed from
		/// RowsTotal.
		/// </summary>
		public override XmlElement BuildXml(XmlDocument doc)
		{
			XmlElement xmlElement = doc.CreateElement(Name);
			xmlElement.SetAttribute(StringDecoder.DecodeString(3100), GetValue());
			bool v = GetBoolAttribute(StringDecoder.DecodeString(137016), defaultvalue: false);
			decimal num = 0;
			foreach (FieldRowPanel s in rows)
			{
				XmlElement xmlElement2 = doc.CreateElement(StringDecoder.DecodeString(63472));
				bool v2 = false;
				for (int i = 0; i < columnCount; i++)
				{
					string key = ColumnKeys[i];
					string result = s.GetCellText(i);
					xmlElement2.SetAttribute(key, result);
					if (s.Cells[i] is IFormHost)
					{
						int num2 = ((IFormHost)s.Cells[i]).SelectedId();
						if (num2 != -1)
						{
							xmlElement2.SetAttribute(key + StringDecoder.DecodeString(115655), num2.ToString());
							if (v)
							{
								num += GetBoolAttribute(StringDecoder.DecodeString(137277), defaultvalue: false) ? ExtractDetailVat(s.Total, num2) : ComputeDetailVat(s.Total, num2);
							}
						}
					}
					if (s.Cells[i] is ActionButton)
					{
						if (GetTag(s.Cells[i]) is XmlElement xmlElement3)
						{
							// Appending through InnerXml re-parses the element's existing content
							// on each append.
							xmlElement2.InnerXml += xmlElement3.OuterXml;
						}
					}
					if (!string.IsNullOrEmpty(result))
					{
						v2 = true;
					}
				}
				if (v2)
				{
					xmlElement.AppendChild(xmlElement2);
				}
			}
			decimal num3 = RowsTotal;
			xmlElement.SetAttribute(StringDecoder.DecodeString(128964), num3.ToString(StringDecoder.DecodeString(94708)));
			xmlElement.SetAttribute(StringDecoder.DecodeString(133329), vatPercent.ToString(StringDecoder.DecodeString(94708)));
			if (!v)
			{
				num = GetBoolAttribute(StringDecoder.DecodeString(137277), defaultvalue: false) ? ExtractVat(num3) : ComputeVat(num3);
			}
			xmlElement.SetAttribute(StringDecoder.DecodeString(63479), num.ToString(StringDecoder.DecodeString(94708)));
			xmlElement.SetAttribute(StringDecoder.DecodeString(137403), num3.ToString(StringDecoder.DecodeString(94708)));
			xmlElement.SetAttribute(StringDecoder.DecodeString(137424), (num + num3).ToString(StringDecoder.DecodeString(94708)));
			// Records vatIncluded so that it can be written back out with the rest of the data.
			xmlElement.SetAttribute(StringDecoder.DecodeString(137445), vatIncluded ? StringDecoder.DecodeString(2359) : StringDecoder.DecodeString(67916));
			return xmlElement;
		}

		public override void SetValue(XmlElement element)
		{
			LoadFromXml(element, false);
		}

		/// <summary>
		/// In calculated mode, the summed values and most cell attributes are store ids: one value
		/// is skipped, the ids are resolved to text, cells show that text, and the id is kept as
		/// the cell tag. Only ColumnKeys[2] and [4] are shown raw in that mode. Otherwise every
		/// attribute is shown as it is, and column 0 is tagged with its companion attribute.
		/// </summary>
		public void LoadFromXml(XmlElement element, bool calculated)
		{
			vatPercent = XmlHelper.GetDecimalAttribute(element, StringDecoder.DecodeString(133329), DefaultVatPercent);
			XmlNodeList xmlNodeList = element.SelectNodes(StringDecoder.DecodeString(63472));
			vatIncluded = false;
			decimal num = 0;
			foreach (XmlNode item in element.SelectNodes(StringDecoder.DecodeString(137474)))
			{
				string value = item.Value;
				if (string.IsNullOrEmpty(value))
				{
					continue;
				}
				if (calculated)
				{
					if (value != StringDecoder.DecodeString(2701))
					{
						string text = ConfiguredApplication.Instance.Store.GetValueText(value);
						if (!string.IsNullOrEmpty(text))
						{
							num += ViewHelpers.ParseDecimalInCulture(text, 0, null);
						}
					}
					continue;
				}
				num += ViewHelpers.ParseDecimalInCulture(value, 0, null);
			}
			// Any positive sum, even from a single entry, switches the VAT column on.
			vatIncluded = num > 0;
			for (int i = 0; i < xmlNodeList.Count; i++)
			{
				FieldRowPanel row;
				XmlElement xmlElement;
				// Because i rises from 0, rows grow one at a time. Existing rows beyond the number
				// of XML entries are left untouched.
				if (i == rows.Count)
				{
					row = new FieldRowPanel(this);
					rows.Add(row);
					row.ValueChanged += new EventHandler(OnRowValueChanged);
					// New rows are wired both to the totals handler and to the base's row-change
					// wiring.
					WireRowChange(row);
				}
				row = rows[i];
				xmlElement = (XmlElement)xmlNodeList[i];
				for (int j = 0; j < row.Cells.Length; j++)
				{
					// Cells beyond the range of ColumnKeys are skipped.
					if (j < ColumnKeys.GetLength(0))
					{
						string text2 = ColumnKeys[j];
						if (text2 != "")
						{
							string attribute = xmlElement.GetAttribute(text2, "");
							if (!string.IsNullOrEmpty(attribute))
							{
								if (!calculated || text2 == StringDecoder.DecodeString(119669) || text2 == StringDecoder.DecodeString(137258))
								{
									ViewHelpers.SetViewText(row.Cells[j], attribute);
									if (text2 == StringDecoder.DecodeString(7156))
									{
										SetTag(row.Cells[j], xmlElement.GetAttribute(StringDecoder.DecodeString(137245), ""));
									}
								}
								else
								{
									ViewHelpers.SetViewText(row.Cells[j], ConfiguredApplication.Instance.Store.GetValueText(attribute));
									SetTag(row.Cells[j], attribute);
								}
							}
						}
					}
				}
			}
			// The total comes from the rows when not calculated, and from the element's sum
			// attribute in calculated mode.
			decimal num2 = ((!calculated) ? RowsTotal : ViewHelpers.ParseDecimalInCulture(element.GetAttribute(StringDecoder.DecodeString(128964)), 0, null));
			UpdateTotals(num2);
		}

		private object GetTag(View view)
		{
			// Returns null when no tag map exists.
			if (tags != null)
			{
				return tags[view];
			}
			return null;
		}

		private void LayoutItem(int top, int width, FieldRowPanel row)
		{
			int v = width - 2 * App.Layout.Margin;
			// When no row is passed, the index is -1. Columns and labels are laid out within the
			// width minus both margins.
			int rowIndex = ((row == null) ? (-1) : Rows.IndexOf(row));
			LayoutColumns(v, rowIndex);
			ArrangeLabels(v);
			arrangeCaptionedWidget(top, PrefixView, MainView, width, true);
		}

		public override void LayoutItem(int top, int width)
		{
			LayoutItem(top, width, null);
		}

		/// <summary>
		/// The labels are attached to MainView once. They are stacked right-aligned under the last
		/// row: only the total when VatPercent is 0, the total then the VAT in extraction mode, and
		/// otherwise net, VAT and total. The buttons go below, and MainView is sized to the
		/// resulting height.
		/// </summary>
		protected override void ArrangeLabels(int width)
		{
			if (totalLabel.Parent != MainView)
			{
				ViewHelpers.ConfigureTab(netLabel, MainView);
				ViewHelpers.ConfigureTab(vatLabel, MainView);
				ViewHelpers.ConfigureTab(totalLabel, MainView);
			}
			int left = ScaleWidth(App.Layout.LabelWidth);
			int top = ScaleHeight(App.Layout.LabelHeight);
			ViewHelpers.SetSize(netLabel, left, top);
			ViewHelpers.SetSize(vatLabel, left, top);
			ViewHelpers.SetSize(totalLabel, left, top);
			SecondaryNuggetLabel secondaryNuggetLabel;
			SecondaryNuggetLabel secondaryNuggetLabel2;
			SecondaryNuggetLabel thirdLabel = null;
			if (VatPercent == 0)
			{
				secondaryNuggetLabel = totalLabel;
				secondaryNuggetLabel2 = null;
				ViewHelpers.SetViewVisible(vatLabel, visible: false);
				ViewHelpers.SetViewVisible(netLabel, visible: false);
			}
			else if (GetBoolAttribute(StringDecoder.DecodeString(137277), defaultvalue: false))
			{
				secondaryNuggetLabel = totalLabel;
				secondaryNuggetLabel2 = vatLabel;
				ViewHelpers.SetViewVisible(netLabel, visible: false);
			}
			else
			{
				secondaryNuggetLabel = netLabel;
				secondaryNuggetLabel2 = vatLabel;
				thirdLabel = totalLabel;
			}
			int num = LastRowBottom;
			ViewHelpers.SetPosition(secondaryNuggetLabel, width - secondaryNuggetLabel.Width, num);
			num += secondaryNuggetLabel.Height;
			if (secondaryNuggetLabel2 != null)
			{
				ViewHelpers.SetPosition(secondaryNuggetLabel2, width - secondaryNuggetLabel2.Width, num);
				num += secondaryNuggetLabel2.Height;
			}
			if (thirdLabel != null)
			{
				ViewHelpers.SetPosition(thirdLabel, width - thirdLabel.Width, num);
				num += thirdLabel.Height;
			}
			num = LayoutButtons(width, num);
			ViewHelpers.SetSize(MainView, width, num);
		}

		/// <summary>
		/// Pre-VAT sum of the rows; the computed VAT is not included.
		/// </summary>
		public decimal Amount
		{
			get
			{
				return RowsTotal;
			}
		}
	}
}
