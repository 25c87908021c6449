/*
 * Provides one row of a vertical scroll list of arena rankings. Init creates the cell prefab under
 * a parent, caches its sprites, labels and thumbnail, and takes its width and height from the
 * prefab's BoxCollider. Draw reads the ranking at this cell's Index from
 * GameData._advancedArenaData, links that ranking back to this cell and fills the row. Clicking
 * the cell passes its Index to the handler given to Init.
 */
using UnityEngine;

public class AdvancedArenaRankingCell : VerticalScrollCell
{
    public delegate void OnClickHandler(int index);

    private OnClickHandler    clickHandler = null;

    private Transform		  trsf_cell = null;

	private UISprite sprt_rank = null;
	private UISprite sprt_tier = null;

	private UILabel   lbl_rank = null;
	private UILabel   lbl_point = null;
	private UILabel   lbl_name = null;

	private UITexture txur_thumb = null;

    public void Init(int index, Transform parent, OnClickHandler _clickHandler)
	{
		// Index picks the ranking that Draw reads, and it is the value the click handler receives.
		Index = index;
        clickHandler = _clickHandler;

		GameObject uiObj = ResourcesBundle.Load("UiPage/AdvancedArena/AdvancedArenaRankingCell") as GameObject;
        trsf_cell = Util.AddChildInButton(parent.gameObject, uiObj, true).transform;

		sprt_rank = trsf_cell.Find("Sprite_Rank").GetComponent<UISprite>();
        sprt_tier = trsf_cell.Find("Sprite_Tier").GetComponent<UISprite>();

        lbl_rank = trsf_cell.Find("Label_Rank").GetComponent<UILabel>();
		lbl_point = trsf_cell.Find("Label_Point").GetComponent<UILabel>();
		lbl_name = trsf_cell.Find("Label_Name").GetComponent<UILabel>();

		txur_thumb = trsf_cell.Find("Texture_Thumb").GetComponent<UITexture>();

		// Without a collider, width and height keep their base-class values.
		BoxCollider boxCollider = trsf_cell.GetComponent<BoxCollider>();
		if( boxCollider != null )
		{
			width = boxCollider.size.x;
			height = boxCollider.size.y;
		}

		Util.SetFont(trsf_cell);
	}
	
	public override void Uninit()
	{
		base.Uninit();

        clickHandler = null;

		sprt_rank = null;
        sprt_tier = null;

		lbl_rank = null;
		lbl_point = null;
		lbl_name = null;

		txur_thumb = null;
		
        if (trsf_cell != null)
            Object.Destroy(trsf_cell.gameObject);

        trsf_cell = null;
	}
	
	public override void Active()
	{
		base.Active();
        
        // Active and Deactive only toggle the cell object. Draw ends by calling Active, so a drawn
        // cell is visible.
        trsf_cell.gameObject.SetActive(true);
	}
	
	public override void Deactive()
	{
		base.Deactive();

        trsf_cell.gameObject.SetActive(false);
	}
	
	public override GameObject GetGameObject()
	{
        return trsf_cell.gameObject;
    }
	
	public override void OnClick(GameObject uiObj)
	{
		base.OnClick(uiObj);

        // Only a click on the cell root counts; clicks on its child objects don't call the
        // handler.
        if (uiObj == trsf_cell.gameObject)
        {
            if (clickHandler != null)
                clickHandler(Index);
        }
	}

	public void Draw()
	{
        AdvancedArenaData.Ranking ranking = GameData._advancedArenaData.GetRanking(Index);
        // The ranking keeps a reference to the cell that is now showing it.
        ranking._currentCell = this;

		// Tier
		string tierKey = string.Format("pvpClass_{0:D3}", (int)ranking.Tier);
		sprt_tier.spriteName = tierKey;

		// Thumbnail
		Util.SetHeroThumb(txur_thumb, (uint)ranking.PersonCode, 0, true, UIDrawCall.Clipping.AlphaClip);

        // Point
        lbl_point.text = string.Format("{0:N0}", ranking.Point);

        // UserName
        lbl_name.text = ranking.UserName;

        // 3위 이상/미만
        if (ranking.Rank <= 3)
        {
            // Ranks 1 to 3 use a sprite, so rank 2 shows "rank2". From rank 4 on, the number is
            // printed, so 1234 shows as "1,234".
            sprt_rank.spriteName = string.Format("rank{0}", ranking.Rank);

            sprt_rank.gameObject.SetActive(true);
            lbl_rank.gameObject.SetActive(false);
        }
        else
        {
            lbl_rank.text = string.Format("{0:N0}", ranking.Rank);

            lbl_rank.gameObject.SetActive(true);
            sprt_rank.gameObject.SetActive(false);
        }

        // 출력
        Active();
	}
}
