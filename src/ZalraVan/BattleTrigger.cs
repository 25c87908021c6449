/*
 * Defines delayed battle actions as BaseTrigger subclasses. Each stores an absolute Time.time
 * value. When Pull is called at or after that time, it performs its action and returns true;
 * before then it does nothing and returns false. The actions play an effect or a sound, spawn a
 * count label, replay a header event effect, start or retime a Spine animation, or turn field
 * marks on or off, mostly through static managers on Pj1.
 */
using UnityEngine;

namespace ZalraVan
{
    /// <summary>
    /// Plays a battle effect either attached to a transform or at a fixed position, depending on
    /// which constructor was used.
    /// </summary>
    public class PlayBattleFx : BaseTrigger
    {
        private float _time;
        private string _fxName;
        private Vector3 _pos = Vector3.zero;
        private Transform _posTr;
        private int _dir;

        public PlayBattleFx(float time, string fxName, Transform posTr, int dir)
        {
            _time = time;
            _fxName = fxName;
            _posTr = posTr;
            _dir = dir;
        }
        public PlayBattleFx(float time, string fxName, Vector3 pos, int dir)
        {
            _time = time;
            _fxName = fxName;
            _pos = pos;
            _dir = dir;
        }

        public override bool Pull()
        {
            if (Time.time >= _time)
            {
                // A transform given to the constructor takes priority. With the Vector3
                // constructor, _posTr stays null. A destroyed transform also compares equal to
                // null in Unity, so that case plays at _pos, which is Vector3.zero unless it was
                // set.
                if (_posTr != null)
                {
                    Pj1._battleFxMgr.Play(_fxName, _posTr, _dir);
                }
                else
                {
                    Pj1._battleFxMgr.Play(_fxName, _pos, _dir);
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Spawns a text label from a prefab under a parent object and attaches a destroyer to it.
    /// </summary>
    public class CountUi : BaseTrigger
    {
        private float _time;
        private float _destroyTime;
        private GameObject _parentGo;
        private GameObject _cntUiPrefab;
        private string _cntText;


        public CountUi(float time, float destroyTime, GameObject parentGo, GameObject cntUiPrefab, string cntText)
        {
            _time = time;
            _destroyTime = destroyTime;
            _parentGo = parentGo;
            _cntUiPrefab = cntUiPrefab;
            _cntText = cntText;
        }

        public override bool Pull()
        {
            if (Time.time >= _time)
            {
                GameObject cntUi = Util.AddUiObj(_parentGo, _cntUiPrefab);

                // Copies the prefab's own local position and scale onto the new label, so it
                // appears where the prefab was laid out under the parent.
                cntUi.transform.localPosition = _cntUiPrefab.transform.localPosition;
                cntUi.transform.localScale = _cntUiPrefab.transform.localScale;
                cntUi.GetComponent<UILabel>().text = _cntText;

                cntUi.SetActive(true);

                HtDestroyer destroyer = cntUi.AddComponent<HtDestroyer>();
                destroyer._targetTime = _destroyTime;

                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Replays one of four event effects under the hero header UI, chosen by the event type.
    /// </summary>
    public class HeaderUiEvtEff : BaseTrigger
    {
        private float _time;
        private GameObject _headerUiGo;
        private BtHeroUi.EventType _eventType;

        
        public HeaderUiEvtEff(float time, GameObject headerUiGo, BtHeroUi.EventType eventType)
        {
            _time = time;
            _headerUiGo = headerUiGo;
            _eventType = eventType;
        }

        public override bool Pull()
        {
            if (Time.time >= _time)
            {
                GameObject go = null;
                switch (_eventType)
                {
                    case BtHeroUi.EventType.CounterAtk:
                        go = _headerUiGo.transform.Find("EventEffect/Effect_CounterAtk").gameObject;
                        break;
                    case BtHeroUi.EventType.Critical:
                        go = _headerUiGo.transform.Find("EventEffect/Effect_Critical").gameObject;
                        break;
                    case BtHeroUi.EventType.Evade:
                        go = _headerUiGo.transform.Find("EventEffect/Effect_Evade").gameObject;
                        break;
                    case BtHeroUi.EventType.Rampage:
                        go = _headerUiGo.transform.Find("EventEffect/Effect_Rampage").gameObject;
                        break;
                    default:
                        Util.Assert(false, string.Empty);
                        break;
                }
                // SetActive(true) does nothing on an object that is already active, so an effect
                // that is still showing is switched off first to make it start again.
                if (go.activeInHierarchy == true)
                {
                    go.SetActive(false);
                }
                go.SetActive(true);

                return true;
            }
            return false;
        }
    }

    public class PlayAni : BaseTrigger
    {
        private float _time;
        private SkeletonAnimation _skelAni;
        private string _aniName;
        private string _postAniName;

        /// <summary>
        /// postAniName is optional and is passed to Ani.Play as null when omitted.
        /// </summary>
        public PlayAni(float time, SkeletonAnimation skelAni, string aniName, string postAniName = null)
        {
            _time = time;
            _skelAni = skelAni;
            _aniName = aniName;
            _postAniName = postAniName;
        }

        public override bool Pull()
        {
            if (Time.time >= _time)
            {
                Ani.Play(_skelAni, _aniName, _postAniName);
                
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Changes the playback speed of a Spine animation at the given time through Ani.SetTimeScale.
    /// </summary>
    public class SetAniTimeScale : BaseTrigger
    {
        private float _time;
        private SkeletonAnimation _skelAni;
        private float _timeScale;

        public SetAniTimeScale(float time, SkeletonAnimation skelAni, float timeScale)
        {
            _time = time;
            _skelAni = skelAni;
            _timeScale = timeScale;
        }

        public override bool Pull()
        {
            if (Time.time >= _time)
            {
                Ani.SetTimeScale(_skelAni, _timeScale);
                
                return true;
            }
            return false;
        }
    }

    public class PlaySnd : BaseTrigger
    {
        private float _time;
        private string _sndName;

        public PlaySnd(float time, string sndName)
        {
            _time = time;
            _sndName = sndName;
        }

        public override bool Pull()
        {
            if (Time.time >= _time)
            {
                Pj1._soundMgr.AddSound(_sndName, false);

                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Turns a set of battle field cells on with a color, or off. The cells are given as a bit mask
    /// over a 7 by 3 grid.
    /// </summary>
    public class FieldMark : BaseTrigger
    {
        private float _time;
        private int _range;
        private Color _color;
        private bool _isOn;
     
        /// <summary>
        /// The trailing bool only separates this overload from the off overload and must stay true,
        /// which the assert checks. A call with three arguments picks this overload because of the
        /// Color parameter.
        /// </summary>
        public FieldMark(float time, int range, Color color, bool thisConstructorIsFieldMarkOn = true)
        {
            bool turnOn = true;
            _time = time;
            _range = range;
            _color = color;
            _isOn = thisConstructorIsFieldMarkOn;
            Util.Assert(_isOn == turnOn);
        }
        
        /// <summary>
        /// Off overload: the color is unused. The flag must stay true so that _isOn ends up false,
        /// which the assert checks.
        /// </summary>
        public FieldMark(float time, int range, bool thisConstructorIsFieldMarkOff = true)
        {
            _time = time;
            _range = range;
            _color = Color.clear;
            _isOn = !thisConstructorIsFieldMarkOff;
            Util.Assert(!_isOn);
        }

        public override bool Pull()
        {
            if (Time.time >= _time)
            {
                // With no battle player or field mark, Pull still returns true below, so the time
                // counts as reached even though nothing gets marked.
                if (Pj1._battlePlayer != null && Pj1._battlePlayer._fieldMark != null)
                {
                    // The bit index is y * 7 + x, walking x within each row. For example, range
                    // 0x81 sets bits 0 and 7, which marks (0,0) and (0,1). Only the low 21 bits
                    // are read.
                    int bit = 0x1;

                    for (int y = 0; y < 3; ++y)
                    {
                        for (int x = 0; x < 7; ++x)
                        {
                            if ((_range & bit) > 0)
                            {
                                if (_isOn == true)
                                {
                                    Pj1._battlePlayer._fieldMark.OnMark(new BtPos(x, y), _color);
                                }
                                else
                                {
                                    Pj1._battlePlayer._fieldMark.OffMark(new BtPos(x, y));
                                }
                            }
                            bit <<= 1;
                        }
                    }
                }
                return true;
            }
            return false;
        }
    }
}
