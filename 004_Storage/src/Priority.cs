/*
 * Ranks priority from Low at 1 to High at 3; zero names no member.
 */
namespace Storage
{
    public enum Priority { Low = 1, Normal, High }
}
