/*
 * A scroll-list cell built from a per-index prefab. Init loads Reward_Cell_{index}, adds it under
 * parent and takes the cell size from its BoxCollider. Active, Deactive and GetGameObject act on
 * that instance, and Uninit destroys it. Subclasses find their widgets in trsf_cell after
 * base.Init.
 */
using UnityEngine;

public class AdvancedArenaRewardCell : VerticalScrollCell
{
	protected Transform trsf_cell = null;
	
	public AdvancedArenaRewardCell()
	{
	}
	
	public virtual void Init(int index, Transform parent)
	{
		this.Index = index;
		
		string resourcePath = string.Format("UiPage/AdvancedArena/Reward_Cell_{0}", index);
		GameObject prefab = ResourcesBundle.Load(resourcePath) as GameObject;
		this.trsf_cell = Util.AddChild(parent.gameObject, prefab, true).transform;
		BoxCollider collider = trsf_cell.GetComponent<BoxCollider>();
		// Without a collider, width and height keep the base class values.
		if(collider != null){
			base.width = collider.size.x;
			base.height = collider.size.y;
		}
		
		Util.SetFont(this.trsf_cell);
	}

	public override void Uninit()
	{
		base.Uninit();
		
		if (this.trsf_cell != null) {
			GameObject.Destroy(this.trsf_cell.gameObject);
		}
		this.trsf_cell = null;
	}

	public override void Active()
	{
		base.Active();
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
}
