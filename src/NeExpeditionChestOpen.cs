/*
 * Opens an expedition chest on the current node. Activate shows the drop item UI, starts the Input
 * animation for each gold, silver or stone prize of the node's expedition stage, plays box_open on
 * the chest and registers for game events. Update and LateUpdate then wait for one prize
 * animation's length before sending an expedition_prize_acquire request for the stage. The event
 * ends when OnGameEvent receives ExpeditionPrizeAcquireOutput. Deactivate removes the chest,
 * records the stage as last cleared and unregisters.
 */
using UnityEngine;

public class NeExpeditionChestOpen : NodeEvent
{
	private bool _isEnd = false;

	private enum ITEM_STEP
	{
		idle = 0,
		delay,
		nextaction
	};

	/// <summary>
	/// Steps go delay, then nextaction, then idle; idle means the request has been sent and only
	/// the game event is awaited.
	/// </summary>
	private ITEM_STEP _step;
	private Animator _goldAnimator = null;
	private Animator _silverAnimator = null;
	private Animator _stoneAnimator = null;
	private ExpeditionStage _stageData;
	/// <summary>
	/// Seconds left in the delay step; it starts at 0, so LateUpdate fills it on the first frame.
	/// </summary>
	private float _startTime;

	//-- HashIDの高速化
	int goldHeshKey = Animator.StringToHash( "UpsideUI_NodeItem_ExD_Gold_Input" );
	int silverHeshKey = Animator.StringToHash( "UpsideUI_NodeItem_ExD_Silver_Input" );
	int stoneHeshKey = Animator.StringToHash( "UpsideUI_NodeItem_ExD_Stone_Input" );
	int goldIdleHeshKey = Animator.StringToHash( "UpsideUI_NodeItem_ExD_Gold_Idle" );
	int silverIdleHeshKey = Animator.StringToHash( "UpsideUI_NodeItem_ExD_Silver_Idle" );
	int stoneIdleHeshKey = Animator.StringToHash( "UpsideUI_NodeItem_ExD_Stone_Idle" );

	public NeExpeditionChestOpen()
	{
	}

	public override string GetNodeEventType() { return "NeChestOpen"; }

	public override void Activate()
	{
		DgNode node = Pj1._dungeon.GetCurNode();

		Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive( false );
		Pj1._dungeon._dungeonUi._nodeDropItemMainGo.SetActive( true );

		int index = node._expeditionIndex;
		_stageData = GameData._expeditionData.GetStageFromIndex( index );

		for( int i=0; i<_stageData.PrizeCount; i++ ){
			// Prize types other than these three get no animation, and a repeated type looks up
			// and replays the same child again.
			switch( _stageData.GetPrize(i).Type ){
				case CommonPrize.CommonType.Gold:
					_goldAnimator = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.transform.FindChild("UpsideUI/Gold").GetComponent<Animator>();
					_goldAnimator.gameObject.SetActive( true );
					_goldAnimator.Play( goldHeshKey, 0 );
					break;
				case CommonPrize.CommonType.Silver:
					_silverAnimator = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.transform.FindChild("UpsideUI/Silver").GetComponent<Animator>();
					_silverAnimator.gameObject.SetActive( true );
					_silverAnimator.Play( silverHeshKey, 0 );
					break;
				case CommonPrize.CommonType.Stone:
					_stoneAnimator = Pj1._dungeon._dungeonUi._nodeDropItemMainGo.transform.FindChild("UpsideUI/Stone").GetComponent<Animator>();
					_stoneAnimator.gameObject.SetActive( true );
					_stoneAnimator.Play( stoneHeshKey, 0 );
					break;
			}
		}

		SkeletonAnimation skelAni = node._typeObjGo.GetComponent<SkeletonAnimation>();
		Ani.Play( skelAni, "box_open" );
		_step = ITEM_STEP.delay;
		Pj1._gameMgr.RegisterGameEventHandler( this, new GameMgr.GameEventHandler(OnGameEvent) );
	}

	public override void Deactivate()
	{
		DgNode node = Pj1._dungeon.GetCurNode();

		node.ClearNodeTypeObj();
		ExpeditionStage expeditionStage = GameData._expeditionData.GetStageFromIndex( node._expeditionIndex );
		GameData._expeditionData.LastClearStage = expeditionStage.Id;

		Pj1._gameMgr.UnregisterGameEventHandler( this );
	}

	// GameEventハンドラ.
	public bool OnGameEvent( Pj1.GameEvent gameEvent, object eventData )
	{
		switch( gameEvent )
		{
		case Pj1.GameEvent.ExpeditionPrizeAcquireOutput:
			Pj1._dungeon._dungeonUi.UpdateBootyCount();
			_isEnd = true;
			return true;
		}
		return false;
	}

	//-------------------------------------

	public override void Update()
	{
		switch( _step )
		{
		case ITEM_STEP.idle:
			break;

		case ITEM_STEP.delay:
			// Counting starts only after LateUpdate has set _startTime, so the first frame in the
			// delay step does nothing here.
			if( _startTime > 0 ){
				_startTime -= Time.deltaTime;
				if( _startTime <= 0 ){
					_step = ITEM_STEP.nextaction;
				}
			}
			break;

		case ITEM_STEP.nextaction:
			{
				_step = ITEM_STEP.idle;
				DgNode node = Pj1._dungeon.GetCurNode();
				ExpeditionStage expeditionStage = GameData._expeditionData.GetStageFromIndex( node._expeditionIndex );
				Util.Assert( expeditionStage != null, "Expedition Prize Error" );
				int stageNo = GameData._expeditionData.GetStageFromIndex( node._expeditionIndex ).Id;
				// Sends the Id of the stage at the node's expedition index.
				Pj1.RequestWww( "expedition_prize_acquire", Protocol.ExpeditionPrizeAcquire.MakeInput( stageNo ), true );
			}
			break;
		}
	}

    public override void LateUpdate()
    {
		switch( _step )
		{
		case ITEM_STEP.delay:
			// Whenever the timer is not running, it is loaded with the current state length of the
			// first prize animator present, in the order gold, silver, stone. For example, a 1.2 s
			// gold clip makes the delay last about 1.2 s after the first frame.
			if( _startTime <= 0 ){
				Animator ani = null;
				if( _goldAnimator != null ){
					ani = _goldAnimator;
				}else if( _silverAnimator != null ){
					ani = _silverAnimator;
				}else if( _stoneAnimator != null ){
					ani = _stoneAnimator;
				}
				_startTime = ani.GetCurrentAnimatorStateInfo(0).length;
			}
			break;
		}
	}

	public override bool IsEnd()
	{
		return _isEnd;
	}
}
