/*
 * Abstract base for tab-node fields that keep their value in an XML attribute and can hand a file
 * to the form's XML processor for saving. Subclasses supply the string value through
 * SetValue(string), GetValue and ResetValue. The XmlElement overload reads from the same default
 * attribute that BuildXml writes, so a saved element loads back unchanged. Upload works out a
 * destination folder, passes the file to SavePhoto on the activity's handler context, then
 * refreshes or re-clicks the field depending on its concrete type.
 */
using System;
using System.Xml;
using App.Configuration;

namespace App
{
	public abstract class UploadFieldBase : TabNode
	{
        #region member variables

        /// <summary>
        /// Starts true and Enabled only reads it, so a change has to come from a subclass.
        /// </summary>
        protected bool isEnabled = true;

        #endregion member variables

        public UploadFieldBase(ControlNode parent, System.Xml.XmlElement element) : base(parent, element)
        {
        }

        #region properties

        public bool Enabled { get { return isEnabled; } }

        #endregion properties

        #region methods

        #region public interface

        public abstract void ResetValue();

        public virtual void SetValue(System.Xml.XmlElement element)
        {
            this.SetValue(element, StringDecoder.DecodeString(3100));
        }

        /// <summary>
        /// The new element belongs to the given document but is not appended to it, so the caller
        /// must insert it.
        /// </summary>
        public virtual System.Xml.XmlElement BuildXml(System.Xml.XmlDocument document)
        {
            System.Xml.XmlElement e = document.CreateElement(Name); //saves the base widget 

            e.SetAttribute(StringDecoder.DecodeString(3100), GetValue());
            return e;
        }

        public abstract void SetValue(string value);
        public abstract string GetValue();

        /// <summary>
        /// A missing attribute makes XmlElement.GetAttribute return an empty string, so the
        /// subclass receives "" rather than null.
        /// </summary>
        internal void SetValue(XmlElement element, string attributeName)
        {
            SetValue(element.GetAttribute(attributeName));
        }

        #region Android Advanced Widget Handling

        /// <summary>
        /// Returns true once the save and its follow-up steps finish; any exception is caught and
        /// turns into false.
        /// </summary>
        public bool Upload(string filePath, bool isCopy, bool isResumed, string fileType, ImageCompressor compressor, bool keepOriginal)
        {
            try
            {
                ViewHelpers.DoNothingFirst();

                Android.Widget.Toast.MakeText((Android.Content.Context)Activity, StringDecoder.DecodeString(159551), Android.Widget.ToastLength.Short).Show();

                // If the activity is not an XmlDocumentActivity, this cast throws and the catch
                // reports it.
                FormXmlProcessor ar = ((XmlDocumentActivity)this.Activity).HandlerContext;
                ViewHelpers.LogInfo(StringDecoder.DecodeString(126424), StringDecoder.DecodeString(159570));

                bool is3rdPartyApp = XmlHelper.GetBoolAttribute(Element, StringDecoder.DecodeString(145631), false);
                // isDefaultFileManager is the negation of its attribute, so it is true when the
                // attribute is absent; only then is a recipient attribute read, otherwise
                // recipient stays empty.
                bool isDefaultFileManager = !XmlHelper.GetBoolAttribute(Element, StringDecoder.DecodeString(159615), false);
                string recipient = isDefaultFileManager ? XmlHelper.ReadAttribute(Element, StringDecoder.DecodeString(159656), "") : "";

                if (isDefaultFileManager)
                {
                    // With no configured recipient, the path is built from the application's
                    // localized title plus the template's Folder and SubFolder when set; for
                    // example, Folder "A" and SubFolder "B" give title/A/B.
                    if (string.IsNullOrEmpty(recipient))
                    {
                        recipient = nornedex.General.Forms.ConfiguredApplication.Instance.LocalizedTitle;
                        if (Template != null)
                        {
                            if (!string.IsNullOrEmpty(Template.Folder))
                            {
                                recipient = System.IO.Path.Combine(recipient, Template.Folder);
                            }
                            if (!string.IsNullOrEmpty(Template.SubFolder))
                            {
                                recipient = System.IO.Path.Combine(recipient, Template.SubFolder);
                            }
                        }
                    }
                    else if (Layout != null)
                    {
                        recipient = Layout.ExpandTemplate(recipient, null, Activity, null);
                    }
                }

                // Passes the count of preceding siblings and the root's level together with the
                // file options and the computed recipient.
                ar.SavePhoto(Name, filePath, isCopy, CountPreviousSiblings(), fileType, Root.Level, compressor, Activity, keepOriginal, recipient, is3rdPartyApp);

                ViewHelpers.LogInfo(StringDecoder.DecodeString(126424), StringDecoder.DecodeString(159697));

                // A SelectableItemPanel is refreshed only when the upload is not a resumed one.
                if (this is SelectableItemPanel && isResumed==false)
                {
                    ViewHelpers.LogInfo(StringDecoder.DecodeString(126424), StringDecoder.DecodeString(159708));
                    ((SelectableItemPanel)this).RefreshInternal();
                }
                Android.Widget.Toast.MakeText((Android.Content.Context)Activity, StringDecoder.DecodeString(159737), Android.Widget.ToastLength.Short).Show();

                // For picker fields, the activity is told the field's control was clicked, with a
                // null second argument.
                if (this is PickerFieldBase)
                {
                    PickerFieldBase cast = (PickerFieldBase)this;
                    Activity.OnViewClicked(cast.Control, null);
                }
                return true;

            }
            catch (Exception exc)
            {
                // The user sees a dialog built from two resource strings and the exception
                // message.
                Activity.ShowDialog(nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427531) + StringDecoder.DecodeString(59) + nornedex.General.Forms.ConfiguredApplication.Instance.GetResourceString(2131427424) + StringDecoder.DecodeString(59) + exc.Message);
                return false;
            }
            finally
            {
                // Runs on both the success and the failure path.
                ViewHelpers.DoNothingSecond();
            }

        }
        #endregion Android Advanced Widget Handling

        #endregion public interface

        #endregion methods
	}
}
