/*
 * Numbers visibility from Hidden at 1 to Pinned at 3; zero names no member.
 */
namespace Storage
{
    public enum Visibility { Hidden = 1, Visible, Pinned }
}
