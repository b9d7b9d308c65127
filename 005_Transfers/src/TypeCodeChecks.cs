/*
 * Reports whether a ColumnKind is Created, Updated, Deleted, Loaded or Exited; every other kind
 * gives false.
 */
namespace Transfers
{
	public class TypeCodeChecks
	{
		public static bool IsTextLikeType(ColumnKind kind)
		{
			if(kind == ColumnKind.Created
				 || kind == ColumnKind.Updated
				 || kind == ColumnKind.Deleted
				 || kind == ColumnKind.Loaded
				 || kind == ColumnKind.Exited)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
