/*
 * Builds one annotation item definition and turns it into display text or an integer amount. Each
 * constructor sets the item id, factor and mode first, either from an XML element or from
 * arguments. It then calls LoadDefinition, which uses the item id to fetch the item's XML from the
 * application's layered results and fill the remaining fields. FormatValue and ComputeAmount give
 * a result only in Item mode, and only when the loaded kind code matches one of the ExtraCodes
 * values.
 */
using System.Xml;
using nornedex.General;
using nornedex.General.Forms;
using App.Configuration;
using Annotation;

namespace App
{
    public class AnnotationDefinition
    {
        private int itemId;
        private int baseValue;
        private int factor;
        private int kindCode;
        private int parentId;
        private string label;
        private JobMode mode;
        private string suffix;
        private bool isVisible;
        /// <summary>
        /// A missing item-id attribute gives -1 and a missing factor attribute gives 0; the mode
        /// comes from the element's name through ParseMode. LoadDefinition must run last because it
        /// needs itemId as its lookup key.
        /// </summary>
        public AnnotationDefinition(int annotationId, XmlElement element)
        {
            itemId = XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(6761), -1);
            factor = XmlHelper.GetIntAttribute(element, StringDecoder.DecodeString(119669), 0);
            mode = ParseMode(element);
            LoadDefinition(annotationId);
        }
        /// <summary>
        /// Takes the item id, factor and mode directly instead of reading them from XML, then loads
        /// the rest of the definition the same way.
        /// </summary>
        public AnnotationDefinition(int annotationId, int definitionItemId, int definitionFactor, JobMode definitionMode)
        {
            itemId = definitionItemId;
            factor = definitionFactor;
            mode = definitionMode;
            LoadDefinition(annotationId);
        }
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
        }
        public string Suffix
        {
            get
            {
                return suffix;
            }
        }
        /// <summary>
        /// For the first extra code it scales baseValue by factor percent: baseValue 250 and factor
        /// 3 give 7.5 before formatting. For the second extra code it divides baseValue by 100, so
        /// 250 gives 2.5. Replacing commas with dots keeps the decimal separator a dot even where
        /// the current culture formats with a comma. Any other mode or kind gives an empty string.
        /// </summary>
        public string FormatValue()
        {
            if (mode == JobMode.Item)
            {
                if (ExtraCodes.IsExtraCodeOne(kindCode))
                {
                    return StringDecoder.DecodeString(119984) + (baseValue * (decimal)factor / 100m).ToString(StringDecoder.DecodeString(94708)).Replace(',', '.');
                }
                if (ExtraCodes.IsExtraCodeTwo(kindCode))
                {
                    return StringDecoder.DecodeString(119984) + (baseValue / 100m).ToString(StringDecoder.DecodeString(94708)).Replace(',', '.');
                }
                if (ExtraCodes.IsExtraCodeThree(kindCode))
                {
                    return StringDecoder.DecodeString(119987);
                }
                if (ExtraCodes.IsExtraCodeFour(kindCode))
                {
                    return StringDecoder.DecodeString(120010);
                }
            }
            return "";
        }
        /// <summary>
        /// Unlike FormatValue this does not divide by 100, so baseValue 250 and factor 3 give 750.
        /// The result is -1 for any other mode or kind code, which matches the -1 default for a
        /// missing base value.
        /// </summary>
        public int ComputeAmount()
        {
            if (mode == JobMode.Item)
            {
                if (ExtraCodes.IsExtraCodeOne(kindCode))
                {
                    return baseValue * factor;
                }
                if (ExtraCodes.IsExtraCodeTwo(kindCode))
                {
                    return baseValue;
                }
            }
            return -1;
        }
        public int ItemId
        {
            get
            {
                return itemId;
            }
            set
            {
                itemId = value;
            }
        }
        public int Factor
        {
            get
            {
                return factor;
            }
            set
            {
                factor = value;
            }
        }
        public int KindCode
        {
            get
            {
                return kindCode;
            }
            set
            {
                kindCode = value;
            }
        }
        public int ParentId
        {
            get
            {
                return parentId;
            }
            set
            {
                parentId = value;
            }
        }
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }
        public JobMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        /// <summary>
        /// Reads the base value, label, kind code, parent id, suffix and visibility from the
        /// definition element. Missing attributes give -1 for numbers, an empty string for text and
        /// false for visibility.
        /// </summary>
        private void LoadDefinition(int annotationId)
        {
            XmlElement xmlElement = ConfiguredApplication.theApp.LayeredResults.GetAnnotationItemDefinition(annotationId, itemId);
            baseValue = XmlHelper.GetIntAttribute(xmlElement, StringDecoder.DecodeString(94580), -1);
            label = XmlHelper.ReadAttribute(xmlElement, StringDecoder.DecodeString(73249), "");
            kindCode = XmlHelper.GetIntAttribute(xmlElement, StringDecoder.DecodeString(94734), -1);
            parentId = XmlHelper.GetIntAttribute(xmlElement, StringDecoder.DecodeString(94713), -1);
            suffix = XmlHelper.ReadAttribute(xmlElement, StringDecoder.DecodeString(94755), "");
            isVisible = XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(94656), false);
        }
        /// <summary>
        /// Compares the element's name against two decoded names for Header and Footer; any other
        /// name counts as Item.
        /// </summary>
        public static JobMode ParseMode(XmlElement element)
        {
            if (element.Name == StringDecoder.DecodeString(120033))
            {
                return JobMode.Header;
            }
            if (element.Name == StringDecoder.DecodeString(120070))
            {
                return JobMode.Footer;
            }
            return JobMode.Item;
        }
        /// <summary>
        /// Returns the same decoded names that ParseMode checks for Header and Footer; every other
        /// mode gets a third name.
        /// </summary>
        public static string ModeName(JobMode jobMode)
        {
            if (jobMode == JobMode.Header)
            {
                return StringDecoder.DecodeString(120033);
            }
            if (jobMode == JobMode.Footer)
            {
                return StringDecoder.DecodeString(120070);
            }
            return StringDecoder.DecodeString(120105);
        }
    }
}
