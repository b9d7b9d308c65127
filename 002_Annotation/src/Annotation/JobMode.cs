namespace Annotation
{
    /// <summary>
    /// The kind of job an annotation belongs to; it picks the pen colour (delivery green, damage red). The layered
    /// results set one of three jobs by template (LayeredAnnotationCache): the delivery's inspection, the collection
    /// and the final delivery; the screens test the same values under other names, and a damage entry made on the
    /// screen takes the job's mode, which its saved element name (Header, Item, Footer) gives back when read.
    /// </summary>
    public enum JobMode
    {
        Unknown,
        Inspection,
        Collection,
        FinalDelivery,
        Standard,
        FromXml,
        Delivery = Inspection,
        Header = Inspection,
        DeliveryClosing = Collection,
        Amend = Collection,
        Damage = Collection,
        Item = Collection,
        Staged = Collection,
        One = Collection,
        Closing = FinalDelivery,
        Footer = FinalDelivery,
    }
}
