using System.Collections.Generic;

/// <summary>
/// Holds the timed battle triggers; each frame every trigger is pulled and the ones that fired
/// are dropped, so each acts once, in the order it was added.
/// </summary>
public class BtTriggerMgr
{
	private List<ZalraVan.BaseTrigger> _triggerList = new List<ZalraVan.BaseTrigger>();

	public void AddTrigger(ZalraVan.BaseTrigger trigger)
	{
		_triggerList.Add(trigger);
	}

	public void Update()
	{
		// A trigger may add new triggers while it fires; those wait for the next frame.
		List<ZalraVan.BaseTrigger> pulled = new List<ZalraVan.BaseTrigger>(_triggerList);
		foreach (ZalraVan.BaseTrigger trigger in pulled)
		{
			if (trigger.Pull())
			{
				_triggerList.Remove(trigger);
			}
		}
	}

	public void Clear()
	{
		_triggerList.Clear();
	}
}
