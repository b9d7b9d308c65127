using System;
using nornedex.General.Forms;

namespace App
{
	/// <summary>
	/// Checks a user name and password offline against the user the app last accepted, which it
	/// keeps in the store (ConfiguredApplication.SaveUserInfo, read back by CurrentUser): the
	/// account with that name, when the name and password given are the ones kept. Written from
	/// LoginActivity, its caller.
	/// </summary>
	public static class HashedStore
	{
		/// <summary>
		/// The matching account's id, or -1 when no stored account has these credentials.
		/// </summary>
		public static int SaveHashed(ConfiguredApplication app, string userName, string password)
		{
			UserInfo user = app.CurrentUser;
			if (string.IsNullOrEmpty(userName) || user == null || user.Username != userName || user.ClearTextPassword != password)
			{
				return -1;
			}
			int last = app.Store.GetMaxId();
			for (int id = app.Store.GetMinId(); id > 0 && id <= last; id++)
			{
				if (app.Store.GetAccountName(id) == userName)
				{
					return id;
				}
			}
			return -1;
		}
	}
}
