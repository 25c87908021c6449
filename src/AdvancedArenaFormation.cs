/// <summary>
/// Binds one numbered arena formation slot, found under the page at "Anchor/Formation_{index}", to
/// the FormationEdit base, and adds a total power label and a per-slot click callback. Init must
/// run first: it finds and activates the node, initializes the base with its "EditView" child and
/// caches the label. Draw then shows the team and its power, and Uninit clears the references.
/// </summary>
public class AdvancedArenaFormation : FormationEdit
{
	public delegate void OnClickHandler(int index);

	private OnClickHandler onClickCallback;

	private UnityEngine.Transform trsf_formation;

	private UILabel lbl_total_power;

	private int index = -1;

	public void Init(int _index, UnityEngine.Transform parentPage, OnClickHandler _onClickCallback, FormationEdit.OnClickHandler onClickHandler, OnEditHandler onEditHandler, OnViewHandler onViewHandler = null)
	{
		index = _index;
		onClickCallback = _onClickCallback;
		string pathWithTag = $"Anchor/Formation_{index}";
		trsf_formation = parentPage.Find(pathWithTag);
		// If the node is missing, Init asserts and returns early, so the base stays uninitialized
		// and the label stays null.
		if (trsf_formation == null)
		{
			Util.Assert(false, "AdvancedArenaFormation.cs/Init()/trsf_formation ? null");
			return;
		}
		trsf_formation.gameObject.SetActive(value: true);
		base.Init(trsf_formation.Find("EditView").gameObject, onClickHandler, onEditHandler, onViewHandler);
		lbl_total_power = trsf_formation.Find("Label_Power").GetComponent<UILabel>();
	}

	public override void Uninit()
	{
		base.Uninit();
		onClickCallback = null;
		lbl_total_power = null;
		trsf_formation = null;
	}

	public override void OnClick(UnityEngine.GameObject uiObj)
	{
		FormationCell cell = GetCell(uiObj);
		// The slot callback fires only when the clicked object is the cell's button object; the
		// base click handling runs in every case.
		if (cell != null && cell.BnCellGo == uiObj && onClickCallback != null)
		{
			onClickCallback(index);
		}
		base.OnClick(uiObj);
	}

	public void Draw(TeamData.Team team)
	{
		Active(team, Type.Normal);
		DrawPower(team);
	}

	public void DrawLeader()
	{
		base.DrawLeader();
	}

	public void DrawPower(TeamData.Team team)
	{
		int totalPower = 0;
		// Sums each hero's total power. For example, 1200 and 3400 show as 4600 with a group
		// separator from N0 formatting.
		for (int i = 0; i < team._dpHeroList.Count; i++)
		{
			HeroData.Hero heroData = GameData._heroData.GetHeroData(team._dpHeroList[i]._id);
			totalPower += heroData.GetTotalPower(null);
		}
		lbl_total_power.text = $"{totalPower:N0}";
	}

	public override void TitleView()
	{
		// Shows the hero count against a fixed cap of five, for example "(3/5)".
		lbl_unit_value.text = $"({GetHeroCount()}/5)";
	}
}
