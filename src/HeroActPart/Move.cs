/*
 * Moves the parent action's hero toward a target cell over a fixed duration, or idles in place
 * when there is no valid target. While the hero is the turn's main actor, it marks the start cell
 * and any target cell on the field. Completion is purely time-based, and Deactivate clears the
 * field marks.
 */
using UnityEngine;
using Spine;

namespace HeroActPart
{
    public class Move : Base
    {
        HeroAction _parentAction;
        BtPos _targetPos;

        bool _isTurnMainActor;
        bool _isTargetActionExist; // 이동 목표 cell 에 타겟(주로 몬스터) 이 있다. 즉, 이동이 아니라 공격이다.

        float _endTime;
        
        // node를 지정하지 않고 action 을 초기화. 일단은 move 가 없다.
        public Move(HeroAction parentAction, BtPos moveTargetPos, bool isTurnMainActor, bool isTargetActionExist)
        {
            _parentAction = parentAction;
            _targetPos = moveTargetPos;

            _isTurnMainActor = isTurnMainActor;
            _isTargetActionExist = isTargetActionExist;
        }

        public override HeroActPartType GetHeroActPartType()
        {
            return HeroActPartType.Move;
        }

        public override void Activate()
        {
            base.Activate();

            // 애니메이션 실행.
            _endTime = Time.time + BattleSetting.kHeroActPartMoveDur;

            // The mover gets the same duration that set _endTime, so the part ends when the
            // movement is timed to arrive; without a target, only the idle animation plays.
            if (_targetPos != BtPos.kInvalid)
            {
                _parentAction._btHero._heroMover.Activate(_targetPos, BattleSetting.kHeroActPartMoveDur, HeroAction.kIdleAniName);
            }
            else
            {
                Ani.Play(_parentAction._btHero.GetHeroSkelAni(), HeroAction.kIdleAniName);
            }

            // 메인 이동일 경우 필드 마크 표시한다.
            if (_isTurnMainActor == true)
            {
                BtPos startPos = _parentAction._btHero.GetPos();

                // 필드 마크.
                Pj1._battlePlayer._fieldMark.OnMark(startPos, BattleSetting.kMoveCellColor);
                // With no valid target, only the start cell is marked.
                if(_targetPos != BtPos.kInvalid)
                {
                    Pj1._battlePlayer._fieldMark.OnMark(_targetPos, BattleSetting.kMoveCellColor);
                }
            }
        }

        public override void Deactivate()
        {
            // Clears every field mark, including any this part did not set, because OffAll is used
            // rather than removing only its own cells.
            base.Deactivate();

            // 필드 마크
            Pj1._battlePlayer._fieldMark.OffAll();
        }

        public override bool IsEnd()
        {
            Util.Assert(IsActive());

            if (Time.time >= _endTime)
            {
                return true;
            }
            return false;
        }
    }
}
