using System;
using System.Security.Cryptography;
using System.Text;
using nornedex.General.Forms;

namespace App
{
	/// <summary>
	/// Checks a user name and password against the accounts the store holds: the account with
	/// that name whose password hash setting equals the SHA-256 of the password given. Written
	/// from LoginActivity, its caller; the setting's name and the hash are this file's own.
	/// </summary>
	public static class HashedStore
	{
		public const string PasswordHashKey = "PasswordHash";

		/// <summary>
		/// The matching account's id, or -1 when no stored account has these credentials.
		/// </summary>
		public static int SaveHashed(ConfiguredApplication app, string userName, string password)
		{
			if (string.IsNullOrEmpty(userName) || password == null)
			{
				return -1;
			}
			string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
			int last = app.Store.GetMaxId();
			for (int id = app.Store.GetMinId(); id > 0 && id <= last; id++)
			{
				if (app.Store.GetAccountName(id) == userName
					&& string.Equals(app.Store.GetSetting(id, PasswordHashKey), hash, StringComparison.OrdinalIgnoreCase))
				{
					return id;
				}
			}
			return -1;
		}
	}
}
