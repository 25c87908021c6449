/*
 * Plays a timed reveal on a UI object. Active shows the object and restarts a timer. Update
 * advances the timer by frame time, calls the supplied callback once after callBack_Time seconds,
 * and hides the object once the Effect particle duration has passed. Skip moves the timer straight
 * to the end time.
 */
using static ItemData;
// using GameDefine;
using System.Xml.Serialization;
using SmoothMoves;
// using NanoMiko;
using UnityEngine;


public class RandomAcquireDefaultIcon
{    
    public delegate void CallBack();
    private CallBack _callBack;
    private EventDelegate _test;

    private bool _isActive;
    private bool _isCall;
    private float _callBack_Time;
    private float _end_Time;
    private float _deltaTime;

    protected GameObject _go;

    public void Init(GameObject go, CallBack callBack, float callBack_Time)
    {
        _go = go;
        _go.SetActive(false);
        
        _callBack = callBack;
        _callBack_Time = callBack_Time;

        if (_go.transform.Find("Effect") != null)
        {
            _end_Time = _go.transform.Find("Effect").GetComponent<ParticleSystem>().duration;
            NGUITools.SetLayer(_go.transform.Find("Effect").gameObject, _go.layer + 1);
        }

        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.LogWarning(string.Format("Callback time is longer than the end time ( callback : {0} / end : {1} )", _callBack_Time, _end_Time));
        }
    }

    public void Uninit()
    {
        _callBack = null;
        _go = null;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public void Active()
    {
        _isActive = true;
        _isCall = false;
        _deltaTime = 0.0f;

        _go.SetActive(_isActive);
    }

    public void Deactive()
    {
        _isActive = false;
        _go.SetActive(_isActive);
    }

    /// <summary>
    /// When the end time exceeds callBack_Time, the callback fires on the next Update. The object
    /// hides one Update later, because the end test is strict.
    /// </summary>
    public void Skip()
    {
        _deltaTime = _end_Time;
    }

    public void Update()
    {
        if (!IsActive())
        {
            return;
        }

        // _isCall limits the callback to one call per Active.
        if (_deltaTime > _callBack_Time && _callBack != null && _isCall == false)
        {
            _isCall = true;
            _callBack();
        }

        if (_deltaTime > _end_Time)
        {
            Deactive();
        }

        _deltaTime += Time.deltaTime;
    }
}
