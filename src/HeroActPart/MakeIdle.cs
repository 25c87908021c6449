/*
 * Switches the parent action's hero to its idle animation as a single-step action part that
 * finishes as soon as it is checked.
 */
using UnityEngine;
using Spine;

namespace HeroActPart
{
    public class MakeIdle : Base
    {
        HeroAction _parentAction;

        // node를 지정하지 않고 action 을 초기화. 일단은 move 가 없다.
        public MakeIdle(HeroAction parentAction)
        {
            _parentAction = parentAction;
        }

        public override HeroActPartType GetHeroActPartType()
        {
            return HeroActPartType.MakeIdle;
        }

        public override void Activate()
        {
            base.Activate();

            // 애니메이션 실행.
            Ani.Play(_parentAction._btHero._heroCmpt._heroModelGo.GetComponent<SkeletonAnimation>(), HeroAction.kIdleAniName);
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        public override bool IsEnd()
        {
            // Ends immediately, because the idle animation is started in Activate and nothing
            // waits for it.
            Util.Assert(IsActive());

            return true;
        }
    }
}
