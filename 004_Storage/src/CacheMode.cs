/*
 * Declares the cache modes; Default is zero, so an unset value reads as Default.
 */
namespace Storage
{
    public enum CacheMode { Default = 0, Shared, Exclusive }
}
