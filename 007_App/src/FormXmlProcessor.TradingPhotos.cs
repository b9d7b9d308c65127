namespace App
{
    /// <summary>
    /// The trading-object photo that FormRowView, the only caller, asks a form to take: the zone
    /// the photos belong to and the photo chosen for the current entry ("nugget"). Nothing else in
    /// the tree holds this feature, so it is written from that caller's names: the choices are
    /// kept on the processor and filled into the working document as values of the same names.
    /// </summary>
    public partial class FormXmlProcessor : IPageProvider
    {
        /// <summary>
        /// The zone markers SetupCurrentNugget takes; a zone from the customization key is one
        /// the entry sets later through CurrentNuggetSetCustomZoneId.
        /// </summary>
        public class CustomZoneMarkers
        {
            public int CustomZoneFromCustomizationKey = -1;
        }

        public readonly CustomZoneMarkers eCustomZone = new CustomZoneMarkers();

        private int currentNuggetPhotoId = -1;
        private int currentNuggetZoneId = -1;

        public void SetTradingObjectPhotoZone(int zoneId)
        {
            SetChildValue("TradingObjectPhotoZone", zoneId.ToString());
        }

        public void SetupCurrentNugget(int photoId, int zoneId, bool customZone, FormXmlProcessor layout)
        {
            currentNuggetPhotoId = photoId;
            currentNuggetZoneId = customZone ? eCustomZone.CustomZoneFromCustomizationKey : zoneId;
        }

        public void CurrentNuggetSetCustomZoneId(int zoneId)
        {
            currentNuggetZoneId = zoneId;
        }

        public void FillCurrentTradingObjectPhoto()
        {
            SetChildValue("TradingObjectPhoto", currentNuggetPhotoId.ToString());
            SetChildValue("TradingObjectPhotoZone", currentNuggetZoneId.ToString());
        }
    }
}
