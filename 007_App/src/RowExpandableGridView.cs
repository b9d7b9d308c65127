/*
 * Provides list-style Android grids and a numeric text box for forms driven by XML configuration.
 * CheckableGridView keeps its row groups and column definitions, sums row heights, and turns a
 * touch-down either into a check toggle on the first column or into a selection change, raising
 * events for each. NumericTextBox rejects unwanted key characters and reads its text as an int or
 * a decimal, reading "a/b" text as a fraction when the separator is "/". SpacedGridView loads
 * columns from XML nodes, enlarges the row height when its percent columns need scaling, and can
 * reload from its unscaled height.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Graphics;
using Android.Content.Res;
using Color = Android.Graphics.Color;
using ConfGUI = nornedex.General.Forms.ConfiguredApplication;
using nornedex.Android;
using nornedex.Android.UI;
using App.Configuration;
using Annotation;

namespace App {
    public class CheckableGridView : GridView {
        private const int DefaultColumnWidth = 20;
        protected const int DefaultItemHeight = 30;
        protected const int MinColumnCount = 1;
        private Collection<ItemGroup> items;
        protected Collection<ProgressLimit> columns;
        /// <summary>
        /// The three size and position fields start at -1 until a caller assigns them.
        /// </summary>
        private int itemHeight = -1;
        private int spacerHeight = -1;
        private int selectedPosition = -1;
        public int LastPosition = -1;

        public CheckableGridView(Context context, XmlElement element, TabNode tabNode, bool readOnly, string decimalSeparator, bool allowDecimal) : base(context) {
            items = new Collection<ItemGroup>();
            // Only this constructor creates an adapter from the configuration element; the
            // TabNode-only constructor leaves Adapter unset.
            Adapter = new ClickRegisterableAdapter(this, element, tabNode, readOnly, decimalSeparator, allowDecimal);
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            SetVerticalSpacing(0);
            columns = new Collection<ProgressLimit>();
        }

        public CheckableGridView(Context context, TabNode tabNode) : base(context) {
            items = new Collection<ItemGroup>();
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            SetVerticalSpacing(0);
            columns = new Collection<ProgressLimit>();
        }

        /// <summary>
        /// A new collection replaces the old one rather than clearing it, so callers still holding
        /// the old Items collection keep the old rows; the adapter is also detached.
        /// </summary>
        public void ClearItems() {
            items = new Collection<ItemGroup>();
            Adapter = null;
        }

        public Collection<ItemGroup> Items {
            get {
                return items;
            }
        }

        public Collection<ProgressLimit> Columns {
            get {
                return columns;
            }
        }

        /// <summary>
        /// SortableItem rows count as spacers and add SpacerHeight only when it is positive; every
        /// other row adds ItemHeight. Example: three ordinary rows at 30 and one spacer at 10 give
        /// 100, while a spacer height of -1 adds nothing.
        /// </summary>
        private int ComputeTotalHeight() {
            int num = 0;
            foreach (ItemGroup currrow in Items) {
                if (currrow is SortableItem) {
                    if (SpacerHeight > 0) {
                        num = num + SpacerHeight;
                    }
                } else {
                    num += ItemHeight;
                }
            }
            return num;
        }

        /// <summary>
        /// Recomputed from the rows on every read, so it follows later changes to Items, ItemHeight
        /// or SpacerHeight.
        /// </summary>
        public int TotalHeight {
			get {
				return ComputeTotalHeight();
			}
		}

        public void AddColumn(string type, string cells, string measure) {
            ProgressLimit column = new ProgressLimit(type, cells, measure);
            columns.Add(column);
        }

        public event EventHandler SelectionChanged;

		public event ItemChangedHandler ItemChecked;
        
        protected virtual void OnItemChecked(SelectionEventArgs e) {
            if (this.ItemChecked != null) {
                this.ItemChecked(this, e);
            }
        }
        [Preserve]
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
			// The height is taken from the spec before the base measure, so the final measured
			// height is the spec's size whatever the base pass computed.
			int height = MeasureSpec.GetSize(heightMeasureSpec);
			this.MeasureChildren(widthMeasureSpec, heightMeasureSpec);
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			this.SetMeasuredDimension(widthMeasureSpec, height);
        }
        protected override void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec) {
            base.MeasureChildren(widthMeasureSpec, heightMeasureSpec);
        }
        [Preserve]
        protected override void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec) {
            base.MeasureChild(child, parentWidthMeasureSpec, parentHeightMeasureSpec);
        }
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom) {
            base.OnLayout(changed, left, top, right, bottom);
        }
        /// <summary>
        /// The touch is handled before the base call so the check or selection is applied first;
        /// touch-mode focusability is switched on so the focus request can succeed.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e) {
			if (e.Action == MotionEventActions.Down) {
				HandleTouchDown(new IntPoint((int)e.GetX(), (int)e.GetY()));
				if (!base.FocusableInTouchMode) {
					base.FocusableInTouchMode = true;
				}
				ViewHelpers.RequestFocusIfPresent(this);
			}
			
			return base.OnTouchEvent(e);
		}

		protected void HandleTouchDown(IntPoint point) {
			// PointToPosition gives a negative value when no row is under the point, and the range
			// test also skips positions beyond Items.
			int off = this.PointToPosition(point.X, point.Y);
			if (off >= 0 && off < items.Count) {
				bool select = true;
				// The toggle path needs an ItemChecked subscriber and a touch inside the first
				// column's width, so Columns must hold at least one entry here. Example: with a
				// first column 40 wide, a tap at x=25 on an expanded row flips Checked and raises
				// ItemChecked instead of selecting, while a tap at x=60 selects the row.
				if (this.ItemChecked != null && point.X < columns[0].Width) {
					var currow = items[off];
					var entry = (ItemGroup.SelectionEntry)currow.Entries[0];
					if (entry.Expanded) {
						bool flag = entry.Checked;
						entry.Checked = !flag;
						OnItemChecked(new SelectionEventArgs(currow, entry.Checked));
						select = false;
					}
				}
				if (select) {
					SelectedPosition = off;
				}
				RefreshSelection();
			}
		}
		public int SelectedPosition {
			get {
				return selectedPosition;
			}
			// The value is always stored, but the refresh and the SelectionChanged event happen
			// only when the event has subscribers, and setting the same position again still
			// raises it.
			set {
				selectedPosition = value;
				if (this.SelectionChanged != null) {
					RefreshSelection();
					this.SelectionChanged(this, System.EventArgs.Empty);
				}
			}
		}
				
		protected void OnPositionChanged(object sender, System.EventArgs e) {
			this.RefreshSelection();
		}

		public virtual int SpacerHeight
		{
			get
			{
				return this.spacerHeight;
			}
			set
			{
				this.spacerHeight = value;
			}
		}
		public virtual int ItemHeight
		{
			get
			{
				return this.itemHeight;
			}
			set
			{
				this.itemHeight = value;
			}
		}

		protected void OnRefresh(System.EventArgs e) {
			ViewHelpers.RequestFocusIfPresent(this);
		}

		private void RefreshSelection() {
		}
    }

    public class NumericTextBox : TextBox {
        private bool allowSpace;
        private bool allowDecimal;
        private string decimalSeparator;

        /// <summary>
        /// An empty separator falls back to the current culture's decimal separator and applies
        /// numeric input; an explicit separator is stored without applying numeric input.
        /// </summary>
        public NumericTextBox(Context context, bool allowDecimal, string separator) : base(context) {
            this.allowDecimal = allowDecimal;
            if (string.IsNullOrEmpty(separator)) {
                var n = CultureInfo.CurrentCulture.NumberFormat;
                decimalSeparator = n.NumberDecimalSeparator;
                ViewHelpers.ApplyNumericInput(this, this.allowDecimal);
            } else {
                decimalSeparator = separator;
            }
        }

        /// <summary>
        /// Setting Handled rejects the key. Digits always pass; the decimal separator passes only
        /// when decimals are allowed and the text does not already contain it; backspace (code 8)
        /// passes; space passes only when allowSpace is set; any other character is rejected. The
        /// separator test compares a one-character string, so a longer separator never matches a
        /// key.
        /// </summary>
        protected void FilterKeyPress(Annotation.CharEventArgs e) {
            string text = e.Character.ToString();
            if (!char.IsDigit(e.Character)) {
                if (allowDecimal && text.Equals(decimalSeparator)) {
                    if (ViewHelpers.GetViewText(this).IndexOf(decimalSeparator) != -1) {
                        e.Handled = true;
                        return;
                    }
                } else if (e.Character != 8) {
                    if (!allowSpace || e.Character != ' ') {
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Empty text gives -1; any other text goes to int.Parse, which throws on text that is not
        /// a whole number.
        /// </summary>
        public int IntValue {
            get {
                string text = ViewHelpers.GetViewText(this);
                if (!string.IsNullOrEmpty(text)) {
                    return int.Parse(text);
                }
                return -1;
            }
        }

        public decimal DecimalValue {
            get {
                var s = ViewHelpers.GetViewText(this);
                // With "/" the text is read as numerator/denominator: "3/4" gives 0.75. Empty
                // text, a part count other than two, a numerator that parses to -1, or a
                // denominator that is not positive all give -1.
                if (decimalSeparator == "/") {
                    if (!string.IsNullOrEmpty(s)) {
                        string[] parts = s.Split('/');
                        if (parts.Length == 2) {
                            decimal d1 = ViewHelpers.ParseDecimalOrDefault(parts[0], -1);
                            decimal d2 = ViewHelpers.ParseDecimalOrDefault(parts[1], -1);
                            if (d1 != -1 && d2 > 0) {
                                return (d1 / d2);
                            }
                        }
                    }
                    return -1;
                }
                // Any other separator parses the whole text, with -1 on failure, so a real value
                // of -1 cannot be told apart from a failure.
                return ViewHelpers.ParseDecimalOrDefault(s, -1);
            }
        } 
    }

    public class SpacedGridView : CheckableGridView {
        /// <summary>
        /// The unscaled row height kept so that Reload can undo earlier scaling before it scales
        /// again.
        /// </summary>
        private int baseItemHeight;
        private int baseSpacerHeight;

        public SpacedGridView(Context context, int itemHeight, int spacerHeight, XmlElement element, TabNode tabNode, bool readOnly, string decimalSeparator, bool allowDecimal) : base(context, element, tabNode, readOnly, decimalSeparator, allowDecimal) {
            ItemHeight = itemHeight;
            baseItemHeight = itemHeight;
            SpacerHeight = spacerHeight;
        }

        private Color GetContrastColor(Color background) {
            // The threshold is on the plain sum of the channels: (200,100,0) sums to 300 and gets
            // black, (100,100,50) sums to 250 and gets white.
            if (background.R + background.G + background.B > 256) {
                return Color.Black;
            }
            return Color.White;
        }

        public bool NeedsScaling() {
            bool flag = false;
            int available;
            Dimensions size = ViewHelpers.GetSize(this);
            // Fixed-width columns are taken from the view width minus both margins before the
            // percent columns are checked. Example: width 800, margin 10 and fixed columns of 100
            // and 50 leave 630.
            available = size.Width - 2 * App.Layout.Margin;
            foreach (ProgressLimit item in Columns) {
                if (!item.IsPercent) {
                    available -= item.Width;
                }
            }
           
            foreach (ProgressLimit column in Columns) {
                // A single percent column whose Check returns true for the remaining width is
                // enough to report that scaling is needed.
                if (column.IsPercent && column.Check(available))
                    flag = true;
            }
            return flag;
        }

        protected void OnLoaded(System.EventArgs e) {
            Dimensions size = ViewHelpers.CreateViewSize(this);
        }

        public void LoadColumns(XmlNodeList nodes) {
            foreach (XmlElement element in nodes) {
                // The type attribute is read through XmlHelper with an empty default and the
                // application setting lookup, while cells and measure are taken as raw attributes.
                AddColumn(XmlHelper.GetAttributeText(element, "type", "", ConfGUI.Instance.AppSettingValue), element.GetAttribute("cells"), element.GetAttribute("measure"));
            }
            if (NeedsScaling()) {
                // This multiplies the current ItemHeight, so each extra call without a reset
                // scales it again: a ScaleFactor of 1.5 turns 30 into 45, then into 67.
                ItemHeight = (int)(App.Layout.ScaleFactor * ItemHeight);
            }
        }

        [Preserve]
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec) {
            base.MeasureChildren(widthMeasureSpec, heightMeasureSpec);
        }

        [Preserve]
        protected override void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec) {
            base.MeasureChild(child, parentWidthMeasureSpec, parentHeightMeasureSpec);
        }

        internal void Reload(XmlNodeList nodes) {
            // Clearing the columns and restoring the base height before loading means the scale
            // factor is applied once to the unscaled height, not on top of an earlier scaling.
            this.columns.Clear();
            ItemHeight = baseItemHeight;
            this.LoadColumns(nodes);
        }
    }
}
