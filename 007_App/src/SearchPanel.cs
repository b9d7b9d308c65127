/*
 * Lets the user type search text, runs a SQLite command built from a saved template, and shows the
 * resulting rows in a grid. The constructor builds a text box, a search button, a clear button and
 * the grid, and loads the grid's columns from child nodes of the XML element. A search click
 * checks the text length, then RunSearch fills the grid's items through the application store and
 * refreshes the grid. Clicking a row stores its tag in SelectedId and raises ItemSelected. The
 * clear button raises Cleared and leaves any clearing to the subscribers.
 */
using Storage;
using System;using System.Xml;using nornedex.General.Forms;using nornedex.Android.UI;using Android.Widget;using Android.Content;using Android.Views;using Android.Views.InputMethods;using Android.Runtime;using System.Collections.Generic;
using SD=System.Drawing;using Mono.Data.Sqlite;using System.Collections.ObjectModel;using System.Text.RegularExpressions;using System.IO;using System.Xml.Xsl;

#region "Classes: SearchPanel" 
namespace App
{
    public class SearchPanel : DocumentField
    {
        public event EventHandler ItemSelected,Cleared;
        /// <summary>
        /// Starts at -1 and is changed only by a click on a row whose tag is not -1.
        /// </summary>
        public int SelectedId=-1;
        private TextBox searchBox;
        private Button searchButton,clearButton;
        private SpacedGridView resultGrid;
        private SqliteCommand command;
        private string commandTemplate;
        private ComboChangeHandler comboHandler;
        public SearchPanel(ControlNode node,XmlElement element,SqliteCommand searchCommand, ComboChangeHandler handler)
            : base(node,element)
        {
            this.command = searchCommand;
            // The original CommandText is kept as a template because RunSearch overwrites
            // CommandText; each search formats from this saved copy.
            this.commandTemplate = searchCommand.CommandText;
            this.comboHandler = handler;
            this.searchBox = ViewHelpers.InflateTextBox(
            Context);
            this.searchBox.Text = ReadAttribute(StringDecoder.DecodeString(114667),"");
            ViewHelpers.ConfigureTab(
            this.searchBox,View);
            searchButton = CreateButton(GetAttributeText(StringDecoder.DecodeString(114688),""),OnSearchClick,View,true);
            clearButton = CreateButton(
            ConfiguredApplication.Instance.GetResourceString(2131427406),this.OnClearClick,View,true);
            ((LinearLayout.LayoutParams)searchButton.LayoutParameters).Weight = 0.50f;
            ((LinearLayout.LayoutParams)clearButton.LayoutParameters).Weight = 0.50f;
            // The grid's height comes from an element attribute, scaled, with 30 as the default
            // when the attribute is absent.
            int h = GetIntAttribute(StringDecoder.DecodeString(138175),30);
            this.resultGrid = ViewHelpers.CreateCell(
            node, ScaleHeight(h),0,null,this,false,null,false);
            var style = ViewHelpers.GetStyleValue(this.searchBox);
            ViewHelpers.ApplyStyle(
            this.resultGrid,style.Label,7f,
            style.Style);
            // The grid is as wide as the view less one spacing on each side; LayoutItem later
            // keeps this width.
            ViewHelpers.SetSize(
            this.resultGrid,
            View.Width-2*Spacing,
            this.resultGrid.Height);
            ViewHelpers.ConfigureTab(
            this.resultGrid,View);
            ViewHelpers.BindItemClick(this.resultGrid, OnItemClick);
            XmlNodeList columnNodes = element.SelectNodes(StringDecoder.DecodeString(138023));
            this.resultGrid.LoadColumns(columnNodes);
            if (this.searchButton != null)
            {
                if (this.clearButton != null)
                {
                    // Both buttons were just created, so the two checks pass whenever CreateButton
                    // returned a button.
                    CreateHorizontalStack(new View[2] { this.searchButton, this.clearButton });
                }
            }
        }
        /// <summary>
        /// Raises ItemSelected only if there is a subscriber, the selected position is within the
        /// items, and that row's tag is not -1; SelectedId is set before the event so handlers can
        /// read it. The event's sender and args are both null.
        /// </summary>
        private void OnItemClick(object sender, EventArgs e)
        {
            if (ItemSelected!=null)
            {
                if (resultGrid.SelectedPosition != -1)
                {
                    if (resultGrid.SelectedPosition < resultGrid.Items.Count)
                    {
                        var rowId = (int)this.resultGrid.Items[this.resultGrid.SelectedPosition].Tag;
                        if (rowId != -1)
                        {
                            SelectedId = rowId;
                            ItemSelected(null,null);
                        }
                    }
                }
            }
		}
        
		private void OnClearClick(object sender, EventArgs e)
		{
			if (this.Cleared!=null)
			{
			    this.Cleared(null,null);
			}
		}
		/// <summary>
		/// Text shorter than two characters, e.g. "a", shows a message and no query is run.
		/// </summary>
		private void OnSearchClick(object sender, EventArgs e)
        {
            if (ViewHelpers.GetViewText(this.searchBox).Length < 2)
            {
                ConfiguredApplication.ShowMessage(ConfiguredApplication.Instance.GetResourceString(2131427479));
                return;
            }
            RunSearch();
        }
        public override int Width
        {
            get
            {
                return resultGrid.Bottom;
            }
        } 
        public override int Height
        {
            get
            {
                return searchBox.Top;
            }
        } 
        /// <summary>
        /// When the attribute is absent this is the grid's bottom minus the text box's top, e.g.
        /// 410 - 10 = 400.
        /// </summary>
        public int RemainingHeight
        {
            get
            {
                return GetIntAttribute(StringDecoder.DecodeString(138010),Width-Height);
            }
        }   
        public void RunSearch()
         {
            ViewHelpers.DoNothingFirst();
            XmlNodeList columnNodes = xmlElement.SelectNodes(StringDecoder.DecodeString(138023));
            // The template's {0} placeholder gets the typed text with each single quote doubled,
            // so an apostrophe does not end a quoted SQL literal.
            this.command.CommandText = string.Format(this.commandTemplate, this.searchBox.Text.Replace("'", "''"));
            this.command.Prepare();
            ViewHelpers.LogInfo(StringDecoder.DecodeString(138052) + this.command.CommandText);
            // Fills the grid's items from the command using the column nodes; the text is also
            // passed in lower case.
            ConfiguredApplication.Instance.Store.PopulateRows(
            resultGrid.Items,
            this.command,
            columnNodes,
            comboHandler,
            StringDecoder.DecodeString(68316),
            this.searchBox.Text.ToLower(),
            null,null,
            resultGrid.Columns,
            StringDecoder.DecodeString(138089), null);
            // The grid is hidden while its items change and made visible again by RefreshGrid.
            this.resultGrid.Visibility = ViewStates.Gone;
            RefreshGrid();	
            ViewHelpers.LogInfo(StringDecoder.DecodeString(138120) + this.resultGrid.Items.Count);
            ViewHelpers.DoNothingSecond();
         }
        /// <summary>
        /// Column weights are reset only for a ClickRegisterableAdapter. The cast that follows
        /// requires any adapter to derive from BaseAdapter. Invalidating and requesting layout on
        /// both the container and the grid makes the new rows appear.
        /// </summary>
        private void RefreshGrid()
        {
            if (this.resultGrid != null)
            {
                var adapter = this.resultGrid.Adapter;
                if (adapter is ClickRegisterableAdapter)
                {
                    ((ClickRegisterableAdapter)adapter).ResetColumnWeights();

                }
                ((BaseAdapter)adapter).NotifyDataSetChanged();
                this.resultGrid.Visibility = ViewStates.Visible;
                Activity.ContentContainer.Invalidate();
                Activity.ContentContainer.RequestLayout();
                resultGrid.RequestLayout();
                resultGrid.InvalidateViews();
                resultGrid.Invalidate();
            }
        }
        private int Spacing
        {
            get
            {
                return ScaleWidth(App.Layout.Margin);
            }
        }
        /// <summary>
        /// The row height is the taller of the box and the search button, and the shorter one is
        /// centred in it, e.g. a box 40 high and a button 50 high give offsets 5 and 0.
        /// </summary>
        public override void LayoutItem(
        int top, int width)
		{
            int rowHeight = Math.Max(this.searchBox.Height, this.searchButton.Height);
			int boxOffset = rowHeight > this.searchBox.Height ? (rowHeight - this.searchBox.Height) / 2 : 0;
			int buttonOffset = ((rowHeight > this.searchButton.Height) ? ((rowHeight - this.searchButton.Height) / 2) : 0);
			// The box takes the width left after both buttons and four spacings (left edge, two
			// gaps, right edge), e.g. 720 - 40 - 120 - 120 = 440 with spacing 10.
			ViewHelpers.SetSize(
            this.searchBox,width-4*this.Spacing-this.searchButton.Width-this.clearButton.Width,this.searchBox.Height);
			ViewHelpers.SetPosition(
            this.searchBox,this.Spacing,
            top+boxOffset);
			ViewHelpers.SetPosition(
            this.searchButton,
            this.searchBox.Right+this.Spacing,
            top + buttonOffset);
			ViewHelpers.SetPosition(
            this.clearButton,this.searchButton.Right+Spacing,
            top + buttonOffset);
			// The grid sits one spacing below the search button and fills the rest of the view's
			// height, keeping its current width.
			ViewHelpers.SetSize(
            this.resultGrid,this.resultGrid.Width,View.Height - this.searchButton.Bottom-this.Spacing);
			ViewHelpers.SetPosition(
            this.resultGrid,
            Spacing,
            this.searchButton.Bottom+Spacing);
		}
    }
}
#endregion 
