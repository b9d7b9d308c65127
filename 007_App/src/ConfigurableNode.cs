/*
 * Defines the base type for nodes in a tree built from XML configuration, where each node wraps an
 * XmlElement and reads typed attributes from it. Nodes reach their PageLayout, activity and form
 * processor by walking up the parent chain. Visibility is decided by numbered condition attributes
 * and an optional NCalc expression, evaluated through TokenResolver. InitializeState must run
 * first: it sets the node's state, registers filter references with the owning form, and
 * subscribes GetChangedNode so that later re-evaluations report nodes whose result flipped. Helper
 * methods create buttons and arrange Android views into weighted horizontal rows or vertical
 * stacks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Xml;
using Android.Widget;
using Android.Views;
using NCalc;
using App.Configuration;
using nornedex.Android.UI;

namespace App
{
    /// <summary>
    /// Subclasses supply Width and Height. Nodes at the top of the tree must override View, because
    /// the default View asks the parent.
    /// </summary>
    public abstract class ConfigurableNode
    {
        /// <summary>
        /// The backing XML element. Every attribute reader and writer checks it for null or passes
        /// it to XmlHelper, so a node without an element returns defaults and ignores writes.
        /// </summary>
        protected XmlElement xmlElement;
        protected ConfigurableNode parent;
        /// <summary>
        /// Maps each created button view to the tag it was given. It stays null until StoreTag
        /// first runs.
        /// </summary>
        public Hashtable tags;
        /// <summary>
        /// This node's own gravity. MenuItem2.File counts as "not set", so ResolvedGravity moves on
        /// to the parent.
        /// </summary>
        protected MenuItem2 gravity;
        /// <summary>
        /// Hold the sibling index and level from the IsConditionMet call in progress, so that
        /// EvaluateConditionParameter can read them while NCalc raises parameter events.
        /// </summary>
        private int evaluationSiblingIndex,evaluationLevel;
        /// <summary>
        /// Visible by default. InitializeState changes it to Dependent or Conditional when
        /// condition attributes are present.
        /// </summary>
        protected NodeState currentState = NodeState.Visible;
        /// <summary>
        /// Result of the last condition evaluation. GetChangedNode compares it with a fresh
        /// evaluation to detect a change.
        /// </summary>
        protected bool isValid = true;
        /// <summary>
        /// May be null. Every member that walks the children checks for null, except
        /// FindChildByName.
        /// </summary>
        protected Collection<ConfigurableNode> children2; 
        public NodeState State
        {
            get { return currentState; }
            // Only the state changes here; isValid keeps its old value until IsConditionMet runs
            // again.
            set {
                currentState = value;
            }
        }
        /// <summary>
        /// Leaves the element, parent and children unset. Until they are assigned, the null checks
        /// in the readers apply.
        /// </summary>
        protected ConfigurableNode()
        {
        }
        public string GetAttributeText(string name, string defaultValue)
        {
            // Hands the element, the attribute name, the plain ReadAttribute fallback and the
            // application's setting lookup to XmlHelper, which builds the final text.
            return XmlHelper.GetAttributeText(this.xmlElement, name, this.ReadAttribute(name, defaultValue), nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue);

        }
		
		#region XML property access
		public string ReadAttribute(string name, string defaultValue)
        {
            return XmlHelper.ReadAttribute(this.xmlElement, name, defaultValue);
        }

        public int GetIntAttribute(string name, int defaultValue)
        {
            // XmlElement.GetAttribute returns an empty string for a missing attribute, so "" means
            // "absent" and the default is used. Text that isn't numeric makes Convert.ToInt32
            // throw FormatException.
            if (xmlElement != null)
            {
                string value = xmlElement.GetAttribute(name);
                if (value != "")
                    return System.Convert.ToInt32(value);
            }
            return defaultValue;
        }

        public float GetFloatAttribute(string name, float defaultValue)
        {
            // The default is converted to decimal before parsing. A NaN, infinite or very large
            // default would throw OverflowException from that cast, even when the attribute is
            // absent and the default is the result.
            if (xmlElement != null)
            {
                string value = xmlElement.GetAttribute(name);
                if (value != "")
                    return (float)ViewHelpers.ParseDecimalInCulture(value, (decimal)defaultValue, null);
            }
            return defaultValue;
        }

        public double GetDoubleAttribute(string name, double defaultValue)
        {
            // Same pattern as GetFloatAttribute: parsed as a decimal through ViewHelpers, then
            // widened to double.
            if (xmlElement != null)
            {
                string value = xmlElement.GetAttribute(name);
                if (value != "")
                    return (double)ViewHelpers.ParseDecimalInCulture(value, (decimal)defaultValue, null);
            }
            return defaultValue;
        }

        public bool GetBoolAttribute(string name, bool defaultvalue)
        {
            return XmlHelper.GetBoolAttribute(xmlElement, name, defaultvalue);
        }
        #endregion

        #region XML property setting
        public void ReplaceAttribute(string name, string value)
        {
            // Writes are dropped without notice when there is no element. The attribute is removed
            // first, then set again.
            if (xmlElement != null)
            {
                xmlElement.RemoveAttribute(name);
                xmlElement.SetAttribute(name, value);
            }
        }

        public void ReplaceSuffixedAttribute(string name, string value, string suffix)
        {
            if (xmlElement != null)
            {
                // With a non-empty suffix the attribute name is the name, a decoded separator and
                // the suffix joined together. A null or empty suffix writes the bare name.
                string attributeName = !string.IsNullOrEmpty(suffix) ? name + StringDecoder.DecodeString(159478) + suffix : name;
                xmlElement.RemoveAttribute(attributeName);
                xmlElement.SetAttribute(attributeName, value);
            }
        }
		#endregion

		public PageLayout OwnerForm
        {
            get
            {
                // Climbs parents until it meets a PageLayout, which may be this node itself. There
                // must be one above, or the loop dereferences a null parent and throws.
                ConfigurableNode node = this;
                while (!(node is PageLayout))
                    node = node.parent;
                return (PageLayout)node;
            }
        }
        public nornedex.General.Forms.ConfiguredApplication Application
        {
            get
            {
                return nornedex.General.Forms.ConfiguredApplication.theApp;
            }
        }
        public LocationActivity Context
        {
            get
            {
                // Casts the owning form's host to LocationActivity. The cast throws if the host
                // has another type. Activity below returns the same value.
                return (LocationActivity)this.OwnerForm.Host;
            }
        }
        public FormXmlProcessor Layout
        {
            get
            {
                // Null unless the activity is an XmlDocumentActivity. Template and the condition
                // resolvers depend on this check.
                if (Activity is XmlDocumentActivity)
                    return ((XmlDocumentActivity)Activity).HandlerContext;
                else
                    return null;
            }
        }
        public ListItemRecord Template
        {
            get
            {
                // Returns the processor's Context record, or null when there is no processor.
                if (Layout != null)
                    return Layout.Context;
                else
                    return null;
            }
        }
        public LocationActivity Activity
        {
            get {
                return (LocationActivity)this.OwnerForm.Host;
            }
        }
        public XmlElement FindElement(string elementName)
        {
            // Config lookup is done by the activity, not by this node's XML.
            return this.Activity.GetConfigElement(elementName);
        }
        #region Basic properties
        public virtual string Name
        {
            get
            {
                // The node name is an attribute whose name is decoded at run time. A missing
                // attribute gives "", so unnamed nodes all compare equal to "".
                return ReadAttribute(StringDecoder.DecodeString(63451), "");
            }
        }
        public XmlElement Element
        {
            get { return xmlElement; }
        }

        public Collection<ConfigurableNode> Children
        {
            get { return children2; }
        }

        public ConfigurableNode FindChildByName(string childName)
        {
            // Linear scan that returns the first child with a matching name, or null. A null
            // children2 throws here, unlike the other walkers.
            for (int i = 0; i < children2.Count; i++)
            {
                if (children2[i].Name == childName)
                    return children2[i];
            }
            return null;
        }

        public ConfigurableNode Parent
        {
            get { return parent; }
        }

        public virtual Android.Views.View View
        {
            get
            {
                // Defers to the parent. A node without a parent must override this property, or it
                // dereferences null.
                return parent.View;
            }
        }

        public int LastVisibleWidth
        {
            get
            {
                // Returns 0 when there are no children or none pass. Calling IsConditionMet on a
                // child also updates that child's isValid.
                if (children2 == null)
                    return 0;
                if (children2.Count == 0)
                    return 0;
                for (int i=0; i<children2.Count; i++)
                {
                    // Scans from the last child backward. For children A passing, B failing and C
                    // failing: i=0 checks C, i=1 checks B, i=2 returns A.Width.
                    if (children2[children2.Count - i - 1].IsConditionMet)
                        return children2[children2.Count - i - 1].Width;
                }
                return 0;
            }
        }

        public int FirstVisibleHeight
        {
            get
            {
                if (children2 == null)
                    return 0;
                if (children2.Count == 0)
                    return 0;
                for (int i = 0; i < children2.Count; i++)
                {
                    // Mirror of LastVisibleWidth: the height of the first child whose condition
                    // passes, scanning from the front.
                    if (children2[i].IsConditionMet)
                        return children2[i].Height;
                }
                return 0;
            }
        }
        public abstract int Width { get; }
        public abstract int Height { get; }
		#endregion
		#region Default layout parameters handling
		public MenuItem2 ResolvedGravity
        {
            get {
                // Returns the nearest gravity that isn't File, starting at this node. Example: own
                // gravity File and parent Center gives Center. Only when the whole chain is File
                // does it return File. The setter changes only this node's own field.
                for (ConfigurableNode node = this; node != null; node = node.parent)
                    if (node.gravity != MenuItem2.File)
                        return node.gravity;
                return MenuItem2.File;
            }
            set { gravity = value; }
        }
        #endregion
        public virtual bool HasVisibleDescendant()
        {
            // Returns true only if some child reports true. A leaf with null or empty children
            // returns false, so a true result must come from an override lower in the tree.
            bool found = false;
            if (children2 == null)
                return false;
            foreach (ConfigurableNode child in children2)
                if (child.HasVisibleDescendant())
                {
                    found = true;
                    break;
                }
            return found;
        }
        public virtual Android.Views.View FirstChildView
        {
            get
            {
                if (children2 == null)
                    return null;
                // Depth-first: returns the first non-null view found in child order. Null when
                // there are no children or no child yields a view.
                foreach (ConfigurableNode child in children2)
                {
                    Android.Views.View view = child.FirstChildView;
                    if (view != null)
                        return view;
                }
                return null;
            }
        }
        #region Size 
        public int ScaleWidth(int size)
        {
            // Passes the size with the context's horizontal DPI. ScaleHeight uses the vertical
            // DPI.
            return ScaleSize(size, Context.DisplayDpiX);
        }

        public int ScaleHeight(int size)
        {
            return ScaleSize(size, Context.DisplayDpiY);
        }

        private int ScaleSize(int size, float dpi)
        {
            return size;
        }
        #endregion
        public nornedex.Android.UI.ButtonEx CreateButton(string text, EventHandler clickHandler, View container)
        {
            // All the shorter overloads end at the six-argument version, with changeTitle false,
            // tag null and SwitchState.Off unless the caller gives them.
            return CreateButton(text, clickHandler, container, false, null);
        }
        /// <summary>
        /// ایجاد کامپوننت دکمه در فرم و تنظیم مقادیر اولیه مورد نیاز
        /// </summary>
        /// <param name="text"> عنوان نمایش داده شده در روی کامپوننت </param>
        /// <param name="clickHandler"> رخداد کلیک روی دکمه</param>
        /// <param name="container"> کامپوننت نگهدارنده دکمه</param>
        /// <returns></returns>
        public nornedex.Android.UI.ButtonEx CreateButton(string text, EventHandler clickHandler, View container, bool changeTitle)
        {
            return CreateButton(text, clickHandler, container, changeTitle, null);
        }
        /// <summary>
        /// ایجاد کامپوننت دکمه در فرم و تنظیم مقادیر اولیه مورد نیاز
        /// </summary>
        /// <param name="text"> عنوان نمایش داده شده در روی کامپوننت </param>
        /// <param name="clickHandler"> رخداد کلیک روی دکمه</param>
        /// <param name="container"> کامپوننت نگهدارنده دکمه</param>
        /// <param name="tag"> تگ مورد استفاده در ایجاد دکمه</param>
        /// <returns></returns>
        public nornedex.Android.UI.ButtonEx CreateButton(string text, EventHandler clickHandler, View container, object tag)
        {//آبجکتی در هنگام فراخوانی ممکن است پاس داده شود که در اینجا تگ مشخص می گردد
            return CreateButton(text, clickHandler, container, false, tag);
        }
		public nornedex.Android.UI.ButtonEx CreateButton(string text, EventHandler clickHandler, View container, bool changeTitle, object tag)
        {
			// Fills in SwitchState.Off before calling the full overload.
			return CreateButton(text, clickHandler, container, changeTitle, tag, SwitchState.Off);
		}
        /// <summary>
        /// ایجاد کامپوننت دکمه روی فرم و مقدار دهی اولیه مقادیر مورد نیاز
        /// </summary>
        /// <param name="text"> عنوان نمایش داده شده در روی کامپوننت</param>
        /// <param name="clickHandler"> رخداد کلیک روی دکمه</param>
        /// <param name="container"> کامپوننت نگهدارنده دکمه جاری</param>
        /// <param name="tag">تگ مورد استفاده</param>
        /// <param name="switchState">وضعیت دکمه</param>
        /// <returns></returns>
		public nornedex.Android.UI.ButtonEx CreateButton(string text, EventHandler clickHandler, View container, bool changeTitle, object tag,SwitchState switchState)
        {
            // The button is inflated against the owning form's host, configured for the container,
            // given its text and tag, and then the handler is attached.
            nornedex.Android.UI.ButtonEx button = ViewHelpers.InflateButton(OwnerForm.Host,switchState);
            ViewHelpers.ConfigureTab(button, container);
            button.Text = text;
            
            StoreTag(button, tag);
            button.Click += new EventHandler(clickHandler);
            return button;
        }

        private void StoreTag(View view, object tag)
        {
            // Created lazily on first use. Entries are keyed by the view, so a second tag stored
            // for the same button is handled by ReplaceEntry, not added twice.
            if (tags == null)
                tags = new System.Collections.Hashtable();
            nornedex.General.Forms.ConfiguredApplication.Instance.ReplaceEntry(tags, view, tag);

        }

        public bool IsFirstChildActive
        {
            get
            {
                // True only when the first child is a TreeNodeView that is checked. Null or empty
                // children, or another first-child type, give false.
                if (children2 != null && children2.Count != 0 && (children2[0] is TreeNodeView))
                    return ((TreeNodeView)children2[0]).IsChecked;
                else
                    return false;
            }
        }
        public bool IsFirstChildSelected
        {
            get
            {
                // Same guard as IsFirstChildActive, but reports whether the first TreeNodeView is
                // expanded.
                if (children2 != null && children2.Count != 0 && (children2[0] is TreeNodeView))
                    return ((TreeNodeView)children2[0]).Expanded;
                else
                    return false;
            }
        }
        /// <summary>
        ///     Returns true if this node has content or events attached to it
        /// </summary>
        public bool HasContent
        {
            get
            {
                // The node has content if any one of these holds: the boolean flag is true, the
                // form event is set to a value other than one decoded value, the first event is
                // set, the count attribute is above 0, or the other text attribute is set. Only
                // when none of them holds does the answer rest on the final attribute.
                string formEvent = ReadAttribute(StringDecoder.DecodeString(105747), "");
                string firstEvent = ReadAttribute(StringDecoder.DecodeString(160446), "");
                if (!GetBoolAttribute(StringDecoder.DecodeString(63583), false)
                    && (String.IsNullOrEmpty(formEvent) || formEvent == StringDecoder.DecodeString(2701))
                    && String.IsNullOrEmpty(firstEvent)
                    && GetIntAttribute(StringDecoder.DecodeString(162474), -1) <= 0
                    && String.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(162519), "")))
                    return !String.IsNullOrEmpty(ReadAttribute(StringDecoder.DecodeString(160491), ""));
                return true;
            }
        }

        public bool IsValid
        {
            get { return isValid; }
        }
        public bool IsConditionMet
        {
            get {
                // Reset to true before evaluating. Every failing path below sets it to false
                // before returning, so after the call it always holds this result.
                isValid = true;
                int siblingIndex = 0;
                int level = -1;
                // A named TabNode uses its preceding-sibling count and its Root level. A
                // ControlNode uses its own sibling index and Configuration level. An unnamed
                // TabNode borrows both from its parent. These values feed the generic
                // TokenResolver and the NCalc parameter handler.
                if (this is TabNode && !string.IsNullOrEmpty(Name))
                {
                    siblingIndex = ((TabNode)this).CountPreviousSiblings();
                    level = ((TabNode)this).Root.Level;
                }
                else if (this is ControlNode)
                {
                    siblingIndex = ((ControlNode)this).FindSiblingIndex();
                    level = ((ControlNode)this).Configuration.Level;
                }
                else if (this is TabNode)
                {
                    siblingIndex = ((ControlNode)Parent).FindSiblingIndex();
                    level = ((ControlNode)Parent).Configuration.Level;
                }

                switch (currentState)
                {
                    case NodeState.Visible:
                            return true;
                    case NodeState.Hidden:
                            isValid = false;
                            return false;
                    case NodeState.Conditional:
                    case NodeState.Dependent:
                        // Checks numbered attributes prefix+0 up to prefix+(DefaultPriority-1).
                        // For example, with DefaultPriority 3 it reads prefix+"0", prefix+"1" and
                        // prefix+"2". Empty ones are skipped, and the first one that fails ends
                        // the check with false.
                        for (int i = 0; i < ConditionBase.DefaultPriority; i++)
                        {
                            string condition = ReadAttribute(StringDecoder.DecodeString(63596) + i.ToString(), "");
                            if (!string.IsNullOrEmpty(condition))
                            {
                                // The resolver's extra arguments depend on the activity: selection
                                // activities pass their primary and secondary item ids, result
                                // dialogs pass their width and height, and everything else passes
                                // the processor, sibling index and level.
                                if (Activity is DocumentSelectionActivity)
                                {
                                    DocumentSelectionActivity selectionActivity = (DocumentSelectionActivity)Activity;
                                    TokenResolver resolver = new TokenResolver(condition, Activity, selectionActivity.GetPrimaryItemId(), selectionActivity.GetSecondaryItemId());
                                    if (!resolver.Evaluate())
                                    {
                                        isValid = false;
                                        return false;
                                    }
                                }
                                else if (Activity is ResultDialogActivity)
                                {
                                    ResultDialogActivity dialogActivity = (ResultDialogActivity)Activity;
                                    TokenResolver resolver = new TokenResolver(condition, Activity, dialogActivity.Width, dialogActivity.Height);
                                    if (!resolver.Evaluate())
                                    {
                                        isValid = false;
                                        return false;
                                    }
                                }
                                else
                                {
                                    FormXmlProcessor processor = Activity is XmlDocumentActivity ? ((XmlDocumentActivity)Activity).HandlerContext : null;
                                    TokenResolver resolver = new TokenResolver(condition, processor, Activity, siblingIndex, level);
                                    if (!resolver.Evaluate())
                                    {
                                        isValid = false;
                                        return false;
                                    }
                                }
                            }
                        }
                        // If every numbered condition passed, the optional expression decides.
                        // Without an expression the case breaks out and returns true.
                        string expression = ReadAttribute(StringDecoder.DecodeString(159483), "");
                        if (!string.IsNullOrEmpty(expression))
                        {
                            try {
                                NCalc.Expression calculation = new NCalc.Expression(expression);
                                calculation.EvaluateParameter += EvaluateConditionParameter;
                                // Must be assigned before Evaluate, because the parameter handler
                                // reads these fields while evaluation runs.
                                evaluationSiblingIndex = siblingIndex;
                                evaluationLevel = level;
                                object result = calculation.Evaluate();
                                // Only a boolean true passes. A numeric or null result counts as
                                // false, and any exception from parsing or evaluation is caught
                                // and also gives false.
                                isValid = result is bool && (bool)result;
                                return isValid;
                            } catch {
                                isValid = false;
                                return false;
                            }
                        }
                        break;
                    default:
                        return true;
                }
                return true;
            }
        }
        private void EvaluateConditionParameter(string parameterName, ParameterArgs args)
        {
            // Each NCalc parameter name is itself a token condition, and it becomes a boolean. An
            // empty name counts as true. There is no result-dialog branch here, so those
            // activities use the generic resolver.
            if (!string.IsNullOrEmpty(parameterName))
            {
                if (Activity is DocumentSelectionActivity)
                {
                    DocumentSelectionActivity selectionActivity = (DocumentSelectionActivity)Activity;
                    TokenResolver resolver = new TokenResolver(parameterName, Activity, selectionActivity.GetPrimaryItemId(), selectionActivity.GetSecondaryItemId());
                    if (!resolver.Evaluate())
                    {
                        args.Result = false;
                        return;
                    }
                }
                else
                {
                    FormXmlProcessor processor = Activity is XmlDocumentActivity ? ((XmlDocumentActivity)Activity).HandlerContext : null;
                    TokenResolver resolver = new TokenResolver(parameterName, processor, Activity, evaluationSiblingIndex, evaluationLevel);
                    if (!resolver.Evaluate())
                    {
                        args.Result = false;
                        return;
                    }
                }
            }
            args.Result = true;
        }
        protected void OnSkipParameter(string expression, ParameterArgs args)
        {
            // Used for the trial evaluation in InitializeState. It records parent references in
            // the expression and answers 1 for every parameter, so evaluation can go on without
            // real values.
            if (!string.IsNullOrEmpty(expression))
            {
                RegisterParentReference(expression);
            }
            args.Result = 1;
        }
        protected void InitializeState()
        {
            bool dependsOnValues = false;
            // A non-empty expression makes the node Dependent. The trial evaluation exists only to
            // visit parameters through OnSkipParameter. Its result is discarded and any exception
            // is ignored.
            string expression = ReadAttribute(StringDecoder.DecodeString(159483), "");
            if (!string.IsNullOrEmpty(expression))
            {
                currentState = NodeState.Dependent;
                dependsOnValues = true;
                try
                {
                    NCalc.Expression calculation = new NCalc.Expression(expression);
                    NCalc.EvaluateParameterHandler handler=new EvaluateParameterHandler(OnSkipParameter);
                    calculation.EvaluateParameter += handler;
                    object result = calculation.Evaluate();
                    calculation.EvaluateParameter -= handler;
                }
                catch
                {

                }
            }
            // Each non-empty numbered condition sets the state, so the last such condition wins.
            // Example: with an expression present and a flagged condition, the state ends as
            // Conditional, but dependsOnValues stays true and the handler is still added.
            for (int i = 0; i < ConditionBase.DefaultPriority; i++)
            {
                string condition = ReadAttribute(StringDecoder.DecodeString(63596) + i.ToString(), "");
                if (condition != "")
                {
                    // The boolean attribute chooses Conditional, which IsVisible treats as always
                    // visible. Otherwise the node becomes Dependent and needs to be re-checked
                    // when values change.
                    if (GetBoolAttribute(StringDecoder.DecodeString(159510), false))
                        currentState = NodeState.Conditional;
                    else
                    {
                        currentState = NodeState.Dependent;
                        dependsOnValues = true;
                    }
                    RegisterParentReference(condition);
                }
            }
            // Adds GetChangedNode once, after all conditions are scanned. This requires the node
            // to be already attached under a form whose activity has a Root.
            if (dependsOnValues)
                Activity.Root.AddHandler(GetChangedNode);
        }
        private void RegisterParentReference(string expression)
        {
            //اگر رفرنس پدر قید شده باشد
            if (expression.StartsWith(StringDecoder.DecodeString(62766))
                || expression.StartsWith(StringDecoder.DecodeString(62642))
                || expression.StartsWith(StringDecoder.DecodeString(62835)))
            {
                // For an expression shaped like prefix;abc:xyz, the piece after the first ';' is
                // split on ':' and "abc" is passed to the owning form as a one-item filter
                // collection. Expressions with no ';' are ignored.
                string[] parts = expression.Split(';');
                if (parts.Length > 1)
                {
                    string[] referenceParts = parts[1].Split(':');
                    if (referenceParts.Length > 0)
                    {
                        string reference = referenceParts[0];
                        if (!string.IsNullOrEmpty(reference))
                        {
                            Collection<string> filterValues = new Collection<string>();
                            filterValues.Add(reference);
                            OwnerForm.AddFilterValues(filterValues);
                        }
                    }
                }
            }

        }
        public ConfigurableNode GetChangedNode()
        {
            // C# evaluates the left operand first, so the old isValid is read before
            // IsConditionMet overwrites it. Returns this node only when the result flipped,
            // otherwise null.
            if (this.isValid != this.IsConditionMet)
                return this; 
            else
                return null;
        }
        protected void CollectDependencies(ValueFactory factory, Collection<FormSection> sections)
        {
            // The factory may return null, and then nothing happens. A node that isn't a TabNode
            // is cast to ControlNode, so other node types would throw here.
            ConfigurableNode node = factory();
            if (node != null)
            {
                if (node.State == NodeState.Dependent)
                {
                    FormSection section = (node is TabNode ? (
                        (TabNode)node).Root : (
                        (ControlNode)node).Configuration);
                    // Each section is added once. Owner is set only by the first node that adds
                    // it, so later nodes sharing the section don't take it over.
                    if (sections.IndexOf(section) == -1)
                    {
                        sections.Add(section);
                        section.Owner = node;
                    }
                }
            }
        }
        public bool IsVisible
        {
            get {
                // Only Dependent nodes are evaluated again here. Every other state returns true
                // without running the condition check.
                switch (currentState)
                {
                    case NodeState.Visible:
                            return true;
                    case NodeState.Conditional:
                            return true;
                        case NodeState.Dependent:
                            return IsConditionMet;
                        default:
                            return true;
                }
            }
        }

        public void CreateHorizontalStack(List<ControlItem> items)
        {
            // A column count of -1 puts all the views in a single row.
            CreateHorizontalStack(items, -1);
        }
        public void CreateHorizontalStack(List<ControlItem> items, int columns)
        {
            if (items != null)
            {
                List<View> views = new List<View>();
                foreach (ControlItem item in items)
                    views.Add(item.GetControl());
                CreateHorizontalStack(views.ToArray(), columns);
            }
        }
        public void CreateHorizontalStack(View[] views)
        {
            CreateHorizontalStack(views, -1);
        }
        public void CreateHorizontalStack(View[] views, int columns)
        {
            // Uses this node's View as the parent for the new rows.
            CreateHorizontalStack(views, columns, View);
        }
        public void CreateHorizontalStack(View[] views, int columns,View parentView)
        {
            if(views.Length != 0)
            {
                // Rows are filled left to right with weight 1 each. Example: 7 views and 3 columns
                // give 7/3=2 rows, and the remainder 1 adds a third row, so the rows hold 3, 3 and
                // 1 views.
                int columnCount = columns == -1 ? views.Length : columns;
                int rowCount = views.Length / columnCount;
                if (views.Length % columnCount > 0)
                    rowCount++;
                for (int i = 0; i < rowCount; i++)
                {
                    List<float> rowWeights = new List<float>();
                    List<View> rowViews = new List<View>();
                    for (int j = 0; j < columnCount; j++)
                    {
                        int index = i * columnCount + j;
                        if (index <= views.Length - 1)
                        {
                            rowWeights.Add(1);
                            rowViews.Add(views[index]);
                        }
                    }
                    // Each row is inserted at the current position of its first view in the
                    // parent.
                    CreateHorizontalStack(rowViews.ToArray(), rowWeights.ToArray(), parentView);
                }
            }
        }
        public LinearLayout CreateHorizontalStack(View[] views, float[] weights)
        {
            return CreateHorizontalStack(views, weights, View);
        }
        public LinearLayout CreateHorizontalStack(View[] views, float[] weights, View parentView)
        {
            // IndexOfChild returns -1 when the first view isn't a direct child of the parent. That
            // -1 is passed on as the insertion index.
            int index = ((Android.Views.ViewGroup)parentView).IndexOfChild(views[0]);
            return CreateHorizontalStack(views, weights, parentView, index);
        }
        public LinearLayout CreateHorizontalStack(View[] views, float[] weights, View parentView, int index)
        {
            LinearLayout layout = null;
            // Returns null for a null or empty array. The weights array must have at least as many
            // entries as views.
            if (views != null && views.Length != 0)
            {
                layout = new LinearLayout(Activity);
                layout.Orientation = Android.Widget.Orientation.Horizontal;
                layout.SetVerticalGravity(GravityFlags.Center);
                ViewHelpers.AddViewToParent(layout, parentView, index);
                float totalWeight = 0;
                for (int i = 0; i < views.Length; i++)
                {
                    if (views[i] != null)
                    {
                        ViewHelpers.ConfigureTab(views[i], layout);
                        // A zero width with a weight lets LinearLayout split the row by weight.
                        // Null views are skipped and add nothing to the total.
                        views[i].LayoutParameters=new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent,weights[i]);
                        totalWeight = totalWeight + weights[i];
                    }
                }
                // A single view is centered and the weight sum doubled. Example: weight 1 gives
                // WeightSum 2, so the view takes half the row width.
                if (views.Length == 1)
                {
                    layout.SetHorizontalGravity(GravityFlags.CenterHorizontal);
                    totalWeight = totalWeight * 2;
                }
                layout.LayoutParameters=new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,ViewGroup.LayoutParams.WrapContent);
                layout.WeightSum = totalWeight;
            }
            return layout;
        }

        public LinearLayout CreateVerticalStack(View[] views, View parentView, int index)
        {
            LinearLayout layout = null;
            if (views != null && views.Length != 0)
            {
                layout = new LinearLayout(Activity);
                layout.Orientation = Android.Widget.Orientation.Vertical;
                // The stack is inserted at the given index. Each non-null view fills the width and
                // wraps its height. Null views are skipped, and null or empty input returns null.
                ViewHelpers.AddViewToParent(layout, parentView, index);
                for (int i = 0; i < views.Length; i++)
                {
                    if (views[i] != null)
                    {
                        ViewHelpers.ConfigureTab(views[i], layout);
                        views[i].LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    }
                }                
                layout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            }
            return layout;
        }
    }
}
