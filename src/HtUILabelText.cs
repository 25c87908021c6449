/*
 * Fills the UILabel on the same object with text looked up by _uiTextId, on Awake and whenever
 * SetUILabel is called. The text comes from db_text_ui through TableData when that table exists,
 * and otherwise from the HtUILabelTextUtil cache. The id "Empty" instead marks the label by
 * appending a fixed suffix once.
 */
using UnityEngine;

public class HtUILabelText : MonoBehaviour
{
    public string _uiTextId = string.Empty;
	bool _isEmpty;

	void Awake()
	{
		SetUILabel();
    }

	public string GetUiLabel()
	{
		UILabel cmpt = GetComponent<UILabel>();
		if (cmpt != null)
		{
			return cmpt.text;
		}

		return string.Empty;
	}

	public void SetUILabel(string newUiTextId = null)
	{
		// "Empty" is not stored in _uiTextId. _isEmpty stops the suffix from being appended twice,
		// and any other call clears the flag.
		if (newUiTextId == "Empty")
		{
			if (_isEmpty == true)
			{
				// doesn't need change
				return;
			}
			_isEmpty = true;

			UILabel uiLabelCmpt = GetComponent<UILabel>();
			if (uiLabelCmpt != null)
			{
				const string suffix = "(Not HtText DB)";
				if (uiLabelCmpt.text.EndsWith(suffix) == false)
				{
					uiLabelCmpt.text += suffix;
					uiLabelCmpt.MarkAsChanged();
				}
			}

			return;
		}
		_isEmpty = false;

		// Null keeps the previous id, so Awake's call uses the id set on the component.
		if (newUiTextId != null)
		{
			_uiTextId = newUiTextId;
		}

		if (_uiTextId != null && _uiTextId.Length > 0)
		{
			if (TableData.IsExist("db_text_ui") == true)
			{
				UILabel uiLabelCmpt = GetComponent<UILabel>();
				if (uiLabelCmpt != null)
				{
					uiLabelCmpt.text = TableData.GetStr("db_text_ui", _uiTextId, string.Empty );

					// Turns the two characters backslash and n from the table into real line
					// breaks.
					uiLabelCmpt.text = uiLabelCmpt.text.Replace(@"\n", "\n");

					//폰트 사이즈 설정.
					if (uiLabelCmpt.text.StartsWith("(fs_"))
					{
						string tempStr = uiLabelCmpt.text.Substring("(fs_".Length);
						string[] splitTemp = tempStr.Split(new char[] { ')' }, 2);
						if (splitTemp.Length > 1)
						{
							int fontSize = System.Convert.ToInt32(splitTemp[0]);
							uiLabelCmpt.fontSize = fontSize;
							uiLabelCmpt.text = splitTemp[1];
						}
					}

					uiLabelCmpt.MarkAsChanged();
				}
				else
				{
					Debug.LogError("HtUILabelText.Start - UILabel is null.");
				}
			}
			else
			{
				string text = HtUILabelTextUtil.GetText(_uiTextId);
				if (text != null)
				{
					UILabel uiLabelCmpt = GetComponent<UILabel>();
					if (uiLabelCmpt != null)
					{
						uiLabelCmpt.text = text;
						uiLabelCmpt.MarkAsChanged();
					}
					else
					{
						Debug.LogError("HtUILabelText.Start - UILabel is null.");
					}
				}
				else
				{
					Debug.LogError(string.Format("HtUILabelText.Start - HtUILabelTextUtil.GetText Failed. uiTextId({0})", _uiTextId));
				}
			}
		}
	}
}
