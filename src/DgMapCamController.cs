/*
 * Places the main camera over the dungeon map. Static helpers pick a point that frames a node and
 * the chain of nodes after it, then clamp that point so a marker stays on screen.
 * PrepareMarkerMove stores two offsets that HandleMarkerMoving blends by a 0 to 1 ratio while a
 * marker walks between nodes. MoveCamera starts a timed eased pan that Update advances each frame
 * until IsMoving turns false. Init must run before any instance call that reads or sets the camera
 * position, since they all use the cached camera object.
 */
using UnityEngine;

public class DgMapCamController
{
    private GameObject _mapCamera;
    private bool _isMoving;
    private float _moveStartTime;
    private Vector2 _moveStartPos;
    private Vector2 _moveTargetPos;
    /// <summary>
    /// Pan length in seconds, overwritten by MoveCamera each time a pan starts.
    /// </summary>
    private float _moveDuration = 0.5f;

    private Vector2 _startNodeCamAddVector = Vector2.zero;   // プレイヤー駒セッティング時に利用
    /// <summary>
    /// End node's camera offset minus the start node's, so adding all of it at ratio 1 yields
    /// exactly the end node's offset.
    /// </summary>
    private Vector2 _startToEndCamAddVector = Vector2.zero;   // プレイヤー駒セッティング時に利用

    public DgMapCamController()
    {
    }

    public void Init()
    {
        // Camera.main is looked up only here; a later change of main camera is not picked up until
        // Init runs again.
        _mapCamera = Camera.main.gameObject;
    }

    public void Uninit()
    {
        _mapCamera = null;
    }

    public Camera GetCam()
    {
        return _mapCamera.camera;
    }

    // ノードセットするときのポジション取得
    public static Vector2 GetSuitableCamPos(DgNode markerNode, int nodeCount = 6)
    {
        // Builds a bounding box from the marker node plus up to nodeCount nodes, always following
        // the first next node; the walk stops early at a node with no next node, and with
        // nodeCount 0 the box is just the marker.
        Vector2 markerPos = markerNode.GetPos();
        Vector2 minPos = markerPos;
        Vector2 maxPos = markerPos;
        DgNode node = markerNode.GetNextDgNodeList().Count > 0 ? markerNode.GetNextDgNodeList()[0] as DgNode : null;
        for(int i = 0; i < nodeCount && node != null; ++i)
        {
            DgNode nextNode = node.GetNextDgNodeList().Count > 0 ? node.GetNextDgNodeList()[0] as DgNode : null;
            Vector2 nodePos = node.GetPos();
            minPos.x = Mathf.Min(minPos.x, nodePos.x);
            minPos.y = Mathf.Min(minPos.y, nodePos.y);
            maxPos.x = Mathf.Max(maxPos.x, nodePos.x);
            maxPos.y = Mathf.Max(maxPos.y, nodePos.y);
            node = nextNode;
        }

        // Box centre, e.g. min (0,0) and max (4,2) give (2,1), which is then clamped so the marker
        // stays visible.
        Vector2 center = Vector2.zero;
        center.x = minPos.x + (maxPos.x - minPos.x) / 2;
        center.y = minPos.y + (maxPos.y - minPos.y) / 2;
        
        center = AdjustCamPosToSeeMarker(center, markerPos);

        return center;
    }

    /// <summary>
    /// Lets the camera sit at most 1.5 units left or right of the marker, at most Y1 below it and
    /// at most Y2 above it; non-user markers get 0.5 and 0.8 instead of 0.18 and 0.32. Example:
    /// camera (4,1), user marker (1,0): x is clamped to 2.5, and because the marker is 1 below the
    /// camera, which exceeds 0.32, y becomes 0.32.
    /// </summary>
    public static Vector2 AdjustCamPosToSeeMarker(Vector2 curCamPos, Vector2 markerPos, MarkerData.Type markerType = MarkerData.Type.User)
    {
        Vector2 result = curCamPos;

        float markerOffsetX = 1.5f;     // マーカーを画面中央に置いた場合に見切れないようにする
        float markerOffsetY1 = 0.18f;
        float markerOffsetY2 = 0.32f;
        if(markerType != MarkerData.Type.User)
        {
            markerOffsetY1 = 0.5f;
            markerOffsetY2 = 0.8f;
        }

        float camOffsetX = Mathf.Abs(result.x - markerPos.x);
        if(camOffsetX > markerOffsetX)
        {
            if(result.x > markerPos.x)
            {
                result.x = markerPos.x + markerOffsetX;
            }
            else
            {
                result.x = markerPos.x - markerOffsetX;
            }
        }

        float camOffsetY = Mathf.Abs(markerPos.y - result.y);
        // Marker above the camera uses the Y1 limit; marker below uses Y2, so the two directions
        // allow different slack.
        if(markerPos.y > result.y && camOffsetY > markerOffsetY1)
        {
            result.y = markerPos.y - markerOffsetY1;
        }
        else if(markerPos.y < result.y && camOffsetY > markerOffsetY2)
        {
            result.y = markerPos.y + markerOffsetY2;
        }

        return result;
    }

    public void SetMapCamPos(DgNode curNode)
    {
        Vector2 center = GetSuitableCamPos(curNode);

        // カメラセット
        Util.SetPos(_mapCamera, center.x, center.y);
    }

    public void SetMapCamPos(Vector2 camPos)
    {
        // カメラセット
        Util.SetPos(_mapCamera, camPos.x, camPos.y);
    }

    public void PrepareMarkerMove(DgNode startNode, DgNode endNode)
    {
        // For these end types the camera frames only the end node itself (count 0) and is lifted
        // 0.3 units.
        int endNodeCount = 6;
        float endNodeAddY = 0f;
        switch(endNode.GetNodeType())
        {
        case DgNode.Type.Chest:
        case DgNode.Type.Special_Chest:
        case DgNode.Type.Cherry:
        case DgNode.Type.HeroPic:
        case DgNode.Type.Monster:
            endNodeCount = 0;
            endNodeAddY = 0.3f;
            break;
        }

        // Offsets are kept relative to node positions so HandleMarkerMoving can add them to the
        // marker's live position as it moves.
        _startNodeCamAddVector = (Vector2)GetSuitableCamPos(startNode) - (Vector2)startNode.GetPos();

        Vector2 endNodeCamPos = (Vector2)GetSuitableCamPos(endNode, endNodeCount);
        endNodeCamPos.y += endNodeAddY;
        // Example: start offset (1,0) and end offset (0,0.3) give (-1,0.3); at ratio 0.5 the
        // camera sits at the marker plus (0.5,0.15).
        _startToEndCamAddVector = (endNodeCamPos - (Vector2)endNode.GetPos()) - _startNodeCamAddVector;

        // Puts the camera on the start framing right away.
        HandleMarkerMoving((Vector2)startNode.GetPos(), 0);
    }

    public void HandleMarkerMoving(Vector2 markerPos, float moveRatio)
    {
        Util.Assert(0 <= moveRatio && moveRatio <= 1.0f);

        // Marker position plus start offset plus the blended share of the start to end difference.
        Vector2 camPos = markerPos + _startNodeCamAddVector + _startToEndCamAddVector * moveRatio;
        Util.SetPos(_mapCamera, camPos.x, camPos.y);
    }

    public Vector3 GetCamPos()
    {
        return _mapCamera.transform.position;
    }

    public void MoveCamera(Vector2 targetPos)
    {
        // A new pan may not begin while one is still running.
        Util.Assert(_isMoving == false);

        // The Vector3 position is narrowed to Vector2, so only x and y are compared and stored.
        Vector2 camPos = GetCamPos();
        // Same position means nothing to animate, so _isMoving stays false and Update returns at
        // once.
        if(targetPos != camPos)
        {
            _isMoving = true;

            _moveStartTime = Time.time;
            _moveStartPos = camPos;
            _moveTargetPos = targetPos;

            // Takes the duration from the dungeon play data when present, otherwise 0.5 seconds.
            if(Pj1._dungeon._dungeonUi._cpDungeonPlayData != null)
            {
                _moveDuration = Pj1._dungeon._dungeonUi._cpDungeonPlayData._cameraMoveDuration;
            }
            else
            {
                _moveDuration = 0.5f;
            }
        }
        else
        {
            _isMoving = false;
        }
    }

    public bool IsMoving()
    {
        return _isMoving;
    }

    public void Update()
    {
        if(_isMoving == false)
        {
            return;
        }

        float elapsedTime = Time.time - _moveStartTime;
        Util.Assert((elapsedTime >= 0));
        if(elapsedTime < _moveDuration)
        {
            Vector2 moveVector = _moveTargetPos - _moveStartPos;
            // Cosine ease: (cos(π + π·t/d) + 1) / 2 rises from 0 to 1, slow at both ends; at half
            // the duration cos(1.5π) is 0, giving 0.5.
            SetMapCamPos(_moveStartPos + moveVector * ((Mathf.Cos(Mathf.PI + Mathf.PI*elapsedTime/_moveDuration)+1f)/2f));
        }
        else
        {
            // Once the duration has passed, lands exactly on the target and ends the pan.
            SetMapCamPos(_moveTargetPos);
            _isMoving = false;
        }
    }
}
