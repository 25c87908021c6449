/*
 * Plays a hero grade-up scene each time the object is enabled. Up to three hero slots are filled
 * from the sprite and picture names set in the inspector. The grade-up effect appears two seconds
 * later, and on success a Spine success effect follows half a second after that. _isPlaying is set
 * on enable and cleared only on the success path or on disable, so a failed grade-up keeps
 * reporting that it is playing until the object is disabled or Clear is called. Disabling stops
 * the sequence, hides both effects and releases the thumbnail textures and materials.
 */
using UnityEngine;
using System.Collections;

public class Fx_HeroGradeup : MonoBehaviour
{
    public bool _isPlaying;
    public bool _gradeupSuccess;
    public string _heroPic0BgSpriteName;
    public string _heroPic1BgSpriteName;
    public string _heroPic2BgSpriteName;
    public string _heroThumb0SpriteName;
    public string _heroThumb1SpriteName;
    public string _heroThumb2SpriteName;
    public UISprite _heroPic0BgSprite;
    public UISprite _heroPic1BgSprite;
    public UISprite _heroPic2BgSprite;
    public UITexture _heroThumb0Sprite;
    public UITexture _heroThumb1Sprite;
    public UITexture _heroThumb2Sprite;
    public GameObject _heroGradeupFx;
    public GameObject _heroGradeupSuccessFx;
    
    IEnumerator Start()
    {
        // Waits at least one frame before reading the fields, so values assigned right after the
        // object is enabled are the ones shown.
        yield return new WaitForSeconds(0);
        // An empty background name hides the slot and clears its picture. A null name is not equal
        // to string.Empty, so it takes the filled branch below instead.
        if (_heroPic0BgSpriteName == string.Empty)
        {
            _heroPic0BgSprite.alpha = 0;
            _heroThumb0Sprite.mainTexture = null;
        }
        if (_heroPic0BgSpriteName != string.Empty)
        {
            _heroPic0BgSprite.alpha = 1;
            Util.SetHeroPicture(_heroThumb0Sprite, _heroThumb0SpriteName, UIDrawCall.Clipping.None);
            _heroPic0BgSprite.spriteName = _heroPic0BgSpriteName;
        }
        if (_heroPic1BgSpriteName == string.Empty)
        {
            _heroPic1BgSprite.alpha = 0;
            _heroThumb1Sprite.mainTexture = null;
        }
        if (_heroPic1BgSpriteName != string.Empty)
        {
            _heroPic1BgSprite.alpha = 1;
            Util.SetHeroPicture(_heroThumb1Sprite, _heroThumb1SpriteName, UIDrawCall.Clipping.None);
            _heroPic1BgSprite.spriteName = _heroPic1BgSpriteName;
        }
        if (_heroPic2BgSpriteName == string.Empty)
        {
            _heroPic2BgSprite.alpha = 0;
            _heroThumb2Sprite.mainTexture = null;
        }
        if (_heroPic2BgSpriteName != string.Empty)
        {
            _heroPic2BgSprite.alpha = 1;
            Util.SetHeroPicture(_heroThumb2Sprite, _heroThumb2SpriteName, UIDrawCall.Clipping.None);
            _heroPic2BgSprite.spriteName = _heroPic2BgSpriteName;
        }
        yield return new WaitForSeconds(2);
        _heroGradeupFx.SetActive(true);
        if (_gradeupSuccess)
        {
            yield return new WaitForSeconds(0.5f);
            _heroGradeupSuccessFx.SetActive(true);
            Ani.Play(_heroGradeupSuccessFx.GetComponent<SkeletonAnimation>(), "Appear", "Idle", null);
            _heroGradeupSuccessFx.GetComponent<SkeletonAnimation>().loop = false;
            _isPlaying = false;
        }
    }

    void OnEnable()
    {
        _isPlaying = true;
        StartCoroutine("Start");
    }

    void OnDisable()
    {
        StopCoroutine("Start");
        _isPlaying = false;
        _heroGradeupFx.SetActive(false);
        _heroGradeupSuccessFx.SetActive(false);
        _heroThumb0Sprite.mainTexture = null;
        _heroThumb0Sprite.material = null;
        _heroThumb1Sprite.mainTexture = null;
        _heroThumb1Sprite.material = null;
        _heroThumb2Sprite.mainTexture = null;
        _heroThumb2Sprite.material = null;
        
    }

    public void Clear()
    {
        // Runs the disable cleanup without disabling the component, so the scene can be reset
        // while the object stays active.
        OnDisable();
    }

}
