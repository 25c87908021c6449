/*
 * Ends an expedition map: on activation it subscribes to game events and sends the expedition_end
 * request, and it reports finished once the ExpeditionEndOutput event arrives. Deactivate drops
 * the subscription.
 */
using System;

public class DgExpeditionEndState : DgState
{
	public override DgState.Type GetStateType()
	{
		return DgState.Type.MapClear;
	}

	public override void Activate()
	{
		base.Activate();
		Pj1._gameMgr.RegisterGameEventHandler(this, new GameMgr.GameEventHandler(this.OnGameEvent));
		Pj1.RequestWww("expedition_end", Protocol.ExpeditionEnd.MakeInput(), true);
	}

	public override void Deactivate()
	{
		base.Deactivate();
		Pj1._gameMgr.UnregisterGameEventHandler(this);
	}

	public override void Update()
	{
	}

	public override void LateUpdate()
	{
	}

	public bool OnGameEvent(Pj1.GameEvent gameEvent, object eventData)
	{
		Pj1.GameEvent gameEvent2 = gameEvent;
		// Returning true claims the ExpeditionEndOutput event; any other event is passed over with
		// false.
		if (gameEvent2 != Pj1.GameEvent.ExpeditionEndOutput)
		{
		}
		else
		{
			this._isEnd = true;
			return true;
		}
		return false;
	}

	public override bool IsEnd()
	{
		return this._isEnd;
	}

	private bool _isEnd;
}
