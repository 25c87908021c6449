/*
 * Holds the event sequence for a fixed number of seconds. Activate sets the release time to
 * Time.time plus the hold time, and IsEnd returns true from then on. A hold of zero ends at the
 * first check.
 */
using UnityEngine;
						   
public class NeHold : NodeEvent
{
	private float _holdTime;	// 保持時間
	private float _releaseTargetTime;	// 釈放時刻	
	public NeHold( float holdTime )
	{
		_holdTime = holdTime;
	}

	public override string GetNodeEventType() { return "NeHold"; }

	public override void Activate()
	{
		_releaseTargetTime = Time.time + _holdTime;
	}
		
	public override void Deactivate()
	{
	}

	public override void Update()
	{
	}

    public override void LateUpdate()
    {
	}

	public override bool IsEnd()
	{
		if( Time.time >= _releaseTargetTime ){
			return true;
		}
		return false;
	}
}
