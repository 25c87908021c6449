/*
 * Plays a fixed, scripted battle between two five-hero teams on a grid of 21 field marks, driving
 * Spine skeleton animations, tk2d sprite tints and NGUI labels. Start looks up the scene objects
 * by name and then launches one master coroutine, which chains the entry scene, the leader skills
 * and six turns, each waiting for the one before to finish. Update keeps each hero's UI tag on its
 * frame, advances a play-time label, and slides the frame held in ObjMoveA toward ObjMoveB, so a
 * turn only assigns those two fields to start a move. Grid highlights, tags and spawned effects
 * are shared state that each turn sets up and clears with FieldMarkHide and HeroTagActive(false)
 * before the next turn begins. OnGUI draws a full-screen texture whose alpha fades from opaque to
 * clear.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// The MonoBehaviour lifecycle runs the show: Start fills the private references, Update and OnGUI
/// run each frame, and the coroutines step the script forward.
/// </summary>
public class battle_control_test : MonoBehaviour {

	/// <summary>
	/// Object with a UILabel component that PlayTime rewrites each frame.
	/// </summary>
	public GameObject _playTime;
	/// <summary>
	/// Object whose Animator plays "UiAni_shakeCamera" on each hit.
	/// </summary>
	public GameObject _motionTweenTarget;

	/// <summary>
	/// Seconds since the first Update, summed from Time.deltaTime. SkillBoxAAction and
	/// SkillBoxBAction take a parameter of the same name that hides this field inside them.
	/// </summary>
	private float _time;

	/// <summary>
	/// Objects that carry the SkeletonAnimation of each hero; animations are set on these, while
	/// their positions come from the matching _battleHeroFrame objects.
	/// </summary>
	public GameObject _teamAHero1;
	public GameObject _teamAHero2;
	public GameObject _teamAHero3;
	public GameObject _teamAHero4;
	public GameObject _teamAHero5;

	public GameObject _teamBHero1;
	public GameObject _teamBHero2;
	public GameObject _teamBHero3;
	public GameObject _teamBHero4;
	public GameObject _teamBHero5;

	/// <summary>
	/// Frames that are moved on the grid; FollowingBtHeroUi derives each tag position from these.
	/// </summary>
	public GameObject _battleHeroFrameA1;
	public GameObject _battleHeroFrameA2;
	public GameObject _battleHeroFrameA3;
	public GameObject _battleHeroFrameA4;
	public GameObject _battleHeroFrameA5;

	public GameObject _battleHeroFrameB1;
	public GameObject _battleHeroFrameB2;
	public GameObject _battleHeroFrameB3;
	public GameObject _battleHeroFrameB4;
	public GameObject _battleHeroFrameB5;

	/// <summary>
	/// Effect templates that are never shown directly: EffectPosition and EffectPositionSM clone
	/// them and destroy the clone after one second.
	/// </summary>
	public GameObject _effectSwordHit;
	public GameObject _effectHammerHit;
	public GameObject _effectArrowHit;
	public GameObject _effectLightningHit;


	public GameObject _effectSkillStart;
	public GameObject _effectCriStart;

	/// <summary>
	/// Private references are found by scene name in FindFieldMark and stay null until Start runs.
	/// </summary>
	private GameObject Info_Attacker;
	private GameObject Info_Defender;

	private GameObject BattleStartSign;

	/// <summary>
	/// Grid cells named field_mark_ plus two digits, the first from 0 to 6 and the second from 0 to
	/// 2. Their MeshRenderer toggles show a highlight, and their local positions are used as the
	/// spots where heroes stand and effects appear.
	/// </summary>
	private GameObject field_mark_00;
	private GameObject field_mark_01;
	private GameObject field_mark_02;
	private GameObject field_mark_10;
	private GameObject field_mark_11;
	private GameObject field_mark_12;
	private GameObject field_mark_20;
	private GameObject field_mark_21;
	private GameObject field_mark_22;
	private GameObject field_mark_30;
	private GameObject field_mark_31;
	private GameObject field_mark_32;
	private GameObject field_mark_40;
	private GameObject field_mark_41;
	private GameObject field_mark_42;
	private GameObject field_mark_50;
	private GameObject field_mark_51;
	private GameObject field_mark_52;
	private GameObject field_mark_60;
	private GameObject field_mark_61;
	private GameObject field_mark_62;

	/// <summary>
	/// Two skill banners, one per team, each made of an animated box, a text label and a hero
	/// picture.
	/// </summary>
	private GameObject _skillInfoBoxA;
	private GameObject _skillInfoTxA;
	private GameObject _skillInfoPicA;

	private GameObject _skillInfoBoxB;
	private GameObject _skillInfoTxB;
	private GameObject _skillInfoPicB;

	/// <summary>
	/// One UI tag per hero; the B tags use the same layout as the A tags.
	/// </summary>
	private GameObject BtHeroUiA1;
	private GameObject BtHeroUiA2;
	private GameObject BtHeroUiA3;
	private GameObject BtHeroUiA4;
	private GameObject BtHeroUiA5;

	private GameObject BtHeroUiB1;
	private GameObject BtHeroUiB2;
	private GameObject BtHeroUiB3;
	private GameObject BtHeroUiB4;
	private GameObject BtHeroUiB5;

	/// <summary>
	/// Pair read by Update: while both are non-null, ObjMoveA slides toward ObjMoveB. They are
	/// never cleared, so the last pair stays set after the frame arrives.
	/// </summary>
	private GameObject ObjMoveA;
	private GameObject ObjMoveB;


	/// <summary>
	/// FindFieldMark has to run before the coroutine starts, because its first step calls
	/// HeroTagActive, which uses the tag references.
	/// </summary>
	void Start () {

		FindFieldMark();
		StartCoroutine(BattleEventFlot());


	}

	/// <summary>
	/// Start runs before the first Update, so the tag and mark references are already set here.
	/// </summary>
	void Update(){
		FollowingBtHeroUi();
		PlayTime();
		if(ObjMoveA != null && ObjMoveB !=null){
			// MoveTowards moves the frame by at most 0.008 units per frame in world space, and the
			// step depends on frame rate. For example, at 60 frames per second, closing a gap of 1
			// unit takes 125 frames, about 2.1 seconds. The move is therefore still going on after
			// the 0.5 s wait that the turns use.
			ObjMoveA.transform.position = Vector3.MoveTowards(ObjMoveA.transform.position, ObjMoveB.transform.position, 8.0f*0.001f);
		}
	}

	/// <summary>
	/// Master script: each yield on StartCoroutine waits until that stage has ended, so the stages
	/// never overlap. The fixed waits between them give the pacing: 1 s, intro, 1 s, leader skills,
	/// then 0.5 s before each of the six turns.
	/// </summary>
	IEnumerator BattleEventFlot(){

		// All tags start hidden, so only the tags the turns turn on are shown.
		HeroTagActive(false);
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(HeroStartPositionSetFlot());
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(LeaderSkillActionFlot());
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(Flot1_Turn1TeamAHero1Attack());
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(Flot2_Turn2TeamAHero2Attack());
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(Flot3_Turn3TeamAHero3Attack());
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(Flot4_Turn4TeamAHero4Attack());
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(Flot5_Turn5TeamBHero5Attack());
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(Flot6_Turn6TeamAHero5Attack());
		
	}
	/// <summary>
	/// Turn 6 follows the same pattern as the other turns: flash all tags, show the attacker's tag,
	/// tint the reachable cells blue, narrow them down, walk, tint the attack range red, mark the
	/// attacker and target cells, set the defender to defend, then attack, hit effect, camera
	/// shake, and finally clear everything.
	/// </summary>
	IEnumerator Flot6_Turn6TeamAHero5Attack()
	{
		// ----------------------------------------------------------------	
		// 턴 전투 시작 신호		
		yield return new WaitForSeconds( 0.1f);
		// All ten tags are shown for 0.5 s as the sign that a turn begins, then hidden again
		// before only the attacker's tag comes back.
		HeroTagActive(true);		
		yield return new WaitForSeconds( 0.5f);
		HeroTagActive(false);
		yield return new WaitForSeconds( 0.1f);		
		BtHeroUiA5.SetActive(true);
		yield return new WaitForSeconds( 0.5f); 
				
		// 공격자 주위로 이동가능한 경로 표시(BULE)
		SpritColorChange (field_mark_00, 3, true);
		// Colour id 3 is the blue tint; every call also enables the mark's renderer because the
		// last argument is true.
		SpritColorChange (field_mark_01, 3, true);
		SpritColorChange (field_mark_02, 3, true);
		SpritColorChange (field_mark_11, 3, true);
		yield return new WaitForSeconds( 0.3f);
		FieldMarkHide();

		// 이동가능 거리 표시		
		SpritColorChange (field_mark_01, 3, true);
		// After FieldMarkHide cleared the wider set, only cells 01 and 11 stay lit, and 11 is
		// where the frame moves next.
		SpritColorChange (field_mark_11, 3, true);
		yield return new WaitForSeconds( 0.3f);

		// 공격자 이동 준비
		_teamAHero5.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Walk", false);
		// The non-looping Walk plays once, and the queued looping Idle (delay 0) follows it on the
		// same track 0.
		_teamAHero5.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);

		// 공격자 타겟으로 이동	
		ObjMoveA = _battleHeroFrameA5;
		ObjMoveB = field_mark_11;
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격자 공격 사정거리 표시
		SpritColorChange (field_mark_10, 1, true);		
		// Colour id 1 is the red tint used for attack range and targets.
		SpritColorChange (field_mark_12, 1, true);
		SpritColorChange (field_mark_21, 1, true);
		SpritColorChange (field_mark_40, 1, true);
		SpritColorChange (field_mark_42, 1, true);
		SpritColorChange (field_mark_50, 1, true);
		SpritColorChange (field_mark_51, 1, true);
		SpritColorChange (field_mark_52, 1, true);
		SpritColorChange (field_mark_61, 1, true);
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격가능 타겟 지정
		SpritColorChange (field_mark_11, 1, true);
		// Cell 11 is the attacker's new cell and 50 is the defender's cell, because turn 5 moved
		// B5 there.
		SpritColorChange (field_mark_50, 1, true);
		
		// 사용가능 타겟 정보 활성화
		BtHeroUiB5.SetActive(true);
		
		// 방어자 방어상태
		_teamBHero5.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Idle_Defender", false);
		// The defender plays Idle_Defender once, then loops Idle until the hit replaces it.
		_teamBHero5.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		// 크리티컬 체크
		yield return new WaitForSeconds( 0.5f);
		// Started without yield, so the critical effect plays alongside the next steps; its clone
		// removes itself after 1 s.
		StartCoroutine(EffectPosition(_effectCriStart, field_mark_11)); 	
		yield return new WaitForSeconds( 0.3f);
		
		// 공격자 공격
		_teamAHero5.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Attack_F", false);
		_teamAHero5.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		yield return new WaitForSeconds( 0.3f);
		
		// 공격 이펙트 및 타격모션(Hit&Camera_shake)
		StartCoroutine(EffectPosition(_effectArrowHit, field_mark_50));
		// Play restarts the shake state from its start on each call.
		_motionTweenTarget.GetComponent<Animator>().Play("UiAni_shakeCamera");
		_teamBHero5.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Hit_Skill", false);
		// Death is queued with loop false after Hit_Skill, so this hero is left on the last pose
		// of Death.
		_teamBHero5.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Death", false, 0);

		// 1.5 s lets the hit and death play before the marks and tags are cleared.
		yield return new WaitForSeconds( 1.5f);
		
		// 사용가능 타겟 정보 비활성화
		HeroTagActive(false);
		FieldMarkHide();
	}
	/// <summary>
	/// Turn 5: hero B5 starts on cell 60, moves to 50, and attacks hero A3, who has stood on cell
	/// 10 since the entry scene.
	/// </summary>
	IEnumerator Flot5_Turn5TeamBHero5Attack()
	{
		// ----------------------------------------------------------------	
		// 턴 전투 시작 신호		
		yield return new WaitForSeconds( 0.1f);
		HeroTagActive(true);		
		yield return new WaitForSeconds( 0.5f);
		HeroTagActive(false);
		yield return new WaitForSeconds( 0.1f);		
		// Only the attacker's tag is shown during the movement phase; the defender's tag comes
		// later.
		BtHeroUiB5.SetActive(true);
		yield return new WaitForSeconds( 0.5f); 
		
		// 공격자 주위로 이동가능한 경로 표시(BULE)
		SpritColorChange (field_mark_60, 3, true);
		SpritColorChange (field_mark_61, 3, true);
		SpritColorChange (field_mark_50, 3, true);		
		yield return new WaitForSeconds( 0.3f);
		FieldMarkHide();
		SpritColorChange (field_mark_60, 3, true);
		SpritColorChange (field_mark_50, 3, true);		
		yield return new WaitForSeconds( 0.3f);
		
		// 공격자 이동 준비
		_teamBHero5.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Walk", false);
		_teamBHero5.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		// 공격자 타겟으로 이동	
		ObjMoveA = _battleHeroFrameB5;
		// After this move B5's frame is on cell 50, which is the cell turn 6 targets.
		ObjMoveB = field_mark_50;
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격자 공격 사정거리 표시
		SpritColorChange (field_mark_50, 1, true);		
		SpritColorChange (field_mark_51, 1, true);
		SpritColorChange (field_mark_40, 1, true);
		SpritColorChange (field_mark_00, 1, true);		
		SpritColorChange (field_mark_10, 1, true);
		SpritColorChange (field_mark_11, 1, true);
		SpritColorChange (field_mark_21, 1, true);		
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격가능 타겟 지정
		SpritColorChange (field_mark_50, 1, true);
		// Cell 50 is the attacker, cell 10 the defender.
		SpritColorChange (field_mark_10, 1, true);
		
		// 사용가능 타겟 정보 활성화
		BtHeroUiA3.SetActive(true);
		
		// 방어자 방어상태
		_teamAHero3.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Idle_Defender", false);
		_teamAHero3.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		yield return new WaitForSeconds( 0.5f);
		
		// 공격자 공격
		_teamBHero5.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Attack_F", false);
		_teamBHero5.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		yield return new WaitForSeconds( 0.3f);
		
		// The effect clone is placed at cell 10 with z = -5, using that mark's local x and y.
		StartCoroutine(EffectPosition(_effectArrowHit, field_mark_10));
		_motionTweenTarget.GetComponent<Animator>().Play("UiAni_shakeCamera");
		// A3 takes Hit then Death, so it ends on the death pose.
		_teamAHero3.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Hit", false);
		_teamAHero3.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Death", false, 0);

		yield return new WaitForSeconds( 1.5f);
		
		// 사용가능 타겟 정보 비활성화
		HeroTagActive(false);
		FieldMarkHide();
	}

	/// <summary>
	/// Turn 4: hero A4 moves from cell 12 to 22 and casts a skill that hits both B3 (cell 52) and
	/// B4 (cell 61) one after the other.
	/// </summary>
	IEnumerator Flot4_Turn4TeamAHero4Attack()
	{
		// ----------------------------------------------------------------	
		// 턴 전투 시작 신호		
		yield return new WaitForSeconds( 0.1f);
		HeroTagActive(true);		
		yield return new WaitForSeconds( 0.5f);
		HeroTagActive(false);
		yield return new WaitForSeconds( 0.1f);		
		BtHeroUiA4.SetActive(true);
		yield return new WaitForSeconds( 0.5f); 
		
		// 공격자 주위로 이동가능한 경로 표시(BULE)
		SpritColorChange (field_mark_22, 3, true);
		SpritColorChange (field_mark_12, 3, true);
		SpritColorChange (field_mark_02, 3, true);
		SpritColorChange (field_mark_11, 3, true);		
		yield return new WaitForSeconds( 0.3f);
		FieldMarkHide();
		SpritColorChange (field_mark_12, 3, true);
		SpritColorChange (field_mark_22, 3, true);		
		yield return new WaitForSeconds( 0.3f);
		
		// 공격자 이동 준비
		_teamAHero4.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Walk", false);
		_teamAHero4.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		// 공격자 타겟으로 이동	
		ObjMoveA = _battleHeroFrameA4;
		ObjMoveB = field_mark_22;
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격자 공격 사정거리 표시
		SpritColorChange (field_mark_22, 1, true);		
		SpritColorChange (field_mark_32, 1, true);
		SpritColorChange (field_mark_42, 1, true);
		SpritColorChange (field_mark_52, 1, true);		
		SpritColorChange (field_mark_21, 1, true);
		SpritColorChange (field_mark_31, 1, true);
		SpritColorChange (field_mark_41, 1, true);		
		SpritColorChange (field_mark_20, 1, true);
		SpritColorChange (field_mark_30, 1, true);				
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격가능 타겟 지정
		SpritColorChange (field_mark_22, 1, true);
		SpritColorChange (field_mark_52, 1, true);
		
		// 사용가능 타겟 정보 활성화
		BtHeroUiB3.SetActive(true);
		
		// 방어자 방어상태
		_teamBHero3.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Idle_Defender", false);
		_teamBHero3.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		// 스킬 사정거리 표시
		yield return new WaitForSeconds( 0.5f);
		// Colour id 5 is the black tint, used here to show the skill area around the two targets.
		SpritColorChange (field_mark_51, 5, true);
		SpritColorChange (field_mark_52, 5, true);
		SpritColorChange (field_mark_61, 5, true);
		SpritColorChange (field_mark_62, 5, true);

		// B3 replays its defend animation, and then B4 gets one too, since the skill hits both.
		_teamBHero3.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Idle_Defender", false);
		_teamBHero3.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);

		_teamBHero4.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Idle_Defender", false);
		_teamBHero4.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);


		// 스킬 시전
		yield return new WaitForSeconds( 0.5f);
		// This effect is placed on the caster's cell, 22.
		StartCoroutine(EffectPosition(_effectSkillStart, field_mark_22)); 
		yield return new WaitForSeconds( 0.4f);
		// Not yielded, so the 2 s banner (plus its 0.1 s closing wait) runs while the two hits
		// below play out.
		StartCoroutine(SkillBoxAAction("죽음의 섬광" , "037", 2.0f));
		// The caster's Skill animation starts in the same frame as the banner.
		_teamAHero4.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Skill", false);
		_teamAHero4.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		// Hit1
		StartCoroutine(EffectPositionSM(_effectLightningHit, field_mark_52));
		// EffectPositionSM spawns the lightning without forcing an animation on the clone; the 0.6
		// s wait comes before the shake and hit, so the hit lands after the effect.
		yield return new WaitForSeconds( 0.6f);
		_motionTweenTarget.GetComponent<Animator>().Play("UiAni_shakeCamera");
		_teamBHero3.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Hit_Skill", false);
		_teamBHero3.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Death", false, 0);

		// The second strike repeats the same 0.6 s timing on cell 61 for B4.
		StartCoroutine(EffectPositionSM(_effectLightningHit, field_mark_61));		
		yield return new WaitForSeconds( 0.6f);		
		_motionTweenTarget.GetComponent<Animator>().Play("UiAni_shakeCamera");	
		_teamBHero4.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Hit_Skill", false);
		_teamBHero4.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Death", false, 0);

		yield return new WaitForSeconds( 1.5f);

		// 사용가능 타겟 정보 비활성화
		HeroTagActive(false);
		FieldMarkHide();
	}

	/// <summary>
	/// Turn 3: hero A3 stays on cell 10 with no move and shoots B1 on cell 41. ObjMoveA and
	/// ObjMoveB keep the pair from turn 2.
	/// </summary>
	IEnumerator Flot3_Turn3TeamAHero3Attack()
	{
		// ----------------------------------------------------------------	
		// 턴 전투 시작 신호		
		yield return new WaitForSeconds( 0.1f);
		HeroTagActive(true);		
		yield return new WaitForSeconds( 0.5f);
		HeroTagActive(false);
		yield return new WaitForSeconds( 0.1f);		
		// The attacker's tag is shown alone after the flash.
		BtHeroUiA3.SetActive(true);
		yield return new WaitForSeconds( 0.5f); 
		
		// 공격자 주위로 이동가능한 경로 표시(BULE)
		SpritColorChange (field_mark_10, 3, true);
		// Blue highlights the cells around 10; after the hide, only 10 is lit again, showing that
		// the attacker stays where it is.
		SpritColorChange (field_mark_00, 3, true);
		SpritColorChange (field_mark_20, 3, true);
		SpritColorChange (field_mark_11, 3, true);		
		yield return new WaitForSeconds( 0.3f);
		FieldMarkHide();
		SpritColorChange (field_mark_10, 3, true);
		yield return new WaitForSeconds( 0.3f);
		// Clearing here replaces the move step the other turns have.
		FieldMarkHide();
		
		// 공격자 공격 사정거리 표시
		SpritColorChange (field_mark_30, 1, true);		
		// Red range; cell 12 appears twice in this list, which only enables the same renderer
		// twice.
		SpritColorChange (field_mark_40, 1, true);
		SpritColorChange (field_mark_50, 1, true);		
		SpritColorChange (field_mark_21, 1, true);
		SpritColorChange (field_mark_31, 1, true);
		SpritColorChange (field_mark_41, 1, true);		
		SpritColorChange (field_mark_12, 1, true);
		SpritColorChange (field_mark_22, 1, true);				
		SpritColorChange (field_mark_10, 1, true);
		SpritColorChange (field_mark_11, 1, true);
		SpritColorChange (field_mark_12, 1, true);
		SpritColorChange (field_mark_20, 1, true);
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격가능 타겟 지정
		SpritColorChange (field_mark_10, 1, true);
		// Cell 10 is the shooter, cell 41 the target.
		SpritColorChange (field_mark_41, 1, true);
		
		// 사용가능 타겟 정보 활성화
		BtHeroUiB1.SetActive(true);
		
		// 방어자 방어상태
		_teamBHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Idle_Defender", false);
		_teamBHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		yield return new WaitForSeconds( 0.5f);
		
		// 공격자 공격
		_teamAHero3.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Attack_F", false);
		_teamAHero3.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		yield return new WaitForSeconds( 0.3f);

		// The arrow effect is placed on the target's cell, 41.
		StartCoroutine(EffectPosition(_effectArrowHit, field_mark_41));
		_motionTweenTarget.GetComponent<Animator>().Play("UiAni_shakeCamera");
		// B1 survives turn 1 on Idle, and here its Death is queued after Hit.
		_teamBHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Hit", false);
		_teamBHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Death", false, 0);


		yield return new WaitForSeconds( 1.5f);
		
		// 사용가능 타겟 정보 비활성화
		HeroTagActive(false);
		FieldMarkHide();
	}

	/// <summary>
	/// Turn 2: hero A2 moves from cell 20 to 30 and strikes B2 on cell 40 with the hammer effect.
	/// </summary>
	IEnumerator Flot2_Turn2TeamAHero2Attack()
	{
		// ----------------------------------------------------------------	
		// 턴 전투 시작 신호		
		yield return new WaitForSeconds( 0.1f);
		HeroTagActive(true);		
		yield return new WaitForSeconds( 0.5f);
		HeroTagActive(false);
		yield return new WaitForSeconds( 0.1f);		
		BtHeroUiA2.SetActive(true);
		yield return new WaitForSeconds( 0.5f); 
		
		// 공격자 주위로 이동가능한 경로 표시(BULE)
		SpritColorChange (field_mark_20, 3, true);
		SpritColorChange (field_mark_10, 3, true);
		SpritColorChange (field_mark_30, 3, true);
		SpritColorChange (field_mark_21, 3, true);		
		yield return new WaitForSeconds( 0.3f);
		FieldMarkHide();
		SpritColorChange (field_mark_20, 3, true);
		SpritColorChange (field_mark_30, 3, true);
		yield return new WaitForSeconds( 0.3f);
		
		// 공격자 이동 준비
		_teamAHero2.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Walk", false);
		_teamAHero2.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		// 공격자 타겟으로 이동	
		ObjMoveA = _battleHeroFrameA2;
		ObjMoveB = field_mark_30;
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격자 공격 사정거리 표시
		SpritColorChange (field_mark_30, 1, true);		
		SpritColorChange (field_mark_31, 1, true);
		SpritColorChange (field_mark_40, 1, true);
		SpritColorChange (field_mark_41, 1, true);		
		SpritColorChange (field_mark_20, 1, true);
		SpritColorChange (field_mark_21, 1, true);				
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격가능 타겟 지정
		SpritColorChange (field_mark_30, 1, true);
		SpritColorChange (field_mark_40, 1, true);
		
		// 사용가능 타겟 정보 활성화
		BtHeroUiB2.SetActive(true);
		
		// 방어자 방어상태
		_teamBHero2.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Idle_Defender", false);
		_teamBHero2.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		yield return new WaitForSeconds( 0.5f);
		
		// 공격자 공격
		_teamAHero2.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Attack_F", false);
		_teamAHero2.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		yield return new WaitForSeconds( 0.3f);

		// The effect clone goes to the defender's cell, 40.
		StartCoroutine(EffectPosition(_effectHammerHit, field_mark_40));
		_motionTweenTarget.GetComponent<Animator>().Play("UiAni_shakeCamera");
		_teamBHero2.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Hit", false);
		_teamBHero2.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Death", false, 0);

		yield return new WaitForSeconds( 1.5f);
		
		// 사용가능 타겟 정보 비활성화
		HeroTagActive(false);
		FieldMarkHide();
	}

	/// <summary>
	/// Turn 1: hero A1 moves from cell 21 to 31 and hits B1 on cell 41 with the sword effect; it is
	/// the only turn where the defender survives.
	/// </summary>
	IEnumerator Flot1_Turn1TeamAHero1Attack()
	{
		// ----------------------------------------------------------------	
		// 턴 전투 시작 신호		
		yield return new WaitForSeconds( 0.1f);
		HeroTagActive(true);		
		yield return new WaitForSeconds( 0.5f);
		HeroTagActive(false);
		yield return new WaitForSeconds( 0.1f);		
		BtHeroUiA1.SetActive(true);
		yield return new WaitForSeconds( 0.5f); 
		
		// 공격자 주위로 이동가능한 경로 표시(BULE)
		SpritColorChange (field_mark_21, 3, true);
		SpritColorChange (field_mark_31, 3, true);
		SpritColorChange (field_mark_20, 3, true);
		SpritColorChange (field_mark_11, 3, true);
		SpritColorChange (field_mark_22, 3, true);
		yield return new WaitForSeconds( 0.3f);
		FieldMarkHide();
		SpritColorChange (field_mark_21, 3, true);
		SpritColorChange (field_mark_31, 3, true);
		yield return new WaitForSeconds( 0.3f);
		
		// 공격자 이동 준비
		_teamAHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Walk", false);
		_teamAHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		// 공격자 타겟으로 이동	
		ObjMoveA = _battleHeroFrameA1;
		ObjMoveB = field_mark_31;
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격자 공격 사정거리 표시
		SpritColorChange (field_mark_21, 1, true);		
		SpritColorChange (field_mark_31, 1, true);
		SpritColorChange (field_mark_41, 1, true);
		SpritColorChange (field_mark_30, 1, true);		
		SpritColorChange (field_mark_32, 1, true);				
		yield return new WaitForSeconds( 0.5f);
		FieldMarkHide();
		
		// 공격가능 타겟 지정
		SpritColorChange (field_mark_31, 1, true);
		SpritColorChange (field_mark_41, 1, true);
		
		// 사용가능 타겟 정보 활성화
		BtHeroUiB1.SetActive(true);
		
		// 방어자 방어상태
		_teamBHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Idle_Defender", false);
		_teamBHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		
		yield return new WaitForSeconds( 0.5f);
		
		// 공격자 공격
		_teamAHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Attack_F", false);
		_teamAHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		yield return new WaitForSeconds( 0.3f);
		
		// The sword effect is placed on cell 41, where B1 stands.
		StartCoroutine(EffectPosition(_effectSwordHit, field_mark_41));
		_motionTweenTarget.GetComponent<Animator>().Play("UiAni_shakeCamera");
		_teamBHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Hit", false);
		// Idle is queued after Hit instead of Death, so B1 goes back to its loop and can be hit
		// again in turn 3.
		_teamBHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);
		

		// This turn waits 1.0 s at the end, where the other turns wait 1.5 s.
		yield return new WaitForSeconds( 1.0f);
		
		// 사용가능 타겟 정보 비활성화
		HeroTagActive(false);
		FieldMarkHide();
	}

	/// <summary>
	/// Plays each team's leader skill one after the other: a Win animation for the leader, its cell
	/// tinted blue, then the banner, waited out in full.
	/// </summary>
	IEnumerator LeaderSkillActionFlot()
	{

		//TeamA ----------------------------------------------------------------	
		// 공격자 승리모션
		yield return new WaitForSeconds( 0.1f);		
		// A1 on cell 21 is the team A leader here; the banner below uses the A box.
		_teamAHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Win", false);
		_teamAHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);

		// 레이더 스킬 발동 
		SpritColorChange(field_mark_21, 3, true);
		// Yielding waits the whole 2.1 s the banner takes, including its closing step, before the
		// highlight is turned off.
		yield return StartCoroutine(SkillBoxAAction("기사도의 발현" , "036", 2.0f));
		// With _on false only the renderer is switched off; the blue tint stays on the mark until
		// the next colour change.
		SpritColorChange(field_mark_21, 3, false);

		//TeamB ----------------------------------------------------------------	
		// 공격자 승리모션
		yield return new WaitForSeconds( 0.5f);
		_teamBHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Win", false);
		_teamBHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0);

		// 레이더 스킬 발동 
		SpritColorChange(field_mark_41, 3, true);
		// Same steps for team B with the B banner; B1 stands on cell 41.
		yield return StartCoroutine(SkillBoxBAction("트로이의 수호성", "024", 2.0f));
		SpritColorChange(field_mark_41, 3, false);

	}

	/// <summary>
	/// Entry scene: the info panels slide in and the heroes appear one at a time, each 0.1 s after
	/// the last, with their frames placed on their starting cells. After that the start sign is
	/// shown for 1 s.
	/// </summary>
	IEnumerator HeroStartPositionSetFlot()
	{
		// 웨이브 전환
		yield return new WaitForSeconds( 1.0f);	

		// TeamA 등장 연출		
		Info_Attacker.GetComponent<Animator>().Play("UiAni_enter_L_in");		
		// Appear plays first, and then the frame is placed. Idle is queued after that, so it
		// follows Appear on track 0.
		_teamAHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		// The frame takes the mark's local position. Team A starts on cells 21, 20, 10, 12 and 01
		// for heroes 1 to 5.
		_battleHeroFrameA1.transform.localPosition = BattleHeroFramePosition(field_mark_21);	
		_teamAHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);

		_teamAHero2.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		_battleHeroFrameA2.transform.localPosition = BattleHeroFramePosition(field_mark_20);	
		_teamAHero2.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);
		
		_teamAHero3.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		_battleHeroFrameA3.transform.localPosition = BattleHeroFramePosition(field_mark_10);	
		_teamAHero3.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);
		
		_teamAHero4.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		_battleHeroFrameA4.transform.localPosition = BattleHeroFramePosition(field_mark_12);	
		_teamAHero4.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);
		
		_teamAHero5.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		_battleHeroFrameA5.transform.localPosition = BattleHeroFramePosition(field_mark_01);	
		_teamAHero5.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);

		// TeamB 등장 연출		
		yield return new WaitForSeconds( 0.5f);
		// Team B starts on cells 41, 40, 52, 61 and 60 for heroes 1 to 5.
		Info_Defender.GetComponent<Animator>().Play("UiAni_enter_R_in");		
		_teamBHero1.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		_battleHeroFrameB1.transform.localPosition = BattleHeroFramePosition(field_mark_41);	
		_teamBHero1.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);
		
		_teamBHero2.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		_battleHeroFrameB2.transform.localPosition = BattleHeroFramePosition(field_mark_40);	
		_teamBHero2.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);
		
		_teamBHero3.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		_battleHeroFrameB3.transform.localPosition = BattleHeroFramePosition(field_mark_52);	
		_teamBHero3.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);

		_teamBHero4.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		_battleHeroFrameB4.transform.localPosition = BattleHeroFramePosition(field_mark_61);	
		_teamBHero4.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);
		
		_teamBHero5.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Appear", false);
		yield return new WaitForSeconds( 0.1f);
		_battleHeroFrameB5.transform.localPosition = BattleHeroFramePosition(field_mark_60);	
		_teamBHero5.GetComponent<SkeletonAnimation>().state.AddAnimation( 0, "Idle", true, 0f);

		// 배틀 시작 신호
		yield return new WaitForSeconds( 0.5f);
		// The sign is moved to the local origin before its one-shot animation plays, and after 1 s
		// it is put back at (0, 700, 0).
		BattleStartSign.transform.localPosition = new Vector3(0f,0f,0f);	
		BattleStartSign.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "animation", false);
		yield return new WaitForSeconds( 1.0f);
		BattleStartSign.transform.localPosition = new Vector3(0f,700f,0f);	
		
	}

	/// <summary>
	/// Fills the A banner and animates it in and out. The total time is _time plus 0.1 s, so a 2.0
	/// s call lasts 2.1 s for a caller that yields on it.
	/// </summary>
	private IEnumerator SkillBoxAAction(String _skillText, String _heroId, float _time)
	{
		_skillInfoTxA.GetComponent<UILabel>().text = _skillText;		
		// The sprite name is "thumb" followed by the id as given, so "037" gives "thumb037"; the
		// leading zeros have to be kept.
		_skillInfoPicA.GetComponent<UISprite>().spriteName = "thumb" + _heroId;
		_skillInfoBoxA.GetComponent<Animator>().Play("UiAni_SkillInfoBox_In");
		// This is the parameter _time, the banner's hold time, not the play-time field.
		yield return new WaitForSeconds(_time);			
		_skillInfoBoxA.GetComponent<Animator>().Play("UiAni_SkillInfoBox_Out");
		yield return new WaitForSeconds(0.1f);	
	}
	/// <summary>
	/// Same as SkillBoxAAction but on the B banner objects.
	/// </summary>
	private IEnumerator SkillBoxBAction(String _skillText, String _heroId ,float _time)
	{
		_skillInfoTxB.GetComponent<UILabel>().text = _skillText;		
		_skillInfoPicB.GetComponent<UISprite>().spriteName = "thumb" + _heroId;
		_skillInfoBoxB.GetComponent<Animator>().Play("UiAni_SkillInfoBox_In");
		yield return new WaitForSeconds(_time);			
		_skillInfoBoxB.GetComponent<Animator>().Play("UiAni_SkillInfoBox_Out");
		yield return new WaitForSeconds(0.1f);	
	}

	/// <summary>
	/// Tints a mark by colour id and shows or hides its renderer. Ids 1, 2, 3 and 5 each set a
	/// colour; any other id leaves the colour as it was but still applies _on.
	/// </summary>
	private void SpritColorChange(GameObject _targetObj, int _colorId, bool _on)
	{
		// Colours are set on the tk2dSprite component, and the renderer is toggled through
		// MeshRenderer; the mark needs both.
		switch( _colorId ){
		case 1 : 
			_targetObj.GetComponent<tk2dSprite>().color = new Color(255, 0, 0, 255);  //RED
			break;
		case 2 : 
			_targetObj.GetComponent<tk2dSprite>().color = new Color(0, 255, 0, 255);  //GREEN
			break;
		case 3 : 
			_targetObj.GetComponent<tk2dSprite>().color = new Color(0, 50, 255, 255); 	//BULE
			break;
		case 5 : 
			_targetObj.GetComponent<tk2dSprite>().color = new Color(0, 0, 0, 255);  //BLACK
			break;
		}
		

		// The two ifs cover both values of _on, so the renderer always ends up as _on asks.
		if(_on)
			_targetObj.GetComponent<MeshRenderer>().enabled = true;

		if(!_on)
			_targetObj.GetComponent<MeshRenderer>().enabled = false;
	}

	/// <summary>
	/// Turns off the renderer of all 21 marks, which removes every highlight at once. Tints are
	/// left as they are.
	/// </summary>
	private void FieldMarkHide(){

		field_mark_00.GetComponent<MeshRenderer>().enabled = false;
		field_mark_01.GetComponent<MeshRenderer>().enabled = false;
		field_mark_02.GetComponent<MeshRenderer>().enabled = false;
		field_mark_10.GetComponent<MeshRenderer>().enabled = false;
		field_mark_11.GetComponent<MeshRenderer>().enabled = false;
		field_mark_12.GetComponent<MeshRenderer>().enabled = false;
		field_mark_20.GetComponent<MeshRenderer>().enabled = false;
		field_mark_21.GetComponent<MeshRenderer>().enabled = false;
		field_mark_22.GetComponent<MeshRenderer>().enabled = false;
		field_mark_30.GetComponent<MeshRenderer>().enabled = false;
		field_mark_31.GetComponent<MeshRenderer>().enabled = false;
		field_mark_32.GetComponent<MeshRenderer>().enabled = false;
		field_mark_40.GetComponent<MeshRenderer>().enabled = false;
		field_mark_41.GetComponent<MeshRenderer>().enabled = false;
		field_mark_42.GetComponent<MeshRenderer>().enabled = false;
		field_mark_50.GetComponent<MeshRenderer>().enabled = false;
		field_mark_51.GetComponent<MeshRenderer>().enabled = false;
		field_mark_52.GetComponent<MeshRenderer>().enabled = false;
		field_mark_60.GetComponent<MeshRenderer>().enabled = false;
		field_mark_61.GetComponent<MeshRenderer>().enabled = false;
		field_mark_62.GetComponent<MeshRenderer>().enabled = false;
		
	}

	/// <summary>
	/// Fills every private reference by exact scene name. GameObject.Find returns null for a
	/// missing or inactive object, and reading .gameObject on that null throws, which stops Start
	/// before the coroutine starts.
	/// </summary>
	private void FindFieldMark(){

		// The two digits after field_mark_ match the field names one to one.
		field_mark_00 = GameObject.Find("field_mark_00").gameObject;
		field_mark_01 = GameObject.Find("field_mark_01").gameObject;
		field_mark_02 = GameObject.Find("field_mark_02").gameObject;
		field_mark_10 = GameObject.Find("field_mark_10").gameObject;
		field_mark_11 = GameObject.Find("field_mark_11").gameObject;
		field_mark_12 = GameObject.Find("field_mark_12").gameObject;
		field_mark_20 = GameObject.Find("field_mark_20").gameObject;
		field_mark_21 = GameObject.Find("field_mark_21").gameObject;
		field_mark_22 = GameObject.Find("field_mark_22").gameObject;
		field_mark_30 = GameObject.Find("field_mark_30").gameObject;
		field_mark_31 = GameObject.Find("field_mark_31").gameObject;
		field_mark_32 = GameObject.Find("field_mark_32").gameObject;
		field_mark_40 = GameObject.Find("field_mark_40").gameObject;
		field_mark_41 = GameObject.Find("field_mark_41").gameObject;
		field_mark_42 = GameObject.Find("field_mark_42").gameObject;
		field_mark_50 = GameObject.Find("field_mark_50").gameObject;
		field_mark_51 = GameObject.Find("field_mark_51").gameObject;
		field_mark_52 = GameObject.Find("field_mark_52").gameObject;
		field_mark_60 = GameObject.Find("field_mark_60").gameObject;
		field_mark_61 = GameObject.Find("field_mark_61").gameObject;
		field_mark_62 = GameObject.Find("field_mark_62").gameObject;

		// The start sign field is filled from the object named "Battle_Start".
		Info_Attacker = GameObject.Find("Info_Attacker").gameObject;
		Info_Defender = GameObject.Find("Info_Defender").gameObject;
		BattleStartSign = GameObject.Find("Battle_Start").gameObject;

		_skillInfoBoxA = GameObject.Find("SkillInfoBoxA").gameObject;
		_skillInfoTxA = GameObject.Find("SkillInfoA_Tx").gameObject;
		_skillInfoPicA = GameObject.Find("SkillInfoA_HeroPic").gameObject;

		_skillInfoBoxB = GameObject.Find("SkillInfoBoxB").gameObject;
		_skillInfoTxB = GameObject.Find("SkillInfoB_Tx").gameObject;
		_skillInfoPicB = GameObject.Find("SkillInfoB_HeroPic").gameObject;

		BtHeroUiA1 = GameObject.Find("BtHeroUi_A1").gameObject;
		BtHeroUiA2 = GameObject.Find("BtHeroUi_A2").gameObject;
		BtHeroUiA3 = GameObject.Find("BtHeroUi_A3").gameObject;
		BtHeroUiA4 = GameObject.Find("BtHeroUi_A4").gameObject;
		BtHeroUiA5 = GameObject.Find("BtHeroUi_A5").gameObject;

		BtHeroUiB1 = GameObject.Find("BtHeroUi_B1").gameObject;
		BtHeroUiB2 = GameObject.Find("BtHeroUi_B2").gameObject;
		BtHeroUiB3 = GameObject.Find("BtHeroUi_B3").gameObject;
		BtHeroUiB4 = GameObject.Find("BtHeroUi_B4").gameObject;
		BtHeroUiB5 = GameObject.Find("BtHeroUi_B5").gameObject;
	}

	/// <summary>
	/// Returns a new vector with the same values as the mark's local position. Callers assign it as
	/// a local position, so a frame lands where the mark is within its own parent.
	/// </summary>
	private Vector3 BattleHeroFramePosition(GameObject _field_mark){

		Vector3 _newPosition = new Vector3(_field_mark.transform.localPosition.x , _field_mark.transform.localPosition.y ,  _field_mark.transform.localPosition.z);
		return _newPosition; 
	}

	/// <summary>
	/// Scales the target's local x and y by the given factors and drops z. For example, a frame at
	/// local (0.5, -0.2) with factors 352 and 300 gives (176, -60, 0).
	/// </summary>
	private Vector3 BtHeroUiPosition(GameObject _target, float _x, float _y){
		
		Vector3 _newPosition = new Vector3(_target.transform.localPosition.x * _x , _target.transform.localPosition.y *_y ,  0f);
		return _newPosition; 
	}

	/// <summary>
	/// Spawns a copy of the effect, starts its "Ani_Start" animation once, places it at the mark,
	/// and destroys the copy after 1 s. Callers start it without yielding, so it runs beside the
	/// turn.
	/// </summary>
	private IEnumerator EffectPosition(GameObject _effectTarget, GameObject _positionTarget){
		
		GameObject _effectTargetClon   = Instantiate (_effectTarget) as GameObject;
		_effectTargetClon.GetComponent<SkeletonAnimation>().state.SetAnimation( 0, "Ani_Start", false);
		// z is set to -5 while x and y come from the mark's local position. Since the clone has no
		// parent, this local position is also its world position.
		Vector3 _newPosition = new Vector3(_positionTarget.transform.localPosition.x, _positionTarget.transform.localPosition.y, -5f);
		_effectTargetClon.transform.localPosition = _newPosition;
		yield return new WaitForSeconds(1.0f);
		// Each call destroys only its own clone, so effects that overlap do not remove each other.
		Destroy(_effectTargetClon);
		
	}
	/// <summary>
	/// Same as EffectPosition except that no animation is set on the clone, which is left as the
	/// template set it up.
	/// </summary>
	private IEnumerator EffectPositionSM(GameObject _effectTarget, GameObject _positionTarget){
		
		GameObject _effectTargetClon   = Instantiate (_effectTarget) as GameObject;
		Vector3 _newPosition = new Vector3(_positionTarget.transform.localPosition.x, _positionTarget.transform.localPosition.y, -5f);
		_effectTargetClon.transform.localPosition = _newPosition;
		yield return new WaitForSeconds(1.0f);
		Destroy(_effectTargetClon);
		
	}

	/// <summary>
	/// Runs each Update, so tags follow their frames during moves, whether or not they are active.
	/// The x factor is 352 for every tag, and the y factor is 300 or 350 depending on the tag.
	/// </summary>
	private void FollowingBtHeroUi(){

		BtHeroUiA1.transform.localPosition = BtHeroUiPosition(_battleHeroFrameA1 , 352f, 300f); 
		BtHeroUiA2.transform.localPosition = BtHeroUiPosition(_battleHeroFrameA2 , 352f, 350f); 
		BtHeroUiA3.transform.localPosition = BtHeroUiPosition(_battleHeroFrameA3 , 352f, 300f); 
		BtHeroUiA4.transform.localPosition = BtHeroUiPosition(_battleHeroFrameA4 , 352f, 350f); 
		BtHeroUiA5.transform.localPosition = BtHeroUiPosition(_battleHeroFrameA5 , 352f, 300f); 

		BtHeroUiB1.transform.localPosition = BtHeroUiPosition(_battleHeroFrameB1 , 352f, 300f); 
		BtHeroUiB2.transform.localPosition = BtHeroUiPosition(_battleHeroFrameB2 , 352f, 350f); 
		BtHeroUiB3.transform.localPosition = BtHeroUiPosition(_battleHeroFrameB3 , 352f, 350f); 
		BtHeroUiB4.transform.localPosition = BtHeroUiPosition(_battleHeroFrameB4 , 352f, 300f); 
		BtHeroUiB5.transform.localPosition = BtHeroUiPosition(_battleHeroFrameB5 , 352f, 350f); 

	}

	/// <summary>
	/// Despite the parameter name, true activates all ten tags and false deactivates them.
	/// </summary>
	private void HeroTagActive(bool _Hide){


		if(_Hide){

			BtHeroUiA1.SetActive(true);
			BtHeroUiA2.SetActive(true);
			BtHeroUiA3.SetActive(true);
			BtHeroUiA4.SetActive(true);
			BtHeroUiA5.SetActive(true);
			
			BtHeroUiB1.SetActive(true);
			BtHeroUiB2.SetActive(true);
			BtHeroUiB3.SetActive(true);
			BtHeroUiB4.SetActive(true);
			BtHeroUiB5.SetActive(true);
		}
		
		if(!_Hide){
			
			BtHeroUiA1.SetActive(false);
			BtHeroUiA2.SetActive(false);
			BtHeroUiA3.SetActive(false);
			BtHeroUiA4.SetActive(false);
			BtHeroUiA5.SetActive(false);
			
			BtHeroUiB1.SetActive(false);
			BtHeroUiB2.SetActive(false);
			BtHeroUiB3.SetActive(false);
			BtHeroUiB4.SetActive(false);
			BtHeroUiB5.SetActive(false);	
		}
	}
	/// <summary>
	/// Shows the play time in whole seconds, rounded toward zero. For example, 12.7 s shows as
	/// "Play Time : 12".
	/// </summary>
	private void PlayTime(){

		_time += Time.deltaTime;
		int xx = (int)_time;
		_playTime.GetComponent<UILabel>().text =  "Play Time : " + xx;
	}

	/// <summary>
	/// Texture stretched over the whole screen by OnGUI; its alpha comes from alpha below.
	/// </summary>
	public Texture fadeOutTexture; 
	/// <summary>
	/// Starts at 1 (opaque) and moves by fadeDir each call.
	/// </summary>
	private float alpha = 1.0f; 
	private float fadeDir = -1.0f; 
	/// <summary>
	/// Alpha changes by 0.3 per second, so going from 1 to 0 takes about 1 / 0.3 ≈ 3.3 s of delta
	/// time.
	/// </summary>
	private float fadeSpeed = 0.3f; 
	/// <summary>
	/// A lower GUI.depth draws on top, so -1000 puts this texture over GUI with a higher depth.
	/// </summary>
	private int drawDepth = -1000; 
	
	/// <summary>
	/// OnGUI may be called more than once per frame, and each call applies the fade step using that
	/// frame's delta time.
	/// </summary>
	void OnGUI() 
	{ 
		// Clamp01 keeps alpha in 0..1; once it hits 0 it stays there, and the texture keeps being
		// drawn fully transparent.
		alpha += fadeDir * fadeSpeed * Time.deltaTime;   
		alpha = Mathf.Clamp01(alpha); 

		// The GUI tint keeps its RGB and only the alpha is replaced, so the texture fades without
		// a colour change.
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha); 

		GUI.depth = drawDepth; 
		
		// The rectangle is rebuilt each call from Screen.width and Screen.height, so it still
		// covers the whole screen when the window size changes.
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture); 
	}
}
