/*
 * Shows a hero picture prize from `Param1`. The hero grade picks both the grade badge and the
 * background sprite, and the three-figure person code picks the thumbnail.
 */
using UnityEngine;

public class PicturePrizeIcon : ResultPrizeIcon
{
	public override void Draw(CommonPrize prize)
	{
		GameObject pictureGo = this._go.transform.Find("unlock_picture").gameObject;
		UITexture heroTexture = pictureGo.transform.Find("Sprite_Hero").GetComponent<UITexture>();
		UISprite bgSprite = pictureGo.transform.Find("Background").GetComponent<UISprite>();
		UISprite gradeSprite = pictureGo.transform.Find("Grade").GetComponent<UISprite>();
		// Both sprite names use the grade minus one, so grade 3 gives "grade_2" and
		// "picture_IconBg2".
		string gradeSpriteName = string.Format("grade_{0}", Util.GetHeroGrade(prize.Param1) - 1);
		string bgSpriteName = string.Format("picture_IconBg{0}", Util.GetHeroGrade(prize.Param1) - 1);
		string thumbName = string.Format("thumb{0}", Util.GetThreeFiguresHeroPersonCodeStr((uint)prize.Param1));
		gradeSprite.spriteName = gradeSpriteName;
		bgSprite.spriteName = bgSpriteName;
		Util.SetHeroThumb(heroTexture, thumbName, 0, UIDrawCall.Clipping.SoftClip);
		// The panel is activated only after its sprites and thumbnail are set.
		pictureGo.SetActive(true);
	}
}
