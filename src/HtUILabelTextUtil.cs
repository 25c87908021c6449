/*
 * Keeps the db_text_ui table and lists derived from it in static fields that are built on first
 * use. GetDbTextUiDoc parses the language-specific table file once. GetUiTextDataList turns each
 * row into a TextData holding its id and its text column with escaped newlines expanded, and fills
 * _idKoStrList with matching "id text" strings. GetText searches that list. ClearData drops the
 * table and the data list, so the next call rebuilds both from the file.
 */
using System.Collections.Generic;
using UnityEngine;

public class HtUILabelTextUtil
{
	public class TextData
	{
		public string _id = string.Empty;
		public string	_textDict = string.Empty;
	};

	/// <summary>
	/// Built together in the same loop, so entries match index for index.
	/// </summary>
	static List<TextData> _uiTextDataList = null;
	static List<string> _idKoStrList = null;

    static Table _dbTextUi = null;

	public static string GetText(string id)
	{
		string text = null;

		List<TextData> ui_text_data_list = GetUiTextDataList();

		foreach (TextData td in ui_text_data_list)
		{
			// Linear search: the first row with the id wins, and null means there is no match.
			if (td._id == id)
			{
				text = td._textDict;
				break;
			}
		}

		return text;
	}


	public static Table GetDbTextUiDoc()
	{
		if (_dbTextUi == null)
		{
			string filePath = string.Empty;
			filePath = TableData.GetLangaugeDbPath("db_text_ui");

            _dbTextUi = new Table();
            BinaryDBParser.BinaryKeyDBParser("db_text_ui", filePath, _dbTextUi);
		}

		return _dbTextUi;
	}

	public static void ClearData()
	{
        if (_dbTextUi != null)
        {
            _dbTextUi.Clear();
            _dbTextUi = null;
        }
            
		if (_uiTextDataList != null)
		{
			_uiTextDataList.Clear();
            _uiTextDataList = null;
		}
	}

    public static List<TextData> GetUiTextDataList()
    {
        if (_uiTextDataList == null)
        {
            _uiTextDataList = new List<TextData>();
            _idKoStrList = new List<string>();

            Table ui_text_doc = GetDbTextUiDoc();

            // Position of the text column, used to pick each row's value.
            int textIndex = ui_text_doc._colNames.IndexOf("text");

            foreach (KeyValuePair<string, List<string>> data in ui_text_doc._rows)
            {
                TextData textData = new TextData();
                textData._id = data.Key;

                string textDict = data.Value[textIndex];
                textDict = textDict.Replace(@"\n", "\n");

                textData._textDict = textDict;

                // For the id "title" with the text "Start", this gives "title Start".
                string allConcatenatedValue = textData._id + " " + textData._textDict;

                _uiTextDataList.Add(textData);
                _idKoStrList.Add(allConcatenatedValue);
            }
        }

        return _uiTextDataList;
	}

    public static List<string> GetIdKoStrList()
	{
        if (GetUiTextDataList() != null)
        {
            return _idKoStrList;
        }
        else
        {
            Debug.LogError("GetUiTextDataList() failed.");
            return null;
        }
	}
};
