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

        bool GetHasError();

        bool GetIsPaused();

        bool GetIsRunning();
    }
}
