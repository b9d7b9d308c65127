using System.Resources;

namespace Annotation
{
    /// <summary>
    /// The part's resx texts (AUIMDResources.resx, in the form the resx designer generates). The texts are not in
    /// the source: the .resx holds none, so each reads as null.
    /// </summary>
    internal class AUIMDResources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Annotation.AUIMDResources", typeof(AUIMDResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string Distance_Circle
        {
            get { return ResourceManager.GetString("Distance_Circle"); }
        }

        internal static string Distance_PolygonPoints
        {
            get { return ResourceManager.GetString("Distance_PolygonPoints"); }
        }

        internal static string addCircleCenterPoint
        {
            get { return ResourceManager.GetString("addCircleCenterPoint"); }
        }

        internal static string AddCornerPoint
        {
            get { return ResourceManager.GetString("AddCornerPoint"); }
        }
    }
}
