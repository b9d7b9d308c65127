/*
 * Holds an XmlDocument whose root is a popup_result element into which popups write their final
 * result. InitialiseGenericResult must run first to build the document; GenericElement then finds
 * the popup_result element, and SetPopupResult replaces a nested popup_result child with a new
 * result.
 */
using App;
using System.Xml;

namespace nornedex.General.Forms
{
    [global::Android.Runtime.PreserveAttribute(AllMembers = true)]
    public class GenericCache
    {
        XmlDocument m_genericResult;
        public GenericCache()
        {
        }

        public System.Xml.XmlDocument GenericResult
        {
            get { return m_genericResult; }
            set { m_genericResult = value; }
        }

        internal void InitialiseGenericResult(XmlElement initialResult)
        {
            // Clears the application-wide generic cache before building a fresh document.
            ConfiguredApplication.theApp.ClearGenericCache();

            m_genericResult = new XmlDocument();

            // LoadXml parses the element's OuterXml into a new document, so later edits do not
            // touch initialResult; with null, an empty popup_result root is used.
            if (initialResult != null)
                m_genericResult.LoadXml(initialResult.OuterXml);
            else
            {
                string initialXml = "<popup_result></popup_result>";
                m_genericResult.LoadXml(initialXml);
            }

            ViewHelpers.LogInfo(StringDecoder.DecodeString(90220) + m_genericResult.OuterXml);
        }

        internal XmlElement GenericElement()
        {
            if (m_genericResult != null)
                ViewHelpers.LogInfo(StringDecoder.DecodeString(90255) + m_genericResult.OuterXml);
            else
                ViewHelpers.LogInfo(StringDecoder.DecodeString(90320));

            // The search starts at the document node, so the root popup_result is the first match;
            // m_genericResult must already be set by InitialiseGenericResult.
            return m_genericResult.SelectSingleNode("descendant::popup_result") as XmlElement;
        }

        /// <summary>
        /// sets the popup_result element of this cache to the final result of a popup window.
        /// required for signature pads and other event driven popups
        /// </summary>
        /// <param name="result"></param>
        internal void SetPopupResult(XmlElement result)
        {
            if (m_genericResult != null)
                ViewHelpers.LogInfo(StringDecoder.DecodeString(90414) + m_genericResult.OuterXml);
            else
                ViewHelpers.LogInfo(StringDecoder.DecodeString(90479));

            // Only a popup_result directly under the root element is replaced; its other children
            // stay.
            XmlNode popupResult = GenericElement().SelectSingleNode("popup_result");

            if (popupResult != null)
            {
                GenericElement().RemoveChild(popupResult);
            }
            // result must be owned by m_genericResult, for example built with its CreateElement or
            // ImportNode, because XmlDocument rejects nodes from another document.
            GenericElement().AppendChild(result);
        }
    }
}
