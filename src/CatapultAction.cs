/*
 * Plays one catapult strike on a wall described by an XML node. Activate starts the attack
 * animation and a hit effect at the wall. Update applies the wall's damage once after a short
 * delay, and IsEnd reports completion once the animation length plus a margin has passed. It has
 * no hero, so the base Deactivate skips the SP restore.
 */
using UnityEngine;
using System;
using System.Xml;
using Spine;

public class CatapultAction : BaseAction
{
    /// <summary>
    /// Must contain exactly one wall child with iid, hp and damage attributes; both Activate and
    /// Update assert this.
    /// </summary>
    XmlNode _catapultNode;
    float _activeTime;

    float _actionDur;

    // hit 효과.
    float _attackHitTime = 0.4f; // 공격 후 n 시간 뒤에 hit 효과.
    bool _isHited;

    public CatapultAction(XmlNode catapultNode) : base(null, -1)
    {
        _catapultNode = catapultNode;
    }

    public override Type GetActionType()
    {
        return Type.CatapultAction;
    }

    public override void Activate()
    {
        base.Activate();

        _activeTime = Time.time;
        _isHited = false;

        SkeletonAnimation skel = Pj1._battlePlayer._btCatapult._catapultGo.transform.GetComponent<SkeletonAnimation>();
        Ani.Play(skel, "Attack", "Idle");
        
        _actionDur = Ani.GetDur(skel, "Attack") + 0.5f; // 공격 모션이 끝나고도 기다리는 시간이 0.5 정도 필요하다.

        XmlNodeList wallNodes = _catapultNode.SelectNodes("./wall");
        Util.Assert(wallNodes.Count == 1);
        XmlNode wallNode = wallNodes[0];
        BtWall wall = Pj1._battlePlayer.GetWall(wallNode.Attributes["iid"].Value);

        // 벽 타격 필드 fx 생성.
        Pj1._battlePlayer._fieldCellFxMgr.PlayBattleFx(wall._pos, "FX_Blunt_Hit");
    }

    public override void Deactivate()
    {
        base.Deactivate();
    }

    public override void Update()
    {
        if (_isHited == false)
        {
            float diffTime = (Time.time - _activeTime);
            if (diffTime > _attackHitTime)
            {
                XmlNodeList wallNodes = _catapultNode.SelectNodes("./wall");
                Util.Assert(wallNodes.Count == 1);
                XmlNode wallNode = wallNodes[0];
                int hp = Convert.ToInt32(wallNode.Attributes["hp"].Value);
                int damage = Convert.ToInt32(wallNode.Attributes["damage"].Value);
                // The damage attribute is negated before use, so a value of 30 reaches
                // ApplyHpChange as -30, together with the node's hp.
                damage *= -1;
                BtWall wall = Pj1._battlePlayer.GetWall(wallNode.Attributes["iid"].Value);
                wall.ApplyHpChange(damage, hp); // 벽은 hp 값만 있다.
		    
                _isHited = true;
            }
        }
    }

    public override bool IsEnd()
    {
        // Completion depends only on elapsed time, not on whether the hit was applied; with a
        // non-negative animation length the end comes at least 0.5 s after activation, later than
        // the 0.4 s hit.
        float diffTime = (Time.time - _activeTime);
        if (diffTime > _actionDur)
        {
            return true;
        }

        return false;
    }
}
