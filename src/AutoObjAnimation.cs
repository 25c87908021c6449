/*
 * Each time the object is enabled, waits the delay and then plays the named Animator state on this
 * object.
 */
using UnityEngine;
using System.Collections;


public class AutoObjAnimation : MonoBehaviour
{
    public string _aniName;
    public float _delayTime;

    void OnEnable()
    {
        StartCoroutine(PlayFx ());
    }

    IEnumerator PlayFx()
    {
        yield return new WaitForSeconds(_delayTime);
        gameObject.GetComponent<Animator>().Play(_aniName);
    }
}
