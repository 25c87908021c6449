/*
 * Shows a card for three seconds each time the object is enabled, then hides it. The coroutine
 * moves all seven effect objects onto the UI_0_1 layer, places the card at _fromPosition, and
 * fills its sprite and labels. After the wait it deactivates the object, which also ends the
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class OperationCardEvent : MonoBehaviour
{
	public Vector3 _fromPosition;
	public string _cardSpriteName;
	public string _cardName;
	public string _cardDesc;

	public UISprite _cardBg;
	public UILabel _cardNameLabel;
	public UILabel _cardDescLabel;

	public GameObject _cardUseFx;
	public GameObject _cardUseFx1;
	public GameObject _cardUseFx2;
	public GameObject _cardUseFx3;
	public GameObject _cardUseFx4;
	public GameObject _cardUseFx5;
	public GameObject _cardUseFx6;


	private string _layerName = "UI_0_1";

	void OnEnable()
	{
		StartCoroutine(CardEvent());
	}

	IEnumerator CardEvent()
	{
		_cardUseFx.layer = LayerMask.NameToLayer(_layerName);
		_cardUseFx1.layer = LayerMask.NameToLayer(_layerName);
		_cardUseFx2.layer = LayerMask.NameToLayer(_layerName);
		_cardUseFx3.layer = LayerMask.NameToLayer(_layerName);
		_cardUseFx4.layer = LayerMask.NameToLayer(_layerName);
		_cardUseFx5.layer = LayerMask.NameToLayer(_layerName);
		_cardUseFx6.layer = LayerMask.NameToLayer(_layerName);

		this.gameObject.transform.localPosition = _fromPosition;
		// The tween component gets the same start point, so its motion begins where the card was
		// just placed.
		this.gameObject.GetComponent<AutoObjectTween>()._fromPosition = _fromPosition;

		_cardBg.spriteName = _cardSpriteName;
		_cardNameLabel.text = _cardName;
		_cardDescLabel.text = _cardDesc;

		yield return new WaitForSeconds(3);

		this.gameObject.SetActive(false);
	}
}
