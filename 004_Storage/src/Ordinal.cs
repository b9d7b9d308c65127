/*
 * Numbers First through Tenth from 1, so a default zero matches no member.
 */
namespace Storage
{
    public enum Ordinal { First = 1, Second, Third, Fourth, Fifth, Sixth, Seventh, Eighth, Ninth, Tenth }
}
