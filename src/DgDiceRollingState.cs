/*
 * Spawns the dice prefab that matches the chosen move count in front of the map camera, then ends
 * once 1.3 seconds of game time have passed.
 */
using UnityEngine;

public class DgDiceRollingState : DgState
{
    public DgDiceRollingState()
    {
    }

    public override DgState.Type GetStateType()
    {
        return DgState.Type.DiceRolling;
    }

    public override void Activate()
    {
        base.Activate();

        _activeGameTime = Time.time;

        GameObject obj = null;

        // The prefab name is built from the move count, so a count of 4 loads "Dice/Dice_4".
        int roopNoAccount = Pj1._dungeon._dungeonUi._dgDiceControlAction._nextMoveCount;
        obj = Util.CreateGameObject(ResourcesBundle.Load("Dice/Dice_" + roopNoAccount.ToString()));

        if (obj != null)
        {
            Vector3 pos = Pj1._dungeon._mapCamController.GetCamPos();
            // Places the dice at the camera's x and y, 10 units lower in z than the user marker.
            pos.z = Pj1._dungeon._userMarkerData._marker.transform.position.z + -10.0f;
            obj.transform.position = pos;
        }

        // Only the local reference is dropped. This state does not destroy the spawned object.
        obj = null;
    }

    public override void Deactivate()
    {
        base.Deactivate();
    }

    public override void Update()
    {
        // NULL.
    }

    public override void LateUpdate()
    {
        // NULL.
    }

    public override bool IsEnd()
    {
        // Uses Time.time, so the 1.3 second wait follows Unity's time scale.
        if (Time.time - _activeGameTime > 1.3f)
        {
            return true;
        }
        return false;
    }

    //--------------------------------------------------
    // Private Params
    //--------------------------------------------------
    private float _activeGameTime = 0f;
}
