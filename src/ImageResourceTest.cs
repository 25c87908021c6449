/*
 * Test screen that drives four Spine skeletons with identical animation calls and switches between
 * two UI pages. Each animation method sets a one-shot clip on track 0 of every skeleton and queues
 * a looping Idle behind it, so all four fall back to idle together. The page selectors first hide
 * every page through PageReset and then enable only the chosen page's objects.
 */
using UnityEngine;

public class ImageResourceTest : MonoBehaviour
{
	public GameObject _heroSpineGroup;
	public GameObject _heroSpineUi;

	public SkeletonAnimation _512Hero;
	public SkeletonAnimation _256Hero;
	public SkeletonAnimation _512HeroS;
	public SkeletonAnimation _256HeroS;

	public GameObject _thumbnailPageUi;


	void Start()
	{

	}

	void Update()
	{

	}

	public void AnimationWin()
	{
		// Setting a clip on track 0 replaces whatever is playing there, and the Idle added next
		// waits in that track's queue.
		_512Hero.state.SetAnimation(0, "Win", false);
		_512Hero.state.AddAnimation(0, "Idle", true, 0);

		_256Hero.state.SetAnimation(0, "Win", false);
		_256Hero.state.AddAnimation(0, "Idle", true, 0);

		_512HeroS.state.SetAnimation(0, "Win", false);
		_512HeroS.state.AddAnimation(0, "Idle", true, 0);

		_256HeroS.state.SetAnimation(0, "Win", false);
		_256HeroS.state.AddAnimation(0, "Idle", true, 0);
	}

	public void AnimationAttack()
	{
		_512Hero.state.SetAnimation(0, "Attack_F", false);
		_512Hero.state.AddAnimation(0, "Idle", true, 0);

		_256Hero.state.SetAnimation(0, "Attack_F", false);
		_256Hero.state.AddAnimation(0, "Idle", true, 0);

		_512HeroS.state.SetAnimation(0, "Attack_F", false);
		_512HeroS.state.AddAnimation(0, "Idle", true, 0);

		_256HeroS.state.SetAnimation(0, "Attack_F", false);
		_256HeroS.state.AddAnimation(0, "Idle", true, 0);
	}

	public void SelectPage1()
	{
		PageReset();

		_heroSpineGroup.SetActive(true);
		_heroSpineUi.SetActive(true);
	}

	public void SelectPage2()
	{
		PageReset();

		_thumbnailPageUi.SetActive(true);
	}

	public void PageReset()
	{
		_heroSpineGroup.SetActive(false);
		_heroSpineUi.SetActive(false);

		_thumbnailPageUi.SetActive(false);
	}
}
