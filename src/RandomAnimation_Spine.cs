/*
 * Keeps a Spine object on its main animation and, every _randomTime seconds, plays the random
 * animation once before queuing the main one to loop again.
 */
using UnityEngine;
using System.Collections;

public class RandomAnimation_Spine : MonoBehaviour
{
    public GameObject _aniObj;
    public string _mainAniName;
    public string _randomAniName;
    public float _randomTime;
    private SkeletonAnimation _aniObjSpine;

    void OnEnable()
    {
        _aniObjSpine = _aniObj.GetComponent<SkeletonAnimation>();
        StartCoroutine(RandomAni());
    }
    IEnumerator RandomAni()
    {
        yield return new WaitForSeconds(_randomTime);
        _aniObjSpine.state.SetAnimation(0, _randomAniName, false);
        _aniObjSpine.state.AddAnimation(0, _mainAniName, true, 0);
        // Calling OnEnable again starts a fresh coroutine, which repeats the cycle for as long as
        // the object stays enabled.
        OnEnable();
    }
}
