/*
 * Plays a timed hero reveal. It fills the UI sprites, portrait texture and name from the
 * configured names. Over about 2.6 seconds it then triggers the open effect, hides the pack
 * sprite, and shows the hero picture and its back effect. The portrait texture is unloaded when
 * the object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class Fx_HeroPicOpenUi : MonoBehaviour
{
    public string _heroPackSpriteName;
    public string _heroName;
    public string _heroThumbSpriteName;
    public string _heroClassSpriteName;
    public string _heroGradeSpriteName;
    public string _heroPicBgSpriteName;

    public UISprite _heroPackSprite;
    public UISprite _heroClassSprite;
    public UISprite _heroGradeSprite;
    public UISprite _heroPicBgSprite;
    public UITexture _heroThumbSprite;
    public UILabel _heroNameLabel;

    public GameObject _heroPicOpenFx;
    public GameObject _heroPicObj;
    public GameObject _heroBackEffect;

    IEnumerator Start()
    {
        _heroPackSprite.spriteName = _heroPackSpriteName;

        Util.SetHeroPicture(_heroThumbSprite, _heroThumbSpriteName, UIDrawCall.Clipping.None);

        _heroClassSprite.spriteName = _heroClassSpriteName;
        _heroGradeSprite.spriteName = _heroGradeSpriteName;
        _heroPicBgSprite.spriteName = _heroPicBgSpriteName;
        _heroNameLabel.text = _heroName;

        yield return new WaitForSeconds(0.2f);

        _heroPicOpenFx.SetActive(true);

        yield return new WaitForSeconds(2.2f);

        // At 2.4 s the pack is made invisible and its position tween is stopped before the picture
        // appears.
        _heroPackSprite.GetComponent<UISprite>().alpha = 0;
        _heroPackSprite.GetComponent<TweenPosition>().enabled = false;

        _heroPicObj.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        _heroBackEffect.SetActive(true);
    }

    void OnDestroy()
    {
        // Releases the texture currently shown on the thumbnail, so it is not kept after this UI
        // is gone.
        Resources.UnloadAsset(_heroThumbSprite.mainTexture);
    }
}
