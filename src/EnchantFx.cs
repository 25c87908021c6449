/*
 * Plays the timed effects and sounds of an enchant attempt on a UI popup: a hammer phase, then one
 * of three outcomes (success, plain failure, or failure with the item protected). Each public Play
 * method first runs ResourceLoad, which fills the object fields once per instance by finding
 * siblings under the parent transform and loading effect prefabs, and then starts a coroutine.
 * PlayTryFx raises the skip touch panel, and its coroutine ends by invoking _endTryHandler. Each
 * outcome coroutine ends by invoking _endResultHandler and lowering the panel again. Dust clones
 * are kept in _dustGoList so Clear can destroy them; the other clones are not tracked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnchantFx : MonoBehaviour 
{
	public GameObject _itemFrameObj;
	public GameObject _hammerFxObj;
	public GameObject _successFxObj;
	public GameObject _successWing;
	public GameObject _successDustFxObj;
	public GameObject _successUi;
	public GameObject _successTitle;
	public GameObject _failFxObj;
	public GameObject _failDustFxObj;
	public GameObject _failUi;
	public GameObject _failItemCrack;
	public GameObject _failItemCrackFxObj;
	public GameObject _failItemProtectedFxObj;
	public GameObject _failItemProtectedUi;
	public GameObject _itemProtectBoxObj;
	public GameObject _bnOkObj;
	public GameObject _confirmObj;
	
	/// <summary>
	/// Clones that Clear destroys: the dust clone from the success and fail paths, and both the
	/// protected-effect clone and the dust clone from the protected-fail path.
	/// </summary>
	private List<GameObject> _dustGoList = new List<GameObject>();

	public delegate void EndHandler();
	/// <summary>
	/// Both handlers are invoked without a null check when their coroutine finishes, so callers
	/// must assign them before starting the matching Play method.
	/// </summary>
	public EndHandler _endTryHandler;
	public EndHandler _endResultHandler;

	/// <summary>
	/// Set by ResourceLoad so that later Play calls skip the lookups and loads; cleared in
	/// OnDestroy.
	/// </summary>
	private bool isResLoad = false;

	public void ResourceLoad()
	{
		if (isResLoad)
			return;

		// The Find paths are relative to the parent, so this component must sit beside Frame,
		// Result_Success, Result_Fail, Bn_OK and Enchant_Start under one parent; otherwise reading
		// .gameObject on a null Find result throws.
		_itemFrameObj = this.gameObject.transform.parent.Find("Frame").gameObject;
		_hammerFxObj = ResourcesBundle.Load("Effect/hammer_effect", typeof(GameObject)) as GameObject;
		_successFxObj = ResourcesBundle.Load("Effect/Explosion_effect_00", typeof(GameObject)) as GameObject;
		_successWing = ResourcesBundle.Load("Effect/wing_E", typeof(GameObject)) as GameObject;
		_successDustFxObj = ResourcesBundle.Load("Effect/dust_effect_01", typeof(GameObject)) as GameObject;
		_successUi = this.gameObject.transform.parent.Find("Result_Success").gameObject;
		_failFxObj = ResourcesBundle.Load("Effect/Explosion_effect_03", typeof(GameObject)) as GameObject;
		_failDustFxObj = ResourcesBundle.Load("Effect/dust_effect_02", typeof(GameObject)) as GameObject;
		_failUi = this.gameObject.transform.parent.Find("Result_Fail").gameObject;
		_failItemCrack = this.gameObject.transform.parent.Find("Frame/Sprite_enchant_item_crack").gameObject;
		_failItemCrackFxObj = ResourcesBundle.Load("Effect/Explosion_effect_06", typeof(GameObject)) as GameObject;
		// Loads the same dust_effect_01 prefab as the success dust.
		_failItemProtectedFxObj = ResourcesBundle.Load("Effect/dust_effect_01", typeof(GameObject)) as GameObject;
		// Points to the same Result_Fail child as _failUi, so both fail outcomes show one result
		// panel.
		_failItemProtectedUi = this.gameObject.transform.parent.Find("Result_Fail").gameObject; ;
		_itemProtectBoxObj = this.gameObject.transform.parent.Find("Frame/Sprite_enchant_protected").gameObject;
		_bnOkObj = this.gameObject.transform.parent.Find("Bn_OK").gameObject;
		_confirmObj = this.gameObject.transform.parent.Find("Enchant_Start").gameObject;

		isResLoad = true;
	}

	public void OnDestroy()
	{
		isResLoad = false;
	}

	public void PlayTryFx()
	{
		this.ResourceLoad();
		StartCoroutine(TryEnchant());
		MostFrontTouchPanelForSkip.On();
	}

	public void PlaySuccessFx()
	{
		this.ResourceLoad();
		StartCoroutine(SuccessEnchant());
	}

	public void PlayFailFx()
	{
		this.ResourceLoad();
		StartCoroutine(FailEnchant());
	}

	public void PlayFailProtectedFx()
	{
		this.ResourceLoad();
		StartCoroutine(FailProtectedEnchant());
	}

	/// <summary>
	/// Destroys every tracked dust clone and empties the list, so those effects do not carry over
	/// into the next attempt; hammer, explosion, crack and wing clones are not touched here.
	/// </summary>
	public void Clear()
	{
		foreach (GameObject go in _dustGoList)
		{
			GameObject.Destroy(go);
		}

		_dustGoList.Clear();
	}

	/// <summary>
	/// Runs about 2.2 s in total (1.0 + 0.1 + 0.5 + 0.1 + 0.5). The confirm panel is hidden, and
	/// then there are two identical strikes; each spawns a hammer clone over Sprite_item, waits 0.1
	/// s and shakes the frame.
	/// </summary>
	private IEnumerator TryEnchant()
	{
		this._confirmObj.SetActive(false);
		yield return new WaitForSeconds(1.0f);

		GameObject hammerFxObjClone = Util.CreateGameObject(_hammerFxObj);
		// The clone is parented under the popup first and then given the world position of
		// Sprite_item, so it lands over the item; layer 20 matches every other effect clone here.
		hammerFxObjClone.transform.parent = this.gameObject.transform.parent;
		hammerFxObjClone.transform.position = _itemFrameObj.transform.transform.Find("Sprite_item").position;
		UiUtil.SetUiLayer(hammerFxObjClone.transform, 20);

		Pj1._soundMgr.AddSound("sfx_enchant_hammer");

		yield return new WaitForSeconds(0.1f);

		_itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
		yield return new WaitForSeconds(0.5f);

		hammerFxObjClone = Util.CreateGameObject(_hammerFxObj);
		hammerFxObjClone.transform.parent = this.gameObject.transform.parent;
		hammerFxObjClone.transform.position = _itemFrameObj.transform.transform.Find("Sprite_item").position;
		UiUtil.SetUiLayer(hammerFxObjClone.transform, 20);

		yield return new WaitForSeconds(0.1f);

		_itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
		yield return new WaitForSeconds(0.5f);

		// Fires only after the second shake has had 0.5 s to play.
		_endTryHandler();
	}

	/// <summary>
	/// Explosion, dust and sound start together. After 0.3 s the result panel is shown, the frame's
	/// Animator is disabled so no further shake can run, and the wing clone is attached under
	/// Itemwing. The handler fires 1.5 s later, at 1.8 s.
	/// </summary>
	private IEnumerator SuccessEnchant()
	{
		GameObject successFxObjClone = Util.CreateGameObject(_successFxObj);
		successFxObjClone.transform.parent = this.gameObject.transform.parent;
		UiUtil.SetUiLayer(successFxObjClone.transform, 20);

		GameObject successDustFxObjClone = Util.CreateGameObject(_successDustFxObj);
		successDustFxObjClone.transform.parent = this.gameObject.transform.parent;
		UiUtil.SetUiLayer(successDustFxObjClone.transform, 20);
		_dustGoList.Add(successDustFxObjClone);
		
		Pj1._soundMgr.AddSound("evm_satisfied");

		yield return new WaitForSeconds(0.3f);
		_successUi.SetActive(true);
		_itemFrameObj.GetComponent<Animator>().enabled = false;
		Ani.Play(_successUi.transform.Find("Sprite_successIcon/Itemwing").GetComponent<SkeletonAnimation>(), "Appear", "Idle");
		GameObject successWingClone = Util.CreateGameObject(_successWing);
		successWingClone.transform.parent = _successUi.transform.Find("Sprite_successIcon/Itemwing");
		// Reset after reparenting so that the wing follows the Itemwing node's scale rather than
		// keeping a leftover scale of its own.
		successWingClone.transform.localScale = Vector3.one;
		UiUtil.SetUiLayer(successWingClone.transform, 20);

		yield return new WaitForSeconds(1.5f);

		_endResultHandler();

		// Only the success path turns the OK button on here; the fail coroutines leave it as it
		// is.
		_bnOkObj.SetActive(true);

		MostFrontTouchPanelForSkip.Off();
	}
	
	/// <summary>
	/// Runs 4.0 s in total. The crack sprite, shake and crack burst come first. After 1.0 s the
	/// explosion and dust appear and the frame is hidden; after 1.5 s more the fail panel appears;
	/// after another 1.5 s the handler fires.
	/// </summary>
	private IEnumerator FailEnchant()
	{
		Pj1._soundMgr.AddSound("sfx_item_destroy");

		_failItemCrack.SetActive(true);
		_itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
		GameObject failItemCrackFxObjClone = Util.CreateGameObject(_failItemCrackFxObj);
		failItemCrackFxObjClone.transform.parent = this.gameObject.transform.parent;
		failItemCrackFxObjClone.transform.position = _itemFrameObj.transform.transform.Find("Sprite_item").position;
		UiUtil.SetUiLayer(failItemCrackFxObjClone.transform, 20);

		yield return new WaitForSeconds(1.0f);

		GameObject failFxObjClone = Util.CreateGameObject(_failFxObj);
		failFxObjClone.transform.parent = this.gameObject.transform.parent;
		failFxObjClone.transform.position = _itemFrameObj.transform.transform.Find("Sprite_item").position;
		UiUtil.SetUiLayer(failFxObjClone.transform, 20);

		GameObject failDustFxObjClone = Util.CreateGameObject(_failDustFxObj);
		failDustFxObjClone.transform.parent = this.gameObject.transform.parent;
		UiUtil.SetUiLayer(failDustFxObjClone.transform, 20);
		_dustGoList.Add(failDustFxObjClone);

		_itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
		// With the frame hidden, only the explosion and dust remain at the item's spot until the
		// fail panel appears.
		_itemFrameObj.SetActive(false);

		yield return new WaitForSeconds(1.5f);

		_failUi.SetActive(true);
		_itemFrameObj.GetComponent<Animator>().enabled = false;

		yield return new WaitForSeconds(1.5f);

		_endResultHandler();

		MostFrontTouchPanelForSkip.Off();
	}

	/// <summary>
	/// Runs 4.5 s in total. The protect box shows for 1.0 s, and the crack burst then plays for 1.0
	/// s. The box is then hidden and the protected and dust effects spawn; the fail panel follows
	/// 1.0 s later and the handler 1.5 s after that.
	/// </summary>
	private IEnumerator FailProtectedEnchant()
	{
		_itemProtectBoxObj.SetActive(true);
		yield return new WaitForSeconds(1.0f);

		_itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
		GameObject failItemCrackFxObjClone = Util.CreateGameObject(_failItemCrackFxObj);
		failItemCrackFxObjClone.transform.parent = this.gameObject.transform.parent;
		failItemCrackFxObjClone.transform.position = _itemFrameObj.transform.transform.Find("Sprite_item").position;

		yield return new WaitForSeconds(1.0f);

		_itemProtectBoxObj.SetActive(false);

		GameObject failItemProtectedFxObjClone = Util.CreateGameObject(_failItemProtectedFxObj);
		failItemProtectedFxObjClone.transform.parent = this.gameObject.transform.parent;
		failItemProtectedFxObjClone.transform.position = _itemFrameObj.transform.transform.Find("Sprite_item").position;
		UiUtil.SetUiLayer(failItemProtectedFxObjClone.transform, 20);
		_dustGoList.Add(failItemProtectedFxObjClone);

		GameObject failDustFxObjClone = Util.CreateGameObject(_failDustFxObj);
		failDustFxObjClone.transform.parent = this.gameObject.transform.parent;
		UiUtil.SetUiLayer(failDustFxObjClone.transform, 20);
		_dustGoList.Add(failDustFxObjClone);
		
		yield return new WaitForSeconds(1.0f);

		_failItemProtectedUi.SetActive(true);
		_itemFrameObj.GetComponent<Animator>().enabled = false;
	
		yield return new WaitForSeconds(1.5f);

		_endResultHandler();

		MostFrontTouchPanelForSkip.Off();
	}
}
