/*
 * Builds a horizontal Android row with a combo box, a browse image button and, optionally, an add
 * button. On a browse click the row prepares a SQLite command, registers it and the combo box with
 * the application object, and starts a child activity for a result. The add button does one of
 * three things, depending on which setup method created it: it resets the selection, or it opens a
 * standard form to create a new unit entry or a new type entry. LayoutChildren places the children
 * by hand, and ArrangeViews wraps it in a reentrancy guard. A static helper builds an options XML
 * element from a tab node's newline-separated attribute.
 */
using System;
using Mono.Data.Sqlite;
using System.Xml;
using nornedex.General.Forms;
using static App.StringDecoder;
using static nornedex.General.Forms.ConfiguredApplication;
using Storage;
using Annotation;

namespace App
{
    public class ComboBoxWithButtons : Android.Widget.LinearLayout, IFormHost
    {
        private nornedex.General.Forms.ComboBoxEx comboBox;
        /// <summary>
        /// Supplies the Activity used by the browse and reset paths; the XML-only constructor
        /// leaves it null until the Context property is assigned.
        /// </summary>
        private TabNode context;
        /// <summary>
        /// Set while ArrangeViews runs so a nested call returns at once instead of recursing.
        /// </summary>
        private bool isArranging;
        /// <summary>
        /// Snapshot of the command text taken at construction, written back before each browse when
        /// no factory is set, so text changed on the shared command is undone.
        /// </summary>
        private string commandText;
        private System.Xml.XmlElement formElement;
        private SqliteCommand command;
        /// <summary>
        /// When non-null, a fresh command is created through it on every browse click and replaces
        /// the stored one.
        /// </summary>
        private CommandFactory factory;
        private ActionButton browseButton;
        /// <summary>
        /// Null until SetAddMode or CreateAddButton runs; sizing and layout code checks for null
        /// before using it.
        /// </summary>
        private ActionButton addButton;

        /// <summary>
        /// formElement may be null, which sends browse clicks down the view-intent path with
        /// request code 19's alternative, 23.
        /// </summary>
        public ComboBoxWithButtons(LocationActivity activity, TabNode context, SqliteCommand command, XmlElement formElement, DrawFlags flags)
            : base(activity)
        {
            this.context = context;
            this.command = command;
            commandText = command.CommandText;
            this.formElement = formElement;
            InitializeControls(activity, flags);
        }

        /// <summary>
        /// Leaves context, command and commandText unset, so Context must be assigned before
        /// CreateAddButton or a browse click, both of which read context.Activity; formElement is
        /// null when the selection finds no node.
        /// </summary>
        public ComboBoxWithButtons(LocationActivity activity, XmlElement parentElement, DrawFlags flags)
            : base(activity)
        {
            formElement = (XmlElement)parentElement.SelectSingleNode(DecodeString(114602));
            InitializeControls(activity, flags);
        }

        public CommandFactory Factory
        {
            get { return factory; }
            set { factory = value; }
        }

        public nornedex.General.Forms.ComboBoxEx ComboBox
        {
            get { return comboBox; }
        }

        public bool IsComboBoxValid
        {
            // Reports whether the combo box currently has focus, as returned by the helper; it
            // does not inspect the selected value.
            get { return ViewHelpers.HasViewFocus(comboBox); }
        }

        /// <summary>
        /// The combo box gets width 0 with weight 1, so it takes all horizontal space left after
        /// the wrap-content buttons; the row itself fills the parent's width.
        /// </summary>
        private void InitializeControls(LocationActivity activity, DrawFlags flags)
        {
            #region Build layout

            comboBox =
                ViewHelpers.CreateComboBox(activity,
                    flags);
            ViewHelpers.ConfigureTab(comboBox, this);

            browseButton =
                ImageViewFactory.CreateImageView(
                    activity,
                    this,
                    DecodeString(114566),
                    OnBrowseClick, true);

            Orientation = Android.Widget.Orientation.Horizontal;
            SetGravity(Android.Views.GravityFlags.CenterVertical);
            LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams
                .MatchParent, Android.Widget.LinearLayout.LayoutParams.WrapContent);

            comboBox.LayoutParameters =
                new Android.Widget.LinearLayout.LayoutParams(0, Android.Widget.LinearLayout.LayoutParams.WrapContent,
                    1.0f);
            browseButton.LayoutParameters =
                new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.WrapContent,
                    Android.Widget.LinearLayout.LayoutParams.WrapContent);

            #endregion
        }

        /// <summary>
        /// true wires the unit-creation handler and false the type-creation handler. Each call
        /// creates a new image view and overwrites addButton. Unlike CreateAddButton, this does not
        /// re-run LayoutChildren.
        /// </summary>
        public void SetAddMode(LocationActivity activity, bool addUnit)
        {
            EventHandler lHandler =
                new EventHandler(OnAddUnitClick);
            if (!addUnit)
                lHandler = new EventHandler(OnAddTypeClick);

            addButton =
                ImageViewFactory.CreateImageView(activity,
                    this,
                    DecodeString(114587), lHandler, true);

            addButton.LayoutParameters =
                new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.WrapContent,
                    Android.Widget.LinearLayout.LayoutParams.WrapContent);
        }

        /// <summary>
        /// Needs context to be set, since the view is created on context.Activity; the row is laid
        /// out again afterwards so the new button gets space.
        /// </summary>
        public void CreateAddButton()
        {
            addButton =
                ImageViewFactory.CreateImageView(
                    context.Activity, this,
                    DecodeString(114587), OnResetClick, true);

            addButton.LayoutParameters =
                new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.WrapContent,
                    Android.Widget.LinearLayout.LayoutParams.WrapContent);

            LayoutChildren();
        }

        private void OnResetClick(object sender,
            EventArgs e)
        {
            // Looks up an entry by a resource string; if no entry matches, index -1 is assigned to
            // the combo box.
            SelectComboItem(comboBox,
                Instance.GetResourceString(2131427412), false);
        }

        private void OnAddUnitClick(object sender,
            EventArgs e)
        {
            string formFullName = Instance.GetResourceString(2131427564);
            GetComboBoxEx().SetConfigUniqueName(DecodeString(75099));
            GetComboBoxEx().CreateNewWithStandardForm(formFullName, true, true, true);
        }

        private void OnAddTypeClick(object sender,
            EventArgs e)
        {
            string formFullName = Instance.GetResourceString(2131427575);
            GetComboBoxEx().SetConfigUniqueName(DecodeString(74733));
            // Only an int tag below zero blocks creation and shows a message; a null or non-int
            // tag, or a non-negative int, falls through to opening the form.
            if (GetComboBoxEx().GenericTag is int)
                if ((int) GetComboBoxEx().GenericTag<0)
                {
                    ShowMessage(Instance.GetResourceString(2131427489));
                    return;
                }

            GetComboBoxEx()
                .CreateNewWithStandardForm(formFullName, true, true, true);
        }

        /// <summary>
        /// Assigns the index of formName among the items and returns whether it was found. Example:
        /// items A, B, C with formName "B" give index 1 and true; "D" gives -1 and false.
        /// </summary>
        public static bool SelectComboItem(nornedex.General.Forms.ComboBoxEx comboBoxEx, string formName,
            bool deSelectOtherComboBox)
        {
            int result = -1;
            if (deSelectOtherComboBox)
                result = ConfigEntry.FindIndex(
                    ViewHelpers.GetItems(comboBoxEx), formName);
            else
                result = ConfigEntry.FindIndex(
                    ViewHelpers.GetItems(comboBoxEx), formName);

            comboBoxEx.SelectedIndex = result;
            return result != -1;
        }

        public TabNode Context
        {
            get { return context; }

            set
            {
                context = value;
                // Re-runs ArrangeViews so sizes are recomputed for the new node.
                ArrangeViews(null);
            }
        }

        /// <summary>
        /// Returns the Id of the selected entry, or -1 when no entry is selected.
        /// </summary>
        public int SelectedId()
        {
            ConfigEntry item = ViewHelpers.GetSelectedEntry(comboBox);
            if (item != null)
                return item.Id;
            return -1;
        }

        private void OnBrowseClick(object sender,
            EventArgs e)
        {
            if (factory != null)
                command = factory();
            else
                command.CommandText = commandText;

            // The activity's width and height are passed to the intent helpers as their left and
            // top margin arguments.
            int leftMargin =
                ViewHelpers.GetWidth(
                    context.Activity);
            int topMargin =
                ViewHelpers.GetHeight(
                    context.Activity);
            string errMess = DecodeString(6224);
            string typeMess = String.Empty;

            string alertBuild = DecodeString(114602);
            // The node, combo box and command are stored on the application object before the
            // activity starts, so the started activity can read them.
            theApp.SetInvokingNuggetSource((UploadFieldBase)(object)context, comboBox);
            theApp.SetCommand(command);

            Android.Content.Intent intent = null;
            int formRequestCode = -1;
            // The request code is returned to the activity's result callback, telling a launch
            // with a form element (19) apart from one without (23).
            if (formElement != null)
            {
                intent = ViewHelpers.CreateReportIntent(
                            context.Activity,
                            errMess,
                            typeMess,
                            alertBuild,
                            formElement,
                            leftMargin,
                            topMargin
                        );
                formRequestCode = 19;
            }
            else
            {
                // In this branch formElement is null, and null is what the view intent receives.
                intent = ViewHelpers.CreateViewIntent(
                    context.Activity,
                    DecodeString(114615),
                    "",
                    alertBuild,
                    formElement,
                    leftMargin,
                    topMargin
                    );
                formRequestCode = 23;
            }

            context.Activity.StartActivityForResult(intent, formRequestCode);
        }

        protected void OnActivityResult(System.EventArgs e)
        {
        }

        protected void ArrangeViews(System.EventArgs e)
        {
            if (isArranging) return;
            isArranging = true; //prevent recurrent calling

            LayoutChildren();

            // After layout, the minimum height becomes the tallest child's height, and the minimum
            // width becomes the row's current width.
            int height = Math.Max(comboBox.Height, browseButton.Height);
            if (addButton != null)
                height = Math.Max(height, addButton.Height);
            ViewHelpers.SetMinimumHeight(this, height);
            ViewHelpers.SetMinimumWidth(this, ViewHelpers.GetWidth(this));
            isArranging = false;
        }

        public string ComboText
        {
            get { return ViewHelpers.GetViewText(comboBox); }
            set { ViewHelpers.SetViewText(comboBox, value); }
        }

        public void LayoutChildren()
        {
            // Example: browse width 40, margin 8 and add width 40 give 96; in a 400-wide row the
            // combo box is sized to 304.
            int trailingIconsWidth = browseButton.Width + App.Layout.Margin;
            if (addButton != null)
                trailingIconsWidth += addButton.Width + App.Layout.Margin;
            ViewHelpers.SetSize(comboBox, ViewHelpers.GetWidth(this) - trailingIconsWidth, comboBox.Height);

            int height = Math.Max(comboBox.Height, browseButton.Height);
            if (addButton != null)
                height = Math.Max(height, addButton.Height);
            // Each child is centered vertically in the tallest child's height: with height 48 and
            // a combo height of 40, the combo top is 4. Browse sits one pixel right of the combo
            // box, and add sits one margin right of browse.
            ViewHelpers.SetPosition(comboBox, 0, (height - comboBox.Height) / 2);
            ViewHelpers.SetPosition(browseButton, comboBox.Width + 1, (height - browseButton.Height) / 2);
            if (addButton != null)
                ViewHelpers.SetPosition(addButton, browseButton.Right + App.Layout.Margin, (height - addButton.Height) / 2);

        }

        public void SetParameterValue(int value)
        {
            // Does nothing until a command exists; otherwise it sets the value of the named
            // parameter on the stored command.
            if (command == null) return;
            command.Parameters[DecodeString(114652)].Value = value;
        }

        public SqliteCommand CreateCommand()
        {
            // Builds a new command filtered by the combo box's list id in use; the stored command
            // is not replaced.
            return Instance.Store.ConfigStore.CreateFilteredCommand(comboBox.ListIdInUse);
        }

        #region Xml conversion

        /// <summary>
        /// Each newline-separated line of the node's attribute that splits into at least two fields
        /// becomes one unit element carrying the first three fields. Example: "x;y;z\n" yields
        /// "x;y;z", which becomes one element, and "", which has one field and is skipped.
        /// </summary>
        internal static System.Xml.XmlElement BuildOptionsXml(TabNode context)
        {
            bool isNotEmpty = false;


            System.Xml.XmlElement controlElement = context.FindElement(DecodeString(114602));


            controlElement.SetAttribute(DecodeString(114667), "");
            controlElement.SetAttribute(DecodeString(114688), DecodeString(114602));

            System.Xml.XmlElement controlScientificElement = controlElement.OwnerDocument.CreateElement(DecodeString(114701));

            foreach (string oneIdInUse in context.ReadAttribute(DecodeString(114716), "").Split('\n'))
            {
                System.Xml.XmlElement controlScientificUnitElement = controlElement.OwnerDocument.CreateElement(DecodeString(114737));
                // Splitting on '\r' as well means a CRLF line ends in an extra empty field instead
                // of leaving '\r' on the last value.
                string[] fields = oneIdInUse.Split(new char[] { ';', '\r' });
                if (fields.GetLength(0) >= 2)
                {
                    isNotEmpty = true;
                    controlScientificUnitElement.SetAttribute(DecodeString(68316), fields[0]);
                    controlScientificUnitElement.SetAttribute(DecodeString(73249), fields[1]);
                    controlScientificUnitElement.SetAttribute(DecodeString(114750), fields[2]);
                    controlScientificElement.AppendChild(controlScientificUnitElement);
                }
            }

            controlElement.AppendChild(controlScientificElement);
            // The container was already appended, so the found element is changed even when null
            // is returned because no line qualified.
            return isNotEmpty ? controlElement : null;
        }

        public nornedex.General.Forms.ComboBoxEx GetComboBoxEx()
        {
            return comboBox;
        }

        public Android.Views.View MainControl()
        {
            // The row itself is the view that hosts the form.
            return this;
        }

        internal void ClearButtonHandlers()
        {
            // addButton may still be null here if neither add setup method ran.
            ViewHelpers.SetImageBitmapIfPresent(browseButton, null);
            ViewHelpers.SetImageBitmapIfPresent(addButton, null);
        }

        #endregion

    }
}
