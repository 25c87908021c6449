/*
 * Shows buff text for 0, 1 or 2 units, taken from the db_text_ui table, in the Label_Content
 * label. Any other count triggers an assert and leaves the text empty.
 */
using UnityEngine;

public class UnitBenefit {
	
	private GameObject _go = null;
	
	public void Init(GameObject go) {
		_go = go;
		_go.SetActive(true);
	}
	
	public void Uninit() {
		_go = null;
	}
	
	/// <summary>
	/// With the default count of 0, the no-buff text is shown.
	/// </summary>
	public void View(int unitCount = 0) {
		UILabel lbl_content = _go.transform.Find("Label_Content").GetComponent<UILabel>();
		
		string str = string.Empty;
		
		if (unitCount == 0) {
			str = TableData.GetStr ("db_text_ui", "text_no_buff", "text");
		}
		else if (unitCount == 1) {
			str = TableData.GetStr ("db_text_ui", "text_buff_1", "text");
		}
		else if (unitCount == 2) {
			str = TableData.GetStr ("db_text_ui", "text_buff_2", "text");
		}
		else {
			Util.Assert (false, string.Empty);
		}
		
		lbl_content.text = str;
	}
}
