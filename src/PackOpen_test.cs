/*
 * Scripted pack-opening sequence. PackOpenStart swaps the open UI for the 3D view, plays the
 * pack's Open clip, spawns burst and dust effects, destroys the pack and then reveals three hero
 * pieces. Each BnMessage coroutine animates one piece into its book slot and adds one to
 * _openCount, and Update shows the OK button once that count reaches three.
 */
using UnityEngine;
using System.Collections;

public class PackOpen_test : MonoBehaviour
{
	public GameObject _packOpenObj;
	public GameObject _packOpenEffect;
	public GameObject _packOpenEffectDust;

	public GameObject _uiOpen;
	public GameObject _ui3D;

	public GameObject _heroPiece1;
	public GameObject _heroPiece2;
	public GameObject _heroPiece3;

	public GameObject _uiAniBook1;
	public GameObject _uiAniBook2;
	public GameObject _uiAniBook3;

	public GameObject _uiBook1;
	public GameObject _uiBook2;
	public GameObject _uiBook3;

	public GameObject _bnOk;

	public GameObject _bookPiece1;
	public GameObject _bookPiece2;
	public GameObject _bookPiece3;

	public GameObject _pieceOutline1;
	public GameObject _pieceOutline2;
	public GameObject _pieceOutline3;

	/// <summary>
	/// Each BnMessage coroutine adds one at its very end, so the OK button waits until every reveal
	/// animation has finished.
	/// </summary>
	private int _openCount;

	void Update()
	{
		// Checked every frame, and nothing here hides the button again once it is shown.
		if(_openCount == 3)
			_bnOk.SetActive(true);
	}

	public void PackOpenStart()
	{
		StartCoroutine(PackOpenAnimation());
	}

	IEnumerator PackOpenAnimation()
	{
		_uiOpen.SetActive(false);
		_ui3D.SetActive(true);
		_packOpenObj.SetActive(true);

		_packOpenObj.animation.Play("Open");

		// Effects spawn 2.3 s after the clip starts. The pack goes 0.3 s later and the pieces
		// appear 0.2 s after that, 2.8 s in total.
		yield return new WaitForSeconds(2.3f);

		GameObject _packOpenEffectClone = Instantiate(_packOpenEffect) as GameObject;
		_packOpenEffectClone.transform.position = new Vector3(0, 0, -1.9f);
		GameObject _packOpenEffectDustClone = Instantiate(_packOpenEffectDust) as GameObject;

		yield return new WaitForSeconds(0.3f);

		// The pack is destroyed rather than hidden, so this component cannot show it again.
		Destroy(_packOpenObj);

		yield return new WaitForSeconds(0.2f);

		_heroPiece1.SetActive(true);
		_heroPiece2.SetActive(true);
		_heroPiece3.SetActive(true);
	}

	IEnumerator BnMessageA()
	{
		// A 0.1 s shrink to 0.8 scale and back gives the tapped piece press feedback.
		_heroPiece1.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		yield return new WaitForSeconds(0.1f);
		_heroPiece1.transform.localScale = new Vector3(1f, 1f, 1f);

		_uiAniBook1.SetActive(true);

		// The animated book shows for 0.7 s. The static book then replaces it and shakes 0.4 s
		// later, when a burst spawns over the left slot.
		yield return new WaitForSeconds(0.7f);
		_uiAniBook1.SetActive(false);
		_uiBook1.SetActive(true);

		yield return new WaitForSeconds(0.4f);
		_uiBook1.GetComponent<Animator>().Play("ShakeObj");

		GameObject _packOpenEffectClone = Instantiate(_packOpenEffect) as GameObject;
		_packOpenEffectClone.transform.position = new Vector3(-1.7f, 0.2f, 0);

		_heroPiece1.SetActive(false);
		_bookPiece1.SetActive(true);
		// The book piece shows for 0.2 s, hides for 0.2 s and shows again for 0.2 s before the
		// outline takes its place.
		yield return new WaitForSeconds(0.2f);
		_bookPiece1.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		_bookPiece1.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		_bookPiece1.SetActive(false);

		_pieceOutline1.SetActive(true);

		_openCount += 1;
	}

	IEnumerator BnMessageB()
	{
		// Same steps as BnMessageA for the second piece, with the burst at the centre slot.
		_heroPiece2.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		yield return new WaitForSeconds(0.1f);
		_heroPiece2.transform.localScale = new Vector3(1f, 1f, 1f);

		_uiAniBook2.SetActive(true);

		yield return new WaitForSeconds(0.7f);
		_uiAniBook2.SetActive(false);

		_uiBook2.SetActive(true);
		yield return new WaitForSeconds(0.4f);
		_uiBook2.GetComponent<Animator>().Play("ShakeObj");

		GameObject _packOpenEffectClone = Instantiate(_packOpenEffect) as GameObject;
		_packOpenEffectClone.transform.position = new Vector3(0, 0.2f, 0);

		_heroPiece2.SetActive(false);
		_bookPiece2.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		_bookPiece2.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		_bookPiece2.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		_bookPiece2.SetActive(false);

		_pieceOutline2.SetActive(true);

		_openCount += 1;
	}

	IEnumerator BnMessageC()
	{
		_heroPiece3.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		yield return new WaitForSeconds(0.1f);
		_heroPiece3.transform.localScale = new Vector3(1f, 1f, 1f);

		_uiAniBook3.SetActive(true);

		yield return new WaitForSeconds(0.7f);
		_uiAniBook3.SetActive(false);

		_uiBook3.SetActive(true);
		// The two waits add up to the same 0.4 s used by the other pieces. The burst then spawns
		// at x 1.7.
		yield return new WaitForSeconds(0.1f);
		yield return new WaitForSeconds(0.3f);
		_uiBook3.GetComponent<Animator>().Play("ShakeObj");

		GameObject _packOpenEffectClone = Instantiate(_packOpenEffect) as GameObject;
		_packOpenEffectClone.transform.position = new Vector3(1.7f, 0.2f, 0);

		_heroPiece3.SetActive(false);
		_bookPiece3.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		_bookPiece3.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		_bookPiece3.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		_bookPiece3.SetActive(false);

		_pieceOutline3.SetActive(true);

		_openCount += 1;
	}
}
