/*
 * Presents a selectable list hosted in a ComboBoxWithButtons. The constructor picks, once, a
 * SqliteCommand factory that fills the combo box, based on the configured list name or the list id
 * mapped from it. When a selection is made, an optional secondary label shows the entry name, text
 * expanded from a template attribute using a looked-up record, or both. Values come in through
 * SetValue, which hands them to the combo box with a flag and a score. They go out through
 * GetValue and through BuildXml, which writes that score back as an attribute. LayoutItem places
 * the main view and stacks the secondary label below it.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;

using nornedex.General.Forms;
using System;
using Storage;
using Annotation;

namespace App
{
    public class ListSelectorField : PickerFieldBase, IComboHost
    {
        /// <summary>
        /// Created only when the boolean attribute checked in the constructor is true; otherwise it
        /// stays null, which Width and LayoutItem test for.
        /// </summary>
        private SecondaryNuggetLabel secondaryLabel;

        public ListSelectorField(ControlNode node, XmlElement element, DrawFlags flags)
            : base(node, element, ViewHelpers.CreateXmlView(node.Activity, element, flags), false)
        {
            this.setWidgetSize(this.MainView);
            // The combo box host gets this field as its context before the list is initialised and
            // its factory assigned.
            this.Owner.Context = this;
            // A missing attribute gives an empty name; the name is compared with decoded names
            // below and also mapped to the numeric id the combo box is initialised with.
            string listName = this.ReadAttribute(StringDecoder.DecodeString(96646), "");
            int listId = this.MapStatusCode(listName);
            this.ComboBox.InitGeneral(this, listId);

            // Name matches are checked before any id check: the first two names share the location
            // query and the third uses the filtered query.
            if (listName == StringDecoder.DecodeString(135391))
            {
                this.Owner.Factory = new CommandFactory(this.CreateLocationCommand);
            }
            else if (listName == StringDecoder.DecodeString(114333))
            {
                this.Owner.Factory = new CommandFactory(this.CreateLocationCommand);
            }
            else if (listName == StringDecoder.DecodeString(93424))
            {
                this.Owner.Factory = new CommandFactory(this.CreateFilteredCommand);
            }
            else if
                (
                    listId == -15 ||
                    listId == -3 ||
                    listId == -11
                )
            {
                // Ids -15, -3 and -11 all use the template query; CreateTemplateCommand tells them
                // apart later through ListIdInUse.
                this.Owner.Factory = new CommandFactory(this.CreateTemplateCommand);
            }
            else if (listId == -6)
            {
                this.Owner.Factory = new CommandFactory(this.CreateUserCommand);
            }
            else
            {
                // Any other id falls back to a query for the list id the combo box currently uses.
                this.Owner.Factory = new CommandFactory(this.CreateListCommand);
            }
            // Selection handling is bound only here, so the label is updated on selection only
            // when it exists.
            if (this.GetBoolAttribute(StringDecoder.DecodeString(135428), false))
            {
                this.secondaryLabel = createSecondaryNuggetLabel(AlertLevel.Severe);
                ViewHelpers.ConfigureTab(this.secondaryLabel, this.View);
                ViewHelpers.ApplyViewIndex(this.secondaryLabel, -4);
                ViewHelpers.BindItemSelected(this.ComboBox, this.OnItemSelected);
            }
            // Runs last, after the list id and the factory are in place.
            this.FitComboBox();
        }

        private SqliteCommand CreateLocationCommand()
        {
            // The parent id comes from the activity, and CreateInCommand limits the query to the
            // current user's location ids.
            int parentId = this.Activity.ParseInt(StringDecoder.DecodeString(75099));
            Collection<int> locationIds = Application.GetLocationIds(
                     Application.CurrentUser.UserId);
            return Application.Store.ConfigStore.CreateInCommand(parentId, locationIds);
        }

        private SqliteCommand CreateTemplateCommand()
        {
            // -1 means no specific source; it stays -1 outside an XmlDocumentActivity and for list
            // id -11.
            int num = -1;

            if (this.Activity is XmlDocumentActivity)
            {
                if (this.Owner.ComboBox.ListIdInUse == -15)
                {
                    num = ((XmlDocumentActivity)this.Activity).HandlerContext.Context.SourceId;
                }
                else if (this.Owner.ComboBox.ListIdInUse == -3)
                {
                    // If parsing fails, TryParse sets num to 0, which then passes the num >= 0
                    // check below.
                    int.TryParse(this.Activity.ReadString(StringDecoder.DecodeString(75099)), out num);
                }
            }
            Collection <int> locationIds = ConfiguredApplication.Instance.GetLocationIds(
                    Application.CurrentUser.UserId);
            // Any negative id is passed on as -1; for example, a SourceId of -5 yields the same
            // query as having no source.
            if (num >= 0)
            {
                return Application.Store.ConfigStore.CreateSelectPagesByIdsCommand(num, locationIds);
            }
            else
            {
                return Application.Store.ConfigStore.CreateSelectPagesByIdsCommand(-1, locationIds);
            }
        }

        private SqliteCommand CreateFilteredCommand()
        {
            int userId = Application.CurrentUser.UserId;
            Collection<int> locationIds = Application.GetLocationIds(userId);
            // The filter text and the private-hiding flag both come from this field's attributes,
            // defaulting to empty and false.
            string filter = this.ReadAttribute(StringDecoder.DecodeString(93455), "");
            bool hide_private = this.GetBoolAttribute(StringDecoder.DecodeString(93499), false);
            return Application.Store.ConfigStore.CreateFilteredInCommand(userId, locationIds, filter, hide_private);
        }

        public SqliteCommand CreateListCommand()
        {
            return Application.Store.ConfigStore.CreateFilteredCommand(this.Owner.ComboBox.ListIdInUse);
        }

        public SqliteCommand CreateUserCommand()
        {
            return Application.Store.ConfigStore.CreateUserCommand(
                Application.CurrentUser.UserId);
        }

        /// <summary>
        /// Builds the secondary label text from the current selection; it ignores sender and e,
        /// which is why RefreshDisplay can pass nulls.
        /// </summary>
        private void OnItemSelected(object sender, System.EventArgs e)
        {
            object selectedItem = this.ComboBox.SelectedItem;
            // Stays empty when the selection is not a ConfigEntry, so the label is cleared in that
            // case.
            string val = "";
            if (selectedItem is ConfigEntry)
            {
                ConfigEntry entry = (ConfigEntry)selectedItem;
                // When this attribute is true the entry name is left out and only template text
                // can appear.
                if (!this.GetBoolAttribute(StringDecoder.DecodeString(135356), false))
                {
                    val = entry.Name;  
                }

                string template = 
                    this.ReadAttribute(StringDecoder.DecodeString(106388), "");
                if (!string.IsNullOrEmpty(template))
                {
                    ItemRecord2 record = null;
                    // A record is looked up by entry id only for fields with one of these two
                    // decoded names; for any other name no template text is added.
                    if (this.Name == StringDecoder.DecodeString(74733))
                    {
                        record = ConfiguredApplication.theApp.Store.FindRecordById(entry.Id);
                    }
                    else if (this.Name == StringDecoder.DecodeString(75099))
                    {
                        record = ConfiguredApplication.theApp.Store.FindRecordById(entry.Id);
                    }

                    if (record != null)
                    {

                        string expanded =
                            ComboBoxRow.ExpandTemplate(template,
                              record.Properties, record.Document);
                        if (!string.IsNullOrEmpty(expanded))
                        {
                            // The separator goes only between two non-empty parts; for example,
                            // name A and expanded B give A, separator, B, while an empty name
                            // gives just B.
                            if (!string.IsNullOrEmpty(val))
                            {
                                val += StringDecoder.DecodeString(59);
                            }
                            val += expanded;
                        }
                    }
                }
            }
            this.secondaryLabel.Text = val;
        }

        public void Reset()
        {
            this.PopulateOptions(this);
        }

        public ComboBoxWithButtons Owner
        {
            get
            {
                return (ComboBoxWithButtons)this.MainView;
            }
        }

        public int ResultScore
        {
            get
            {
                return this.ComboBox.Score;
            }
        }

        public override void SetValue(string value)
        {
            // The flag is true only when the attribute, or its decoded default, equals the decoded
            // comparison value.
            this.ComboBox.SetResult(
                value,
                this.ReadAttribute(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(67916)) == StringDecoder.DecodeString(2359)
            );
        }

        public override void SetValue(XmlElement element)
        {
            // The score is read from this field's own attribute, not from the element, and
            // defaults to -1.
            this.ComboBox.SetResult(
                element.GetAttribute(StringDecoder.DecodeString(3100)),
                this.ReadAttribute(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(67916)) == StringDecoder.DecodeString(2359),
                GetIntAttribute(StringDecoder.DecodeString(67932), -1)
            );
        }

        public override string GetValue()
        {
            return this.ComboBox.GetStringResult();

        }

        public override XmlElement BuildXml(XmlDocument document)
        {
            XmlElement variable = base.BuildXml(document);
            // A score of -1 means none and is written as an empty string, matching the -1 default
            // that SetValue(XmlElement) reads back.
            variable.SetAttribute(StringDecoder.DecodeString(67932),
                  ResultScore == -1? "": ResultScore.ToString());
            return variable;
        }

        public ComboBoxEx GetComboBox()
        {
            return this.ComboBox;
        }

        private ComboBoxEx ComboBox
        {
            get
            {
                return ((ComboBoxWithButtons)base.MainView).ComboBox;
            }
        }

        public override int Width
        {
            get
            {
                // With a secondary label, the value returned is that label's bottom coordinate
                // instead of the base width.
                if (this.secondaryLabel != null)
                {
                    return this.secondaryLabel.Bottom;
                }
                return base.Width;
            }
        }

        private void FitComboBox()
        {
            ComboBoxEx.FitToLargest(this.ComboBox, this);
        }

        public override void LayoutItem(int top, int width)
        {
            // When this attribute is true, the main view is stretched to the full width minus a
            // margin on each side before it is arranged.
            bool v = this.GetBoolAttribute(StringDecoder.DecodeString(96537), false);
            if (v)
            {
                ViewHelpers.SetSize(MainView, width - 2 * App.Layout.Margin, MainView.Height);
            }
            arrangeCaptionedWidget(top, PrefixView, MainView, width, v);
            if (this.secondaryLabel != null)
            {
                // The label spans the same width as a stretched main view and sits one margin
                // below it; for example, width 320 with Margin 8 gives 304.
                ViewHelpers.SetSize(this.secondaryLabel, width - 2 * App.Layout.Margin, MainView.Height);
                ViewHelpers.SetPosition(this.secondaryLabel, App.Layout.Margin, MainView.Bottom + App.Layout.Margin);
            }
        }

        internal void RefreshDisplay()
        {
            // Recomputes the label text from the current selection without a real selection event.
            this.OnItemSelected(null, null);
        }
    }
}
