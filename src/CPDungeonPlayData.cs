/*
 * Holds tunable timing and distance values for the dungeon scene, which other components read. For
 * example, DgStatChangeAction reads _downHeroWindowActiveTime through the dungeon UI as the length
 * of its stat-bar animations.
 */
using UnityEngine;

public class CPDungeonPlayData : MonoBehaviour
{
    public float _fadeTime = 2.0f;              // 던전 씬 페이드인 아웃용
    public float _cameraTimeOffset = 0.1f;
    public float _cameraMoveDuration = 0.4f;

    /// <summary>
    /// Written as a division, so the default evaluates to 0.1.
    /// </summary>
    public float _gaugeMinTime = 1.0f / 10.0f;
    public float _gaugeMaxTime = 2.0f;
    public float _gaugeTimeOffset = 0.4f;
    public float _gaugeDelayTime = 0.3f;
    public float _gaugePostDelayTime = 0.971f;

    public float _downHeroWindowActiveTime = 2.0f;
    public float _chestUpdateTime = 2.0f;

    public float _diceControlSuccessPreTime = 2.0f;

    public float _autoPlayFirstStartDelay = 1.5f;
    public float _autoPlayBattleResultEndTimer = 4.0f;
    public float _autoPlayDicePageChangeDelay = 1.0f;

    
  
    public float _cherryUpdateTime = 2.0f;
    
    public float _dailydungeonPathChangeTime = 1.0f;
    public float _dailydungeonPathAlpha = 0.5f;

    public float _thiefCatchMoveDistance = 0.4f;
    public float _thiefCatchAcc = 0.3f;

    public float _userCatchMoveDistance = 0.8f;
    public float _userCatchAcc = 0.3f;

  
}
