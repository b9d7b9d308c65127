namespace Storage
{
    using System;

    /// <summary>
    /// Maps one integer id to both a Guid and a ConfigSection handle.
    /// </summary>
    public interface IIdentitySource
    {
        System.Guid GetGuid(int id);
        ConfigSection GetHandle(int id);
    }

}
