using System.Globalization;

/// <summary>
/// The text language option: an index into OptionConfig.kLanguageTextCodeString.
/// </summary>
public class LanguageType
{
	public int _languageText = (int)OptionConfig.LanguageTextCodeStringIdx.ko;

	// The device's language as a culture name such as "en-us", or "None" when it has none.
	public static string GetLanguage()
	{
		string name = CultureInfo.CurrentUICulture.Name.ToLowerInvariant();
		return name == string.Empty ? "None" : name;
	}

	// Korean, Japanese and the two Chinese scripts map to their texts; any other language to English.
	public void SetLanguageType(string language)
	{
		string lang = language.ToLowerInvariant();
		OptionConfig.LanguageTextCodeStringIdx idx = OptionConfig.LanguageTextCodeStringIdx.en_us;
		if (lang.StartsWith("ko"))
			idx = OptionConfig.LanguageTextCodeStringIdx.ko;
		else if (lang.StartsWith("ja"))
			idx = OptionConfig.LanguageTextCodeStringIdx.ja_jp;
		else if (lang.StartsWith("zh"))
			idx = (lang.Contains("tw") || lang.Contains("hk") || lang.Contains("hant")) ? OptionConfig.LanguageTextCodeStringIdx.zh_tw : OptionConfig.LanguageTextCodeStringIdx.zh_cn;
		_languageText = (int)idx;
	}
}
