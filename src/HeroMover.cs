/*
 * Moves a hero in a straight line in screen space, from its position at activation to a target
 * over a set duration, driven by Update each frame. When time runs out or Deactivate is called
 * early, the hero's logical position snaps to the target and the optional post animation plays.
 */
using UnityEngine;


public class HeroMover
{
	private BtHero _btHero;
	private bool _isActive = false;
	private float _activeTime;
	private float _moveDur;
	private BtPos _originPos;
	private BtPos _targetPos;
	private string _postAniName;
	
	//
	
	public HeroMover(BtHero btHero)
	{
		_btHero = btHero;
	}
	
	public bool IsActive()
	{
		return _isActive;
	}
	
	public void Activate(BtPos targetPos, float moveDur, string moveAniName = null, string postAniName = null)
	{
		// Re-activating mid-move first finishes the old move, snapping the hero to the old target.
		if (IsActive() == true)
		{
			Deactivate();
		}
		
		_isActive = true;
		_activeTime = Time.time;
		_moveDur = moveDur;
		_originPos = _btHero.GetPos();
		_targetPos = targetPos;
		_postAniName = postAniName;
		
		if (moveAniName != null)
		{
			Ani.Play(_btHero.GetHeroSkelAni(), moveAniName, null, null);
		}
	}
	
	public void Deactivate()
	{
		bool isActive_ = true;
		Util.Assert(IsActive() == isActive_);
		
		_isActive = false;
		
		// During the move only the transform is set, so the logical position changes here alone.
		_btHero.SetPos(_targetPos);
		
		if (_postAniName != null && _postAniName.Length > 0)
		{
			Ani.Play(_btHero.GetHeroSkelAni(), _postAniName, null, null);
		}
	}
	
	public void Update()
	{
		if (IsActive() == false)
		{
			return;
		}
		
		float curTime = Time.time - _activeTime;
		// With moveDur 0 this test fails at once and the move ends without dividing by zero.
		if (curTime < _moveDur)
		{
			Vector3 originScrPos = Util.GetScrPos(_originPos, 1.0f);
			Vector3 targetScrPos = Util.GetScrPos(_targetPos, 1.0f);
			Vector3 diffPos = targetScrPos - originScrPos;
			
			// For example, moveDur 0.5 and 0.25 seconds elapsed give a ratio of 0.5, which puts
			// the hero halfway along.
			float curTimeRatio = Mathf.Min(curTime, _moveDur) / _moveDur;
			Vector3 moveAmount = diffPos * curTimeRatio;
			Vector3 newPos = originScrPos + moveAmount;
			_btHero.SetTransformPos(newPos);
		}
		else
		{
			Deactivate();
		}
	}
};
