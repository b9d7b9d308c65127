namespace Annotation
{
    /// <summary>The kind of job an annotation belongs to; it picks the pen colour (delivery green, damage red).</summary>
    public enum JobMode
    {
        Unknown,
        Standard,
        Delivery,
        Damage,
        FromXml,
        Inspection,
        DeliveryClosing,
        Closing,
        One,
        Staged,
        Amend,
        Header,
        Footer,
        Item,
        Collection,
        FinalDelivery,
    }
}
