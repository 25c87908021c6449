/// <summary>
/// Unicode blocks accepted in user names: CJK ideographs, CJK extension A, Hiragana and Katakana.
/// </summary>
public static class GlobalLanguageUnicode
{
	public const char _ChinaJapanKorea_Unicode_Begin = '\u4E00';
	public const char _ChinaJapanKorea_Unicode_End = '\u9FFF';
	public const char _ChinaJapanKorea_Unicode_UpA_Begin = '\u3400';
	public const char _ChinaJapanKorea_Unicode_UpA_End = '\u4DBF';
	public const char _Japan_Unicode_Hira_Begin = '\u3040';
	public const char _Japan_Unicode_Hira_End = '\u309F';
	public const char _Japan_Unicode_Kata_Begin = '\u30A0';
	public const char _Japan_Unicode_Kata_End = '\u30FF';
}
