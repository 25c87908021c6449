/*
 * Moves a dungeon marker hop by hop along a list of nodes, and pauses at nodes that trigger
 * cinematic scenes. ComposeMoveNodeList builds the list from the marker's current node by calling
 * GetNextNode for each step. Activate takes that list, sets the hop duration and starts the first
 * hop, or ends at once if there is nowhere to go. Each frame, Update moves the marker from
 * _prePosition toward the next node and keeps the camera following. On arrival it either queues
 * scenes for that node or prepares the next hop. A small state machine then holds movement until
 * the scenes have played and the camera has returned, and EndMove places the marker on the last
 * node and sets the flag that IsEnd reports.
 */
using UnityEngine;
using System.Collections;
using System;

public class MarkerMove {
    private MarkerData _markerData = null;
    private ArrayList _moveNodeList = null;
    /// <summary>
    /// Index in _moveNodeList of the node the marker last reached; the current hop always targets
    /// the entry after it.
    /// </summary>
    private int _curNodeIdx = 0;

    /// <summary>
    /// Seconds per hop. Activate recomputes it as the Walk animation's duration times _jumpRate.
    /// </summary>
    private float _jumpDur = 0.3f;
    /// <summary>
    /// Time.time when the current hop began, stamped by PrepareMoveToNextNode; Update measures
    /// elapsed hop time from it.
    /// </summary>
    private float _jumpTime = -1f;
    private float _jumpRate = 1f;

    /// <summary>
    /// Start point of the hop now being interpolated; it is reset to the node's position only when
    /// a hop completes.
    /// </summary>
    Vector3 _prePosition = Vector3.zero; // 이동전위치

    bool _isEnd = false;

    /// <summary>
    /// Scene numbers collected at the node just reached, played one after another by Update.
    /// </summary>
    private System.Collections.Generic.Queue<int> _sceneNoQueue = new System.Collections.Generic.Queue<int>();
    /// <summary>
    /// Camera position saved before the camera moves to the marker for scenes, and restored once
    /// they finish.
    /// </summary>
    private Vector2 _camMoveToPathPos = Vector2.zero;

    /// <summary>
    /// Phases of a scene interlude. None means normal hopping; any other value suspends node
    /// movement in Update.
    /// </summary>
    enum ScenePlayState
    {
        None,
        CamMoveToMarker,
        Playing,
        CamMoveToPath,
    }

    ScenePlayState _scenePlayState = ScenePlayState.None;

    bool _endCheck = false;

    public void Activate(MarkerData markerData, ArrayList moveNodeList) {
        // 준비

        _markerData = markerData;
        _moveNodeList = moveNodeList;

        _curNodeIdx = 0;

        // Example: a 0.6 s Walk animation with _jumpRate 1 gives 0.6 s per hop.
        _jumpDur = Ani.GetDur(_markerData._marker.GetComponent<SkeletonAnimation>(), "Walk") * _jumpRate;
        _prePosition = _markerData._marker.transform.position;

        _isEnd = false;

        _scenePlayState = ScenePlayState.None;

        if(_markerData._type == MarkerData.Type.User) {
            // Only the user's marker prepares the camera. The first and last entries are read
            // here, so the list must not be empty.
            Pj1._dungeon._mapCamController.PrepareMarkerMove((DgNode)_moveNodeList[0], (DgNode)_moveNodeList[_moveNodeList.Count-1]);
        }

        // 움직이
        if(_curNodeIdx < _moveNodeList.Count - 1) {
            // The move counter is shown only when there is at least one hop to make.
            if(Pj1._dungeon._dungeonUi._moveCountGo != null)
                Pj1._dungeon._dungeonUi._moveCountGo.SetActive(true);

            PrepareMoveToNextNode();
        }
        else {
            // A list holding only the starting node, from zero moves or from a node with no
            // successor, goes straight to EndMove.
            EndMove();
        }
    }

    /// <summary>
    /// Ends the move: shows the counter at zero, plays the large effect for the current node, and
    /// places the marker on the list's last node.
    /// </summary>
    void EndMove() {
        _isEnd = true;

        if (Pj1._dungeon._dungeonUi._moveCountGo != null) {
            Pj1._dungeon._dungeonUi._moveCountGo.SetActive(true );
            Pj1._dungeon._dungeonUi._moveCountGo.GetComponent<Animator>().Play("DiceCount0", 0);
            Pj1._dungeon._dungeonUi._moveSprite.spriteName = "00";
        }

        // check cherry
        NodeNameComponent cherryComp = _markerData._curNode.GetNodeGo().GetComponent<NodeNameComponent>();
        if(cherryComp != null) {
            Pj1._fxMgr.PlayFx("Marker/big/" + cherryComp.eventName, cherryComp.transform.position);
        }

        _markerData.SetCurNode((DgNode)_moveNodeList[_moveNodeList.Count-1]);

        Vector3 position = _markerData.GetCurNode().GetPos();
        // The same -0.5 z offset used during hops, so the marker keeps its depth relative to the
        // node.
        position.z = position.z + -0.5f;
        _markerData._marker.transform.position = position;
    }

    /// <summary>
    /// Drops the node list and marker data and returns to the idle scene state; Activate must run
    /// again before Update uses them.
    /// </summary>
    public void Deactivate() {
        _markerData = null;
        _moveNodeList = null;

        _isEnd = false;
        _scenePlayState = ScenePlayState.None;
    }

    /// <summary>
    /// Faces the marker toward nextNode by flipping the sign of localScale.x: positive when
    /// nextNode's x is not smaller, negative otherwise. The scale is written only when the sign
    /// must change, so a marker at scale.x -1 moving right becomes 1.
    /// </summary>
    public static void SetMarkerDirection(GameObject markerGo, DgNode curNode, DgNode nextNode) {
        Vector3 scale = markerGo.transform.localScale;
        if(curNode.GetPos().x <= nextNode.GetPos().x) {
            if(scale.x < 0f) {
                scale.x *= -1f;
                markerGo.transform.localScale = scale;
            }
        }
        else {
            if(scale.x > 0f) {
                scale.x *= -1f;
                markerGo.transform.localScale = scale;
            }
        }
    }

    /// <summary>
    /// Starts one hop from _curNodeIdx. The move must not have ended yet.
    /// </summary>
    bool PrepareMoveToNextNode() {
        Util.Assert(_isEnd == false, string.Empty);

        // ui update
        if(Pj1._dungeon._dungeonUi._moveCountGo != null) {
            Pj1._dungeon._dungeonUi._moveCountGo.SetActive(true );
        }
        // Remaining hops. For example, with Count 4 and index 1 this is "2", which plays
        // DiceCount2 and shows sprite "02".
        string name = (_moveNodeList.Count - 1 - _curNodeIdx).ToString();

        if (Pj1._dungeon._dungeonUi._moveCountGo != null) {
            Pj1._dungeon._dungeonUi._moveCountGo.GetComponent<Animator>().Play("DiceCount" + name, 0);
            Pj1._dungeon._dungeonUi._moveSprite.spriteName = "0" + name;
        }

        // marker direction
        if(_moveNodeList.Count > _curNodeIdx + 1) {
            SetMarkerDirection(_markerData._marker, (DgNode)_moveNodeList[_curNodeIdx], (DgNode)_moveNodeList[_curNodeIdx + 1]);
        }

        SkeletonAnimation anim = _markerData._marker.GetComponent<SkeletonAnimation>();
        // Walk plays for the hop, followed by Idle.
        Ani.Play(anim, "Walk", "Idle");

        // Resets the hop clock, so Update's interpolation starts from rate 0.
        _jumpTime = Time.time;

        // check cherry
        NodeNameComponent cherryComp = _markerData._curNode.GetNodeGo().GetComponent<NodeNameComponent>();
        if(cherryComp != null) {
            Pj1._fxMgr.PlayFx("Marker/small/" + cherryComp.eventName, cherryComp.transform.position);
        }

        // The result is always true.
        return true;
    }

    /// <summary>
    /// Called each frame. It handles the scene phases first, then the hop in progress.
    /// </summary>
    public void Update() {
        if(_isEnd) {
            return;
        }


        // While _endCheck is set, Update does nothing; LateUpdate turns it into _isEnd.
        if (_endCheck)
        {
            return;
        }

        // scene update..
        if (_scenePlayState != ScenePlayState.None)
        {
            if (_scenePlayState == ScenePlayState.CamMoveToMarker)
            {
                if (Pj1._dungeon._mapCamController.IsMoving() == false)
                {
                    // Scenes start only after the camera has arrived at the marker.
                    _scenePlayState = ScenePlayState.Playing;

                    // The map id comes from the cinema trigger's resource id. The queue cannot be
                    // empty here, because this state is entered only after Count > 0 was checked.
                    int mapId = Convert.ToInt32(Pj1._dungeon._cinemaTrigger._mapResId);
                    int sceneNo = _sceneNoQueue.Dequeue();
                    if(Pj1._dungeon._cinemaPlayer != null) {
                        Pj1._dungeon._cinemaPlayer.Play(mapId, sceneNo, true, true);
                    }
                    Util.Print(string.Format("Pj1._cinemaPlayer.Play mapId({0}), sceneNo({1}) - MarkerMove.Update. ScenePlayState.CamMoveToMarker", mapId, sceneNo));
                }
            }
            else if (_scenePlayState == ScenePlayState.Playing)
            {
                // When a scene ends, the next queued one plays; once the queue is empty, the
                // camera heads back to the saved path position.
                if(Pj1._dungeon._cinemaPlayer != null && Pj1._dungeon._cinemaPlayer.IsEnd()) {
                    Pj1._dungeon._cinemaPlayer.Clear();

                    if(_sceneNoQueue.Count > 0) {
                        int mapId = Convert.ToInt32(Pj1._dungeon._cinemaTrigger._mapResId);
                        int sceneNo = _sceneNoQueue.Dequeue();
                        Pj1._dungeon._cinemaPlayer.Play(mapId, sceneNo, true, true);
                        Util.Print(string.Format("Pj1._cinemaPlayer.Play mapId({0}), sceneNo({1}) - MarkerMove.Update. ScenePlayState.Playing", mapId, sceneNo));
                    }
                    else {
                        _scenePlayState = ScenePlayState.CamMoveToPath;

                        Pj1._dungeon._mapCamController.MoveCamera(_camMoveToPathPos);
                    }
                }
            }
            else if (_scenePlayState == ScenePlayState.CamMoveToPath)
            {
                if (Pj1._dungeon._mapCamController.IsMoving() == false)
                {
                    _scenePlayState = ScenePlayState.None;

                    // Once the camera is back, movement resumes. The same frame then falls through
                    // to the node-move code with a freshly started hop.
                    if (_curNodeIdx < _moveNodeList.Count - 1)
                    {
                        PrepareMoveToNextNode();
                    }
                    else
                    {
                        EndMove();
                        return;
                    }
                }
            }

            // Any scene phase still running holds the marker where it is.
            if (_scenePlayState != ScenePlayState.None)
                return;
        }

        // node move..
        if (_curNodeIdx + 1 >= _moveNodeList.Count)
        {
            // The marker is already on the last node.
            EndMove();
            return;
        }

        Util.Assert(_curNodeIdx < _moveNodeList.Count - 1, string.Empty);
        DgNode nextNode = _moveNodeList[_curNodeIdx + 1] as DgNode;
        Util.Assert(nextNode != null, string.Empty);


        // Seconds elapsed in the current hop.
        float jumpTime = Time.time - _jumpTime;

        if(jumpTime < _jumpDur) {
            // Fraction of the hop done, from 0 up to below 1. For example, 0.2 s into a 0.5 s hop
            // gives 0.4, so the marker sits 40% of the way to the next node.
            float rate = Mathf.Min(jumpTime, _jumpDur) / _jumpDur;

            Vector3 prePos = _prePosition;
            Vector3 postPos = nextNode.GetPos();

            Vector3 dis = postPos - prePos;
            Vector3 curPos = prePos + dis * rate;
            // Depth is not interpolated: z takes the target node's z with the -0.5 offset.
            curPos.z = postPos.z + -0.5f;
            _markerData._marker.transform.position = curPos;


            if(_markerData._type == MarkerData.Type.User) {
                float totalCnt = _moveNodeList.Count - 1;
                // Overall path progress. With Count 5 (4 hops), index 1 and rate 0.5, it is 1.5 /
                // 4 = 0.375.
                float progress = ((float)_curNodeIdx + rate) / totalCnt;

                Pj1._dungeon._mapCamController.HandleMarkerMoving(curPos, progress);
            }
            else {
                // Other markers do not report progress; the camera is only shifted as needed to
                // keep them in view.
                Pj1._dungeon._mapCamController.SetMapCamPos(DgMapCamController.AdjustCamPosToSeeMarker(Pj1._dungeon._mapCamController.GetCamPos(), curPos, _markerData._type));
            }
        }
        else {
            // The hop is complete. The index advances, and the marker snaps exactly onto the node,
            // which becomes the next hop's start.
            _curNodeIdx++;

            Vector3 position = nextNode.GetPos();
            position.z += -0.5f;
            _markerData._marker.transform.position = position;
            _prePosition = position;


            if(_markerData._type == MarkerData.Type.User) {
                float totalCnt = _moveNodeList.Count - 1;
                // Progress on arrival is a whole-hop fraction. For example, 2 of 4 hops gives 0.5.
                float progress = (float)_curNodeIdx / totalCnt;

                Pj1._dungeon._mapCamController.HandleMarkerMoving(position, progress);
            }
            else {
                Pj1._dungeon._mapCamController.SetMapCamPos(DgMapCamController.AdjustCamPosToSeeMarker(Pj1._dungeon._mapCamController.GetCamPos(), position, _markerData._type));
            }
        
            _markerData.SetCurNode(nextNode);

            // Scenes are looked up only for the user marker, only when a cinema trigger exists,
            // and only at intermediate nodes. The final node never queues scenes here.
            if (Pj1._dungeon._cinemaTrigger != null && _markerData._type == MarkerData.Type.User && _curNodeIdx < _moveNodeList.Count - 1) {
                // Node ids are checked in order. The first one that leaves the queue non-empty
                // saves the camera position, sends the camera 0.3 up from the dungeon's current
                // node, and stops the loop.
                for (int i = 0; i < nextNode.GetNodeIdCount(); ++i) {
                    ArrayList mapResIdList = Pj1._dungeon._cinemaTrigger.GetSceneNo(nextNode.GetNodeId(i), "node", -1, "necessary");
                    foreach (int sceneNo in mapResIdList)
                    {
                        _sceneNoQueue.Enqueue(sceneNo);
                    }

                    if(_sceneNoQueue.Count > 0) {
                        _camMoveToPathPos = Pj1._dungeon._mapCamController.GetCamPos();
                        _scenePlayState = ScenePlayState.CamMoveToMarker;

                        Vector2 camMoveToMarkerPos = Pj1._dungeon.GetCurNode().GetPos();
                        camMoveToMarkerPos.y += 0.3f;
                        Pj1._dungeon._mapCamController.MoveCamera(camMoveToMarkerPos);
                        break;
                    }
                }
            }
            
            // With no scene pending, the next hop starts at once, or the move ends on the final
            // node.
            if(_scenePlayState == ScenePlayState.None) {
                if(_curNodeIdx < _moveNodeList.Count - 1) {
                    PrepareMoveToNextNode();
                }
                else {
                    EndMove();
                }
            }
        }
    }

    /// <summary>
    /// Applies _endCheck after the frame's updates by marking the move ended.
    /// </summary>
    public void LateUpdate() {
        if (_endCheck) {
            _isEnd = true;
        }
    }

    public bool IsEnd() {
        if (_isEnd) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks the successor of curNode. It returns null when there are none and the only successor
    /// when there is one. With two, the user marker's first move uses _pathChoiceSelNo (1 or 2) as
    /// a 1-based index, and every other case takes the first. More than two successors fails the
    /// assertion and returns null.
    /// </summary>
    static public DgNode GetNextNode(DgNode curNode, MarkerData markerData, bool isFirstMove) {
        Util.Assert(curNode != null, string.Empty);

        DgNode nextNode = null;
        ArrayList nextNodeList = curNode.GetNextDgNodeList();

        if (nextNodeList.Count == 0){
            nextNode = null;
        }
        else if(nextNodeList.Count == 1) {
            nextNode = nextNodeList[0] as DgNode;
        }
        else if(nextNodeList.Count == 2){
            if (markerData._type == MarkerData.Type.User && isFirstMove)
            {
                Util.Assert(markerData._pathChoiceSelNo == 1 || markerData._pathChoiceSelNo == 2, string.Empty);
                
                int idx = markerData._pathChoiceSelNo - 1;

                nextNode = nextNodeList[idx] as DgNode;
            }
            else {
                nextNode = nextNodeList[0] as DgNode;
            }
        }
        else {
            Util.Assert(false, string.Empty);
        }

        return nextNode;
    }

    /// <summary>
    /// 이동갈 노드 리스트 만들기.
    /// </summary>
    /// <returns></returns>
    static public ArrayList ComposeMoveNodeList(MarkerData markerData, int moveCount) {
        // The list starts with the current node, so Count is at most moveCount + 1. It stops early
        // at a dead end, or for the user marker after adding a boss monster node. For example,
        // moveCount 3 with a boss at step 2 gives [start, n1, boss].
        DgNode curNode = markerData.GetCurNode();

        ArrayList moveNodeList = new ArrayList();
        moveNodeList.Add(curNode);
        
        for (int i = 0; i < moveCount; ++i) {
            // i == 0 makes the path choice apply only to the first step.
            curNode = MarkerMove.GetNextNode(curNode, markerData, i == 0);

            if (curNode != null) {
                moveNodeList.Add(curNode);

                if(markerData._type == MarkerData.Type.User && curNode.GetNodeType() == DgNode.Type.Monster && curNode._monsterNodeData._isBoss) {
                    break;
                }
            }
            else {
                break;
            }
        }

        return moveNodeList;
    }
}
