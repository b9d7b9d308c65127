namespace App
{
    using Android.Graphics;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Xml;
    using App.Configuration;
    using Storage;
    using Annotation;

    public partial class ControlNode : DefaultLimits
    {
	#region create attribute functions
        /// <summary>
        /// Reads the column index of a cell element.
        /// </summary>
        /// <param name="cellElement">The cell element.</param>
        /// <param name="index">The record index.</param>
        /// <returns>The <see cref="int"/>.</returns>
        internal static int ParseAttributeInt(XmlElement cellElement, int index)
        {
            // check if text has column attribute
        	var e = -1;
            var h = XmlHelper.ReadAttribute(cellElement, StringDecoder.DecodeString(162519), "");
            if (!string.IsNullOrEmpty(h) && index > 0)
            {
                e = ViewHelpers.ParseIntOrDefault(nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(index, h), - 1);
            }
            if (e == -1)
            {
                e = XmlHelper.GetIntAttribute(cellElement, StringDecoder.DecodeString(162474), -1);
            }

            return e;
        }
        #endregion
        
        #region element functions

        /// <summary>
        /// Clears the added views.
        /// </summary>
        internal void ResetAddedViews()
        {
            addedViews = null;
        }

        /// <summary>
        /// Adds a child view.
        /// </summary>
        /// <param name="childView">The child view.</param>
        internal void AddChildView(View childView)
        {
            addedViews ??= new Collection<View>();
            addedViews.Add(childView);
        }

        /// <summary>
        /// Applies the style attributes to a view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="attributes">The attributes.</param>
        /// <param name="prefix">The attribute name prefix.</param>
        /// <param name="margins">The layout margins.</param>
        public void ApplyStyles(View view, Dictionary<string, string> attributes, string prefix, LayoutMargins margins)
        {
            // get the text view, if any
            TextView element = view as TextView;

            if (view != null)
            {
                // check if we have attribute dictionary
                if (attributes != null)
                {
                    // go over all the attributes
                    foreach (KeyValuePair<string, string> attribute in attributes)
                    {
                        // get the value
                        string value = attribute.Value;

                        // check the key
                        string name = attribute.Key;

                        // check if prefix is valid
                        if (!string.IsNullOrEmpty(prefix))
                        {
                            // validate the prefix
                            if (attribute.Key.StartsWith(prefix))
                            {
                                // extract the name
                                name = attribute.Key.Substring(prefix.Length);
                            }
                            else
                            {
                                // no match
                                name = "";
                            }
                        }

                        // check the attributes
                        if (name == StringDecoder.DecodeString(164528))
                        {
                            // check if this is a valid control
                            if (element != null)
                            {
                                // make sure the value is valid
                                if (value.ToLower() == StringDecoder.DecodeString(164741))
                                {
                                    element.Gravity = GravityFlags.Center;
                                }
                                else if (value.ToLower() == StringDecoder.DecodeString(164754))
                                {
                                    element.Gravity = GravityFlags.Left;
                                }
                                else if (value.ToLower() == StringDecoder.DecodeString(164763))
                                {
                                    element.Gravity = GravityFlags.Right;
                                }
                            }
                        }
                        else if (name == StringDecoder.DecodeString(164539))
                        {
                            // check if this is a valid control and its not already in list
                            if (element != null && pendingViews.IndexOf(element) == -1)
                            {
                                // parse the value as integer
                                int percent = ViewHelpers.ParseIntOrDefault(value, 100);

                                // check if value is valid
                                if (percent == 100)
                                {
                                    continue;
                                }

                                // calculate the new value
                                float textSize = element.TextSize * (percent / 100.0f);

                                // update the text size
                                element.SetTextSize(ComplexUnitType.Px, textSize);

                                // add it to the list
                                pendingViews.Add(element);
                            }
                        }
                        else if (name == StringDecoder.DecodeString(114750))
                        {
                            // parse the value as integer
                            int percent = ViewHelpers.ParseIntOrDefault(value, 100);

                            // check if value is valid
                            if (percent == 100 || margins == null)
                            {
                                continue;
                            }

                            // calculate the new width and offset
                            float offset = margins.Width - (margins.Width * (percent / 100.0f));

                            // update the values
                            margins.Width = margins.Width - offset;
                            margins.Left = margins.Left + offset;
                        }
                        else if (name == StringDecoder.DecodeString(164550))
                        {
                            // check if this is a valid control and its not already in list
                            if (element != null && pendingViews.IndexOf(element) == -1)
                            {
                                // parse the value as integer
                                int count = ViewHelpers.ParseIntOrDefault(value, 0);

                                // check if value is valid
                                if (count <= 0)
                                {
                                    continue;
                                }

                                // get the device settings
                                Dimensions size = ViewHelpers.GetSize(Activity);

                                // calculate the new size
                                float textSize = size.Width / (float) count;

                                // update the text size
                                element.SetTextSize(ComplexUnitType.Px, textSize);

                                // add it to the list
                                pendingViews.Add(element);
                            }
                        }
                        else if (name == StringDecoder.DecodeString(164569))
                        {
                            // update the padding
                            int padding = ViewHelpers.ParseIntOrDefault(value, 0);
                            view.SetPadding(view.PaddingLeft, view.PaddingTop, view.PaddingRight, padding);
                        }
                        else if (name == StringDecoder.DecodeString(164588))
                        {
                            // check if this is a valid control
                            if (element != null)
                            {
                                // check the value
                                string typeface = value.ToLower();
                                if (typeface == StringDecoder.DecodeString(164774) || typeface == StringDecoder.DecodeString(109656))
                                {
                                    element.Typeface = Typeface.Monospace;
                                }
                                else if (typeface == StringDecoder.DecodeString(164793))
                                {
                                    element.Typeface = Typeface.Serif;
                                }
                                else if (typeface == StringDecoder.DecodeString(164804))
                                {
                                    element.Typeface = Typeface.SansSerif;
                                }
                            }
                        }
                        else if (name == StringDecoder.DecodeString(164605))
                        {
                            // update the padding
                            int padding = ViewHelpers.ParseIntOrDefault(value, 0);
                            view.SetPadding(view.PaddingLeft, view.PaddingTop, padding, view.PaddingBottom);
                        }
                        else if (name == StringDecoder.DecodeString(164622))
                        {
                            // Check if this is a valid control
                            if (element != null)
                            {
                                // Check the value
                                string style = value.ToLower();
                                if (style == StringDecoder.DecodeString(128323))
                                {
                                    element.SetTypeface(element.Typeface, TypefaceStyle.Bold);
                                }
                                else if (style == StringDecoder.DecodeString(128356))
                                {
                                    element.SetTypeface(element.Typeface, TypefaceStyle.Italic);
                                }
                            }
                        }
                        else if (name == StringDecoder.DecodeString(164631))
                        {
                            // changing the background
                            if (value == StringDecoder.DecodeString(164823))
                            {
                                ViewHelpers.ApplyBackgroundKeepPadding(view, 2131099776);
                            }
                        }
                        else if (name == StringDecoder.DecodeString(164640))
                        {
                            // hide the control
                            ViewHelpers.SetViewVisible(view, false);
                        }
                        else if (name == StringDecoder.DecodeString(105560))
                        {
                            // check if this is a valid control
                            if (!string.IsNullOrEmpty(value) && element != null)
                            {
                                try
                                {
                                    // set the text color
                                    Color textColor = Color.ParseColor(value);
                                    element.SetTextColor(textColor);
                                }
                                catch (Exception)
                                {
                                    // Not valid color
                                }
                            }
                        }
                        else if (name == StringDecoder.DecodeString(164649))
                        {
                            // check if this is a valid control
                            if (margins == null)
                            {
                                continue;
                            }

                            // solve the value and update the controller
                            margins.Left = ViewHelpers.ParseFloatOrDefault(value, margins.Left);
                        }
                        else if (name == StringDecoder.DecodeString(164662))
                        {
                            // update the padding
                            int padding = ViewHelpers.ParseIntOrDefault(value, 0);
                            view.SetPadding(view.PaddingLeft, padding, view.PaddingRight, view.PaddingBottom);
                        }
                        else if (name == StringDecoder.DecodeString(164675))
                        {
                            // check if this is a valid control
                            if (margins == null)
                            {
                                continue;
                            }

                            // solve the value and update the controller
                            margins.Width = ViewHelpers.ParseFloatOrDefault(value, margins.Width);
                        }
                        else if (name == StringDecoder.DecodeString(164690))
                        {
                            // update the padding
                            int padding = ViewHelpers.ParseIntOrDefault(value, 0);
                            view.SetPadding(padding, view.PaddingTop, view.PaddingRight, view.PaddingBottom);
                        }
                        else if (name == StringDecoder.DecodeString(164705))
                        {
                            // disable the control
                            ViewHelpers.DisableViewTree2(view);
                        }
                        else if (name == StringDecoder.DecodeString(164720))
                        {
                            // check if the color exist
                            if (string.IsNullOrEmpty(value))
                            {
                                continue;
                            }

                            try
                            {
                                // set the back color
                                Color backColor = Color.ParseColor(value);
                                view.SetBackgroundColor(backColor);
                            }
                            catch (Exception)
                            {
                                // Not valid color
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Builds the style attribute map from all configuration levels.
        /// </summary>
        /// <param name="tabNode">The tab node.</param>
        /// <returns>The <see cref="Dictionary{String,String}"/>.</returns>
        public Dictionary<string, string> BuildAttributeMap(TabNode tabNode)
        {
            // read the design from the tab node
            var tabDesign = "";
            if (tabNode != null)
            {
                var designIndex = tabNode.GetIntAttribute(StringDecoder.DecodeString(164836), - 1);
                if (designIndex != - 1)
                {
                    tabDesign = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetItemValue(designIndex, StringDecoder.DecodeString(694));
                }
            }
            string activityDesign = Configuration.Activity.ResolveAssetPath(SchemaConstants.SettingText05);
            string sectionDesign = Configuration.ReadAttribute(SchemaConstants.SettingText05, "");
            string controlDesign = ReadAttribute(SchemaConstants.SettingText05, "");
            string tabNodeDesign = tabNode != null ? tabNode.ReadAttribute(SchemaConstants.SettingText05, "") : null;

            // check if found a design
            if (!string.IsNullOrEmpty(controlDesign) || !string.IsNullOrEmpty(tabNodeDesign) || !string.IsNullOrEmpty(sectionDesign) || !string.IsNullOrEmpty(activityDesign) || !string.IsNullOrEmpty(tabDesign))
            {
                // create the group
                Dictionary<string, string> styles = new Dictionary<string, string>();

                // add the values to the list
                StyleParser.AddStyles(styles, activityDesign);
                StyleParser.AddStyles(styles, sectionDesign);
                StyleParser.AddStyles(styles, controlDesign);
                StyleParser.AddStyles(styles, tabDesign);
                StyleParser.AddStyles(styles, tabNodeDesign);

                // return the group
                return styles;
            }

            // not found
            return null;
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets the documents processor of the activity.
        /// </summary>
        /// <value>The value.</value>
        private FormXmlProcessor Documents
        {
            get
            {
                XmlDocumentActivity documentActivity = Activity as XmlDocumentActivity;
	          	if (documentActivity != null)
	          	{
		        	return documentActivity.HandlerContext;
	          	}

	          	return null;
            }
        }

        /// <summary>
        /// Gets the owner index.
        /// </summary>
        /// <value>The value.</value>
        private int OwnerIndex
        {
            get
            {
                FormXmlProcessor processor = Documents;
                if (processor != null)
                {
                    return processor.ContextId2;
                }

                // Not Found
                return - 1;
            } 
        }
        #endregion

        #region classes

        /// <summary>
        /// Parses the element.
        /// </summary>
        /// <param name="xmlElement">The element.</param>
        /// <returns>The <see cref="TabNode"/>.</returns>
        public TabNode ParseElement(XmlElement xmlElement)
        {
            return CreateControls(xmlElement, - 1, false, 0);
        }

        /// <summary>
        /// Parses the element.
        /// </summary>
        /// <param name="xmlElement">The element.</param>
        /// <param name="flag">The flag.</param>
        /// <param name="level">The level.</param>
        /// <returns>The <see cref="TabNode"/>.</returns>
        public TabNode ParseElement(XmlElement xmlElement, bool flag, int level)
        {
            return CreateControls(xmlElement, - 1, flag, level);
        }
        #endregion
    }
}
