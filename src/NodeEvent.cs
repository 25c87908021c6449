using UnityEngine;


/// <summary>
/// ノードイベントの抽象クラス。
/// </summary>
public abstract class NodeEvent
{
	// public メソッド。
	public abstract string GetNodeEventType();

	// ノードイベントをアクティベートする。
	public abstract void Activate();

	// ノードイベントをディアクティベートする。
	public abstract void Deactivate();

	/// <summary>
	/// Called once per frame while this event is current.
	/// </summary>
	public abstract void Update();

	/// <summary>
	/// Called once per frame after Update while this event is current.
	/// </summary>
	public abstract void LateUpdate();

	// 終了したか。
	public abstract bool IsEnd();

	// protected コンストラクタ。
	protected NodeEvent()
	{
	}
}
