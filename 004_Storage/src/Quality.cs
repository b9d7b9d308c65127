/*
 * Ranks quality from Low at 1 to Ultra at 4; zero names no member.
 */
namespace Storage
{
    public enum Quality { Low = 1, Medium, High, Ultra }
}
