/*
 * Wraps one battle sequence of the shared Pj1._battlePlayer as a node event. It either replays a
 * simulated result by count index or runs a manual battle from a node_battle_start XML element.
 * Activate picks the mode from the constructor that was used. Update and LateUpdate forward to the
 * player only while its sequence is active, and Deactivate shuts the sequence down.
 */
using System.Xml;

public class NeBattleSeq : NodeEvent
{
	/// <summary>
	/// Static, so each manual-mode construction overwrites it for every instance; this class never
	/// reads it.
	/// </summary>
	public static int _seqIdx = -1;
	//----------------------------------------------
	private XmlNode _nodeBattleStartNode;
	private int _countIdx = -1;

	//----------------------------------------------
	
	// バトル戦闘再生用.
	public NeBattleSeq( int countIdx )
	{
		_countIdx = countIdx;
	}

	// バトル戦闘手動用.
	public NeBattleSeq( XmlNode nodeBattleStartNode, int seqIdx = -1 )
	{
		_nodeBattleStartNode = nodeBattleStartNode;
		_seqIdx = seqIdx;
	}

	//----------------------------------------------

	// GetNodeEventType.
	public override string GetNodeEventType() { return "NeBattleSeq"; }
	
	// Activate.
	public override void Activate() 
	{
		// A countIdx other than -1 selects replay mode. The manual constructor leaves _countIdx at
		// -1 and sets the XML node instead, so only one branch applies.
		if( _countIdx != -1 ){
			Util.Assert( _nodeBattleStartNode == null, string.Empty );
			Pj1._battlePlayer.ActivateBattleSeq_ForSimResultPlay( _countIdx );
		}else if( _nodeBattleStartNode != null ){
			Pj1._battlePlayer.ActivateBattleSeq_ForManualBattle( _nodeBattleStartNode, null );
		}else{
			Util.Assert( false, string.Empty );
		}
	}

	// Deactivate.
	public override void Deactivate()
	{
		Pj1._battlePlayer.DeactivateBattleSeq();
	}

	// Update.
	public override void Update()
	{
		if( Pj1._battlePlayer.IsActiveBattleSeq() ) {
			Pj1._battlePlayer.Update();
		}
	}

	// LateUpdate.
    public override void LateUpdate()
    {
		if( Pj1._battlePlayer.IsActiveBattleSeq() ) {
			Pj1._battlePlayer.LateUpdate();
		}
	}

	// End判定.
	public override bool IsEnd()
	{
		bool isActivated = true;
		// IsEnd expects the battle player's sequence to be active, which holds between Activate
		// and Deactivate.
		Util.Assert( Pj1._battlePlayer.IsActiveBattleSeq() == isActivated, string.Empty );
		if( Pj1._battlePlayer.IsEnd() ) {
			return true;
		}
		return false;
	}
}
