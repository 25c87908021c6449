/*
 * Owns the starter-pack and loser-pack popups and passes Init, Update and Uninit to both. Update
 * and Uninit need Init first, because the fields start null.
 */
using UnityEngine;

public class PopupGechild
{
	public PopupGechildStarterPack _starterPack;
	public PopupGechildLoserPack _loserPack;

	public void Init ()
	{
		_starterPack = new PopupGechildStarterPack();
		_starterPack.Init();

		_loserPack = new PopupGechildLoserPack();
		_loserPack.Init();
	}

	public void Uninit ()
	{
		_starterPack.Uninit();
		_starterPack = null;

		_loserPack.Uninit();
		_loserPack = null;
	}

	public void Update ()
	{
		_starterPack.Update();
		_loserPack.Update();
	}
}
