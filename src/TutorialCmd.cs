using System;
using System.Collections.Generic;

/// <summary>
/// One row of a db_tutorial scene. TutorialEventPlayer calls Activate once, Update and OnTouch
/// each frame until IsEnd is true, then Deactivate. The base step does nothing and ends at once.
/// </summary>
public class TutorialCmd
{
	// db_tutorial row: cmd, actor_id, text, param1..N
	protected List<string> _cmdNode;

	protected TutorialEventPlayer _tutorialEventPlayer;

	public TutorialCmd(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer)
	{
		_cmdNode = cmdNode;
		_tutorialEventPlayer = tutorialEventPlayer;
	}

	public string GetCmd()
	{
		return _cmdNode[_tutorialEventPlayer._cmdIndexOf];
	}

	public string GetActorId()
	{
		return _cmdNode[_tutorialEventPlayer._actorIdIndexOf];
	}

	/// <summary>
	/// Parameter columns count from 1; a number past the table's param columns gives null.
	/// </summary>
	public string GetParam(int index)
	{
		if (index < 1 || index > _tutorialEventPlayer._paramIndexOfs.Count)
		{
			return null;
		}
		return _cmdNode[_tutorialEventPlayer._paramIndexOfs[index - 1]];
	}

	/// <summary>
	/// A stage given by name ("Camp") or by number ("2") as the int of BaseStage.Type.
	/// </summary>
	protected static int ParseStage(string stage)
	{
		return (int)Enum.Parse(typeof(BaseStage.Type), stage, true);
	}

	public virtual void Activate()
	{
	}

	public virtual void Deactivate()
	{
	}

	public virtual void Update()
	{
	}

	public virtual bool IsEnd()
	{
		return true;
	}

	public virtual void OnTouch(string name)
	{
	}
}
