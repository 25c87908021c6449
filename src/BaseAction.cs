using System;
using UnityEngine;

// <summary>
// 히어로를 움직이거나 공격 시키는 등의 애니메이션을 하는 동안 유저의 입력을 받지 않아야 한다.
// 가독성을 높이기 위해 애니메이션을 실행하기 위한 클래스를 정의.
// </summary>
public abstract class BaseAction
{
    /// <summary>
    /// The names match the action node names in the xml.
    /// </summary>
    public enum Type // xml node 의 이름을 정의.
    {
        Invalid = 0,
        LeaderSkill,
        StateUpdate,
        HeroAction,
        HeroActionsSimultaneously,
        CatapultAction,
        Move,
        Attack,
        None,
    };

    public BtHero _btHero;
    public bool _isActive;
    /// <summary>
    /// A value of -1 means no sp to restore on Deactivate.
    /// </summary>
    public int _sp = -1;

    public BaseAction(BtHero btHero, int sp)
    {
        _btHero = btHero;
        _sp = sp;
    }

    public abstract Type GetActionType();

    public virtual void Activate()
    {
        Util.Assert(_isActive == false);

        _isActive = true;
    }

    public virtual void Deactivate()
    {
        Util.Assert(_isActive);
        _isActive = false;

        // When the action ends, the hero's sp is forced back to the value given at construction if
        // it drifted.
        if (_btHero != null &&
            _sp != -1 &&
            _btHero._sp != _sp)
        {
            _btHero.SetSp(_sp, false);
        }
    }

    public abstract void Update();

    public abstract bool IsEnd();

    public bool IsActive()
    {
        return _isActive;
    }
}
