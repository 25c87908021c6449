/*
 * Copies effect names, frame values and animation settings from a HeroTool's UI widgets into
 * per-hero nodes of HeroActionViewer.xml, and adds or removes hero, skill-step, normal-action and
 * secondary-effect (fxB) nodes in that file. Every operation loads the file fresh from the path
 * given by pathForDocumentsFile, edits the XmlDocument in memory and saves it back, so no document
 * is kept between calls. All queries are keyed by _heroCode, which HeroInfoUpdate sets from the
 * viewer; the create and delete methods use whatever code is stored at the time they run. Nodes
 * must exist before they can be written: HeroCreate builds a hero with special step 0,
 * Skill1Create adds step 1, and the fxB methods add secondary effects under an existing step,
 * after which HeroInfoSave fills in their attributes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Xml;

public class Xml_Save : MonoBehaviour {
	/// <summary>
	/// Must carry a HeroTool component; Start fetches it once, and every UI read in HeroInfoUpdate
	/// goes through that reference.
	/// </summary>
	public GameObject	_aniViewer;
	public string		_heroCode;

	/// <summary>
	/// These string fields are a snapshot of the viewer's widgets, filled by HeroInfoUpdate and
	/// written to the XML by HeroInfoSave. Names come from UILabel text, and times and frames from
	/// UIInput values, all kept as raw strings.
	/// </summary>
	public string _fxAttackA;
	public string _fxAttackATarget;

	public string _fxSkill0A;
	public string _fxSkill0ATime;
	public string _fxSkill0ATarget;
	public string _fxSkill0ATargetTime;

	public string _fxSkill0B;
	public string _fxSkill0BTime;
	public string _fxSkill0BTarget;
	public string _fxSkill0BTargetTime;

	public string _fxSkill1A;
	public string _fxSkill1ATime;
	public string _fxSkill1ATarget;
	public string _fxSkill1ATargetTime;

	public string _fxSkill1B;
	public string _fxSkill1BTime;
	public string _fxSkill1BTarget;
	public string _fxSkill1BTargetTime;

	public string _fxSkill0Ani;
	public string _fxSkill0AniTime;

	public string _fxSkill0TargetAni;
	public string _fxSkill0TargetAniTime;

	public string _fxSkill1Ani;
	public string _fxSkill1AniTime;

	public string _fxSkill1TargetAni;
	public string _fxSkill1TargetAniTime;

	/// <summary>
	/// Copied from the viewer. When true, HeroCreate builds no normal action and HeroInfoSave
	/// writes no normal-action data.
	/// </summary>
	public Boolean _isWizard;

	private HeroTool _animationViewer;

	private void Start()
	{
		// Runs before any UI read; HeroInfoUpdate dereferences _animationViewer, so the fields
		// above cannot be refreshed until this has run.
		_animationViewer = _aniViewer.GetComponent<HeroTool>();
	}

	// Make XML Code
	private void HeroInfoUpdate()
	{
		int codeNum;
		// The viewer's id text is normalised to an integer before it is used as a code. For
		// example, "007" becomes "7"; text that fails to parse leaves codeNum at 0, so the code
		// becomes "0".
		int.TryParse(_animationViewer._heroId , out codeNum);

		_heroCode = codeNum.ToString();

		// Normal Skill Update
		_fxAttackA = _animationViewer._fxAttackA.GetComponent<UILabel>().text;
		// The normal attack only exposes effect names as labels; it has no editable time fields
		// here.
		_fxAttackATarget = _animationViewer._fxAttackATarget.GetComponent<UILabel>().text;

		// Special Skill 0 Update
		_fxSkill0A = _animationViewer._fxSkill0A.GetComponent<UILabel>().text;
		// Effect names are read from UILabel text, while their times are read from UIInput values;
		// the pattern repeats for each A/B slot of skills 0 and 1.
		_fxSkill0ATime = _animationViewer._fxSkill0ATime.GetComponent<UIInput>().value;
		_fxSkill0ATarget = _animationViewer._fxSkill0ATarget.GetComponent<UILabel>().text;
		_fxSkill0ATargetTime = _animationViewer._fxSkill0ATargetTime.GetComponent<UIInput>().value;

		_fxSkill0B = _animationViewer._fxSkill0B.GetComponent<UILabel>().text;
		_fxSkill0BTime = _animationViewer._fxSkill0BTime.GetComponent<UIInput>().value;
		_fxSkill0BTarget = _animationViewer._fxSkill0BTarget.GetComponent<UILabel>().text;
		_fxSkill0BTargetTime = _animationViewer._fxSkill0BTargetTime.GetComponent<UIInput>().value;

		// Special Skill 1 Update
		_fxSkill1A = _animationViewer._fxSkill1A.GetComponent<UILabel>().text;
		_fxSkill1ATime = _animationViewer._fxSkill1ATime.GetComponent<UIInput>().value;
		_fxSkill1ATarget = _animationViewer._fxSkill1ATarget.GetComponent<UILabel>().text;
		_fxSkill1ATargetTime = _animationViewer._fxSkill1ATargetTime.GetComponent<UIInput>().value;

		_fxSkill1B = _animationViewer._fxSkill1B.GetComponent<UILabel>().text;
		_fxSkill1BTime = _animationViewer._fxSkill1BTime.GetComponent<UIInput>().value;
		_fxSkill1BTarget = _animationViewer._fxSkill1BTarget.GetComponent<UILabel>().text;
		_fxSkill1BTargetTime = _animationViewer._fxSkill1BTargetTime.GetComponent<UIInput>().value;

		// Special Skill Ani Update
		_fxSkill0Ani = _animationViewer._fxSkill0Ani.GetComponent<UIInput>().value;
		// All four animation entries, both names and frames, come from UIInput values rather than
		// labels.
		_fxSkill0AniTime = _animationViewer._fxSkill0AniTime.GetComponent<UIInput>().value;

		_fxSkill0TargetAni = _animationViewer._fxSkill0TargetAni.GetComponent<UIInput>().value;
		_fxSkill0TargetAniTime = _animationViewer._fxSkill0TargetAniTime.GetComponent<UIInput>().value;

		_fxSkill1Ani = _animationViewer._fxSkill1Ani.GetComponent<UIInput>().value;
		_fxSkill1AniTime = _animationViewer._fxSkill1AniTime.GetComponent<UIInput>().value;

		_fxSkill1TargetAni = _animationViewer._fxSkill1TargetAni.GetComponent<UIInput>().value;
		_fxSkill1TargetAniTime = _animationViewer._fxSkill1TargetAniTime.GetComponent<UIInput>().value;

		// This flag decides which branches HeroInfoSave and HeroCreate take.
		_isWizard = _animationViewer._isWizard;
	}

	// Xml Save
	private IEnumerator HeroInfoSave()
	{
		// The snapshot is refreshed first, so the save always writes the values currently shown,
		// including the hero code.
		HeroInfoUpdate();

		// Only the fx names of the normal action are written; its ani names and frames keep the
		// defaults set by HeroCreate.
		if (!_isWizard)
		{
			// Each XmlEachDataSave call loads and saves the whole file again, so one save performs
			// 26 full load/save cycles, or 24 when _isWizard is set.
			XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='normal'][@step='0']/action_hero/fx", "name", _fxAttackA);
			XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='normal'][@step='0']/target_hero/fx", "name", _fxAttackATarget);
		}

		// XmlEachDataSave writes to every matching node. If a path matches nothing, for example a
		// step-1 path for a hero without step 1, the value is dropped but the file is still
		// rewritten.
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/action_hero/fx", "name", _fxSkill0A);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/action_hero/fx", "frame", _fxSkill0ATime);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/target_hero/fx", "name", _fxSkill0ATarget);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/target_hero/fx", "frame", _fxSkill0ATargetTime);

		// fxB nodes exist only after Skill0BCreate or Skill1BCreate has added them; without them,
		// these calls change nothing.
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/action_hero/fxB", "name", _fxSkill0B);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/action_hero/fxB", "frame", _fxSkill0BTime);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/target_hero/fxB", "name", _fxSkill0BTarget);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/target_hero/fxB", "frame", _fxSkill0BTargetTime);

		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/action_hero/fx", "name", _fxSkill1A);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/action_hero/fx", "frame", _fxSkill1ATime);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/target_hero/fx", "name", _fxSkill1ATarget);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/target_hero/fx", "frame", _fxSkill1ATargetTime);

		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/action_hero/fxB", "name", _fxSkill1B);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/action_hero/fxB", "frame", _fxSkill1BTime);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/target_hero/fxB", "name", _fxSkill1BTarget);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/target_hero/fxB", "frame", _fxSkill1BTargetTime);

		// ani names are written here and ani frames further down. Each attribute is an independent
		// call, so the order of the two blocks does not affect the result.
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/action_hero/ani", "name", _fxSkill0Ani);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/target_hero/ani", "name", _fxSkill0TargetAni);
		
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/action_hero/ani", "name", _fxSkill1Ani);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/target_hero/ani", "name", _fxSkill1TargetAni);

		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/action_hero/ani", "frame", _fxSkill0AniTime);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/target_hero/ani", "frame", _fxSkill0TargetAniTime);
		
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/action_hero/ani", "frame", _fxSkill1AniTime);
		XmlEachDataSave("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/target_hero/ani", "frame", _fxSkill1TargetAniTime);

		// A scene object with exactly this name must exist, otherwise the text assignments below
		// have nothing to act on.
		GameObject _labelSaveMessage = GameObject.Find("Label_Save_Message").gameObject;

		// All writes above run synchronously before this first yield, so the message appears half
		// a second after the file is already saved.
		yield return new WaitForSeconds( 0.5f );

		_labelSaveMessage.GetComponent<UILabel>().text = "Hero saved.";

		yield return new WaitForSeconds( 2f );
		
		// The message is cleared two seconds after it appears, leaving the label empty for the
		// next save.
		_labelSaveMessage.GetComponent<UILabel>().text = string.Empty;

		yield break;
	}

	private void BnHeroCreate()
	{
		// XmlEachDataRead returns the step of the last matching special action, or an empty string
		// when the hero has none. Because Skill1Create appends step 1 after step 0, a hero with
		// both steps reads "1".
		string heroSkillStep = XmlEachDataRead("HeroActionViewer.xml", "hero[@code='" + _heroCode + "']/action[@type='special']", "step");

		// Any value other than "0" or "1", including the empty string for a hero missing from the
		// file, causes a hero to be created. This is the only duplicate guard before HeroCreate.
		if (heroSkillStep != "0" && heroSkillStep != "1")
		{
			HeroCreate();
		}
	}

	// Xml Hero Create
	private void HeroCreate()
	{
		// create hero node under hero_action_list
		string path_have = pathForDocumentsFile("HeroActionViewer.xml");
		XmlDocument doc_have = new XmlDocument();
		// With no resolver, external DTDs and entities referenced by the file are not fetched
		// during Load; the same setting is used before every Load in this class.
		doc_have.XmlResolver = null;
		doc_have.Load(path_have);
		string DataPath_have = "/res/hero_action_list";
		// The hero_action_list element must exist, since the new hero is appended to it at the
		// end.
		XmlNode root_have = doc_have.SelectSingleNode(DataPath_have);

		// sub_have - create
		XmlElement sub_have = doc_have.CreateElement("hero");
		// Only the code attribute identifies the hero; every later query matches it exactly as a
		// string.
		XmlAttribute write_have = doc_have.CreateAttribute("code");
		write_have.Value = _heroCode;
		sub_have.SetAttributeNode(write_have);

		// Xml 기본 강화 설정 ( 캐릭터 생성시 만들어지는 Xml 정보 - 공격 / 스킬1 )
		if (!_isWizard)
		{
			// action normal - create
			XmlElement actionNormal = doc_have.CreateElement("action");
			XmlAttribute writeActionNormal_type = doc_have.CreateAttribute("type");
			writeActionNormal_type.Value	= "normal";
			actionNormal.SetAttributeNode(writeActionNormal_type);
			
			XmlAttribute writeActionNormal_step = doc_have.CreateAttribute("step");
			writeActionNormal_step.Value	= "0";
			actionNormal.SetAttributeNode(writeActionNormal_step);			  

			// hero - create
			XmlElement actionNormalHero = doc_have.CreateElement("action_hero");
			
			// ani normal - create
			XmlElement aniNormalHero = doc_have.CreateElement("ani");
			XmlAttribute aniNormalHeroWrite_name = doc_have.CreateAttribute("name");
			// The normal action's ani name and frame are only ever set here, because HeroInfoSave
			// writes only the names of the normal fx nodes.
			aniNormalHeroWrite_name.Value  = "Attack";
			aniNormalHero.SetAttributeNode(aniNormalHeroWrite_name);
			
			XmlAttribute aniNormalHeroWrite_frame = doc_have.CreateAttribute("frame");
			aniNormalHeroWrite_frame.Value = "0";
			aniNormalHero.SetAttributeNode(aniNormalHeroWrite_frame);
			
			// fx normal - create
			XmlElement fxNormalHero = doc_have.CreateElement("fx");
			
			XmlAttribute fxNormalHeroWrite_name = doc_have.CreateAttribute("name");
			// The fx name starts empty and is filled in by the next HeroInfoSave from the viewer's
			// label.
			fxNormalHeroWrite_name.Value = string.Empty;
			fxNormalHero.SetAttributeNode(fxNormalHeroWrite_name);
			
			XmlAttribute fxNormalHeroWrite_frame = doc_have.CreateAttribute("frame");
			fxNormalHeroWrite_frame.Value = "10";
			fxNormalHero.SetAttributeNode(fxNormalHeroWrite_frame);

			actionNormalHero.AppendChild(aniNormalHero);
			actionNormalHero.AppendChild(fxNormalHero);

			actionNormal.AppendChild(actionNormalHero);
			// hero - create

			// target - create
			XmlElement actionNormalTarget = doc_have.CreateElement("target_hero");
			
			// ani normal - create
			XmlElement aniNormalTarget = doc_have.CreateElement("ani");
			XmlAttribute aniNormalTargetWrite_name = doc_have.CreateAttribute("name");
			aniNormalTargetWrite_name.Value  = "Hit";
			aniNormalTarget.SetAttributeNode(aniNormalTargetWrite_name);
			
			XmlAttribute aniNormalTargetWrite_frame = doc_have.CreateAttribute("frame");
			aniNormalTargetWrite_frame.Value = "10";
			aniNormalTarget.SetAttributeNode(aniNormalTargetWrite_frame);
			
			// fx normal - create
			XmlElement fxNormalTarget = doc_have.CreateElement("fx");
			
			XmlAttribute fxNormalTargetWrite_name = doc_have.CreateAttribute("name");
			fxNormalTargetWrite_name.Value = string.Empty;
			fxNormalTarget.SetAttributeNode(fxNormalTargetWrite_name);
			
			XmlAttribute fxNormalTargetWrite_frame = doc_have.CreateAttribute("frame");
			fxNormalTargetWrite_frame.Value = "10";
			fxNormalTarget.SetAttributeNode(fxNormalTargetWrite_frame);
			
			actionNormalTarget.AppendChild(aniNormalTarget);
			actionNormalTarget.AppendChild(fxNormalTarget);
			
			actionNormal.AppendChild(actionNormalTarget);
			// target - create

			sub_have.AppendChild(actionNormal);
		}

		// action special - create
		XmlElement actionSpecial = doc_have.CreateElement("action");
		XmlAttribute writeActionSpecial_type = doc_have.CreateAttribute("type");
		writeActionSpecial_type.Value	= "special";
		actionSpecial.SetAttributeNode(writeActionSpecial_type);
		
		XmlAttribute writeActionSpecial_step = doc_have.CreateAttribute("step");
		// The new hero gets special step 0 only. Step 1 is added separately by Skill1Create, and
		// BnHeroCreate treats an existing step "0" as proof that the hero exists.
		writeActionSpecial_step.Value	= "0";
		actionSpecial.SetAttributeNode(writeActionSpecial_step);			  

		// hero - create
		XmlElement actionSpecialHero = doc_have.CreateElement("action_hero");
		
		// ani special - create
		XmlElement aniSpecialHero = doc_have.CreateElement("ani");
		XmlAttribute aniSpecialHeroWrite_name = doc_have.CreateAttribute("name");
		aniSpecialHeroWrite_name.Value	= "Skill";
		aniSpecialHero.SetAttributeNode(aniSpecialHeroWrite_name);
		
		XmlAttribute aniSpecialHeroWrite_frame = doc_have.CreateAttribute("frame");
		aniSpecialHeroWrite_frame.Value = "0";
		aniSpecialHero.SetAttributeNode(aniSpecialHeroWrite_frame);
		
		// fx special - create
		XmlElement fxSpecialHero = doc_have.CreateElement("fx");
		
		XmlAttribute fxSpecialHeroWrite_name = doc_have.CreateAttribute("name");
		fxSpecialHeroWrite_name.Value	= string.Empty;
		fxSpecialHero.SetAttributeNode(fxSpecialHeroWrite_name);
		
		XmlAttribute fxSpecialHeroWrite_frame = doc_have.CreateAttribute("frame");
		fxSpecialHeroWrite_frame.Value	= "20";
		fxSpecialHero.SetAttributeNode(fxSpecialHeroWrite_frame);
		
		actionSpecialHero.AppendChild(aniSpecialHero);
		actionSpecialHero.AppendChild(fxSpecialHero);
		
		actionSpecial.AppendChild(actionSpecialHero);
		// hero - create
		
		// target - create
		XmlElement actionSpecialTarget = doc_have.CreateElement("target_hero");
		
		// ani special - create
		XmlElement aniSpecialTarget = doc_have.CreateElement("ani");
		XmlAttribute aniSpecialTargetWrite_name = doc_have.CreateAttribute("name");
			aniSpecialTargetWrite_name.Value	= "Hit_Skill";
		aniSpecialTarget.SetAttributeNode(aniSpecialTargetWrite_name);
		
		XmlAttribute aniSpecialTargetWrite_frame = doc_have.CreateAttribute("frame");
		aniSpecialTargetWrite_frame.Value = "20";
		aniSpecialTarget.SetAttributeNode(aniSpecialTargetWrite_frame);
		
		// fx special - create
		XmlElement fxSpecialTarget = doc_have.CreateElement("fx");
		
		XmlAttribute fxSpecialTargetWrite_name = doc_have.CreateAttribute("name");
		fxSpecialTargetWrite_name.Value	= string.Empty;
		fxSpecialTarget.SetAttributeNode(fxSpecialTargetWrite_name);
		
		XmlAttribute fxSpecialTargetWrite_frame = doc_have.CreateAttribute("frame");
		fxSpecialTargetWrite_frame.Value	= "20";
		fxSpecialTarget.SetAttributeNode(fxSpecialTargetWrite_frame);
		
		actionSpecialTarget.AppendChild(aniSpecialTarget);
		actionSpecialTarget.AppendChild(fxSpecialTarget);
		
		actionSpecial.AppendChild(actionSpecialTarget);
		// target - create

		sub_have.AppendChild(actionSpecial);

		// The hero is attached to the list only after its whole subtree is built, so a single Save
		// writes it complete.
		root_have.AppendChild(sub_have);
		doc_have.Save(path_have);
	}

	public void Skill1Delete()
	{
		// Removes every special step-1 action of the current hero, together with its ani, fx and
		// fxB children, which also makes Skill1BDelete unnecessary afterwards.
		string path_Have = pathForDocumentsFile("HeroActionViewer.xml");
		XmlDocument doc_Have = new XmlDocument();
		doc_Have.XmlResolver = null;
		doc_Have.Load(path_Have);
		
		string asset_Path_Have_Absolute = "/res/hero_action_list/hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']";
		XmlNodeList nodes_Step1 = doc_Have.SelectNodes(asset_Path_Have_Absolute);
		
		foreach (XmlNode node in nodes_Step1)
		{
			node.ParentNode.RemoveChild(node);
			// The file is saved after each removed node; when no step-1 action matches, the file
			// is not written at all.
			doc_Have.Save(path_Have);
		}
	}

	public void Skill1Create()
	{
		// create special step 1 action node under hero[code]
		string path_have = pathForDocumentsFile("HeroActionViewer.xml");
		XmlDocument doc_have = new XmlDocument();
		doc_have.XmlResolver = null;
		doc_have.Load(path_have);
		string DataPath_have = "/res/hero_action_list/hero[@code='" + _heroCode + "']";
		// The hero must already exist (see HeroCreate). The method does not check for an existing
		// step 1, so calling it twice leaves two step-1 actions, and later saves then write to
		// both.
		XmlNode root_have = doc_have.SelectSingleNode(DataPath_have);
		
		// sub_have - create
		XmlElement sub_have = doc_have.CreateElement("action");
		XmlAttribute write_have = doc_have.CreateAttribute("type");
		write_have.Value = "special";
		sub_have.SetAttributeNode(write_have);

		XmlAttribute write_have2 = doc_have.CreateAttribute("step");
		// Step "1" is the value BnHeroCreate accepts as an existing hero, and it is the step that
		// Skill1Delete, Skill1BCreate and Skill1BDelete select.
		write_have2.Value = "1";
		sub_have.SetAttributeNode(write_have2);
		
		// hero - create
		XmlElement actionNodeHero = doc_have.CreateElement("action_hero");
		
		// ani node - create
		XmlElement aniNodeHero = doc_have.CreateElement("ani");
		XmlAttribute write_aniNodeHero = doc_have.CreateAttribute("name");
		write_aniNodeHero.Value =  "Skill";
		aniNodeHero.SetAttributeNode(write_aniNodeHero);
		
		XmlAttribute write_aniNodeHero_frame = doc_have.CreateAttribute("frame");
		write_aniNodeHero_frame.Value = "0";
		aniNodeHero.SetAttributeNode(write_aniNodeHero_frame);
		
		// fx node - create
		XmlElement fxNodeHero = doc_have.CreateElement("fx");
		
		XmlAttribute write_fxNodeHero = doc_have.CreateAttribute("name");
		write_fxNodeHero.Value	= string.Empty;
		fxNodeHero.SetAttributeNode(write_fxNodeHero);
		
		XmlAttribute write_fxNodeHero_frame = doc_have.CreateAttribute("frame");
		write_fxNodeHero_frame.Value	= "20";
		fxNodeHero.SetAttributeNode(write_fxNodeHero_frame);
		
		// action - append
		actionNodeHero.AppendChild(aniNodeHero);
		actionNodeHero.AppendChild(fxNodeHero);
		
		sub_have.AppendChild(actionNodeHero);
		// hero - create

		// target - create
		XmlElement actionNodeTarget = doc_have.CreateElement("target_hero");
		
		// ani node - create
		XmlElement aniNodeTarget = doc_have.CreateElement("ani");
		XmlAttribute write_aniNodeTarget = doc_have.CreateAttribute("name");
		write_aniNodeTarget.Value =  "Hit_Skill";
		aniNodeTarget.SetAttributeNode(write_aniNodeTarget);
		
		XmlAttribute write_aniNodeTarget_frame = doc_have.CreateAttribute("frame");
		write_aniNodeTarget_frame.Value = "20";
		aniNodeTarget.SetAttributeNode(write_aniNodeTarget_frame);
		
		// fx node - create
		XmlElement fxNodeTarget = doc_have.CreateElement("fx");
		
		XmlAttribute write_fxNodeTarget = doc_have.CreateAttribute("name");
		write_fxNodeTarget.Value	= string.Empty;
		fxNodeTarget.SetAttributeNode(write_fxNodeTarget);
		
		XmlAttribute write_fxNodeTarget_frame = doc_have.CreateAttribute("frame");
		write_fxNodeTarget_frame.Value	= "20";
		fxNodeTarget.SetAttributeNode(write_fxNodeTarget_frame);
		
		// action - append
		actionNodeTarget.AppendChild(aniNodeTarget);
		actionNodeTarget.AppendChild(fxNodeTarget);
		
		sub_have.AppendChild(actionNodeTarget);
		// target - create

		root_have.AppendChild(sub_have);
		// The new action is appended after the hero's existing actions, which keeps step 1 after
		// step 0 in document order.
		doc_have.Save(path_have);
	}

	public void Skill0BCreate()
	{
		string path_Have = pathForDocumentsFile("HeroActionViewer.xml");
		XmlDocument doc_Have = new XmlDocument();
		doc_Have.XmlResolver = null;
		doc_Have.Load(path_Have);
		
		string asset_Path_Have_Absolute = "/res/hero_action_list/hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/action_hero";
		// Requires special step 0 with an action_hero child, which HeroCreate provides. The fxB
		// node is appended after the existing ani and fx nodes.
		XmlNode root_Have = doc_Have.SelectSingleNode(asset_Path_Have_Absolute);
		
		XmlElement fxNodeHero = doc_Have.CreateElement("fxB");
		XmlAttribute write_fxNodeHero = doc_Have.CreateAttribute("name");
		// New fxB nodes start with the name "none" and frame "0" for the acting hero, and frame
		// "20" for the target, until HeroInfoSave overwrites them from the viewer.
		write_fxNodeHero.Value	= "none";
		fxNodeHero.SetAttributeNode(write_fxNodeHero);
		
		XmlAttribute write_fxNodeHero_time = doc_Have.CreateAttribute("frame");
		write_fxNodeHero_time.Value	= "0";
		fxNodeHero.SetAttributeNode(write_fxNodeHero_time);
		// Repeated calls append further fxB nodes; HeroInfoSave then writes the same values to
		// each of them.
		root_Have.AppendChild(fxNodeHero);
		
		string assetPath_Have_Target_Absolute = "/res/hero_action_list/hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/target_hero";
		XmlNode root_Have_Target = doc_Have.SelectSingleNode(assetPath_Have_Target_Absolute);
		
		XmlElement fxNodeHero_Target = doc_Have.CreateElement("fxB");
		XmlAttribute write_fxNodeHero_Target = doc_Have.CreateAttribute("name");
		write_fxNodeHero_Target.Value	= "none";
		fxNodeHero_Target.SetAttributeNode(write_fxNodeHero_Target);
		
		XmlAttribute write_fxNodeHero_Target_frame = doc_Have.CreateAttribute("frame");
		write_fxNodeHero_Target_frame.Value	= "20";
		fxNodeHero_Target.SetAttributeNode(write_fxNodeHero_Target_frame);
		
		root_Have_Target.AppendChild(fxNodeHero_Target);
		
		doc_Have.Save(path_Have);
	}

	public void Skill1BCreate()
	{
		string path_Have = pathForDocumentsFile("HeroActionViewer.xml");
		XmlDocument doc_Have = new XmlDocument();
		doc_Have.XmlResolver = null;
		doc_Have.Load(path_Have);
		
		string asset_Path_Have_Absolute = "/res/hero_action_list/hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/action_hero";
		// Same as Skill0BCreate but under step 1, so Skill1Create must have run first for this
		// hero.
		XmlNode root_Have = doc_Have.SelectSingleNode(asset_Path_Have_Absolute);
		
		XmlElement fxNodeHero = doc_Have.CreateElement("fxB");
		XmlAttribute write_fxNodeHero = doc_Have.CreateAttribute("name");
		write_fxNodeHero.Value	= "none";
		fxNodeHero.SetAttributeNode(write_fxNodeHero);
		
		XmlAttribute write_fxNodeHero_time = doc_Have.CreateAttribute("frame");
		write_fxNodeHero_time.Value	= "0";
		fxNodeHero.SetAttributeNode(write_fxNodeHero_time);
		root_Have.AppendChild(fxNodeHero);
		
		string assetPath_Have_Target_Absolute = "/res/hero_action_list/hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/target_hero";
		XmlNode root_Have_Target = doc_Have.SelectSingleNode(assetPath_Have_Target_Absolute);
		
		XmlElement fxNodeHero_Target = doc_Have.CreateElement("fxB");
		XmlAttribute write_fxNodeHero_Target = doc_Have.CreateAttribute("name");
		write_fxNodeHero_Target.Value	= "none";
		fxNodeHero_Target.SetAttributeNode(write_fxNodeHero_Target);
		
		XmlAttribute write_fxNodeHero_Target_frame = doc_Have.CreateAttribute("frame");
		write_fxNodeHero_Target_frame.Value	= "20";
		fxNodeHero_Target.SetAttributeNode(write_fxNodeHero_Target_frame);
		
		root_Have_Target.AppendChild(fxNodeHero_Target);
		
		doc_Have.Save(path_Have);
	}

	public void Skill0BDelete()
	{
		string path_Have = pathForDocumentsFile("HeroActionViewer.xml");
		XmlDocument doc_Have = new XmlDocument();
		doc_Have.XmlResolver = null;
		doc_Have.Load(path_Have);
		
		string asset_Path_Have_Absolute = "/res/hero_action_list/hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/action_hero/fxB";
		// Every fxB under the step-0 action_hero is removed, even if several were added.
		XmlNodeList nodes = doc_Have.SelectNodes(asset_Path_Have_Absolute);
		
		foreach (XmlNode node in nodes)
		{
			node.ParentNode.RemoveChild(node);
		}
		
		string assetPath_Have_Target_Absolute = "/res/hero_action_list/hero[@code='" + _heroCode + "']/action[@type='special'][@step='0']/target_hero/fxB";
		XmlNodeList nodes_Target = doc_Have.SelectNodes(assetPath_Have_Target_Absolute);
		
		foreach (XmlNode node in nodes_Target)
		{
			node.ParentNode.RemoveChild(node);
		}

		// A single save follows both removals, and it runs even when no fxB was found.
		doc_Have.Save(path_Have);
	}

	public void Skill1BDelete()
	{
		string path_Have = pathForDocumentsFile("HeroActionViewer.xml");
		XmlDocument doc_Have = new XmlDocument();
		doc_Have.XmlResolver = null;
		doc_Have.Load(path_Have);

		string asset_Path_Have_Absolute = "/res/hero_action_list/hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/action_hero/fxB";
		// Mirrors Skill0BDelete for step 1. Removing the whole step with Skill1Delete drops these
		// nodes too.
		XmlNodeList nodes = doc_Have.SelectNodes(asset_Path_Have_Absolute);
		
		foreach (XmlNode node in nodes)
		{
			node.ParentNode.RemoveChild(node);
		}
		
		string assetPath_Have_Target_Absolute = "/res/hero_action_list/hero[@code='" + _heroCode + "']/action[@type='special'][@step='1']/target_hero/fxB";
		XmlNodeList nodes_Target = doc_Have.SelectNodes(assetPath_Have_Target_Absolute);
		
		foreach (XmlNode node in nodes_Target)
		{
			node.ParentNode.RemoveChild(node);
		}
		
		doc_Have.Save(path_Have);
	}

	// Xml 파일 test Read
	private void XmlRead_Temp()
	{
		// Reads from hero code '1', ignoring _heroCode, and logs a fixed marker line followed by
		// the value.
		string ReadData 	= XmlEachDataRead ("HeroActionViewer.xml", "hero[@code='1']/action[@type='normal']/action_hero/fx[@frame='10']", "name");
		Debug.Log("hahah");
		Debug.Log(ReadData);
	}

	// Delete normal attack data of the given hero
	private void IsWizardNormalDataDelete(string HeroCodeS)
	{
		string path_Have = pathForDocumentsFile("HeroActionViewer.xml");
		XmlDocument doc_Have = new XmlDocument();
		doc_Have.XmlResolver = null;
		doc_Have.Load(path_Have);
		
		// Matches every normal action of the given code regardless of step, which undoes the
		// non-wizard branch of HeroCreate for that hero.
		string asset_Path_Have_Absolute = "/res/hero_action_list/hero[@code='" + HeroCodeS + "']/action[@type='normal']";
		XmlNodeList nodes_Node = doc_Have.SelectNodes(asset_Path_Have_Absolute);
		
		foreach (XmlNode node in nodes_Node)
		{
			node.ParentNode.RemoveChild(node);
		}
		
		// The file is saved even when the code has no normal action.
		doc_Have.Save(path_Have);
	}
	
	private void IsWizard()
	{
		// Loops over codes 1 to 599, which covers the largest listed code, 552. The five groups
		// below list 48 distinct codes with no repeats, so each listed code gets exactly one
		// delete, and therefore one load/save cycle.
		for(int i = 1; i < 600; i++) 
		{
			string heroTrueCode = i.ToString();


			// Only codes in these lists are passed on; the loop reads nothing from the file to
			// decide.
			if (heroTrueCode == "7" || heroTrueCode == "8" 
			    || heroTrueCode == "12" ||  heroTrueCode == "16" 
			    || heroTrueCode ==  "17" || heroTrueCode == "19" 
			    || heroTrueCode == "20" || heroTrueCode == "22" 
			    || heroTrueCode == "26" || heroTrueCode == "58"
			    || heroTrueCode == "62") 
			{
				IsWizardNormalDataDelete(heroTrueCode);
			}
			
			if (heroTrueCode == "82" || heroTrueCode == "29" 
			    || heroTrueCode == "33" || heroTrueCode == "60" 
			    || heroTrueCode == "37" || heroTrueCode == "39" 
			    || heroTrueCode == "44" ||  heroTrueCode == "61" 
			    || heroTrueCode ==  "64" || heroTrueCode == "46" 
			    || heroTrueCode == "49") 
			{
				IsWizardNormalDataDelete(heroTrueCode);
			}
			
			if(heroTrueCode == "51" || heroTrueCode == "70" 
			   || heroTrueCode == "72" || heroTrueCode == "77" 
			   || heroTrueCode == "78" || heroTrueCode == "79" 
			   ||  heroTrueCode == "81" ||  heroTrueCode == "83" 
			   || heroTrueCode ==  "84" || heroTrueCode == "86" 
			   || heroTrueCode == "88") 
			{
				IsWizardNormalDataDelete(heroTrueCode);
			}
			
			if(heroTrueCode == "95" || heroTrueCode == "520" 
			   || heroTrueCode == "521" || heroTrueCode == "522" 
			   || heroTrueCode == "523" || heroTrueCode == "524" 
			   || heroTrueCode == "525" ||  heroTrueCode == "532" 
			   || heroTrueCode ==  "533" || heroTrueCode == "538") 
			{
				IsWizardNormalDataDelete(heroTrueCode);
			}
			
			if(heroTrueCode == "542" || heroTrueCode == "543" 
			   || heroTrueCode == "544" || heroTrueCode == "545" 
			   || heroTrueCode == "552") 
			{
				IsWizardNormalDataDelete(heroTrueCode);
			}	
		}	
	}
	
	public static string XmlEachDataRead(string _xmlFileName, string _rootName, string _assetName)
	{
		// If no node matches, the loop never runs and the empty string is returned.
		string result = string.Empty;
		string pathForDocumentsFiles1 = pathForDocumentsFile(_xmlFileName);
		XmlDocument xmlDocument1 = new XmlDocument();
		xmlDocument1.XmlResolver = null;
		xmlDocument1.Load(pathForDocumentsFiles1);
		string DataPath_have1 = "/res/hero_action_list/" + _rootName;
		// _rootName is relative to /res/hero_action_list, so callers pass paths starting at
		// hero[...].
		XmlNodeList nodes_have1 = xmlDocument1.SelectNodes(DataPath_have1);
		
		foreach(XmlNode item in nodes_have1)
		{
			// Each match overwrites result, so the last node in document order wins. Every matched
			// node must carry _assetName, otherwise the indexer yields null and .Value cannot be
			// read.
			result = item.Attributes[_assetName].Value;
		}
		
		return result;
	}

	public static void XmlEachDataSave(string _xmlFileName, string _rootName, string _assetName, string _count)
	{
		string pathForDocumentsFiles1 = pathForDocumentsFile(_xmlFileName);
		XmlDocument xmlDocument1 = new XmlDocument();
		xmlDocument1.XmlResolver = null;
		xmlDocument1.Load(pathForDocumentsFiles1);
		string DataPath_have1 = "/res/hero_action_list/" + _rootName;
		// Callers pass paths relative to /res/hero_action_list, as in XmlEachDataRead.
		XmlNodeList nodes_have1 = xmlDocument1.SelectNodes(DataPath_have1);
		
		foreach(XmlNode item in nodes_have1)
		{
			// The same value goes to every matching node, and each match must already have the
			// attribute; the method never creates attributes or nodes.
			item.Attributes[_assetName].Value = _count;
		}
		
		// The file is saved whether or not any node matched.
		xmlDocument1.Save(pathForDocumentsFiles1);
	}
	
	public static string pathForDocumentsFile(string filename)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// The last five characters of the data path are cut off, then the final path segment
			// is removed. For example, /x/y/z/Data becomes /x/y/z, then /x/y, and the method
			// returns /x/y/Documents/filename.
			string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			path = path.Substring(0, path.LastIndexOf('/'));
			return Path.Combine(Path.Combine(path, "Documents"), filename);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			// Persistent data is used on Android, so the file must have been placed there before
			// any load.
			string path = Application.persistentDataPath + "/";
			return Path.Combine(path, filename);
		}
		else
		{
			// Other platforms read and write the file directly inside the project's
			// StreamingAssets folder; Path.Combine accepts the trailing slash without doubling it.
			string path = Application.dataPath + "/StreamingAssets/";
			return Path.Combine(path, filename);
		}
	}
}
