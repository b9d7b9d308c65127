/*
 * Builds one control for an XML element by comparing the element's tag name with a long chain of
 * strings from StringDecoder, and returns the matching TabNode subclass or null. Many branches
 * first change the element: they fill in default attributes, force some values, or clear a flag,
 * so the constructors and any later reader of the same element see the changed XML. Some branches
 * also register filter keys with OwnerForm, subscribe OwnerForm to change events, or write
 * placeholder bitmaps for list entries into the data directory. Once a control exists, container
 * items in document or work order activities get a style class suffix chosen by gravity. Then a
 * style map from BuildAttributeMap is applied to the control's native views, and some picker
 * fields have their prefix and main views placed side by side.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Widget;
using App.Configuration;
using Storage;
using Annotation;
using nornedex.Android.UI;

namespace App
{
    public partial class ControlNode : DefaultLimits
    {
        /// <summary>
        /// Returns null when the tag name is null, matches no branch, or a branch chooses not to
        /// build a control, so callers must handle null. The element passed in may be modified in
        /// place before any constructor runs.
        /// </summary>
        private TabNode CreateView(XmlElement xmlElement)
        {
            // Stays null unless a branch assigns it. The post-processing after the chain runs even
            // when it is null: each step there uses a null check or a type test, except
            // BuildAttributeMap, which receives e unchanged.
            TabNode e = null;
            string name = xmlElement.Name;
            if (name != null)
            {
                // All seven tag names produce an IdentityTextBox. The name only picks the input
                // type, the prefix flag and the multi-line flag.
                if (name == StringDecoder.DecodeString(130991)
                    || name == StringDecoder.DecodeString(162747)
                    || name == StringDecoder.DecodeString(162792)
                    || name == StringDecoder.DecodeString(162908)
                    || name == StringDecoder.DecodeString(155036)
                    || name == StringDecoder.DecodeString(163021)
                    || name == StringDecoder.DecodeString(155309))
                {
                    // True when the tag begins with the DecodeString(163768) value. It is passed
                    // straight to every IdentityTextBox constructor below.
                    bool startsWithPrefix = xmlElement.Name.StartsWith(StringDecoder.DecodeString(163768));
                    // The suffix tested is the same string as one of the seven tags, so that tag
                    // is always multi-line. Any other tag becomes multi-line only when the bool
                    // attribute 121961 is true, and it defaults to false when missing.
                    bool isMultiLine = xmlElement.Name.EndsWith(StringDecoder.DecodeString(162908)) || XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(121961), false);
                    // Plain text is the default. Only three of the seven tags replace it below.
                    InputTypes inputType = InputTypes.ClassText;
                    if (xmlElement.Name == StringDecoder.DecodeString(162747))
                    {
                        // Sets the postal-address variation with word capitalisation and
                        // multi-line editing in both the field and the IME. This does not set
                        // isMultiLine, so the defaults below still depend on the name suffix or
                        // the attribute.
                        inputType = InputTypes.ClassText | InputTypes.TextVariationPostalAddress | InputTypes.TextFlagCapWords | InputTypes.TextFlagMultiLine | InputTypes.TextFlagImeMultiLine;
                    }
                    else if (xmlElement.Name == StringDecoder.DecodeString(163021))
                    {
                        // The phone class alone, so the keyboard is a phone keypad rather than
                        // text.
                        inputType = InputTypes.ClassPhone;
                    }
                    else if (xmlElement.Name == StringDecoder.DecodeString(155309))
                    {
                        // Person-name text with each word capitalised.
                        inputType = InputTypes.ClassText | InputTypes.TextVariationPersonName | InputTypes.TextFlagCapWords;
                    }
                    // Multi-line boxes get attributes 154500 and 163783 set to the
                    // DecodeString(2359) value, but only when the element lacks them, so values
                    // written in the XML win.
                    if (isMultiLine)
                    {
                        if (!xmlElement.HasAttribute(StringDecoder.DecodeString(154500)))
                        {
                            xmlElement.SetAttribute(StringDecoder.DecodeString(154500), StringDecoder.DecodeString(2359));
                        }
                        if (!xmlElement.HasAttribute(StringDecoder.DecodeString(163783)))
                        {
                            xmlElement.SetAttribute(StringDecoder.DecodeString(163783), StringDecoder.DecodeString(2359));
                        }
                    }
                    // Attribute 94853 is tested first, so when both 94853 and 163832 equal the
                    // 2359 value, the first overload (true, true) is used. A missing attribute
                    // reads as "" and falls through to the shorter constructor.
                    if (xmlElement.GetAttribute(StringDecoder.DecodeString(94853), "") == StringDecoder.DecodeString(2359))
                    {
                        e = new IdentityTextBox(this, xmlElement, true, true, startsWithPrefix, isMultiLine, inputType);
                    }
                    else if (xmlElement.GetAttribute(StringDecoder.DecodeString(163832), "") == StringDecoder.DecodeString(2359))
                    {
                        e = new IdentityTextBox(this, xmlElement, false, true, startsWithPrefix, isMultiLine, inputType);
                    }
                    else
                    {
                        e = new IdentityTextBox(this, xmlElement, startsWithPrefix, isMultiLine, inputType);
                    }
                }
                else if (name == StringDecoder.DecodeString(62))
                {
                    // A missing attribute reads as "", so either attribute being present and
                    // non-empty selects ListSettingEditor; otherwise ComboPreference is built.
                    if (xmlElement.GetAttribute(StringDecoder.DecodeString(106388), "") != "" || xmlElement.GetAttribute(StringDecoder.DecodeString(114716), "") != "")
                    {
                        e = new ListSettingEditor(this, xmlElement);
                    }
                    else
                    {
                        e = new ComboPreference(this, xmlElement);
                    }
                    // When attribute 63451 equals the DecodeString(152987) value, that same value
                    // is registered with OwnerForm as a one-element filter key collection,
                    // whichever editor was built.
                    if (xmlElement.GetAttribute(StringDecoder.DecodeString(63451), "") == StringDecoder.DecodeString(152987))
                    {
                        Collection<string> keys = new Collection<string>();
                        keys.Add(StringDecoder.DecodeString(152987));
                        OwnerForm.AddFilterValues(keys);
                    }
                }
                else if (name == StringDecoder.DecodeString(122043) || name == StringDecoder.DecodeString(162821))
                {
                    // Two tag names share the same ranged integer editor with no extra arguments.
                    e = new RangedIntegerEditor(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(162925))
                {
                    e = new CheckBoxPreference(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(121554))
                {
                    e = new XmlBackedView(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163222))
                {
                    e = new ChoiceOne(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163233))
                {
                    e = new ChoiceTwo(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163244))
                {
                    e = new ChoiceThree(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163255))
                {
                    e = new ChoiceFour(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163266))
                {
                    e = new ChoiceFromAttribute(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(162106))
                {
                    e = new OptionPanel(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(73))
                {
                    // A missing or empty attribute leaves listId at -1 and skips the store lookup.
                    // Non-numeric text makes int.Parse throw a FormatException.
                    string listIdText = xmlElement.GetAttribute(StringDecoder.DecodeString(96558), "");
                    bool isRadioGroup = false;
                    int listId = -1;
                    if (!string.IsNullOrEmpty(listIdText))
                    {
                        listId = int.Parse(listIdText);
                        // A list counts as a radio group when the store reports it as one, or when
                        // its id is exactly -14.
                        isRadioGroup = nornedex.General.Forms.ConfiguredApplication.Instance.Store.IsRadioGroup(listId) || listId == -14;
                    }
                    // The toggle mode is On unless attribute 124904 equals the 2359 value, in
                    // which case it is Off.
                    ToggleMode mode = ToggleMode.On;
                    if (xmlElement.GetAttribute(StringDecoder.DecodeString(124904), "") == StringDecoder.DecodeString(2359))
                    {
                        mode = ToggleMode.Off;
                    }
                    // Availability is only checked when the bool attribute 125185 is true and
                    // listId is positive, so ids -1 and -14 never reach this block.
                    if (XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(125185), false) && listId > 0)
                    {
                        // ItemStates holds one availability flag per list id on the shared
                        // application instance. It is computed the first time a list id is seen,
                        // and later elements with that id only read the stored result.
                        if (!nornedex.General.Forms.ConfiguredApplication.Instance.ItemStates.ContainsKey(listId))
                        {
                            bool available = true;
                            // When bool attribute 163853 is true, bitmaps are generated for every
                            // entry and the list is then recorded as available. Otherwise the
                            // existing page paths are checked.
                            bool createImages = XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(163853), false);
                            EntryList entries = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetEntries(listId);
                            if (createImages)
                            {
                                foreach (ConfigEntry entry in entries)
                                {
                                    // These values are recomputed for every entry. The width is
                                    // 140 when mode equals the enum's zero value; otherwise it is
                                    // half the display width in pixels, so a 1080-pixel-wide
                                    // display gives 540.
                                    float textSize = 30f;
                                    int scaledSize = DensityHelper.ToPixels((Android.Content.Context)Activity, 0.5f);
                                    Android.Views.Display display = ((Android.App.Activity)Activity).WindowManager.DefaultDisplay;
                                    DisplayMetrics metrics = new DisplayMetrics();
                                    display.GetMetrics(metrics);
                                    int width = mode == 0 ? 140 : metrics.WidthPixels / 2;
                                    float cornerSize = 24f;
                                    // The file name is the 92795 prefix, the entry id and the
                                    // 92786 suffix. For entry id 7 that is prefix + "7" + suffix,
                                    // joined to the data directory.
                                    string imagePath = nornedex.General.Utilities.Misc.CombinePath(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(92795) + entry.Id.ToString() + StringDecoder.DecodeString(92786));
                                    // The two bitmaps per entry use the same arguments except the
                                    // seventh: this one uses colour resource 2130968632 and the
                                    // second uses white. The using block disposes each bitmap
                                    // after the old file is deleted and the new one is saved.
                                    using (Bitmap selectedBitmap = ImageViewFactory.CreatePlaceholderBitmap(entry.Name, View, new Color((int)View.Resources.GetColor(2130968633)), width, scaledSize, true, new Color((int)View.Resources.GetColor(2130968632)), textSize, cornerSize))
                                    {
                                        nornedex.General.Utilities.FileHelper.DeleteFile(imagePath);
                                        ViewHelpers.SaveBitmap(selectedBitmap, imagePath);
                                    }
                                    // Same data directory and suffix but the 155398 prefix, so
                                    // each entry ends up with two image files.
                                    imagePath = nornedex.General.Utilities.Misc.CombinePath(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory, StringDecoder.DecodeString(155398) + entry.Id.ToString() + StringDecoder.DecodeString(92786));
                                    using (Bitmap plainBitmap = ImageViewFactory.CreatePlaceholderBitmap(entry.Name, View, new Color((int)View.Resources.GetColor(2130968633)), width, scaledSize, true, Color.White, textSize, cornerSize))
                                    {
                                        nornedex.General.Utilities.FileHelper.DeleteFile(imagePath);
                                        ViewHelpers.SaveBitmap(plainBitmap, imagePath);
                                    }
                                }
                                available = true;
                            }
                            else
                            {
                                // The list is available only when every entry resolves a non-empty
                                // page path for both the true and the false form of the second
                                // argument. The first failure stops the loop, and an empty list
                                // stays available.
                                foreach (ConfigEntry entry in entries)
                                {
                                    if (string.IsNullOrEmpty(TabPageItem.ResolvePagePath(Activity, true, entry.Id, false)) || string.IsNullOrEmpty(TabPageItem.ResolvePagePath(Activity, false, entry.Id, false)))
                                    {
                                        available = false;
                                        break;
                                    }
                                }
                            }
                            // Storing the result means the generation or path check runs once per
                            // list id.
                            nornedex.General.Forms.ConfiguredApplication.Instance.ItemStates.Add(listId, available);
                        }
                        // For an unavailable list, attribute 125185 is overwritten with an empty
                        // string on the element, so the control built below no longer sees the
                        // original value.
                        if (!nornedex.General.Forms.ConfiguredApplication.Instance.ItemStates[listId])
                        {
                            xmlElement.SetAttribute(StringDecoder.DecodeString(125185), "");
                        }
                    }
                    // Both constructors receive the same element and toggle mode. Only the
                    // radio-group decision from the store lookup selects between them.
                    if (isRadioGroup)
                    {
                        e = new RadioGroupPreference(this, xmlElement, mode);
                    }
                    else
                    {
                        e = new ChoiceField2(this, xmlElement, mode);
                    }
                }
                else if (name == StringDecoder.DecodeString(162125))
                {
                    // Always true in this branch; both constructors below receive it.
                    bool isLink = true;
                    // The one-argument XmlElement.GetAttribute returns an empty string for a
                    // missing attribute, so StartsWith is safe. Only references beginning with the
                    // DecodeString(163898) value get the AttributedElementBuilder.
                    if (xmlElement.GetAttribute(StringDecoder.DecodeString(107212)).StartsWith(StringDecoder.DecodeString(163898)))
                    {
                        e = new AttributedElementBuilder(this, xmlElement, isLink);
                    }
                    else
                    {
                        e = new PageLinkItem(this, xmlElement, isLink);
                    }
                    // The new item is cast to PageLinkItem to read its child keys, which are then
                    // registered with OwnerForm as filter values.
                    Collection<string> childKeys = ((PageLinkItem)e).GetChildKeys();
                    OwnerForm.AddFilterValues(childKeys);
                }
                else if (name == StringDecoder.DecodeString(231))
                {
                    e = new DatePickerField(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(269) || name == StringDecoder.DecodeString(288))
                {
                    // If the image attribute names an existing file, the chart takes that bitmap's
                    // pixel size. Otherwise the width comes from attributes or the screen, and the
                    // height from an optional attribute.
                    bool hasImage = false;
                    int imageHeight = -1;
                    int imageWidth = -1;
                    string imageName = xmlElement.GetAttribute(StringDecoder.DecodeString(63837), "");
                    if (!string.IsNullOrEmpty(imageName))
                    {
                        // The path is the images directory, the platform separator and the
                        // attribute value, in that order.
                        string imagePath = string.Concat(nornedex.General.Utilities.Misc.GetImagesDirectory(), System.IO.Path.DirectorySeparatorChar.ToString(), imageName);
                        if (File.Exists(imagePath))
                        {
                            // The bitmap is opened only to read its height and width and is
                            // disposed when the using block ends.
                            using (Bitmap image = ViewHelpers.LoadBitmapCached(Activity, imagePath))
                            {
                                imageHeight = image.Height;
                                imageWidth = image.Width;
                                hasImage = true;
                            }
                        }
                    }
                    if (!hasImage)
                    {
                        // A width of zero or less falls back to the view width minus 0.85 of both
                        // margins. With a width of 1080 and a margin of 20 that is 1080 -
                        // 2*20*0.85 = 1046, truncated to an int.
                        imageWidth = XmlHelper.GetIntAttribute(xmlElement, StringDecoder.DecodeString(142633), 0);
                        if (imageWidth <= 0)
                        {
                            imageWidth = (int)(ViewHelpers.GetWidth(Context) - 2 * App.Layout.Margin * 0.85);
                        }
                        // A positive maximum is multiplied by DisplayScale when bool attribute
                        // 142654 is true, so 300 at a scale of 2 becomes 600. It then caps the
                        // width, and a value of zero means no cap.
                        int maxWidth = XmlHelper.GetIntAttribute(xmlElement, StringDecoder.DecodeString(142616), 0);
                        if (maxWidth > 0 && XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(142654), false))
                        {
                            maxWidth = (int)(maxWidth * Activity.DisplayScale);
                        }
                        if (maxWidth > 0 && imageWidth > maxWidth)
                        {
                            imageWidth = maxWidth;
                        }
                        // Only a positive height attribute selects the four-argument constructor;
                        // otherwise the three-argument constructor is used and no height is
                        // passed.
                        int fixedHeight = XmlHelper.GetIntAttribute(xmlElement, StringDecoder.DecodeString(142681), 0);
                        if (fixedHeight > 0)
                        {
                            e = new ChartPanel(this, xmlElement, imageWidth, fixedHeight);
                        }
                        else
                        {
                            e = new ChartPanel(this, xmlElement, imageWidth);
                        }
                    }
                    else
                    {
                        // Uses the pixel size measured from the image file.
                        e = new ChartPanel(this, xmlElement, imageWidth, imageHeight);
                    }
                    // Only the 288 tag triggers an immediate Reload; the 269 tag builds the same
                    // panel without one.
                    if (xmlElement.Name == StringDecoder.DecodeString(288))
                    {
                        ((ChartPanel)e).Reload();
                    }
                }
                else if (name == StringDecoder.DecodeString(301) || name == StringDecoder.DecodeString(332))
                {
                    // Menu mode is on for the 332 tag, or when bool attribute 101124 is true. The
                    // view width is passed for both size arguments.
                    bool isMenu = xmlElement.Name == StringDecoder.DecodeString(332) || XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(101124), false);
                    e = new ScribbleElement(this, xmlElement, ViewHelpers.GetWidth(View), ViewHelpers.GetWidth(View), isMenu);
                }
                else if (name == StringDecoder.DecodeString(124998) || name == StringDecoder.DecodeString(114774))
                {
                    // When attribute 160180 equals the 2359 value, no control is built and the
                    // method continues with null.
                    if (xmlElement.GetAttribute(StringDecoder.DecodeString(160180), "") == StringDecoder.DecodeString(2359))
                    {
                        e = null;
                    }
                    else
                    {
                        // For the 114774 tag, attribute 124042 is always overwritten.
                        // SettingText05 is given the 163960 value only when it is missing or
                        // empty.
                        if (xmlElement.Name == StringDecoder.DecodeString(114774))
                        {
                            xmlElement.SetAttribute(StringDecoder.DecodeString(124042), StringDecoder.DecodeString(163917));
                            if (!xmlElement.HasAttribute(SchemaConstants.SettingText05) || string.IsNullOrEmpty(xmlElement.GetAttribute(SchemaConstants.SettingText05)))
                            {
                                xmlElement.SetAttribute(SchemaConstants.SettingText05, StringDecoder.DecodeString(163960));
                            }
                        }
                        // The text passed in comes from attribute 154654, resolved through
                        // AppSettingValue, with an empty default.
                        e = new XmlBackedView(this, xmlElement, XmlHelper.GetAttributeText(xmlElement, StringDecoder.DecodeString(154654), "", nornedex.General.Forms.ConfiguredApplication.Instance.AppSettingValue), true, false);
                    }
                }
                else if (name == StringDecoder.DecodeString(163044))
                {
                    // Same SettingText05 default as above. Attribute 92910 is then forced to the
                    // 2359 value before PlaceholderPreference reads the element.
                    if (!xmlElement.HasAttribute(SchemaConstants.SettingText05) || string.IsNullOrEmpty(xmlElement.GetAttribute(SchemaConstants.SettingText05)))
                    {
                        xmlElement.SetAttribute(SchemaConstants.SettingText05, StringDecoder.DecodeString(163960));
                    }
                    xmlElement.SetAttribute(StringDecoder.DecodeString(92910), StringDecoder.DecodeString(2359));
                    e = new PlaceholderPreference(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163067))
                {
                    // Same suppression rule as the 124998 branch: attribute 160180 equal to the
                    // 2359 value yields null.
                    if (xmlElement.GetAttribute(StringDecoder.DecodeString(160180), "") == StringDecoder.DecodeString(2359))
                    {
                        e = null;
                    }
                    else
                    {
                        e = new TextPreference2(this, xmlElement);
                    }
                }
                else if (name == StringDecoder.DecodeString(404))
                {
                    e = new OptionGroupControl(this, xmlElement, false);
                }
                else if (name == StringDecoder.DecodeString(163159))
                {
                    e = new ThumbnailControl(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(440))
                {
                    // The page name is the text after the first DecodeString(91903) separator.
                    // When there is no separator, IndexOf returns -1, so Substring(0) keeps the
                    // whole reference; "prefix" + separator + "page" gives "page".
                    string pageReference = xmlElement.GetAttribute(StringDecoder.DecodeString(105747), "");
                    int separatorIndex = pageReference.IndexOf(StringDecoder.DecodeString(91903));
                    string pageName = pageReference.Substring(separatorIndex + 1);
                    XmlElement pageElement = null;
                    // The lookup is skipped for the 164051 name and for names that still start
                    // with the separator. Sources are tried in order: Documents, then the cached
                    // document for the work order or the invoking list item, depending on the
                    // activity type.
                    if (pageName != StringDecoder.DecodeString(164051) && !pageName.StartsWith(StringDecoder.DecodeString(91903)))
                    {
                        if (Documents != null)
                        {
                            pageElement = Documents.FindElement(pageName);
                        }
                        else if (Activity is WorkOrderActivity2)
                        {
                            // The work order id is the cache key. The page is found by an XPath
                            // made from the 164082 prefix plus the page name.
                            WorkOrderActivity2 workOrder = (WorkOrderActivity2)(object)Activity;
                            CacheItem cacheItem = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetCacheItem(workOrder.WorkOrderId);
                            if (cacheItem.Document != null)
                            {
                                pageElement = (XmlElement)cacheItem.Document.SelectSingleNode(StringDecoder.DecodeString(164082) + pageName);
                            }
                        }
                        else if (Activity is WorkOrderActivity)
                        {
                            // In a WorkOrderActivity the cache key is the invoking list item's
                            // Tag, unboxed as an int, and only when such an item is set.
                            if (nornedex.General.Forms.ConfiguredApplication.Instance.InvokingNugget.InvokingOwnerDrawnListItem != null)
                            {
                                CacheItem cacheItem = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetCacheItem((int)nornedex.General.Forms.ConfiguredApplication.Instance.InvokingNugget.InvokingOwnerDrawnListItem.Tag);
                                if (cacheItem.Document != null)
                                {
                                    pageElement = (XmlElement)cacheItem.Document.SelectSingleNode(StringDecoder.DecodeString(164082) + pageName);
                                }
                            }
                        }
                    }
                    // The first matching attribute on the found page decides the PageCache
                    // overload: 74798 gives false, 74832 gives true, and 74677 gives the string
                    // overload but only when attribute 106388 is non-empty. A page that was not
                    // found always gets the plain constructor.
                    if (pageElement != null && pageElement.HasAttribute(StringDecoder.DecodeString(74798)))
                    {
                        e = new PageCache(this, xmlElement, false);
                    }
                    else if (pageElement != null && pageElement.HasAttribute(StringDecoder.DecodeString(74832)))
                    {
                        e = new PageCache(this, xmlElement, true);
                    }
                    else if (pageElement != null && pageElement.HasAttribute(StringDecoder.DecodeString(74677)) && !string.IsNullOrEmpty(xmlElement.GetAttribute(StringDecoder.DecodeString(106388), "")))
                    {
                        e = new PageCache(this, xmlElement, xmlElement.GetAttribute(StringDecoder.DecodeString(106388), ""));
                    }
                    else
                    {
                        e = new PageCache(this, xmlElement);
                    }
                }
                else if (name == StringDecoder.DecodeString(475))
                {
                    e = new ButtonGroupSetting(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(240))
                {
                    e = new ChoiceNugget(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(162171))
                {
                    e = new ResizableElement(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(154759) || name == StringDecoder.DecodeString(163368))
                {
                    // Attribute 154500 gets the same 2359 default as multi-line text boxes, unless
                    // already present. The 163368 tag passes true to the pattern field.
                    if (!xmlElement.HasAttribute(StringDecoder.DecodeString(154500)))
                    {
                        xmlElement.SetAttribute(StringDecoder.DecodeString(154500), StringDecoder.DecodeString(2359));
                    }
                    e = new PatternTextField(this, xmlElement, xmlElement.Name == StringDecoder.DecodeString(163368));
                }
                else if (name == StringDecoder.DecodeString(415))
                {
                    e = new InvoiceView(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(96))
                {
                    // Attribute 164117 equal to the 2359 value selects the radio group; anything
                    // else, including a missing attribute, gives the list select field.
                    if (xmlElement.GetAttribute(StringDecoder.DecodeString(164117), "") == StringDecoder.DecodeString(2359))
                    {
                        e = new RadioGroupField(this, xmlElement);
                    }
                    else
                    {
                        e = new ListSelectField(this, xmlElement);
                    }
                }
                else if (name == StringDecoder.DecodeString(162959))
                {
                    e = new ListSelectorField(this, xmlElement, 0);
                }
                else if (name == StringDecoder.DecodeString(366))
                {
                    e = new TextSettingEditor(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(355))
                {
                    e = new ConfirmEditor(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163277))
                {
                    e = new PromptControl(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163307))
                {
                    e = new SpinnerField(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(122513)
                    || name == StringDecoder.DecodeString(137918)
                    || name == StringDecoder.DecodeString(137895)
                    || name == StringDecoder.DecodeString(163180)
                    || name == StringDecoder.DecodeString(137935))
                {
                    // ParseFieldType maps the tag name to a ViewState. When OwnerIndex is not -1,
                    // only Hidden, Disabled and Focused create a row; when it is -1, only the zero
                    // state and Visible do. Every other combination returns null.
                    ViewState state = FormRowView.ParseFieldType(xmlElement.Name);
                    bool create;
                    if (OwnerIndex != -1)
                    {
                        create = state == ViewState.Hidden || state == ViewState.Disabled || state == ViewState.Focused;
                    }
                    else
                    {
                        create = state == 0 || state == ViewState.Visible;
                    }
                    e = create ? new FormRowView(this, xmlElement, state, null, null) : null;
                }
                else if (name == StringDecoder.DecodeString(163090))
                {
                    // Each Changed event from this editor calls OwnerForm.OnLoaded. The handler is
                    // added here and is not removed by this method.
                    e = new ValueEditor(this, xmlElement);
                    ((ValueEditor)e).Changed += new EventHandler(OwnerForm.OnLoaded);
                }
                else if (name == StringDecoder.DecodeString(162210))
                {
                    e = new ButtonPanel(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163113))
                {
                    e = new ListSetting(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(216))
                {
                    e = new ListComboEditor(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(162762) || name == StringDecoder.DecodeString(162850))
                {
                    e = new NumberSetting(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(124784))
                {
                    e = new ItemPickerView(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163564))
                {
                    e = new ItemPickerView(this, xmlElement, true);
                }
                else if (name == StringDecoder.DecodeString(162990))
                {
                    e = new AnnotationPanel(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(117) || name == StringDecoder.DecodeString(154))
                {
                    // The 154 tag first forces attribute 95015 to the DecodeString(9280) value.
                    // Both tags then register attribute 63451 as a filter key, even when it is
                    // empty.
                    if (xmlElement.Name == StringDecoder.DecodeString(154))
                    {
                        xmlElement.SetAttribute(StringDecoder.DecodeString(95015), StringDecoder.DecodeString(9280));
                    }
                    e = new ComboOptionControl(this, xmlElement);
                    Collection<string> keys = new Collection<string>();
                    keys.Add(xmlElement.GetAttribute(StringDecoder.DecodeString(63451), ""));
                    OwnerForm.AddFilterValues(keys);
                }
                else if (name == StringDecoder.DecodeString(163456) || name == StringDecoder.DecodeString(163613))
                {
                    // Attribute 95015 is forced as in the 154 branch. The page index defaults to 1
                    // and is resolved by FindElementIndex only in an XmlDocumentActivity, using
                    // the reference and the current 95084 value.
                    xmlElement.SetAttribute(StringDecoder.DecodeString(95015), StringDecoder.DecodeString(9280));
                    int pageIndex = 1;
                    if (Activity is XmlDocumentActivity)
                    {
                        pageIndex = PageCache.FindElementIndex((XmlDocumentActivity)(object)Activity, xmlElement.GetAttribute(StringDecoder.DecodeString(105747), ""), XmlHelper.GetIntAttribute(xmlElement, StringDecoder.DecodeString(95084), 1));
                    }
                    // The resolved index is written back so the constructor reads it from the
                    // element. The 163456 tag passes true.
                    xmlElement.SetAttribute(StringDecoder.DecodeString(95084), pageIndex.ToString());
                    e = new DelimitedListPreference(this, xmlElement, xmlElement.Name == StringDecoder.DecodeString(163456));
                }
                else if (name == StringDecoder.DecodeString(163695))
                {
                    e = new AsyncLoadPanel(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163728))
                {
                    // Bool attribute 164158, default false, picks the overload that takes a flag.
                    if (XmlHelper.GetBoolAttribute(xmlElement, StringDecoder.DecodeString(164158), false))
                    {
                        e = new LookupView(this, xmlElement, true);
                    }
                    else
                    {
                        e = new LookupView(this, xmlElement);
                    }
                }
                else if (name == StringDecoder.DecodeString(96663))
                {
                    // Several tags share ComboOptionControl and differ only in the constructor
                    // overload and the bool flags they pass.
                    e = new ComboOptionControl(this, xmlElement, true);
                }
                else if (name == StringDecoder.DecodeString(191))
                {
                    e = new ComboOptionControl(this, xmlElement, false, false, true);
                }
                else if (name == StringDecoder.DecodeString(163329))
                {
                    e = new ScoredComboBoxItem(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163411))
                {
                    // As with the 117 and 154 tags, attribute 63451 is registered as a filter key
                    // after construction, even when it is empty.
                    e = new ComboBoxPreference(this, xmlElement);
                    Collection<string> keys = new Collection<string>();
                    keys.Add(xmlElement.GetAttribute(StringDecoder.DecodeString(63451), ""));
                    OwnerForm.AddFilterValues(keys);
                }
                else if (name == StringDecoder.DecodeString(163654))
                {
                    e = new VisibilityToggleItem(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163483))
                {
                    e = new ExpiryDateEditor(this, xmlElement, true);
                }
                else if (name == StringDecoder.DecodeString(162879))
                {
                    e = new ExpiryDateEditor(this, xmlElement, false);
                }
                else if (name == StringDecoder.DecodeString(163201))
                {
                    e = new PlainTextEditor(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163136))
                {
                    e = new ChoiceField(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163316))
                {
                    e = new SimplePreference(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(96707) || name == StringDecoder.DecodeString(96730))
                {
                    e = new ComboOptionControl(this, xmlElement, false, true);
                }
                else if (name == StringDecoder.DecodeString(96688))
                {
                    e = new ComboOptionControl(this, xmlElement, true, false);
                }
                else if (name == StringDecoder.DecodeString(163510))
                {
                    e = new WebViewControl(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(162136))
                {
                    e = new TextPreference(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(129454))
                {
                    e = new SpinnerField(this, xmlElement, true);
                }
                else if (name == StringDecoder.DecodeString(163288))
                {
                    // Unlike the earlier branches, SettingText05 is overwritten here without
                    // checking whether it already has a value.
                    xmlElement.SetAttribute(SchemaConstants.SettingText05, StringDecoder.DecodeString(164195));
                    e = new LookupField(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(162942))
                {
                    e = new NfcTagPanel(this, xmlElement, true);
                }
                else if (name == StringDecoder.DecodeString(162777))
                {
                    e = new NfcTagPanel(this, xmlElement, false);
                }
                else if (name == StringDecoder.DecodeString(95788))
                {
                    e = new ButtonGroupControl(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163761))
                {
                    e = new NuggetListField(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(163537))
                {
                    e = new WebNugget(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(129562))
                {
                    e = new LinkLabelControl(this, xmlElement);
                }
                else if (name == StringDecoder.DecodeString(95915))
                {
                    e = new SingleButtonControl(this, xmlElement);
                }
            }

            // Style class suffixes are applied only to containers in an XmlDocumentActivity or a
            // WorkOrderActivity2. A missing class attribute reads as empty, so it becomes the
            // suffix alone.
            if (e != null && (Activity is XmlDocumentActivity || Activity is WorkOrderActivity2))
            {
                if (e.Item.IsContainer)
                {
                    string styleClass = e.Element.GetAttribute(StringDecoder.DecodeString(694));
                    var gravity = e.Item.ResolvedGravity;
                    // Five gravities each append their own suffix; for example, class "x" with
                    // Print becomes "x" plus the 164427 value. Other gravities leave the class
                    // unchanged, but it is still written back.
                    if (gravity == MenuItem2.Account)
                    {
                        styleClass += StringDecoder.DecodeString(164341);
                    }
                    else if (gravity == MenuItem2.Settings)
                    {
                        styleClass += StringDecoder.DecodeString(164400);
                    }
                    else if (gravity == MenuItem2.Print)
                    {
                        styleClass += StringDecoder.DecodeString(164427);
                    }
                    else if (gravity == MenuItem2.Share)
                    {
                        styleClass += StringDecoder.DecodeString(164450);
                    }
                    else if (gravity == MenuItem2.Import)
                    {
                        styleClass += StringDecoder.DecodeString(164475);
                    }
                    e.Element.SetAttribute(StringDecoder.DecodeString(694), styleClass);
                }
            }

            // The margins default to 50 and 50, and SelectableItemPanel and SpinnerField use 30
            // and 70. The pair is passed to every ApplyStyles call and later supplies h.Left and
            // h.Width as the weights of the horizontal stack.
            LayoutMargins h = new LayoutMargins(50f, 50f);
            if (e is SelectableItemPanel || e is SpinnerField)
            {
                h = new LayoutMargins(30f, 70f);
            }
            PickerFieldBase io = e as PickerFieldBase;
            // A null map skips all styling below. io is null for anything that is not a
            // PickerFieldBase, which sends those controls to the button panel or XmlBackedView
            // cases.
            Dictionary<string, string> styles = BuildAttributeMap(e);
            if (styles != null)
            {
                if (io != null)
                {
                    if (io.MainView != null)
                    {
                        Android.Views.View im = io.MainView as TextView;
                        if (im == null)
                        {
                            // A ComboBoxRow gets the styles as lookup tables. im is then set only
                            // when the row has a host, from that host's main control.
                            if (io.MainView is ComboBoxRow)
                            {
                                ((ComboBoxRow)io.MainView).SetLookupTables(styles, h);
                                ComboBoxRow b = (ComboBoxRow)io.MainView;
                                if (b != null)
                                {
                                    IFormHost f = b.Host;
                                    if (f != null)
                                    {
                                        im = f.MainControl();
                                    }
                                }
                            }
                            else if (io.MainView is FieldLayout)
                            {
                                ((FieldLayout)io.MainView).SetValues(styles, h);
                            }
                            else if (io.MainView is TimerView)
                            {
                                // The chronometer becomes the main style target, and the display
                                // box is styled here with the same empty prefix.
                                im = ((TimerView)io.MainView).Chronometer;
                                ApplyStyles(((TimerView)io.MainView).DisplayBox, styles, "", h);
                            }
                            else if (io.MainView is IFormHost)
                            {
                                // Any other host view is styled through its main control, and a
                                // plain view is styled itself.
                                im = ((IFormHost)io.MainView).MainControl();
                            }
                            else
                            {
                                im = io.MainView;
                            }
                        }
                        ApplyStyles(im, styles, "", h);
                    }
                    if (io.PrefixView != null)
                    {
                        // The prefix view is styled with the 136768 prefix, separately from the
                        // main view's empty prefix.
                        ApplyStyles(io.PrefixView, styles, StringDecoder.DecodeString(136768), h);
                    }
                }
                else if (e is ButtonPanel)
                {
                    ButtonPanel buttonPanel = e as ButtonPanel;
                    if (buttonPanel != null)
                    {
                        // Each button's control is styled with the same 136768 prefix as the
                        // picker prefix views.
                        foreach (ControlItem item in buttonPanel.Items)
                        {
                            ApplyStyles(item.GetControl(), styles, StringDecoder.DecodeString(136768), h);
                        }
                    }
                }
                else
                {
                    XmlBackedView ab = e as XmlBackedView;
                    if (ab != null)
                    {
                        // The remaining controls are styled only when they are XmlBackedView
                        // instances, through their NativeView.
                        ApplyStyles(ab.NativeView, styles, StringDecoder.DecodeString(136768), h);
                    }
                }
            }
            // Only picker fields in an XmlDocumentActivity with one of the nine listed gravities
            // are considered. io is non-null here because e was tested as a PickerFieldBase.
            if (e is PickerFieldBase && Activity is XmlDocumentActivity)
            {
                var gravity = e.Item.ResolvedGravity;
                if (gravity == MenuItem2.View
                    || gravity == MenuItem2.Table
                    || gravity == MenuItem2.Format
                    || gravity == MenuItem2.Tools
                    || gravity == MenuItem2.Insert
                    || gravity == MenuItem2.Edit
                    || gravity == MenuItem2.Export
                    || gravity == MenuItem2.Window
                    || gravity == MenuItem2.Help)
                {
                    if (io.PrefixView != null && io.MainView != null)
                    {
                        // The stack is built only when the main view sits directly in the item's
                        // view and bool attribute 96537 is false. The prefix and main views are
                        // then laid out horizontally with the h weights.
                        if (e.Item.View == io.MainView.Parent)
                        {
                            if (!e.GetBoolAttribute(StringDecoder.DecodeString(96537), false))
                            {
                                CreateHorizontalStack(new Android.Views.View[]
                                {
                                    io.PrefixView,
                                    io.MainView
                                }, new float[]
                                {
                                    h.Left,
                                    h.Width
                                });
                            }
                        }
                    }
                }
            }
            // The result may be null; the element may have been changed and filter keys registered
            // even when it is.
            return e;
        }
    }
}
