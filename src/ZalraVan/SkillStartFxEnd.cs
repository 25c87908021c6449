using UnityEngine;

namespace ZalraVan
{
    /// <summary>
    /// Ends the show its SkillStartFxBegin started: restores the hero model's scale and the
    /// background colour.
    /// </summary>
    public class SkillStartFxEnd : BaseTrigger
    {
        private float _time;
        private SkillStartFxBegin _begin;

        public SkillStartFxEnd(float time, SkillStartFxBegin begin)
        {
            _time = time;
            _begin = begin;
        }

        public override bool Pull()
        {
            if (Time.time < _time)
            {
                return false;
            }
            if (_begin._modelTr != null)
            {
                _begin._modelTr.localScale = _begin._modelScale;
            }
            SkillStartFxBegin.SetBgColor(Color.white);
            return true;
        }
    }
}
