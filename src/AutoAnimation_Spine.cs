/*
 * When enabled, optionally plays one Spine animation on track 0 after a delay and optionally
 * destroys the object after its lifetime.
 */
using UnityEngine;
using System.Collections;


public class AutoAnimation_Spine : MonoBehaviour
{
    public string _animationName;
    public bool _autoPlay = true;
    public float _delayTime = 0.1f;
    public bool _autoDestruct;
    public float _lifeTime;

    /// <summary>
    /// Both timers restart on every enable and run concurrently; each does nothing unless its own
    /// flag is set.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(AutoPlay());
        StartCoroutine(AutoDestruct());
    }

    IEnumerator AutoPlay()
    {
        if(_autoPlay)
        {
            yield return new WaitForSeconds(_delayTime);
            gameObject.GetComponent<SkeletonAnimation>().state.SetAnimation(0, _animationName, false);
        }
    }

    IEnumerator AutoDestruct()
    {
        if(_autoDestruct)
        {
            yield return new WaitForSeconds (_lifeTime);
            Destroy(gameObject);
        }
    }
}
