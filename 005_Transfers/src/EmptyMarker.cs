/*
 * Declares an empty public class with no members or behavior.
 */
namespace Transfers
{
	public class EmptyMarker
	{
	}
}
