/*
 * Declares three nugget states; None is zero and thus the default.
 */
namespace Storage
{
    public enum NuggetFlags { None = 0, Partial = 1, Complete = 2 }
}
