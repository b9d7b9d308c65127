using System;
using System.Collections.ObjectModel;
using System.Xml;
using Android.Graphics;
using Android.Views;
using nornedex.Android.UI;

namespace Annotation
{
    /// <summary>
    /// A tool the image view hosts over its photo: it is attached to the view, takes the taps and toolbar buttons
    /// the view passes on, draws its marks through the view's matrix and reads its saved XML back.
    /// </summary>
    public interface IMapTool
    {
        void AttachToView(TouchableImageView view, bool editable, XmlElement settings);

        void ReadXml(XmlElement element);

        void DrawPins(Canvas canvas, Matrix matrix);

        /// <summary>The tool's type name, as ShapeFactory knows it.</summary>
        string GetOverlayElementName();

        /// <summary>A state button was pressed; true sends the view back to its own buttons.</summary>
        bool HandleNudge(int index);

        /// <summary>An image button was pressed; true sends the view back to its own buttons.</summary>
        bool ApplyPinAction(int index);

        /// <summary>A touch on the image that hit no button; true when the tool used it.</summary>
        bool HandleTouch(MotionEvent motionEvent, FloatPoint point);

        /// <summary>The result of the popup the tool asked for.</summary>
        void SaveToDocument(XmlDocument document);

        Collection<Bitmap> GetAnchorBitmaps();

        Collection<Bitmap> GetStateBitmaps();

        Collection<ImageItem> GetButtons();

        Collection<ImageItem> GetEnabledButtons();

        bool IsButtonSelected(ImageItem item);

        bool GetIsVisible();

        void ToggleVisible();

        bool GetInTapMode();

        bool GetIsPaused();

        bool GetIsRunning();

        /// <summary>Appends the tool's saved element to parent, for the page.</summary>
        void WriteXml(XmlElement parent, int pageNumber);

        /// <summary>True while the tool holds a mark that is to be saved.</summary>
        bool HasPendingMeasure();

        /// <summary>The tool's start point.</summary>
        FloatPoint GetPattern();

        bool SelectButton(int index);

        /// <summary>A photo link group of the tool's template; the tools keep none, as nothing reads them.</summary>
        void AddPhotoLinkGroup(string code);

        /// <summary>Adds a stored image as an image button, in front when first; an aimed image is the mark drawn
        /// over a pin being placed.</summary>
        void AddImage(Bitmap image, Guid id, string caption, bool keepSelection, bool first, bool aim);

        /// <summary>Removes the image buttons that AddImage added.</summary>
        void ClearImages();

        void ResetSelection();

        /// <summary>True unless one of the stored images is the selected button, so a new photo is taken.</summary>
        bool IsOptionNewImageAllowed();
    }
}
