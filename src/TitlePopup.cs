/*
 * Shows a localized message box on the intro screen and passes its button clicks to a callback
 * supplied by the caller. Awake builds the box once from a prefab and routes both of its buttons
 * to OnClick. Each Active call fills in the text, picks the button caption by language code and
 * replaces the callback. Deactive hides the box and drops the callback. Language codes other than
 * the four listed fall back to English.
 */
using UnityEngine;

public class TitlePopup : MonoBehaviour
{
	/// <summary>
	/// Receives the button GameObject that was clicked, so a single callback can tell the close
	/// button from the confirm button.
	/// </summary>
	public delegate void FeedBackFunc(GameObject uiObj);
	public static class Select { public const int Ok = 2, YesOrNo = 3; }	// rows of the tables below: the download error, the download prompt

	private const string kKoreaBtn = "확인";
	private const string kChinaCnBtn = "确定";
	private const string kChinaTwBtn = "確定";
	/// <summary>
	/// All five message tables use the same row order and have four rows each, so Active(int, ...)
	/// accepts only indices 0 to 3.
	/// </summary>
	private readonly string[] kKoreaTable = new string[]
	{
		"아직 지원하지 않는 국가입니다.",
		"게임의 버전이 낮아 업데이트를 진행합니다.",
		"네트워크가 불안정하여 다운로드를 받을 수 없습니다.",
		"데이터 업데이트를 시작합니다\n설치전에 WIFI 연결을 권장합니다."
	};
	private readonly string[] kChinaCnTable = new string[]
	{
		"暂不支持此国家。",
		"游戏版本过低，请更新游戏后再次尝试。",
		"因网络不稳定导致无法下载。",
		"将自动下载其他数据。\n推荐在 WIFI 环境下进行安装。"
	};
	private readonly string[] kChinaTwTable = new string[]
	{
		"暫不支援此國家。",
		"遊戲版本過舊，請更新遊戲後再次嘗試。",
		"因網路不穩導致無法下載。",
		"會自動下載追加的數據資料。\n安裝前,建議先連結 WIFI 。"
	};
	private const string kJapanBtn = "了解";
	private readonly string[] kJapanTable = new string[]
	{
		"この国はまだサービスしていません",
		"新しいバージョンがあるためアップデートを行います",
		"ネットワークへの接続が不安定のためダウンロードができません",
		"追加データが自動でダウンロードされます。\nインストールを行う前に、Wi-Fiをオンにすることをお勧めします。"
	};
	private const string kEnglishBtn = "OK";
	private readonly string[] kEnglishTable = new string[]
	{
		"Not supported in this country yet.",
		"Game version does not match. Update will run now.",
		"Cannot download due to unstable network connection.",
		"Data will be downloaded automatically.\nConnect to Wi-Fi before installation."
	};

	private GameObject _popupPage;
	public FeedBackFunc _feedBackFunc;

	private void Awake()
	{
		// The page root is found by an absolute hierarchy path, so an Intro object with this child
		// chain must already exist when the component is added.
		_popupPage = Util.AddChild(GameObject.Find("/" + "Intro" + "/UI Root (2D)/Pages"), ResourcesBundle.Load("Lobby/Ui_TitleMsgBox_Basic") as GameObject, false);
		NGUITools.SetLayer(_popupPage, 27);

		// Both the close button and the confirm button send OnClick to this object, passing
		// themselves as the argument.
		UIButtonMessage btn = _popupPage.transform.FindChild("Bn_MsgBox_Close").GetComponent<UIButtonMessage>();
		btn.target = base.gameObject;
		btn.functionName = "OnClick";
		
		btn = _popupPage.transform.FindChild("Bn_MsgBox_01").GetComponent<UIButtonMessage>();
		btn.target = base.gameObject;
		btn.functionName = "OnClick";

		// The box starts hidden and shows nothing until Active is called.
		_popupPage.SetActive(false);
	}

	public void OnClick(GameObject uiObj)
	{
		// After Deactive the callback is null, so clicks are ignored.
		if (_feedBackFunc != null)
		{
			_feedBackFunc(uiObj);
		}
	}

	/// <summary>
	/// Table form: popupIndex selects the row, so Select.Ok with ko gives the third Korean row. The
	/// sub-message label is hidden because each table row holds only one text.
	/// </summary>
	public void Active(int popupIndex, string languageCode, FeedBackFunc func)
	{
		_popupPage.SetActive(true);

		_feedBackFunc = func;
		string panelText = string.Empty;
		string btnText = string.Empty;
		switch (languageCode)
		{
		case "zh-cn":
			panelText = kChinaCnTable[popupIndex];
			btnText = kChinaCnBtn;
			break;
		case "zh-tw":
			panelText = kChinaTwTable[popupIndex];
			btnText = kChinaTwBtn;
			break;
		case "ja-jp":
			panelText = kJapanTable[popupIndex];
			btnText = kJapanBtn;
			break;
		case "ko":
			panelText = kKoreaTable[popupIndex];
			btnText = kKoreaBtn;
			break;
		default:
			panelText = kEnglishTable[popupIndex];
			btnText = kEnglishBtn;
			break;
		}

		Transform pageTransform = _popupPage.transform;

		pageTransform.FindChild("Label_Msg").GetComponent<UILabel>().text = panelText;
		pageTransform.FindChild("Label_SubMsg").gameObject.SetActive(false);
		pageTransform.FindChild("Bn_MsgBox_01/Label").GetComponent<UILabel>().text = btnText;
	}

	/// <summary>
	/// Free-text form: the caller supplies both texts and only the button caption is localized. The
	/// sub-message label is switched back on here because the table form hides it.
	/// </summary>
	public void Active(string mainText, string subText, string languageCode, FeedBackFunc func)
	{
		_popupPage.SetActive(true);

		_feedBackFunc = func;
		string btnText = string.Empty;
		switch (languageCode)
		{
		case "zh-cn":
			btnText = kChinaCnBtn;
			break;
		case "zh-tw":
			btnText = kChinaTwBtn;
			break;
		case "ja-jp":
			btnText = kJapanBtn;
			break;
		case "ko":
			btnText = kKoreaBtn;
			break;
		default:
			btnText = kEnglishBtn;
			break;
		}

		Transform pageTransform = _popupPage.transform;

		pageTransform.FindChild("Label_Msg").GetComponent<UILabel>().text = mainText;
		pageTransform.FindChild("Label_SubMsg").gameObject.SetActive(true);
		pageTransform.FindChild("Label_SubMsg").GetComponent<UILabel>().text = subText;
		pageTransform.FindChild("Bn_MsgBox_01/Label").GetComponent<UILabel>().text = btnText;
	}

	public void Deactive()
	{
		if (_popupPage != null)
		{
			_popupPage.SetActive(false);
		}

		_feedBackFunc = null;
	}

	private void Destory()
	{
		if (_popupPage != null)
		{
			Destroy(_popupPage);
		}
	}
}
