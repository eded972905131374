using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// File, folder and value helpers.
	/// </summary>
	public static class DPPUtility
	{
		/// <summary>
		/// Number of attempts FileDeleteRetry makes.
		/// </summary>
		private const int FileDeleteRetryCount = 5;

		/// <summary>
		/// Wait in milliseconds between two attempts of FileDeleteRetry.
		/// </summary>
		private const int FileDeleteRetryInterval = 200;

		/// <summary>
		/// Extensions of the archive files that the shell shows as folders.
		/// </summary>
		private static readonly string[] ArchiveExtensions = { ".zip", ".cab", ".7z", ".rar", ".tar", ".gz", ".tgz" };

		[DllImport("kernel32.dll", EntryPoint = "GetShortPathNameW", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, int cchBuffer);

		/// <summary>
		/// Creates the folder and any missing parent; an existing folder is left as it is.
		/// </summary>
		public static void CreateDirectory(string path)
		{
			Directory.CreateDirectory(path);
		}

		public static bool DirectoryExists(string path)
		{
			return Directory.Exists(path);
		}

		public static bool FileExists(string path)
		{
			return File.Exists(path);
		}

		public static void FileCopy(string sourcePath, string destPath, bool overwrite)
		{
			File.Copy(sourcePath, destPath, overwrite);
		}

		/// <summary>
		/// Deletes the file; a missing file is not an error.
		/// </summary>
		public static void FileDelete(string path)
		{
			File.Delete(path);
		}

		/// <summary>
		/// Deletes a file that another process may still hold open: a failed attempt is repeated
		/// after a short wait, and the file is left in place when every attempt fails.
		/// </summary>
		public static void FileDeleteRetry(string path)
		{
			for (int i = 0; i < FileDeleteRetryCount; i++)
			{
				try
				{
					File.Delete(path);
					return;
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
				Thread.Sleep(FileDeleteRetryInterval);
			}
		}

		/// <summary>
		/// Folder that contains the path, or an empty string when the path has none (a root).
		/// </summary>
		public static string GetParentDirectoryPath(string path)
		{
			return Path.GetDirectoryName(path) ?? string.Empty;
		}

		/// <summary>
		/// The 8.3 short form of an existing path, for the engine's path arguments. Where the short
		/// form cannot be had (not Windows, 8.3 names turned off, a path that does not exist) the
		/// path is returned as given, which the engine accepts as well.
		/// </summary>
		public static string GetShortPath(string path)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return path;
			}
			int length = GetShortPathName(path, null, 0);
			if (length == 0)
			{
				return path;
			}
			StringBuilder shortPath = new StringBuilder(length);
			int result = GetShortPathName(path, shortPath, shortPath.Capacity);
			if (result == 0 || result > shortPath.Capacity)
			{
				return path;
			}
			return shortPath.ToString();
		}

		public static bool Is32BitProcess()
		{
			return IntPtr.Size == 4;
		}

		/// <summary>
		/// The code field of an HRESULT (its low 16 bits) as a signed value, as IShellFolder.CompareIDs
		/// reports its order: 0xFFFF gives -1, 1 gives 1.
		/// </summary>
		public static int HResultCode(int hresult)
		{
			return (short)(hresult & 0xFFFF);
		}

		/// <summary>
		/// True when the path names an archive file that the shell shows as a folder.
		/// </summary>
		public static bool IsArchivePath(string path)
		{
			string extension = Path.GetExtension(path);
			foreach (string archiveExtension in ArchiveExtensions)
			{
				if (string.Equals(extension, archiveExtension, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Limits the value to the range from min to max.
		/// </summary>
		public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
		{
			if (value.CompareTo(min) < 0)
			{
				return min;
			}
			if (value.CompareTo(max) > 0)
			{
				return max;
			}
			return value;
		}

		/// <summary>
		/// Returns the items of the list in the given order: for each key, the first remaining item
		/// that matches it. Keys that match no item are skipped, and items that no key matches
		/// follow at the end in their former order, so no item is lost.
		/// </summary>
		public static List<T> UpdateListOrder<T, TKey>(List<T> list, IEnumerable<TKey> order, Func<T, TKey, bool> match)
		{
			bool[] used = new bool[list.Count];
			List<T> result = new List<T>(list.Count);
			int first = 0;
			foreach (TKey key in order)
			{
				while (first < list.Count && used[first])
				{
					first++;
				}
				for (int i = first; i < list.Count; i++)
				{
					if (!used[i] && match(list[i], key))
					{
						used[i] = true;
						result.Add(list[i]);
						break;
					}
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				if (!used[i])
				{
					result.Add(list[i]);
				}
			}
			return result;
		}
	}
}
