/*
 * Maps a three-digit code string to a two-letter country code through a fixed switch; for example,
 * "450" gives "KR". Any code not listed, including null, gives an empty string.
 */
using System.Collections.Generic;

public class SearchMCC
{
	private static Dictionary<string, int> _mccMap;

	public static string GetMccString(string code)
	{
		switch (code)
		{
		case "204":
			return "NL";
		case "222":
			return "IT";
		case "240":
			return "SE";
		case "286":
			return "TR";
		case "302":
			return "CA";
		case "310":
			return "US";
		case "404":
			return "IN";
		case "419":
			return "KW";
		case "420":
			return "SA";
		case "424":
			return "AE";
		case "440":
			return "JP";
		case "450":
			return "KR";
		case "454":
			return "HK";
		case "455":
			return "MO";
		case "460":
			return "CN";
		case "466":
			return "TW";
		case "505":
			return "AU";
		case "515":
			return "PH";
		case "525":
			return "SG";
		case "530":
			return "NZ";
		default:
			return string.Empty;
		}
	}
}
