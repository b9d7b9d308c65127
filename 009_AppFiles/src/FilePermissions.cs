/*
 * Holds Unix permission bits as decimal values and binds chmod from the C library to apply them.
 * For example, OwnerAll plus GroupRead plus OthersRead is 448 + 32 + 4 = 484, octal 744.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Files
{
	internal static class FilePermissions
	{
		public const int OwnerAll = 448;
		public const int OwnerRead = 256;
		public const int OwnerWrite = 128;
		public const int OwnerExecute = 64;
		public const int GroupAll = 56;
		public const int GroupRead = 32;
		public const int GroupWrite = 16;
		public const int GroupExecute = 8;
		public const int OthersAll = 7;
		public const int OthersRead = 4;
		public const int OthersWrite = 2;
		public const int OthersExecute = 1;

		/// <summary>
		/// Returns the native result: zero on success and -1 on failure.
		/// </summary>
		[DllImport("c", EntryPoint="chmod")]
		public static extern int chmod(String path, int mode);
	}

}
