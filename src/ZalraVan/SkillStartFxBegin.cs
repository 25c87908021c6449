using System.Collections.Generic;
using UnityEngine;

namespace ZalraVan
{
    /// <summary>
    /// Start of a skill's show: at _time the acting hero's model is enlarged and the battle
    /// background darkened; SkillStartFxEnd undoes both. The static fields describe the skill
    /// about to play and are refilled by the action before each trigger is made.
    /// </summary>
    public class SkillStartFxBegin : BaseTrigger
    {
        public static string _actHeroIid;
        public static uint _actHeroCode;
        public static uint _actHeroSkillCode;
        public static List<string> _targetHeroIidList = new List<string>();

        private float _time;
        private string _heroIid;
        public Transform _modelTr;
        public Vector3 _modelScale;

        public SkillStartFxBegin(float time)
        {
            _time = time;
            _heroIid = _actHeroIid;
        }

        public override bool Pull()
        {
            if (Time.time < _time)
            {
                return false;
            }
            // The action viewer tool plays skills with no battle player.
            BtHero hero = Pj1._battlePlayer != null ? Pj1._battlePlayer.GetHero(_heroIid) : null;
            if (hero != null)
            {
                _modelTr = hero._heroCmpt._heroModelGo.transform;
                _modelScale = _modelTr.localScale;
                _modelTr.localScale = _modelScale * BattleSetting.kSkillStartFxActHeroModelScale;
            }
            SetBgColor(BattleSetting.kSkillStartFxDarkColor);
            return true;
        }

        public static void SetBgColor(Color color)
        {
            if (Pj1._battlePlayer == null || Pj1._battlePlayer._battleBgGo == null)
            {
                return;
            }
            foreach (Renderer renderer in Pj1._battlePlayer._battleBgGo.GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetColor("_Color", color);
            }
        }
    }
}
