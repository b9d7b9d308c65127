/*
 * Builds a banner field from its XML definition with two optional parts: an image and a text
 * label. The image is loaded by name and scaled from a design width to the screen width. The
 * label's placeholder tokens are filled with the app version and release channel. LayoutItem
 * centres the image at the given top, puts the text below it, and then pushes both down when a
 * configured minimum height is larger than the space they take. Width and Height report the bottom
 * and top edges of that stacked content, and ContentHeight uses their difference as its default.
 */
using System;
using System.Xml;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using nornedex.General.Forms;
using Annotation;

namespace App
{
    public class BannerLayout:DocumentField
    {
        /// <summary>
        /// Set only when the image attribute names a bitmap that loads. It stays null otherwise,
        /// and every layout member checks for that.
        /// </summary>
        ActionButton imageView;
        /// <summary>
        /// Set only when the text attribute is non-empty, and null otherwise.
        /// </summary>
        HostView theTextView;

        public BannerLayout(ControlNode node, XmlElement def)
            : base(node, def)
        {
            // Without a definition element neither view is created, so Width and Height both
            // report 0.
            if (this.xmlElement != null)
            {
                string imageName = ReadAttribute(StringDecoder.DecodeString(92509), "");
                if (imageName != "")
                {
                    // An exception while loading or sizing the image is caught here, so the text
                    // label below is still built.
                    try
                    {
                        Bitmap imageBitmap = Application.LoadImage(Activity, imageName);
                        if (imageBitmap != null)
                        {
                            imageView = ViewHelpers.CreateContextHolder((Android.App.Activity)parent.Context);
                            ViewHelpers.ConfigureTab((View)imageView, View);
                            ViewHelpers.SetImageBitmapIfPresent(imageView, imageBitmap);
                            ViewHelpers.ClearReportItem(imageView);
                            // The design width defaults to 640. When the screen width differs, the
                            // bitmap's pixel size is multiplied by screen width divided by design
                            // width.
                            int designWidth = GetIntAttribute(StringDecoder.DecodeString(172929), 640);
                            Dimensions screenSize = ViewHelpers.GetSize(parent.Context);
                            if (designWidth != screenSize.Width)
                            {
                                // For example, design 640 and screen 1080 give a scale of 1.6875,
                                // so a 200×100 bitmap gets a minimum size of 337×168 once the int
                                // casts truncate.
                                float scale = screenSize.Width / (float)designWidth;
                                ViewHelpers.ApplyMinimumSize((View)imageView, (int)(imageBitmap.Width * scale), (int)(imageBitmap.Height * scale));
                            }
                            else
                            {
                                ViewHelpers.ApplyMinimumSize((View)imageView, imageBitmap.Width, imageBitmap.Height);
                            }
                            ViewHelpers.ApplyViewSize(imageView);
                            DensityHelper.ScaleToDensity((View)imageView, true, true, 1.0f);
                        }
                    }
                    catch (Exception ex) { }
                }
                string textString = GetAttributeText("text", "");
                if (!string.IsNullOrEmpty(textString))
                {
                    // Replace swaps every occurrence of the token. The Contains check only skips
                    // the call when the token is absent.
                    if (textString.Contains(StringDecoder.DecodeString(172960)))
                    {
                        textString = textString.Replace(StringDecoder.DecodeString(172960), ConfiguredApplication.theApp.AppVersion);
                    }
                    if (textString.Contains(StringDecoder.DecodeString(172987)))
                    {
                        textString = textString.Replace(StringDecoder.DecodeString(172987), ConfiguredApplication.theApp.ReleaseChannel);
                    }
                    theTextView = ViewHelpers.CreatePrimaryLabel(OwnerForm.Host, textString, AlertLevel.Warning);
                    ViewHelpers.ResetStyledLabel(theTextView);
                    setWidgetAbsoluteSize(theTextView);
                }
            }

        }

        /// <summary>
        /// Null when no image view was created.
        /// </summary>
        public ActionButton Image
        {
            get
            {
                return imageView;
            }
        }

        public bool CanScrollTo(int position)
        {
            return false;
        }

        /// <summary>
        /// Returns the bottom edge of the lowest view: the text if present, else the image, else 0.
        /// Paired with Height this gives a vertical extent, not a horizontal width.
        /// </summary>
        public override int Width
        {
            get
            {
                if (theTextView == null)
                {
                    if (imageView != null)
                    {
                        return imageView.Bottom;
                    }
                    return 0;
                }
                return theTextView.Bottom;
            }
        }
        /// <summary>
        /// Returns the top edge of the uppermost view: the image if present, else the text, else 0.
        /// </summary>
        public override int Height
        {
            get
            {
                if (imageView == null)
                {
                    if (theTextView != null)
                    {
                        return theTextView.Top;
                    }
                    return 0;
                }
                return imageView.Top;
            }
        }

        /// <summary>
        /// Defaults to Width minus Height when the attribute is absent. For example, an image top
        /// of 100 and a text bottom of 260 give 160.
        /// </summary>
        public int ContentHeight
        {
            get
            {
                return GetIntAttribute(StringDecoder.DecodeString(138010), Width - Height);
            }
        }


        public override void LayoutItem(int top, int panelWidth)
        {
            if (imageView != null)
            {
                // Centres the image within the panel less its margins. With panel 720, margin 10
                // and image width 300, x is 10 + (720 - 20 - 300) / 2 = 210.
                ViewHelpers.SetPosition((View)imageView, App.Layout.Margin + (panelWidth - 2 * App.Layout.Margin - imageView.Width) / 2, top);
            }
            if (theTextView != null)
            {
                int textLeft = getCaptionLeft(theTextView, panelWidth, panelWidth);
                int textTop = top;
                if (imageView != null)
                {
                    // Text goes below the image after a scaled gap, or at the given top when there
                    // is no image.
                    textTop = imageView.Bottom + ScaleHeight(App.Layout.ImageTextGap);
                }
                ViewHelpers.SetPosition((View)theTextView, textLeft, textTop);
            }
            // Ends as the bottom of the text if present, else of the image, else 0.
            int imageBottom = 0;
            if (theTextView == null)
            {
                if (imageView != null)
                {
                    imageBottom = imageView.Bottom;
                }
            }
            else if (theTextView != null)
            {
                imageBottom = theTextView.Bottom;
            }
            // The scaled minimum height defaults to 0, which never shifts anything. For example,
            // with top 100 and content bottom 180 the span is 80, so a scaled minimum of 120 moves
            // both views down by 40.
            int textBottom = ScaleHeight(GetIntAttribute(StringDecoder.DecodeString(138010), 0));
            if (textBottom > imageBottom - top)
            {
                OffsetContent(textBottom - (imageBottom - top));
            }
        }

        /// <summary>
        /// Moves each existing view vertically by the given amount and keeps its left position. A
        /// negative value moves the views up.
        /// </summary>
        public void OffsetContent(int imageCentringGap)
        {
            if (imageView != null)
            {
                ViewHelpers.SetPosition((View)imageView, imageView.Left, imageView.Top + imageCentringGap);
            }
            if (theTextView != null)
            {
                ViewHelpers.SetPosition((View)theTextView, theTextView.Left, theTextView.Top + imageCentringGap);
            }
        }

        /// <summary>
        /// Hands null to SetImageBitmapIfPresent for the image view before the base class finishes
        /// binding.
        /// </summary>
        public override void OnBindComplete()
        {
            if (imageView != null)
            {
                ViewHelpers.SetImageBitmapIfPresent(imageView, null);
            }
            base.OnBindComplete();
        }

    }
}
