/*
 * Plays the item-extract animation on the extract popup and reports its end through handlers.
 * PlayTryFx raises the skip touch panel and runs ExtractResultFx, which plays the whole sequence
 * and then invokes _endResultHandler and lowers the panel itself, so _endTryHandler is not invoked
 * on that path. PlaySuccessFx runs a shorter sequence that only plays the label animation before
 * the same ending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExtractFx : MonoBehaviour 
{
	public GameObject _Item_Icon;
	public GameObject _Itembreak;	
	public GameObject _Result_Icon;
	public GameObject _Bn_Extract;
	public GameObject _Bn_OK;
	public GameObject _Popup_Extract;
	public GameObject _fxItemExtractGo;

	private List<GameObject> _dustGoList = new List<GameObject>();
	
	public delegate void EndHandler();
	public EndHandler _endTryHandler;
	public EndHandler _endResultHandler;

	public void PlayTryFx()
	{
		StartCoroutine(ExtractResultFx());
		MostFrontTouchPanelForSkip.On();
	}

	public void PlaySuccessFx()
	{
		StartCoroutine(SuccessEnchant());
	}

	public void Clear()
	{
		foreach (GameObject go in _dustGoList)
		{
			GameObject.Destroy(go);
		}

		_dustGoList.Clear();
	}

	/// <summary>
	/// Spawns the break clone at the icon's centre, plays Item_Extract after 0.9 s, hides the icon
	/// 0.5 s later and then invokes _endTryHandler, which must be assigned.
	/// </summary>
	private IEnumerator TryExtract()
	{
		_Bn_OK.SetActive(false);		
		_Popup_Extract.transform.Find("Item_Icon").GetComponent<UISprite>().alpha = 1.0f;
		_Popup_Extract.transform.Find("Item_Icon/Sprite_grade").GetComponent<UISprite>().alpha = 1.0f;
		_Popup_Extract.transform.Find("Item_Icon/Sprite_item").GetComponent<UISprite>().alpha = 1.0f;
		_Popup_Extract.transform.Find("Item_Icon/Sprite_wbox").GetComponent<UISprite>().alpha = 1.0f;
		_Popup_Extract.transform.Find("Label_Title").GetComponent<UILabel>().alpha = 0;

		GameObject ItembreakClone = Util.CreateGameObject(_Itembreak);
		ItembreakClone.transform.parent = _Popup_Extract.transform.Find("Item_Icon");
		ItembreakClone.transform.localPosition = Vector3.zero;
		UiUtil.SetUiLayer(ItembreakClone.transform, 20);
		yield return new WaitForSeconds(0.9f);
		_Popup_Extract.GetComponent<Animator>().Play("Item_Extract");
		
		yield return new WaitForSeconds(0.5f);		
		_Item_Icon.SetActive(false);
		
		_endTryHandler();
	}
	
	/// <summary>
	/// OK appears and the handler fires 1.3 s after the label animation starts.
	/// </summary>
	private IEnumerator SuccessEnchant()
	{
		_Popup_Extract.GetComponent<Animator>().Play("Item_Extract_Label");

		yield return new WaitForSeconds(1.3f);

		_Bn_OK.SetActive(true);

		_endResultHandler();

		MostFrontTouchPanelForSkip.Off();
	}

	/// <summary>
	/// 成功演出開始
	/// </summary>
	private IEnumerator ExtractResultFx()
	{
		// The alphas are reset at the start, so a repeat run begins with the icon fully visible
		// and the title hidden, whatever the previous run's animation left behind.
		_Bn_OK.SetActive(false);		

		Transform popTrans = _Popup_Extract.transform;
		popTrans.FindChild("Item_Icon/Sprite_grade").GetComponent<UISprite>().alpha = 1.0f;
		popTrans.FindChild("Item_Icon/Sprite_wbox").GetComponent<UISprite>().alpha = 1.0f;
		popTrans.FindChild("Item_Icon/Texture_Item").GetComponent<UITexture>().alpha = 1.0f;
		popTrans.FindChild("Label_Title").GetComponent<UILabel>().alpha = 0;

		//演出開始
		yield return new WaitForSeconds(0.5f);
		// Timeline: the effect turns on at 0.5 s, Item_Extract starts at 0.7 s, the icon is hidden
		// at 1.2 s, and at 1.4 s the effect turns off while the label animation and OK begin.
		_fxItemExtractGo.SetActive(true);

		yield return new WaitForSeconds(0.2f);
		_Popup_Extract.GetComponent<Animator>().Play("Item_Extract");
		
		yield return new WaitForSeconds(0.5f);

		_Item_Icon.SetActive(false);

		yield return new WaitForSeconds(0.2f);
		_fxItemExtractGo.SetActive(false);

		_Popup_Extract.GetComponent<Animator>().Play("Item_Extract_Label");

		_Bn_OK.SetActive(true);
		
		_endResultHandler();
		
		MostFrontTouchPanelForSkip.Off();
	}
}
