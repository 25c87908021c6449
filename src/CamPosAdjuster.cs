/*
 * Eases a camera adjustment offset toward a target. SetAdjPos sets the target, Update moves the
 * current offset toward it at a fixed 0.5 units per second, and GetAdjPos reads the current value.
 * The first target after Reset, given while both offsets are zero, is applied at once instead of
 * eased.
 */
using UnityEngine;

public class CamPosAdjuster
{
    private Vector3 _curAdjPos = Vector3.zero;
    private Vector3 _targetAdjPos = Vector3.zero;

    public CamPosAdjuster()
    {
    }

    public void Reset()
    {
        _curAdjPos = Vector3.zero;
        _targetAdjPos = Vector3.zero;
    }

    public void SetAdjPos(Vector3 adjPos)
    {
        // If a later target of zero has been fully reached, both offsets are zero again, so the
        // next call also counts as first and snaps.
        if(_curAdjPos == Vector3.zero && _targetAdjPos == Vector3.zero)
        {
            // 最初
            _curAdjPos = adjPos;
            _targetAdjPos = adjPos;
        }
        else
        {
            _targetAdjPos = adjPos;
        }
    }
    
    public Vector3 GetAdjPos()
    {
        return _curAdjPos;
    }

    public void Update()
    {
        if(_curAdjPos != _targetAdjPos)
        {
            const float AddPosBase = 0.5f;
            float moveLen = AddPosBase * Time.deltaTime;

            Vector3 diff = _targetAdjPos - _curAdjPos;
            // Snapping once the gap fits inside one frame's step prevents overshoot; e.g. with
            // deltaTime 0.02 the step is 0.01, so a remaining gap of 0.008 is closed exactly.
            if(diff.magnitude <= moveLen)
            {
                _curAdjPos = _targetAdjPos;
            }
            else
            {
                Vector3 dir = diff;
                dir.Normalize();
                _curAdjPos += dir * moveLen;
            }
        }
    }
}
