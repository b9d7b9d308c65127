namespace Storage
{
    using System;

    /// <summary>
    /// Maps one integer id to both a Guid and a ItemRecord2 handle.
    /// </summary>
    public interface IDocumentCache
    {
        System.Guid GetGuid(int id);
        ItemRecord2 GetHandle(int id);
    }

}
