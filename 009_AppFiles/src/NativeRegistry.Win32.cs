using System;
using System.Runtime.InteropServices;

namespace App.Files
{
	public partial class NativeRegistry
	{
		[DllImport("coredll.dll")]
		private static extern Int32 RegOpenKeyEx(UIntPtr rootKey, string subKey, uint options, RegistryRights rights, ref UIntPtr key);

		[DllImport("coredll.dll")]
		private static extern Int32 RegCloseKey(UIntPtr key);

		[DllImport("coredll.dll")]
		private static extern Int32 RegQueryValueEx(UIntPtr key, string valueName, IntPtr reserved, ref RegistryValueKind kind, byte[] data, ref uint dataLength);

		[DllImport("coredll.dll")]
		private static extern Int32 RegSetValueEx(UIntPtr key, string valueName, uint reserved, RegistryValueKind kind, byte[] data, uint dataLength);

		[DllImport("coredll.dll")]
		private static extern Int32 RegCreateKeyEx(UIntPtr rootKey, string subKey, uint reserved, string className, uint options, RegistryRights rights, IntPtr security, ref UIntPtr key, ref uint disposition);

		[DllImport("coredll.dll")]
		private static extern Int32 RegDeleteKey(UIntPtr rootKey, string subKey);

		[DllImport("coredll.dll")]
		private static extern Int32 RegDeleteValue(UIntPtr key, string valueName);
	}
}
