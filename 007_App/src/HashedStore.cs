using System;
using System.Security.Cryptography;
using System.Text;
using nornedex.General.Forms;

namespace App
{
	/// <summary>
	/// Checks a user name and password offline against what the app kept when it last signed that
	/// user in (ConfiguredApplication.SignIn stores the password's hash under PasswordHashKey and the
	/// name): the account with that name, when the SHA-256 of the password given equals the stored
	/// one. Written from LoginActivity, its caller; the setting's name and the hash are this file's
	/// own, and SignIn is their writer.
	/// </summary>
	public static class HashedStore
	{
		public const string PasswordHashKey = "PasswordHash.";

		/// <summary>
		/// The matching account's id, or -1 when no stored account has these credentials.
		/// </summary>
		public static int SaveHashed(ConfiguredApplication app, string userName, string password)
		{
			if (string.IsNullOrEmpty(userName) || password == null
				|| !string.Equals(app.Store.GetValue(PasswordHashKey + userName), Hash(password), StringComparison.OrdinalIgnoreCase))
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

		/// <summary>
		/// What SignIn stores for a password and SaveHashed compares: its SHA-256, in hex.
		/// </summary>
		internal static string Hash(string password)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
		}
	}
}
