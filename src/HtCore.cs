/*
 * Declares the P/Invoke entry points of the native HtCore library for game formulas and battle
 * logic. Simple formulas take and return numbers, and evalPolishPrice returns its two costs
 * through out parameters. Structured input and output travel as XML text in StringBuilder
 * arguments. A marshalled StringBuilder gives the native side a writable buffer of its current
 * capacity, so output builders must be sized before the call. The farming-battle calls after
 * InitBattle take no battle description and work on battle state held inside the native library.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

public class HtCore
{
	[DllImport("HtCore", EntryPoint = "evalUpgradeProb")]
	static public extern System.Int64 evalUpgradeProb(int item_level);

	[DllImport("HtCore", EntryPoint = "evalUpgradePrice")]
	static public extern System.Int64 evalUpgradePrice(int item_level, int item_reqLevel, int item_grade);

	[DllImport("HtCore", EntryPoint = "evalPolishPrice")]
	static public extern bool evalPolishPrice(int item_grade, out long req_silver, out long req_scoch_stone);
	
	[DllImport("HtCore", EntryPoint = "evalPriceSilverForPolish")]
	static public extern long evalPriceSilverForPolish(int item_grade);
	
	[DllImport("HtCore", EntryPoint = "evalPriceScochStoneForPolish")]
	static public extern long evalPriceScochStoneForPolish(int item_grade);

	[DllImport("HtCore", EntryPoint = "eval_user_levelup_exp")]
	static public extern long eval_user_levelup_exp(int level);

	[DllImport("HtCore", EntryPoint = "GetVersion")]
	static public extern int GetVersion(StringBuilder paramStream = null);

	[DllImport("HtCore", EntryPoint = "Eval_exp_cherry_for_delete")]
	static public extern int Eval_exp_cherry_for_delete(int hero_level);

	[DllImport("HtCore", EntryPoint = "eval_hero_levelup_exp")]
	static public extern long eval_hero_levelup_exp(int level);

	[DllImport("HtCore", EntryPoint = "evalGradeUpExp")]
	static public extern long evalGradeUpExp(int cur_grade);

	[DllImport("HtCore", EntryPoint="evalExp")]
	static public extern long evalExp(int heropic_grade);

	// Item Price
	[DllImport("HtCore", EntryPoint = "EvalItemPrice")]
	static public extern long EvalItemPrice(int item_reqLv, int item_grade);
	
	// 캐릭터정보갱신
	[DllImport("HtCore", EntryPoint = "EvalHeroFinalStat")]
	static public extern void EvalHeroFinalStat(StringBuilder heroListXmlStream, StringBuilder output_heroFinalStatListXmlStream);

	// 파견
	[DllImport("HtCore", EntryPoint = "CalcDispatchRequireTime")]
	static public extern int CalcDispatchRequireTime(StringBuilder inputXmlStream);

	// 프리뷰전투
	[DllImport("HtCore", EntryPoint = "SimulateBattle")]
	static public extern void SimulateBattle(StringBuilder battleInfoXmlStream, StringBuilder dbXmlStream,  StringBuilder output_simulationResult);

	// 파밍전투
	//  - 전투시작
	[DllImport("HtCore", EntryPoint = "InitBattle")]
	static public extern int InitBattle(StringBuilder battleInfoXmlStream, StringBuilder prevBattleResultXmlStream, StringBuilder dbXmlStream, int manualBattleAttackDirection, int reportLog, StringBuilder output_initResult, StringBuilder output_heroInitResult);
	
	//  - 턴 준비
	[DllImport("HtCore", EntryPoint = "PrepareTurn")]
	static public extern int PrepareTurn(int isManualBattle, StringBuilder output_userSelectionInfo);
	
	//  - 턴 실행
	[DllImport("HtCore", EntryPoint = "ProcessTurn")]
	static public extern int ProcessTurn(StringBuilder userSelectionResult, StringBuilder output_turnResult);
	
	//  - 전투종료
	[DllImport("HtCore", EntryPoint = "GetBattleResult")]
	static public extern void GetBattleResult(StringBuilder output_battleResult);
	
	// 파밍전투 리셋
	[DllImport("HtCore", EntryPoint = "ClearBattle")]
	static public extern void ClearBattle();

	// 그 다음에 파밍전투가 가능한지
	[DllImport("HtCore", EntryPoint = "IsNextBattleAvailable")]
	static public extern int IsNextBattleAvailable(StringBuilder battleInfoXmlStream, StringBuilder prevBattleResultXmlStream);

	// 디버프 목록 가져오기
	[DllImport("HtCore", EntryPoint = "GetDebuffStateStrSet")]
	static public extern void GetDebuffStateStrSet(StringBuilder output_debuffStateStrSet);
}
