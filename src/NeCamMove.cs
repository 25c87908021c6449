/// <summary>
/// Moves the dungeon map camera to where the next queued node event will happen, and ends when the
/// camera stops. It belongs to one of three parent event states, chosen by the constructor and
/// recorded in _state. It peeks at element 0 of that parent's _nodeEventQueue through GetNodeCount
/// and GetNodeEvent. Activate maps the next event's type string to a target position, raises it by
/// 0.3 and passes it to _mapCamController.MoveCamera. With an empty queue it uses
/// DgMapCamController.GetSuitableCamPos for the current node. IsEnd polls the controller's
/// IsMoving.
/// </summary>
public class NeCamMove : NodeEvent
{
	private DgNodeEventState _parentNormal;	// 親Definition.
	private DgDailyNodeEventState _parentDaily;	// 親Definition.
	private DgTempleNodeEventState _parentTemple;	// 親Definition.
	
	private enum CAM_STATE
	{
		normal = 0,
		daily,
		temple
	};
	/// <summary>
	/// Selects which of the three parent fields is in use; each constructor fills only its own
	/// field.
	/// </summary>
	private CAM_STATE _state;
	
	public NeCamMove( DgNodeEventState parent ) {
		_parentNormal = parent;
		_state = CAM_STATE.normal;
	}
	public NeCamMove( DgDailyNodeEventState parent ) {
		_parentDaily = parent;
		_state = CAM_STATE.daily;
	}
	public NeCamMove( DgTempleNodeEventState parent ) {
		_parentTemple = parent;
		_state = CAM_STATE.temple;
	}

	public override string GetNodeEventType() { return "NeCamMove"; }
	
	public override void Activate() {
		UnityEngine.Vector2 targetPos = UnityEngine.Vector2.zero;
		if( GetNodeCount() > 0 ){
			UnityEngine.Vector2 camTargetPos = UnityEngine.Vector2.zero;

			NodeEvent ne = GetNodeEvent();
			string neType = ne.GetNodeEventType();
			// A type not listed here trips the assertion with the type name, and the target stays
			// at zero.
			switch( ne.GetNodeEventType() ) {		// 次のイベントタイプに合わせて、移動先を決める.
			case "NePathChoice":
			case "NeCinema":
			case "NeHold":
				camTargetPos = Pj1._dungeon.GetCurNode().GetPos();
				break;
			case "NeThiefAppear":
				DgNode appearNode = Pj1._dungeon.GetNode( Pj1._dungeon.GetThiefEvent()._appearNodeId );
				camTargetPos = appearNode.GetPos();
				break;
			case "NeTempleMonsterAppear":
				DgNode monsterAppearNode = Pj1._dungeon.GetNode( Pj1._dungeon.GetTempleMonsterEventData()._appearNodeId );
				camTargetPos = monsterAppearNode.GetPos();
				break;
			case "NeThiefCardCatch":
			case "NeThiefCatch":
			case "NeThiefDisappear":
			case "NeThiefCardDisappear":
			case "NeThiefEat":
			case "NeThiefRunway":
				camTargetPos = Pj1._dungeon.GetThiefEvent()._thiefMarkerData.GetCurNode().GetPos();
				break;
			// For thief moves the camera shifts only as far as needed to keep the thief marker in
			// view, starting from its current position, rather than centring on the node.
			case "NeThiefMove":
				{
					UnityEngine.Vector2 camCurPos = Pj1._dungeon._mapCamController.GetCamPos();
					UnityEngine.Vector3 targetThiefNodePos = Pj1._dungeon.GetThiefEvent()._thiefMarkerData.GetCurNode().GetPos();
					camTargetPos = DgMapCamController.AdjustCamPosToSeeMarker( camCurPos, targetThiefNodePos, MarkerData.Type.Thief );	// camCurPosにtargetThiefNodePosが映っていなければ、映るように調整する.
				}
				break;
			case "NeTempleMonsterUserCatch":
				camTargetPos = Pj1._dungeon.GetTempleMonsterEventData()._monsterMarkerData.GetCurNode().GetPos();
				break;
			// Same adjustment as the thief move, but for the temple monster's marker.
			case "NeTempleMonsterMove":
				{
					UnityEngine.Vector2 camCurPos = Pj1._dungeon._mapCamController.GetCamPos();
					UnityEngine.Vector3 monsterNodePos = Pj1._dungeon.GetTempleMonsterEventData()._monsterMarkerData.GetCurNode().GetPos();
					camTargetPos = DgMapCamController.AdjustCamPosToSeeMarker( camCurPos, monsterNodePos, MarkerData.Type.Monster );	// camCurPosにmonsterNodePosが映っていなければ、映るように調整する.
				}
				break;
			// Walks the node table in its enumeration order and starts matching once the current
			// node is reached. It takes the first Cherry node at or after that point that still
			// has a type object. If none is found the target stays at Vector2.zero, so the camera
			// heads for (0, 0.3).
			case "NeTempleCherryAcuqire":	// チェリー取得.
			case "NeTempleCherryUpdate":	// チェリーマス消去.
				bool isCurNode1 = false;
				foreach( DgNode node in Pj1._dungeon._nodeTable.Values ) {
					if( !isCurNode1 && node == Pj1._dungeon.GetCurNode() ) {
						isCurNode1 = true;
					}
					if( isCurNode1 && node.GetNodeType() == DgNode.Type.Cherry && node._typeObjGo != null ) {
						camTargetPos = node.GetPos();
						break;
					}
				}
				break;
			// Same scan as the cherry case, but it looks for Chest nodes.
			case "NeChestUpdate":
				bool isCurNode2 = false;
				foreach( DgNode node in Pj1._dungeon._nodeTable.Values ) {
					if( !isCurNode2 && node == Pj1._dungeon.GetCurNode() ) {
						isCurNode2 = true;
					}
					if( isCurNode2 && node.GetNodeType() == DgNode.Type.Chest && node._typeObjGo != null ) {
						camTargetPos = node.GetPos();
						break;
					}
				}
				break;
			default:
				Util.Assert( false, ne.GetNodeEventType().ToString() );
				break;
			}
			targetPos = camTargetPos;
			// The offset applies to every event-based target, including the marker-adjusted ones.
			// For example, a node at (2, 1) gives a camera target of (2, 1.3).
			targetPos.y += 0.3f;
		}else{
			// イベントがない場合は現在のカメラ位置をベースにする。カメラが一番右に寄っている場合は、左には動かさない。
			targetPos = DgMapCamController.GetSuitableCamPos( Pj1._dungeon.GetCurNode(), 6 );
		}
		Pj1._dungeon._mapCamController.MoveCamera( targetPos );
	}

	public override void Deactivate() {
	}
		
	public override void Update() {
	}

    public override void LateUpdate()
    {
    }

    public override bool IsEnd() {
		// 次が泥棒イベントだった場合は、カメラ移動は即時速くで終了扱い。
		if( GetNodeCount() > 0 ){	// イベントがある場合.
			NodeEvent ne = GetNodeEvent();
			// When the next event is NeThiefCatch, the camera move is started but not waited for,
			// so the catch begins while the camera is still travelling.
			if( ne.GetNodeEventType() == "NeThiefCatch" ) {
				return true;
			}
		}

		if( Pj1._dungeon._mapCamController.IsMoving() ) {
			return false;
		}
		return true;
	}

	//---------------------------------

	private int GetNodeCount()
	{
		switch( _state ) {
		case CAM_STATE.normal:	return _parentNormal._nodeEventQueue.Count;
		case CAM_STATE.daily:	return _parentDaily._nodeEventQueue.Count;
		case CAM_STATE.temple:	return _parentTemple._nodeEventQueue.Count;
		}
		// Fallback for a _state outside the three enum values; it is treated as an empty queue.
		return 0;
	}

	private NodeEvent GetNodeEvent()
	{
		switch( _state ) {
		// The head of the queue is only read, never removed; callers check GetNodeCount first.
		case CAM_STATE.normal:	return _parentNormal._nodeEventQueue[0] as NodeEvent;
		case CAM_STATE.daily:	return _parentDaily._nodeEventQueue[0] as NodeEvent;
		case CAM_STATE.temple:	return _parentTemple._nodeEventQueue[0] as NodeEvent;
		}
		return null;
	}
}
