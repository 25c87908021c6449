/*
 * Plays three scripted enchant result sequences as coroutines: success, failure and protected
 * failure, by toggling and cloning scene objects assigned in the inspector. Each one hides the
 * enchant panel and shows the effect panel. It then spawns three hammer effects while shaking the
 * item frame with gaps that narrow and then pause, and finally reveals its result panel and then
 * the OK button. The three share the same opening up to the last shared shake at about 4.1 seconds
 * and differ only in their endings.
 */
using UnityEngine;
using System.Collections;


public class enchant_test : MonoBehaviour {
    
    public GameObject _enchantUi;
    public GameObject _enchantEffectUi;
    /// <summary>
    /// Needs an Animator with a state named ShakeObj, since every sequence plays it on this object.
    /// </summary>
    public GameObject _itemFrameObj;
    public GameObject _hammerFxObj;
    public GameObject _successFxObj;
    public GameObject _successDustFxObj;
    public GameObject _successUi;
    public GameObject _failFxObj;
    public GameObject _failDustFxObj;    
    public GameObject _failUi;
    public GameObject _failItemCrack;
    public GameObject _failItemCrackFxObj;
    public GameObject _failItemProtectedFxObj;
    public GameObject _failItemProtectedUi;
    public GameObject _itemProtectBoxObj;
    /// <summary>
    /// Enabled as the final step of every sequence, after the result panel has shown for 1.5
    /// seconds.
    /// </summary>
    public GameObject _bnOkObj;
    
    /// <summary>
    /// Times are scaled seconds from the start: hammers at 1.0, 1.8 and 2.6, success effects at
    /// 4.8, result panel at 5.1 and the OK button at 6.6.
    /// </summary>
    IEnumerator EnchantSuccess () {
        _enchantUi.SetActive(false);
        _enchantEffectUi.SetActive(true);
        
        yield return new WaitForSeconds(1.0f);
        
        // Instantiate without a parent places the clone at the scene root using the prefab's own
        // position; only a local holds the returned reference.
        GameObject _hammerFxObjClone = Instantiate(_hammerFxObj) as GameObject;
        yield return new WaitForSeconds(0.1f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);
        
        _hammerFxObjClone = Instantiate(_hammerFxObj) as GameObject;
        yield return new WaitForSeconds(0.1f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);

        _hammerFxObjClone = Instantiate(_hammerFxObj) as GameObject;
        // Unlike the first two hits, the third shake starts at the same moment as its hammer, with
        // no 0.1 second lag.
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);
        
        // Follow-up shakes come after gaps of 0.7, 0.3, 0.3, 0.2 and 0.7 seconds.
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.3f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.3f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.2f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        GameObject _successFxObjClone = Instantiate(_successFxObj) as GameObject;
        GameObject _successDustFxObjClone = Instantiate(_successDustFxObj) as GameObject;
        
        yield return new WaitForSeconds(0.3f);
        
        _successUi.SetActive(true);
        
        yield return new WaitForSeconds(1.5f);
        
        _bnOkObj.SetActive(true);
    }
    
    /// <summary>
    /// Failure timeline: crack shown at 4.8 seconds, fail effects spawned and the frame hidden at
    /// 5.8, result panel at 7.3, OK button at 8.8.
    /// </summary>
    IEnumerator EnchantFail () {
        _enchantUi.SetActive(false);
        _enchantEffectUi.SetActive(true);
        
        yield return new WaitForSeconds(1.0f);
        
        GameObject _hammerFxObjClone = Instantiate(_hammerFxObj) as GameObject;
        yield return new WaitForSeconds(0.1f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);
        
        _hammerFxObjClone = Instantiate(_hammerFxObj) as GameObject;
        yield return new WaitForSeconds(0.1f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);

        _hammerFxObjClone = Instantiate(_hammerFxObj) as GameObject;
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);
        
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.3f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.3f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.2f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);
        _failItemCrack.SetActive(true);
        
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        GameObject _failItemCrackFxObjClone = Instantiate(_failItemCrackFxObj) as GameObject;        
        yield return new WaitForSeconds(1.0f);
        GameObject _failFxObjClone = Instantiate(_failFxObj) as GameObject;
        GameObject _failDustFxObjClone = Instantiate(_failDustFxObj) as GameObject;
        
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        // Hiding the item frame here leaves only the fail effects on screen, so the item appears
        // destroyed.
        _itemFrameObj.SetActive(false);
        
        yield return new WaitForSeconds(1.5f);
        
        _failUi.SetActive(true);
         
        yield return new WaitForSeconds(1.5f);
        
        _bnOkObj.SetActive(true);
    }
    
    /// <summary>
    /// Protected timeline: protect box at 4.8 seconds, crack effect at 5.8, box removed with
    /// protected and dust effects at 6.8, result panel at 7.8, OK button at 9.3.
    /// </summary>
    IEnumerator EnchantFailItemProtected () {
        _enchantUi.SetActive(false);
        _enchantEffectUi.SetActive(true);
        
        yield return new WaitForSeconds(1.0f);
        
        GameObject _hammerFxObjClone = Instantiate(_hammerFxObj) as GameObject;
        yield return new WaitForSeconds(0.1f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);
        
        _hammerFxObjClone = Instantiate(_hammerFxObj) as GameObject;
        yield return new WaitForSeconds(0.1f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);

        _hammerFxObjClone = Instantiate(_hammerFxObj) as GameObject;
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);
        
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.3f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.3f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.2f);
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        yield return new WaitForSeconds(0.7f);        
        _itemProtectBoxObj.SetActive(true);        
        
        yield return new WaitForSeconds(1.0f);
        
        _itemFrameObj.GetComponent<Animator>().Play("ShakeObj");
        
        GameObject _failItemCrackFxObjClone = Instantiate(_failItemCrackFxObj) as GameObject;        
        yield return new WaitForSeconds(1.0f);
        // Unlike the failure path, the item frame stays active here; only the protect box is
        // removed before the protected effect spawns.
        _itemProtectBoxObj.SetActive(false);
        
        GameObject _failItemProtectedFxObjClone = Instantiate(_failItemProtectedFxObj) as GameObject;
        GameObject _failDustFxObjClone = Instantiate(_failDustFxObj) as GameObject;                
        yield return new WaitForSeconds(1.0f);
        
        _failItemProtectedUi.SetActive(true);
         
        yield return new WaitForSeconds(1.5f);
        
        _bnOkObj.SetActive(true);
    }
    
}
