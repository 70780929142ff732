/*
 * Gets the shell icon for a file name or extension and returns it as a managed Icon, or null when
 * the shell gives no icon.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Ch.Ralrofen.DotNetLib
{
	public class FileServices
	{
		private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
		private const uint SHGFI_ICON = 0x100;
		private const uint SHGFI_USEFILEATTRIBUTES = 0x10;

		public Icon GetIcon(string filenameOrExtension)
		{
			SHFILEINFO shfi = new SHFILEINFO();

			// SHGFI_USEFILEATTRIBUTES makes the shell answer from the name and
			// FILE_ATTRIBUTE_NORMAL alone, so the file need not exist and a bare extension such as
			// ".txt" works.
			IntPtr handle = SHGetFileInfo(filenameOrExtension, FILE_ATTRIBUTE_NORMAL, ref shfi, (uint)Marshal.SizeOf(shfi), 
				SHGFI_ICON | SHGFI_USEFILEATTRIBUTES);

			if (handle == IntPtr.Zero)
				return null;

			// FromHandle does not own the shell's handle, so the returned Icon is a copy and the
			// handle is destroyed here.
			Icon icon = (Icon)System.Drawing.Icon.FromHandle(shfi.hIcon).Clone();
			DestroyIcon(shfi.hIcon);
			return icon;
		}

		#region SHGetFileInfo dll
		[DllImport("shell32.dll")]
		private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

		[DllImport("User32.dll")]
		private static extern bool DestroyIcon(IntPtr hIcon);
		#endregion

		#region Strukturen
		/// <summary>
		/// Field order and string sizes must match the native layout, because Marshal.SizeOf of
		/// this struct is passed as the buffer size.
		/// </summary>
		private struct SHFILEINFO 
		{
			public IntPtr hIcon;
			public IntPtr iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
			public string szTypeName;
		}

		#endregion
	}
}
