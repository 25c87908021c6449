/*
 * Sets the UILabel's text from the db_old_text table for GameData._localCode and expands the
 * ${...} tokens in it.
 */
using UnityEngine;

public class Pj1Text : MonoBehaviour
{
	public string _textId = string.Empty;

	void Awake()
	{
		Util.Assert(false);

		string text = TableData.GetStr("db_old_text", _textId, GameData._localCode);
		string finalText = FinalizeText(text);
		GetComponent<UILabel>().text = finalText;
	}

	void Start()
	{
		Util.Assert(false);
	}

	void Update()
	{
	}

	string FinalizeText(string srcText)
	{
		// Replaces tokens until none remain: ${/n} becomes a newline, and ${key} becomes that
		// key's text from the same table, which can contain tokens of its own. For "A${/n}B", the
		// token spans indices 1 to 5 and its content is "/n", giving "A", a newline, then "B".
		string finalText = srcText;

		while(true)
		{
			int startPivot = finalText.IndexOf("${");
			if (startPivot == -1)
			{
				break;
			}

			int endPivot = finalText.IndexOf("}", startPivot + 3);	// 2 for "${" & 1 for '}'
			Util.Assert(endPivot > 0);

			string allConcatenatedText = finalText.Substring(startPivot, (endPivot - startPivot + 1));

			int contentStart = startPivot + 2;	// 2 for '${'
			int contentEnd = endPivot - 1;		// 1 for "}"
			int contentLen = (contentEnd - contentStart + 1);
			string value = finalText.Substring(contentStart, contentLen);

			string finalValue = string.Empty;
			if (value.StartsWith("/") == true)
			{
				if (value == "/n")
				{
					finalValue = "\n";
				}
				else
				{
					Util.Assert(false);
				}
			}
			else
			{
				finalValue = TableData.GetStr("db_old_text", value, GameData._localCode);
			}

			// Replace swaps every copy of the same token at once.
			finalText = finalText.Replace(allConcatenatedText, finalValue);
		}

		return finalText;
	}
}
