/*
 * Queues one named sound or background track with the sound manager, either in Awake when
 * _preDelayTime is zero or from Update after that many seconds. When there is no game manager, it
 * ticks the sound manager itself so the request is handled at once. Afterwards the component
 * destroys itself unless _playOnAwake is set, in which case it stays but does nothing more until
 * disabled.
 */
using UnityEngine;

public class SoundMgrComponent : MonoBehaviour
{
    public float _preDelayTime;
    public bool _bgm;
    public bool _playOnAwake;
    public string _soundName = string.Empty;
    private bool _isPlay;
    private float _timer;

    private void Awake()
    {
        _timer = 0f;
        if (_preDelayTime == 0f)
        {
            if (_bgm)
            {
                Pj1._soundMgr.AddBgm(_soundName);
            }
            else
            {
                Pj1._soundMgr.AddSound(_soundName, false);
            }

            if (Pj1._gameMgr == null)
            {
                Pj1._soundMgr.Update();
            }

            if (!_playOnAwake)
            {
                Destroy(this);
            }
            else
            {
                _isPlay = true;
            }
        }
    }

    private void Update()
    {
        if (_isPlay)
        {
            return;
        }
        if (_preDelayTime == 0f)
        {
            return;
        }
        // A delayed request needs a non-empty name. The timer adds frame time, so a 0.5 second
        // delay fires on the first frame at which the total reaches 0.5 seconds.
        if (_soundName != string.Empty && _soundName != string.Empty)
        {
            _timer += Time.deltaTime;
            if (_timer >= _preDelayTime)
            {
                if (_bgm)
                {
                    Pj1._soundMgr.AddBgm(_soundName);
                }
                else
                {
                    Pj1._soundMgr.AddSound(_soundName, false);
                }
                if (Pj1._gameMgr == null)
                {
                    Pj1._soundMgr.Update();
                }
                if (!_playOnAwake)
                {
                    Destroy(this);
                }
                else
                {
                    _isPlay = true;
                }
            }
        }
    }

    /// <summary>
    /// Re-arms a delayed component, so enabling it again restarts the countdown and queues the
    /// sound once more. With no delay, Awake does not run again and nothing is replayed.
    /// </summary>
    private void OnDisable()
    {
        _isPlay = false;
        _timer = 0f;
    }
}
