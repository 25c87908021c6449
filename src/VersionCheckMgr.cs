/*
 * Wraps the version check: Init stores the object to attach to, Activate adds a
 * DivergenceVersionModule there and starts it, and Update polls it, destroying the module and
 * setting IsEnd once it reports done.
 */
using UnityEngine;

public class VersionCheckMgr {
	enum CHECKSTEP
	{
		NONE = 0,
		DIVERGENCE,
		VERSION
	}	
	
	//점검 단계
	CHECKSTEP _checkStep = CHECKSTEP.VERSION;

	GameObject _monoAttachObject = null;
	DivergenceVersionModule		_divergenceVersionModule = null;

	bool _isEnd = false;

	public bool IsEnd()
	{
		return _isEnd;
	}

	public void Init(GameObject attachObject)
	{
		_monoAttachObject = attachObject;
	}
	
	public void Activate ()
	{
		_checkStep = CHECKSTEP.VERSION;
		_divergenceVersionModule = _monoAttachObject.AddComponent<DivergenceVersionModule>();
		_divergenceVersionModule.StartDivergenceVersion();
	}
	
	public void Update ()
	{
		switch(_checkStep)
		{
		case CHECKSTEP.VERSION:
			HtHiveMgr._hiveInitResultCb = null;
			
			// Activate must run before Update, since VERSION is the starting step but the module
			// is only created in Activate.
			if(_divergenceVersionModule.IsEnd())
			{
				GameObject.Destroy(_divergenceVersionModule);
				_divergenceVersionModule = null;
				
				_isEnd = true;
			}
			break;
		}
	}
}
