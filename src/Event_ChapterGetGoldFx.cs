/*
 * Plays a gold-reward effect. OnEnable resets the label and flag to their AutoObjectTween start
 * positions, writes the first-prize gold as "+N" and starts EventStart, which shows the flag, the
 * gold animation and the amount in turn, then hides everything. SetFlag chooses the flag's episode
 * and difficulty sprites. Stop hides the parts and destroys the object.
 */
using UnityEngine;
using System.Collections;
using static Episode;

public class Event_ChapterGetGoldFx : MonoBehaviour
{
    public string _goldCountString;
    public GameObject _goldCountLabel;
    public GameObject _goldObj;
    public GameObject _flagObj;

	public 에피소드 _episode;
	public 난이도 _difficult;
	
	/// <summary>
	/// Finds the children "Sprite_Epsd" and "Sprite_Flag" by name under _flagObj. A value that
	/// matches no branch leaves that sprite's current name unchanged.
	/// </summary>
	public void SetFlag( 난이도 diff, 에피소드 epsd )
	{
		_episode = epsd;
		_difficult = diff;
		
		UISprite sprEpsd = _flagObj.transform.Find( "Sprite_Epsd" ).GetComponent< UISprite >();
		UISprite sprFlag = _flagObj.transform.Find( "Sprite_Flag" ).GetComponent< UISprite >();
		
		if( _episode == 에피소드.아테네	) sprEpsd.spriteName = "w_atenes";
		if( _episode == 에피소드.크레타	) sprEpsd.spriteName = "w_crete";
		if( _episode == 에피소드.트로이	) sprEpsd.spriteName = "w_troy";
		if( _episode == 에피소드.카멜롯	) sprEpsd.spriteName = "w_camelot";
		
		if( _difficult == 난이도.보통			) sprFlag.spriteName = "w_nomal";
		if( _difficult == 난이도.어려움			) sprFlag.spriteName = "w_hard";
		if( _difficult == 난이도.매우어려움		) sprFlag.spriteName = "w_elite";
	}
	
    /// <summary>
    /// Hides each part and destroys this object, so the effect cannot be enabled again afterwards.
    /// </summary>
    public void Stop()
    {
        StopCoroutine(EventStart());
        Ani.Stop(_goldObj.GetComponent<SkeletonAnimation>());
        _goldObj.SetActive(false);
        _goldCountLabel.SetActive(false);
        gameObject.SetActive(false);
		_flagObj.SetActive( false );
        gameObject.SetActive(false);

        Destroy(gameObject);
    }

    void OnEnable()
    {
        // Resets the positions on every enable, so a replay starts from _fromPosition rather than
        // where the last run ended.
        _goldCountLabel.transform.localPosition = _goldCountLabel.GetComponent<AutoObjectTween>()._fromPosition;
		_flagObj.transform.localPosition = _flagObj.GetComponent<AutoObjectTween>()._fromPosition;
        _goldCountLabel.GetComponent<tk2dTextMesh>().text = string.Format("+{0}", GameData._userData._firstPrizeGold);
        StartCoroutine(EventStart());
    }

    /// <summary>
    /// Timeline: flag at 0s, the "GetGold" animation (not looping) at 0.2s, the count label at
    /// 1.0s, and everything hidden at 3.0s.
    /// </summary>
    IEnumerator EventStart()
    {
		_flagObj.SetActive( true );
        yield return new WaitForSeconds(0.2f);

        _goldObj.SetActive(true);
        _goldObj.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "GetGold", false);
        yield return new WaitForSeconds(0.8f);

        _goldCountLabel.SetActive(true);
        yield return new WaitForSeconds(2f);

        _goldObj.SetActive(false);
        _goldCountLabel.SetActive(false);
        gameObject.SetActive(false);
		_flagObj.SetActive( false );
    }
}
