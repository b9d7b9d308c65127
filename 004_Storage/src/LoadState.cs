/*
 * Lists load states; Unloaded is zero, so a default value means Unloaded.
 */
namespace Storage
{
    public enum LoadState { Unloaded = 0, Loading, Loaded, Failed }
}
