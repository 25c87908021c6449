/*
 * Waits param 1 seconds from activation, measured with Time.time. Any touch sets the wait to 0, so
 * the command ends as soon as Time.time passes the start time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CnCmdWaitNextCommand : CnCmd
{
	public CnCmdWaitNextCommand(List<string> cmdNode, CinemaPlayer cinemaPlayer) : base(cmdNode, cinemaPlayer)
	{
	}

	public override void Activate()
	{
		string param = base.GetParam(1);
		this._waitTime = (float)Convert.ToDouble(param);
		this._startTime = Time.time;
	}

	public override void Deactivate()
	{
	}

	public override bool IsEnd()
	{
		return Time.time > this._startTime + this._waitTime;
	}

	public override void OnTouch(string name)
	{
		this._waitTime = 0f;
	}

	private float _startTime;

	private float _waitTime;
}
