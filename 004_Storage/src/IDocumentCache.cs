namespace Storage
{
    using System;

    /// <summary>
    /// Maps one integer id to both a Guid and an ItemRecord2 handle.
    /// </summary>
    public interface IDocumentCache
    {
        System.Guid GetPageGuid(int id);
        ItemRecord2 FindRecordById(int id);
    }

}
