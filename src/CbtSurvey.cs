/*
 * Manages a single survey button. Init stores the button and hides it, and RequestSurveyPrize
 * sends an "event_prize_acquire" request. RecieveSurveyPrize handles the server reply: it opens
 * the survey page in the browser, shows the prize's first parameter in a message box, and hides
 * the button again through Active.
 */
using UnityEngine;
using System.Xml;

public class CbtSurvey
{
	const int surveyPossibleLevel = 20;

	GameObject _btn_Cbt_survey;

	public CbtSurvey()
	{

	}

	/// <summary>
	/// Init must run before Active or Deactive, because both dereference the stored button.
	/// </summary>
	public void Init(GameObject btn_Cbt_survey)
	{
		_btn_Cbt_survey = btn_Cbt_survey;
        _btn_Cbt_survey.SetActive(false);//CBT 종료로 비활성화, 서버소스에서 지우지 말것.
	}

	public void Uninit()
	{
		_btn_Cbt_survey = null;
	}

	public void Active()
	{
        Deactive();//CBT 종료로 비활성화, 서버소스에서 지우지 말것.
	}

	public void Deactive()
	{
		_btn_Cbt_survey.SetActive(false);
	}
	
	//서버에 확인을 요청
	public void RequestSurveyPrize()
	{
		Pj1.RequestWww("event_prize_acquire", Protocol.CbtSurvey.MakeInput(), true);
	}
	
	public void RecieveSurveyPrize(XmlDocument outputDoc)
	{
		//url 오픈
		OpenSurveyURL();
		
		//보상 먹적먹적
		XmlNode outputRoot = outputDoc.DocumentElement;
		
		// The path is relative to the document element, so the reply must have a prize node nested
		// under an event_prize_acquire child.
		XmlNode prizeNode = outputRoot.SelectSingleNode("event_prize_acquire/prize");

		CommonPrize prize = Util.GetCommonPrize(prizeNode); 	
		
		string[] param = new string[]
		{
			prize.Param1.ToString()
		};
		
		CommonUi._basicMsgBox.Activate(null, 50, param);
		
		//버튼 끄기
		Active();				
	}
	
	void OpenSurveyURL()
	{
		Application.OpenURL("http://survey.example/e/research/survey.php");
	}
}
