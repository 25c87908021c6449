// Stand-in for UnityEngine.Caching: downloads of LoadFromCacheOrDownload kept in Cache/ under the persistent data folder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready => true;
		/// <summary>
		/// Not enforced: nothing here evicts cached files over this limit, as Unity does.
		/// </summary>
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		public static bool IsVersionCached(string url, int version) => File.Exists(FileFor(url, version));
		public static bool MarkAsUsed(string url, int version)
		{
			string file = FileFor(url, version);
			if (!File.Exists(file)) return false;
			File.SetLastWriteTimeUtc(file, DateTime.UtcNow);
			return true;
		}
		internal static string FileFor(string url, int version) =>
			Path.Combine(Application.persistentDataPath, "Cache", Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + "_" + version);
	}
}
