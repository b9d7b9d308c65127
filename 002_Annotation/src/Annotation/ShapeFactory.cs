/*
 * Builds a map tool from a type string, choosing one of five IMapTool implementations, attaching
 * it to the image view and then loading any saved XML state into it. CreateShapeFromXml reads the
 * type from an attribute of a saved element and passes that same element on as the data.
 * CreateEmpty returns null for every type.
 */
using System.Xml;
using nornedex.Android.UI;

namespace Annotation {
	public class ShapeFactory
	{
		public static IMapTool CreateEmpty(string type)
    {
        return null;
    }

    public static IMapTool CreateShape(string type, TouchableImageView iv, bool editable, XmlElement configuration, XmlElement data, bool interactivity)
    {
        // An unrecognised type leaves tool null, so nothing is attached and null is returned.
        IMapTool tool = null;
        if (type == Strings.Get(3442))
            tool = new SingleMeasureTool();
        else if (type == Strings.Get(3483))
            tool = new MultiMeasureTool();
        else if (type == Strings.Get(3512))
            tool = new TrackOverlay();
        else if (type == Strings.Get(3539))
            tool = new PinOverlayView(interactivity);
        else if (type == Strings.Get(3570))
            tool = new DrawingOverlay();

        if (tool != null)
        {
            // ReadXml runs only after the tool is attached with its configuration; a null data
            // element leaves the tool as attachment set it up.
            tool.AttachToView(iv, editable, configuration);
            if (data != null)
                tool.ReadXml(data);
        }
        return tool;
    }

    public static IMapTool CreateShapeFromXml(XmlElement element, TouchableImageView iv, bool editable, XmlElement configuration, bool interactivity)
    {
        return CreateShape(element.GetAttribute(Strings.Get(3134)), iv, editable, configuration, element, interactivity);
    }
	}
}
