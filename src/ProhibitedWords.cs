using System;

/// <summary>
/// Words a user name may not contain: names that pose as the game's staff.
/// </summary>
public static class ProhibitedWords
{
	static readonly string[] kWords = { "admin", "gamemaster", "운영자", "관리자", "운영팀", "管理员", "運営" };

	// Case is ignored.
	public static bool IsContainsProhibitedWords(string text)
	{
		foreach (string word in kWords)
		{
			if (text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
				return true;
		}
		return false;
	}
}
