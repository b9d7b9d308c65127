/*
 * Wraps the Win32 registry API in static helpers that create and delete keys and read, write or
 * delete string and DWORD values. Every helper works under HKEY_CURRENT_USER except one
 * GetStringValue overload, which takes its root key as an argument. Each value helper opens the
 * subkey with only the access right it needs and does one operation on that handle. It then closes
 * the handle in a finally block whenever one was obtained, so early returns leave nothing open.
 * Every method returns the Win32 status code as it is, with zero meaning success, and ref outputs
 * are assigned only on success.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
namespace App.Files
{
	public partial class NativeRegistry
	{
		/// <summary>
		/// Flag values for the access mask passed to RegOpenKeyEx and RegCreateKeyEx.
		/// </summary>
		public enum RegistryRights : uint
		{
			/// <summary>
			/// Each bit is the standard Win32 KEY_* access right of the same meaning, e.g.
			/// QueryValue is KEY_QUERY_VALUE (0x01); rights combine with |.
			/// </summary>
			None				= 0x00,
			QueryValue = 0x01,
			SetValue				= 0x02,
			CreateSubKey				= 0x04,
			EnumerateSubKeys				= 0x08,
			Notify				= 0x10,
			CreateLink			= 0x20
		}


		/// <summary>
		/// Win32 registry data type codes: 1 is REG_SZ (a UTF-16 string) and 4 is REG_DWORD (a
		/// 32-bit number); None serves as the starting value before a query fills it in.
		/// </summary>
		public enum RegistryValueKind : uint
		{
			None				= 0,
			String			= 1,
			DWord				= 4,
		}



		public const int ErrorSuccess				= 0;

		/// <summary>
		/// Predefined Win32 root handles, HKEY_CLASSES_ROOT through HKEY_USERS; they are only
		/// passed as parent handles and this class never closes them.
		/// </summary>
		public static UIntPtr HKeyClassesRoot			= new System.UIntPtr(0x80000000u);
		public static UIntPtr HKeyCurrentUser		= new System.UIntPtr(0x80000001u);
		public static UIntPtr HKeyLocalMachine			= new System.UIntPtr(0x80000002u);
		public static UIntPtr HKeyUsers		= new System.UIntPtr(0x80000003u);

		/// <summary>
		/// Creates the subkey under HKEY_CURRENT_USER, or opens it if it already exists, and closes
		/// the returned handle at once, so the caller gets only the status code.
		/// </summary>
		public static  Int32 CreateKey(String subKey)
		{
			UIntPtr profile		= UIntPtr.Zero;
			UInt32  error		= 0;

			try		{ return RegCreateKeyEx(HKeyCurrentUser,subKey,0u,null,0u,RegistryRights.None,IntPtr.Zero,ref profile,ref error); }
			finally { if ( UIntPtr.Zero != profile ) { var rtn = RegCloseKey(profile); } }
		}

		/// <summary>
		/// Deletes by path from the root handle; no key handle is opened, so there is nothing to
		/// close.
		/// </summary>
		public static  Int32 DeleteKey(String subKey)
		{
			return RegDeleteKey(	HKeyCurrentUser,
														subKey
														);
		}


		public static  Int32 SetStringValue(String subKey,String valueName,String value)
		{
			UIntPtr profile		= UIntPtr.Zero;
			try
			{
				Int32 ret_val;
				ret_val = RegOpenKeyEx(	HKeyCurrentUser,
																subKey,
																0,
																RegistryRights.SetValue,
																ref profile
															);

				// A failed open returns its status unchanged; the finally block closes the handle
				// only if one was set.
				if ( 0 != ret_val )
				{
					return ret_val;
				}

				// Encoding.Unicode yields UTF-16LE with no terminating null, two bytes per char:
				// "abc" becomes 6 bytes, and that byte count is passed as the data size.
				Byte[] valueBytes = System.Text.Encoding.Unicode.GetBytes(value);
				return RegSetValueEx(	profile,
																valueName,
																0,
																RegistryValueKind.String,
																valueBytes,
																(UInt32)valueBytes.Length
															);
			}
			finally
			{
				if ( UIntPtr.Zero != profile )
				{
					RegCloseKey( profile );
				}
			}
		}

		public static  Int32 SetDwordValue(	String subKey,
															String valueName,
															UInt32 value
														)
		{
			UIntPtr profile		= UIntPtr.Zero;
			try
			{
				Int32 ret_val	= RegOpenKeyEx(	HKeyCurrentUser,
																	subKey,
																	0,
																	RegistryRights.SetValue,
																	ref profile
																);

				if ( 0 != ret_val )
				{
					return ret_val;
				}

				// BitConverter uses machine byte order, so on little-endian hardware 1 becomes 01
				// 00 00 00, the layout REG_DWORD uses.
				Byte[] valueBytes = System.BitConverter.GetBytes(value);
				return RegSetValueEx(	profile,
																valueName,
																0,
																RegistryValueKind.DWord,
																valueBytes,
																(UInt32)valueBytes.Length
															);
			}
			finally
			{
				if ( UIntPtr.Zero != profile )
				{
					var rtn = RegCloseKey( profile );
				}
			}
		}


		/// <summary>
		/// Reads with two queries: the first passes a null buffer so only the size comes back in
		/// dataLength, and the second fills a buffer of exactly that size.
		/// </summary>
		public static  Int32 GetStringValue(UIntPtr rootKey,string subKey,string valueName,ref string value)
		{
			UIntPtr profile		= UIntPtr.Zero;
			try
			{
				Int32 ret_val	= RegOpenKeyEx(	rootKey,
																	subKey,
																	0,
																	RegistryRights.QueryValue,
																	ref profile
																);

				if ( 0 != ret_val )
				{
					return ret_val;
				}

				Byte[]	data = null;
				UInt32	dataLength	= 0;
				RegistryValueKind kind = RegistryValueKind.None;
				ret_val = RegQueryValueEx(	profile,
																valueName,
																IntPtr.Zero,
																ref kind,
																null,
																ref dataLength
															);

				if ( 0 != ret_val )
				{
					return ret_val;
				}

				// Reset so kind holds only what the second query reports.
				kind = RegistryValueKind.None;
				data			= new Byte[dataLength];

				ret_val = RegQueryValueEx(	profile,
																valueName,
																IntPtr.Zero,
																ref kind,
																data,
																ref dataLength
															);

				if ( 0 != ret_val )
				{
					return ret_val;
				}

				// The whole buffer is decoded, so a value stored with a terminator comes back with
				// a trailing '\0' character.
				value = System.Text.Encoding.Unicode.GetString(data,0,data.Length);
				return 0;
			}
			finally
			{
				if ( UIntPtr.Zero != profile )
				{
					RegCloseKey( profile );
				}
			}
		}

		/// <summary>
		/// Same read as the overload above with the root fixed to HKEY_CURRENT_USER.
		/// </summary>
		public static  Int32 GetStringValue(String subKey,String valueName,ref String value)
		{
			return GetStringValue(	HKeyCurrentUser,
														subKey,
														valueName,
														ref value
													);
		}

	 	public static  Int32 GetDwordValue(String subKey,String valueName,ref UInt32 value)
		{
			UIntPtr profile		= UIntPtr.Zero;
			try
			{
				Int32 ret_val	= RegOpenKeyEx(	HKeyCurrentUser,
																	subKey,
																	0,
																	RegistryRights.QueryValue,
																	ref profile
																);

				if ( 0 != ret_val )
				{
					return ret_val;
				}

				Byte[]	data = null;
				UInt32	dataLength	= 0;
				RegistryValueKind kind = RegistryValueKind.None;
				ret_val = RegQueryValueEx(	profile,
																valueName,
																IntPtr.Zero,
																ref kind,
																null,
																ref dataLength
															);


				// The read buffer is fixed at 4 bytes, the size of a UInt32, and dataLength is
				// reset to match, so the value is read as a DWORD.
				data	= new Byte[Marshal.SizeOf(typeof(UInt32))];
				dataLength	= (UInt32)data.Length;
				kind = RegistryValueKind.None;
				ret_val = RegQueryValueEx(	profile,
																valueName,
																IntPtr.Zero,
																ref kind,
																data,
																ref dataLength
															);

				if ( 0 != ret_val ) return ret_val;

				// Converts back with the same machine byte order that SetDwordValue used to write.
				value = BitConverter.ToUInt32(data,0);
				return 0;
			}
			finally
			{
				if ( UIntPtr.Zero != profile )
				{
					RegCloseKey( profile );
				}
			}
		}

		/// <summary>
		/// Deleting a value needs write access, so the key is opened with SetValue rather than
		/// QueryValue.
		/// </summary>
		public static  Int32 DeleteValue(String subKey,String valueName)
		{
			UIntPtr profile		= UIntPtr.Zero;
			try
			{
				Int32 ret_val	= RegOpenKeyEx(	HKeyCurrentUser,
																	subKey,
																	0,
																	RegistryRights.SetValue,
																	ref profile
																);

				if ( 0 != ret_val )
				{
					return ret_val;
				}

				return RegDeleteValue( profile, valueName );
			}
			finally
			{
				if ( UIntPtr.Zero != profile )
				{
					RegCloseKey( profile );
				}
			}
		}
	}
}
