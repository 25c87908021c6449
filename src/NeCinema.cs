/// <summary>
/// Plays one cinema scene through the dungeon's cinema player and ends when the player reports it
/// has finished. The scene is identified by the current cinema trigger's map resource id and this
/// event's scene number. If either the player or the trigger is null, Activate does nothing and
/// IsEnd returns true at once, so the event is passed over. Deactivate clears the player. The
/// CnType and description are used here only in the log line.
/// </summary>
public class NeCinema : NodeEvent
{
	public enum CnType
	{
		None 		= 0,	// シネマ演出なし.
		BattlePre	= 1,	// バトル前.
		BattlePost	= 2,	// バトル後.
	}

	//-----------------------
	private int _sceneNo;
	public CnType _cntype = CnType.None;
	//-----------------------
	private string _playEventDesc;
	// sceneNoで必ず指定.

	private bool _barAction = true; //シネマバー出現演出を含めるかどうか
	/// <summary>
	/// Both bar flags are passed straight to the player's Play call.
	/// </summary>
	private bool _barCloseAction = true; //シネマバー閉演出を含めるかどうか

	//-----------------------
	public NeCinema( int sceneNo, CnType cnType, string playEventDesc, bool barAction, bool barCloseAction )
	{
		_sceneNo = sceneNo;
		_cntype = cnType;
		_playEventDesc = playEventDesc;
		_barAction = barAction;
		_barCloseAction = barCloseAction;
	}

	//-----------------------

	// GetNodeEventType.
	public override string GetNodeEventType() { return "NeCinema"; }
	
	// Activate.
	public override void Activate() 
	{
		if( Pj1._dungeon._cinemaPlayer == null ) {
			return;
		}
		if( Pj1._dungeon._cinemaTrigger == null ) {
			return;
		}
		// The trigger's _mapResId goes through Convert.ToInt32, so it must hold a value that
		// converts to an integer.
		int mapResId = System.Convert.ToInt32( Pj1._dungeon._cinemaTrigger._mapResId );
		Pj1._dungeon._cinemaPlayer.Play( mapResId, _sceneNo,_barAction,_barCloseAction);
		Util.Print( string.Format( "Pj1._cinemaPlayer.Play mapId({0}), sceneNo({1}) - NeCinema.Activate. CnType({2}) {3}", mapResId, _sceneNo, _cntype.ToString(), _playEventDesc ) );
	}

	// Deactivate.
	public override void Deactivate()
	{
		if( Pj1._dungeon._cinemaPlayer != null ) {
			Pj1._dungeon._cinemaPlayer.Clear();
		}
	}

	// Update.
	public override void Update()
	{
	}

	// LateUpdate.
    public override void LateUpdate()
    {
	}

	// End判定.
	public override bool IsEnd()
	{
		if( Pj1._dungeon._cinemaPlayer == null ) {
			return true;
		}
		if( Pj1._dungeon._cinemaTrigger == null ) {
			return true;
		}
		return Pj1._dungeon._cinemaPlayer.IsEnd();
	}
}
