namespace nornedex.General.Forms
{
	/// <summary>
	/// The notification options StartWithLogin may be given and GetNotificationIcon hands back;
	/// the launcher passes none, and nothing reads any member of them.
	/// </summary>
	public class LoginOptions
	{
	}
}
