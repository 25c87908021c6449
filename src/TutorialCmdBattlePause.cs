using System.Collections.Generic;

/// <summary>
/// Holds the running battle so the next rows can explain it; TutorialCmdBattlePlay lets it go on.
/// </summary>
public class TutorialCmdBattlePause : TutorialCmd
{
	public TutorialCmdBattlePause(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		if (Pj1._battlePlayer != null)
		{
			Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Pause;
		}
	}
}
