/*
 * Fills one team member slot. The frame sprite is chosen from the hero's grade, and the hero
 * thumbnail is set on the texture. A heroCode of 0 means an empty slot: the thumbnail is cleared
 * and the frame is tinted black at half alpha.
 */
using UnityEngine;

public class AdvancedArenaMember
{
    private UISprite sprt_frame_bg = null;
    private UITexture txur_heroThumb = null;

    public AdvancedArenaMember()
    {
        
    }

    public void Init(Transform trsf_member)
    {
        if (trsf_member == null)
        {
            Util.Assert(false, "AdvancedArenaMember.cs/Init()/trsf_member ? null");
            return;
        }

        trsf_member.gameObject.SetActive(true);
        sprt_frame_bg = trsf_member.Find("Sprite_Frame_Grade").GetComponent<UISprite>();
        txur_heroThumb = trsf_member.Find("Sprite_HeroThum").GetComponent<UITexture>();
        return;
    }

    public void Uninit()
    {
        sprt_frame_bg = null;

        // Clears the texture and material before dropping the reference.
        if (txur_heroThumb != null)
        {
            txur_heroThumb.mainTexture = null;
            txur_heroThumb.material = null;
        }

        txur_heroThumb = null;
        return;
    }

    public void Draw(uint heroCode, int clothesIndex)
    {
        // The frame sprite is set before the empty-slot check, so it is also set when heroCode is
        // 0.
        sprt_frame_bg.spriteName = GetStrokeSprtName(heroCode);

        if (heroCode == 0)
        {
            txur_heroThumb.mainTexture = null;
            txur_heroThumb.material = null;
            sprt_frame_bg.color = Color.black;
            sprt_frame_bg.alpha = 0.5f;
        }
        else
        {
            Util.SetHeroThumb(txur_heroThumb, heroCode, clothesIndex, false, UIDrawCall.Clipping.AlphaClip);
            sprt_frame_bg.color = Color.white;
            sprt_frame_bg.alpha = 1f;
        }
        return;
    }

    /// <summary>
    /// Maps grades to frame sprites: 6 and 7 use S, 5 uses A, 3 and 4 use B, and 1 and 2 use D. Any
    /// other grade falls back to the B sprite.
    /// </summary>
    private string GetStrokeSprtName(uint heroCode)
    {
        string spriteName = string.Empty;
        int grade = Util.GetHeroGrade((int)heroCode);

        switch (grade)
        {
        case 6:
        case 7: spriteName = "strokeS_S_001"; break;
        case 5: spriteName = "strokeS_A_001"; break;
        case 3:
        case 4: spriteName = "strokeS_B_001"; break;
        case 1:
        case 2: spriteName = "strokeS_D_001"; break;
        default: spriteName = "strokeS_B_001"; break;
        }

        return spriteName;
    }
}
