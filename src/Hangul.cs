/// <summary>
/// Hangul syllable helpers: the syllable block, and whether a syllable ends in a final consonant
/// (jongseong), which picks the particle form (을/를, 은/는, 이/가).
/// </summary>
public static class Hangul
{
	public const char _Hangul_Syllables_Begin = '\uAC00';
	public const char _Hangul_Syllables_End = '\uD7A3';

	// Nothing to prepare: syllables are decomposed arithmetically.
	public static void Init()
	{
	}

	// Each syllable is 가 + (initial*21 + medial)*28 + final, where final 0 means none.
	// A character outside the syllable block counts as having no final consonant.
	public static bool HasJongseong(char c)
	{
		return c >= _Hangul_Syllables_Begin && c <= _Hangul_Syllables_End && (c - _Hangul_Syllables_Begin) % 28 != 0;
	}
}
