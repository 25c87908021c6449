using System.Collections.Generic;

/// <summary>
/// Lets a battle held by TutorialCmdBattlePause play on.
/// </summary>
public class TutorialCmdBattlePlay : TutorialCmd
{
	public TutorialCmdBattlePlay(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		if (Pj1._battlePlayer != null)
		{
			Pj1._battlePlayer._playOrder = BattlePlayer.PlayOrder.Play;
		}
	}
}
