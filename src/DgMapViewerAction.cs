/*
 * Pans the main camera over the dungeon map from mouse drags. Movement keeps its momentum after
 * release and is bent back toward nearby nodes when a step would leave them. Activate saves the
 * camera position as the home point. A tap, meaning a press and release at the same pixel, starts
 * a short animation back to that home point. Deactivate clears the saved point and all motion
 * state, and Init must run before Update so the camera references exist.
 */
using UnityEngine;

public class DgMapViewerAction
{
	#region definition
	
	private bool _touchDown;
	
	private Vector3 _startPosition = Vector3.zero;
	private Vector3 _pushPosition = Vector3.zero;
	private Vector3 _firstPosition = Vector3.zero;
	private float _deAcceleraterMax = 3;			//減速開始末端までの時間
	private float _deAcceleraterCur;				//現在の減速値
	private float _deReflAccelerate;				//反射時の減速値
	
	private float _directionDistance;				//方向ベクトルの強さ
	private float _nodeViewDistance = 1.1f;			//ノードを見つけるときの距離
	private int _jumoNodeIndex = 2;					//ジャンプノード数
	private float _sensitivity = 0.004f;			//スライドの感度
	private float _directionMinusTimer;				//方向ベクトルの強さマイナス時の値
	private Vector3 _directionAcc = Vector3.zero;	//方向ベクトル
	private float _directionMinusTime = 0.5f;		//方向ベクトルを減算してから、0になるまでの時間
	
	private bool _firstReturn;						//最初の位置に帰るフラグ
	private float _returnDistance;					//戻る距離
	private Vector3 _returnDirection = Vector3.zero;//戻る方向
	private float _returnTime;						//戻ってから経過した時間
	private float _returnMaxTime = 0.1f;			//戻る時間	

	private GameObject _mainCamGo;
	private Camera _mainCamera;
	private Transform _mainCameraTr;
	private bool _reflashPosition = false;
	
	private DgNode _preNode;
	
	#endregion
	
	public DgMapViewerAction()
    {
	}
	
	public void MoveCancle()
	{
		_directionDistance = 0;
		_touchDown = false;
	}
	
	/// <summary>
	/// Stores the unit direction and the distance from home, and Update lerps the camera back over
	/// _returnMaxTime seconds.
	/// </summary>
	public void StartReturn()
	{
		_firstReturn = true;
		_returnDirection = _mainCameraTr.position - _firstPosition;
		_returnDirection.Normalize();
		_returnDistance = Vector3.Distance(_firstPosition, _mainCameraTr.position);
		_returnTime = 0;
	}

	/// <summary>
	/// Snaps the camera home and freezes Update until Deactivate clears the flag.
	/// </summary>
	public void ReflashPosition()
	{
		_reflashPosition = true;
		_mainCameraTr.position = _firstPosition;
	}
	
	public void StopPosition()
	{
		_mainCameraTr.position = _firstPosition;	
	}
	
	#region Interface
	public void Init()
    {
		_mainCamGo = Camera.main.gameObject;
		_mainCamera = _mainCamGo.GetComponent<Camera>();

		_mainCameraTr = _mainCamera.transform;
	}
	
	public void Uninit()
    {
		_mainCamGo = null;
		_mainCamera = null;
	}
	
	public void Activate()
    {
		_firstPosition = _mainCameraTr.position;
	}
	
	public void Deactivate()
    {
		_firstPosition = Vector3.zero;
		_firstReturn = false;
		_touchDown = false;
		_reflashPosition = false;
		_deAcceleraterCur = 0;
		_directionDistance = 0;
	}
	
	public void Update()
    {
		if (CampMainPage.dragLock)
			return;

		// Update checks in this order: the drag lock, the freeze flag, the return animation, and
		// only then new input.
		if ( _reflashPosition == true )
		{
			return;
		}
		
		if (_firstReturn)
		{
			_returnTime += Time.deltaTime;
			float timeRate = _returnTime / _returnMaxTime;
            if (timeRate >= 1f)
			{
				timeRate = 1f;
			}
			
			if (_mainCameraTr.position != _firstPosition)
			{
				// Distance left shrinks linearly with time; with 0.1 s total, after 0.05 s the
				// camera sits halfway between where it started and home.
				_mainCameraTr.position = _firstPosition + (_returnDirection * (_returnDistance * (1f - timeRate)));
			}

			if (timeRate == 1f)
			{
				_firstReturn = false;
			}

			return;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			if (Pj1._dungeon._pauseMenuUi != null && Pj1._dungeon._pauseMenuUi.isActive())
			{
				return;
			}
			
			_startPosition = Input.mousePosition;
			_pushPosition = Input.mousePosition;			
			_touchDown = true;
			_deAcceleraterCur = 0;
			_directionDistance = 0;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			_touchDown = false;
			// Release at the exact press pixel counts as a tap, so it returns home instead of
			// keeping momentum.
			if (_pushPosition == Input.mousePosition)
			{
				StartReturn();
				_directionDistance = 0;
				_deAcceleraterCur = 0;
				return;
			}
		}
		
		//マウス押し込みした場合の座標の移動処理
		if (_touchDown)
		{
			// Direction points from the current mouse position back to the last sampled one, so
			// the camera moves opposite to the finger, like dragging the map.
			Vector3 direction = new Vector3(_startPosition.x - Input.mousePosition.x, _startPosition.y - Input.mousePosition.y, 0);
			
			direction.Normalize();
			
			//何かが入ってきた場合のみ方向を格納する
			if (direction != Vector3.zero)
			{
				_directionAcc = direction;	
			}

			// Step size is the per-frame pixel distance times 0.004, so a 50-pixel move gives 0.2
			// world units; anything of one pixel or less counts as still.
			float sens = Vector3.Distance(_startPosition, Input.mousePosition) * _sensitivity;
			
			//距離を計算し、動いた時間がボーダー値以上なら移動させる
			if (sens > _sensitivity)
			{
				_directionMinusTimer = 0;
				_directionDistance = sens;
			}
			else
			{
				_directionMinusTimer += Time.deltaTime;
				if (_directionMinusTime < _directionMinusTimer)
				{
					_directionMinusTimer = _directionMinusTime;
				}
				
				// While still, the step is scaled by timer / 0.5. The timer restarts at 0 after
				// each move, so a first still frame of about 0.016 s cuts the step to about 3
				// percent.
				_directionDistance *= _directionMinusTimer / _directionMinusTime;
			}
			
			_startPosition = Input.mousePosition;
		}
		else if (_directionDistance > 0)
		{
			_deAcceleraterCur += Time.deltaTime;
			// After release the step is multiplied each frame by 1 - elapsed / 3, so once 3 s have
			// passed the factor reaches zero or below and motion stops.
			_directionDistance *= 1 - (_deAcceleraterCur / _deAcceleraterMax);
			if (_directionDistance <= 0)
			{
				_deAcceleraterCur = 0;
				_directionDistance = 0;
			}
		}

		
		//移動量を移動させる
		if (_directionDistance > 0)
		{
			Vector3 position = _directionAcc * _directionDistance;
			
			//カメラの移動させようとしている場所にノードがあるかどうかを返す
			DgNode vxNode = GetNearNode(new Vector3(_mainCameraTr.position.x + position.x, _mainCamera.transform.position.y + position.y, 0));

			//ノードに当たらなかった場合、最も近いノードを設定する
			if (vxNode == null)
			{
				//最も近いノードを取得する。無かった場合、一番最初のノードを取得する。
				vxNode = GetNearNode( _mainCameraTr.position );
				if ( vxNode == null )
				{
					vxNode = _preNode;
				}
				if (vxNode == null)
				{
					System.Collections.Generic.Dictionary<int, DgNode>.Enumerator em = Pj1._dungeon._nodeTable.GetEnumerator();
					em.MoveNext();	
					vxNode = em.Current.Value;
				}
							
				//どのくらい反射させるかを算出するために、現在の方向を算出する
				Vector3 nodePos = vxNode.GetPos() - _mainCameraTr.position;
				nodePos.z = 0;
				nodePos.Normalize();
				// Moves the node-ward unit vector at most 0.5 toward the drag direction, so the
				// new heading lies between the two and bends back toward the node.
				Vector2 refl = Vector2.MoveTowards(new Vector2(nodePos.x, nodePos.y), new Vector2(_directionAcc.x, _directionAcc.y), 0.5f);

				_directionAcc = new Vector3(refl.x, refl.y, 0);
				
				//反射用に減速値を再計算する
				_deAcceleraterCur += ((_deAcceleraterMax - _deAcceleraterCur) * _deReflAccelerate);
				_directionDistance *= 1 - (_deAcceleraterCur / _deAcceleraterMax);
				position = _directionAcc * _directionDistance;
			}
			else
			{
				_preNode = vxNode;
			}

			//移動させる
			
			_mainCameraTr.Translate(position.x, position.y, 0);
		}
	}
	
	#endregion
	
	#region private function
	
	/// <summary>
	/// Returns the nearest node within _nodeViewDistance of vPos, ignoring z, or null if none is in
	/// range. It skips the last _jumoNodeIndex entries in table order and any node whose first id
	/// has _nodeNo of _jumoNodeIndex or less.
	/// </summary>
	private DgNode GetNearNode(Vector3 vPos)
	{
		DgNode getNode = null;
		float getLength = 0;
		System.Collections.Generic.Dictionary<int, DgNode>.Enumerator em = Pj1._dungeon._nodeTable.GetEnumerator();

        int limitIndex = 0;
		while (em.MoveNext())
        {
            limitIndex++;
            if (Pj1._dungeon._nodeTable.Count- _jumoNodeIndex< limitIndex)
            {
                continue;
            }

            DgNode nowNode = em.Current.Value;
            if (nowNode.GetNodeId(0)._nodeNo > _jumoNodeIndex)
            {
				Vector3 nodePos = nowNode.GetPos();
				nodePos.z = 0;
				float distance = Vector3.Distance(vPos, nodePos);
				if (getNode == null)
				{
					if (distance < _nodeViewDistance)
					{
						getNode = em.Current.Value;
						getLength = distance;
					}
				}
				else if (distance < getLength && distance < _nodeViewDistance)
				{
					getNode = em.Current.Value;
					getLength = distance;
				}
            }
		}
		
		return getNode;
	}
	
	#endregion
	
}
