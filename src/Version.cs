using System;
using System.IO;

/// <summary>
/// The client's version: shown on the title and option pages, sent in every request header and
/// compared with the CDN's version.gvs entries.
/// </summary>
public static class Version
{
	const string kVersion = "1.0.28";

	public static string GetProtocolVersion()
	{
		return kVersion;
	}

	public static string GetCurViewVersion()
	{
		return kVersion;
	}

	// The time the game assembly was built, as yyMMddHHmm.
	public static string GetBuildTime()
	{
		return File.GetLastWriteTime(typeof(Version).Assembly.Location).ToString("yyMMddHHmm");
	}

	/// <summary>
	/// Compares this client with a dotted version, part by part as numbers (a missing part is 0):
	/// -1 when the client is older, 1 when it is the same, 0 when it is newer.
	/// </summary>
	public static int compareVersion(string version)
	{
		string[] mine = kVersion.Split('.');
		string[] other = version.Split('.');
		for (int i = 0; i < Math.Max(mine.Length, other.Length); ++i)
		{
			int a = i < mine.Length ? Convert.ToInt32(mine[i]) : 0;
			int b = i < other.Length ? Convert.ToInt32(other[i]) : 0;
			if (a != b)
				return a < b ? -1 : 0;
		}
		return 1;
	}
}
