using System.Collections.Generic;

/// <summary>
/// Books an emphasis for later: once stage param3 shows page param4, TutorialMgr puts effect
/// param2 (Focus_in when empty) on the object of key param1.
/// </summary>
public class TutorialCmdButtonEmphasisReservation : TutorialCmd
{
	public TutorialCmdButtonEmphasisReservation(List<string> cmdNode, TutorialEventPlayer tutorialEventPlayer) : base(cmdNode, tutorialEventPlayer)
	{
	}

	public override void Activate()
	{
		TutorialGlobalData._emphasisReservationObjectName = GetParam(1);
		TutorialGlobalData._emphasisReservationFx = string.IsNullOrEmpty(GetParam(2)) ? TutorialCmdButtonEmphasis.kDefaultFx : GetParam(2);
		TutorialGlobalData._emphasisReservationScene = ParseStage(GetParam(3));
		TutorialGlobalData._emphasisReservationStageName = GetParam(4);
	}
}
