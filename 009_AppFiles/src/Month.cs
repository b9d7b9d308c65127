/*
 * Lists the months with zero-based values, from January as 0 to December as 11.
 */
namespace App.Files
{
	public enum Month {
		January = 0,
		February = 1,
		March = 2,
		April = 3,
		May = 4,
		June = 5,
		July = 6,
		August = 7,
		September = 8,
		October = 9,
		November = 10,
		December = 11
	}
}
