/*
 * Builds a fixed catalog of 35 in-app product descriptions. Each description is a dictionary of
 * six string values under the keys pid, localizedDescription, amountMicros, currencyCode,
 * localizedTitle and formattedString. GetHardCodedPInfoDictForUnity is the single public entry: it
 * creates one empty dictionary per product, hands it to a private helper that fills it with Add
 * calls, and appends it to a list in a fixed order. No state is kept between calls, so every call
 * returns new dictionaries that the caller may change without affecting later calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// All members are static and there are no fields, so a result never depends on an earlier call.
/// </summary>
public class HtPIDUnity 
{
	/// <summary>
	/// Returns the entries as List&lt;object&gt; rather than a typed list, so a consumer must cast
	/// each element back to Dictionary&lt;string, object&gt; before reading keys. The order is
	/// fixed: the specialpackage30 entry, six gold entries from 30 to 1200, their six x2
	/// counterparts, six special packages, two gechard packages, then fourteen gechardshady
	/// entries. Each helper writes with Dictionary.Add, which throws ArgumentException on a
	/// repeated key, so each helper must receive its own fresh dictionary, as done here.
	/// </summary>
	public static List<object> GetHardCodedPInfoDictForUnity()
	{
		// A new list is made on every call and nothing is cached, so adding or removing entries
		// here needs no other change in this class.
		List<object> returnHt_pidListForUnityFixed = new List<object> ();
		
		// This first helper writes the pid ending in specialpackage30 although its name carries no
		// product suffix; search by the pid value, not the helper name, when looking for an entry.
		var dict = new Dictionary<string, object> (); doAddBy1_pid(dict);
		returnHt_pidListForUnityFixed.Add (dict);

		
		// Each x2 entry further down repeats the amountMicros and formattedString of its base gold
		// pack; only pid, localizedDescription and localizedTitle differ between the two.
		var dict1 = new Dictionary<string, object> (); doAddBy1_pid_gold30(dict1);
		returnHt_pidListForUnityFixed.Add (dict1);
		
		var dict2 = new Dictionary<string, object> (); doAddBy1_pid_gold50(dict2);
		returnHt_pidListForUnityFixed.Add (dict2);
		
		var dict3 = new Dictionary<string, object> (); doAddBy1_pid_gold110(dict3);
		returnHt_pidListForUnityFixed.Add (dict3);
		
		var dict4 = new Dictionary<string, object> (); doAddBy1_pid_gold340(dict4);
		returnHt_pidListForUnityFixed.Add (dict4);
		
		var dict5 = new Dictionary<string, object> (); doAddBy1_pid_gold580(dict5);
		returnHt_pidListForUnityFixed.Add (dict5);
		
		var dict6 = new Dictionary<string, object> (); doAddBy1_pid_gold1200(dict6);
		returnHt_pidListForUnityFixed.Add (dict6);
		
		var dict7 = new Dictionary<string, object> (); doAddBy1_pid_gold30x2(dict7);
		returnHt_pidListForUnityFixed.Add (dict7);
		
		var dict8 = new Dictionary<string, object> (); doAddBy1_pid_gold50x2(dict8);
		returnHt_pidListForUnityFixed.Add (dict8);
		
		var dict9 = new Dictionary<string, object> (); doAddBy1_pid_gold110x2(dict9);
		returnHt_pidListForUnityFixed.Add (dict9);
		
		var dict10 = new Dictionary<string, object> (); doAddBy1_pid_gold340x2(dict10);
		returnHt_pidListForUnityFixed.Add (dict10);
		
		var dict11 = new Dictionary<string, object> (); doAddBy1_pid_gold580x2(dict11);
		returnHt_pidListForUnityFixed.Add (dict11);
		
		var dict12 = new Dictionary<string, object> (); doAddBy1_pid_gold1200x2(dict12);
		returnHt_pidListForUnityFixed.Add (dict12);
		
		// Special packages 3, 5, 6, 7, 8 and 9 follow; 3 and 7 share one price pair, as do 5 and
		// 8, and 6 and 9, so price alone does not identify a package.
		var dict13 = new Dictionary<string, object> (); doAddBy1_pid_specialpackage3(dict13);
		returnHt_pidListForUnityFixed.Add (dict13);
		
		var dict14 = new Dictionary<string, object> (); doAddBy1_pid_specialpackage5(dict14);
		returnHt_pidListForUnityFixed.Add (dict14);
		
		var dict15 = new Dictionary<string, object> (); doAddBy1_pid_specialpackage6(dict15);
		returnHt_pidListForUnityFixed.Add (dict15);
		
		var dict16 = new Dictionary<string, object> (); doAddBy1_pid_specialpackage7(dict16);
		returnHt_pidListForUnityFixed.Add (dict16);
		
		var dict17 = new Dictionary<string, object> (); doAddBy1_pid_specialpackage8(dict17);
		returnHt_pidListForUnityFixed.Add (dict17);
		
		var dict18 = new Dictionary<string, object> (); doAddBy1_pid_specialpackage9(dict18);
		returnHt_pidListForUnityFixed.Add (dict18);
		
		var dict19 = new Dictionary<string, object> (); doAddBy1_pid_gechardpackage1(dict19);
		returnHt_pidListForUnityFixed.Add (dict19);
		
		var dict20 = new Dictionary<string, object> (); doAddBy1_pid_gechardpackage2(dict20);
		returnHt_pidListForUnityFixed.Add (dict20);
		
		// The variable numbering skips dict21, so the number in a variable name matches the list
		// index only up to dict20; dict22 sits at index 21 and dict35 at index 34.
		var dict22 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_gradepics(dict22);
		returnHt_pidListForUnityFixed.Add (dict22);
		
		var dict23 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_gradepica(dict23);
		returnHt_pidListForUnityFixed.Add (dict23);
		
		var dict24 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_expcherry(dict24);
		returnHt_pidListForUnityFixed.Add (dict24);
		
		var dict25 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_foodcontract(dict25);
		returnHt_pidListForUnityFixed.Add (dict25);
		
		var dict26 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_piccontract(dict26);
		returnHt_pidListForUnityFixed.Add (dict26);
		
		// Nine skin entries close the list; they differ only in the pid suffix, which also fills
		// localizedDescription.
		var dict27 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_skin_12_1(dict27);
		returnHt_pidListForUnityFixed.Add (dict27);
		
		var dict28 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_skin_21_1(dict28);
		returnHt_pidListForUnityFixed.Add (dict28);
		
		var dict29 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_skin_33_1(dict29);
		returnHt_pidListForUnityFixed.Add (dict29);
		
		var dict30 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_skin_37_1(dict30);
		returnHt_pidListForUnityFixed.Add (dict30);
		
		var dict31 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_skin_51_1(dict31);
		returnHt_pidListForUnityFixed.Add (dict31);
		
		var dict32 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_skin_64_1(dict32);
		returnHt_pidListForUnityFixed.Add (dict32);
		
		var dict33 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_skin_84_1(dict33);
		returnHt_pidListForUnityFixed.Add (dict33);
		
		var dict34 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_skin_87_1(dict34);
		returnHt_pidListForUnityFixed.Add (dict34);
		
		var dict35 = new Dictionary<string, object> (); doAddBy1_pid_gechardshady_skin_88_1(dict35);
		returnHt_pidListForUnityFixed.Add (dict35);
		
		// The list always holds 35 elements; any caller that reads it by position has to follow
		// changes to the order above.
		return returnHt_pidListForUnityFixed;
	}
	
	/// <summary>
	/// Every helper in this class has the same shape: six Add calls on the dictionary it is given,
	/// with localizedDescription set to the same string as pid and currencyCode fixed to USD. All
	/// values are strings even though the dictionary stores object, so a reader must parse
	/// amountMicros itself.
	/// </summary>
	private static void doAddBy1_pid(Dictionary<string, object> dict)
	{
		dict.Add("pid","com.affinity.historia.android.google.global.normal.specialpackage30");
		dict.Add("localizedDescription","com.affinity.historia.android.google.global.normal.specialpackage30");
		// amountMicros is a numeric string; 5000000000 already exceeds int.MaxValue (2147483647),
		// so parse it as long, which also holds the largest value here, 100000000000.
		dict.Add("amountMicros","5000000000");
		// currencyCode is USD in every entry, so any formatting keyed on it treats all prices as
		// US dollars.
		dict.Add("currencyCode","USD");
		// localizedTitle is fixed text rather than a per-locale lookup, so the same title is
		// returned whatever the device language.
		dict.Add("localizedTitle","스페셜패키지 30 (Historia)");
		// formattedString is a finished display string set independently of amountMicros; nothing
		// here derives one from the other, so changing a price means editing both values.
		dict.Add("formattedString","$4.99");
	}
	
	/// <summary>
	/// Same layout as the helper above; this helper and the gold50 through gold1200 helpers differ
	/// only in the pid suffix, the title and the two price fields.
	/// </summary>
	private static void doAddBy1_pid_gold30(Dictionary<string, object> dict1)
	{
		dict1.Add("pid","com.affinity.historia.android.google.global.normal.gold30");
		// localizedDescription repeats the pid instead of holding prose, so anything that displays
		// the description shows the product identifier.
		dict1.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold30");
		dict1.Add("amountMicros","3000000000");
		dict1.Add("currencyCode","USD");
		dict1.Add("localizedTitle","30 금화  (Historia)");
		dict1.Add("formattedString","$2.99");
	}
	
	private static void doAddBy1_pid_gold50(Dictionary<string, object> dict2)
	{
		dict2.Add("pid","com.affinity.historia.android.google.global.normal.gold50");
		dict2.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold50");
		dict2.Add("amountMicros","5000000000");
		dict2.Add("currencyCode","USD");
		dict2.Add("localizedTitle","50 금화 (Historia)");
		dict2.Add("formattedString","$4.99");
	}
	
	private static void doAddBy1_pid_gold110(Dictionary<string, object> dict3)
	{
		dict3.Add("pid","com.affinity.historia.android.google.global.normal.gold110");
		dict3.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold110");
		dict3.Add("amountMicros","10000000000");
		dict3.Add("currencyCode","USD");
		dict3.Add("localizedTitle","110금화 (Historia)");
		dict3.Add("formattedString","$9.99");
	}
	
	private static void doAddBy1_pid_gold340(Dictionary<string, object> dict4)
	{
		dict4.Add("pid","com.affinity.historia.android.google.global.normal.gold340");
		dict4.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold340");
		dict4.Add("amountMicros","30000000000");
		dict4.Add("currencyCode","USD");
		dict4.Add("localizedTitle","340금화 (Historia)");
		dict4.Add("formattedString","$29.99");
	}
	
	private static void doAddBy1_pid_gold580(Dictionary<string, object> dict5)
	{
		dict5.Add("pid","com.affinity.historia.android.google.global.normal.gold580");
		dict5.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold580");
		dict5.Add("amountMicros","50000000000");
		dict5.Add("currencyCode","USD");
		dict5.Add("localizedTitle","580금화 (Historia)");
		dict5.Add("formattedString","$49.99");
	}
	
	private static void doAddBy1_pid_gold1200(Dictionary<string, object> dict6)
	{
		dict6.Add("pid","com.affinity.historia.android.google.global.normal.gold1200");
		dict6.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold1200");
		// 100000000000 is the largest amountMicros in the catalog and is shared by gold1200,
		// gold1200x2, special packages 6 and 9 and every gechard entry.
		dict6.Add("amountMicros","100000000000");
		dict6.Add("currencyCode","USD");
		dict6.Add("localizedTitle","1200금화 (Historia)");
		dict6.Add("formattedString","$99.99");
	}
	
	/// <summary>
	/// The x2 helpers reuse their base pack's price pair, here 3000000000 and $2.99 as for gold30,
	/// and change only pid, description and title.
	/// </summary>
	private static void doAddBy1_pid_gold30x2(Dictionary<string, object> dict7)
	{
		dict7.Add("pid","com.affinity.historia.android.google.global.normal.gold30x2");
		dict7.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold30x2");
		dict7.Add("amountMicros","3000000000");
		dict7.Add("currencyCode","USD");
		dict7.Add("localizedTitle","30 금화x2 (Historia)");
		dict7.Add("formattedString","$2.99");
	}
	
	private static void doAddBy1_pid_gold50x2(Dictionary<string, object> dict8)
	{
		dict8.Add("pid","com.affinity.historia.android.google.global.normal.gold50x2");
		dict8.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold50x2");
		dict8.Add("amountMicros","5000000000");
		dict8.Add("currencyCode","USD");
		dict8.Add("localizedTitle","50 금화x2 (Historia)");
		dict8.Add("formattedString","$4.99");
	}
	
	private static void doAddBy1_pid_gold110x2(Dictionary<string, object> dict9)
	{
		dict9.Add("pid","com.affinity.historia.android.google.global.normal.gold110x2");
		dict9.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold110x2");
		dict9.Add("amountMicros","10000000000");
		dict9.Add("currencyCode","USD");
		dict9.Add("localizedTitle","110 금화x2 (Historia)");
		dict9.Add("formattedString","$9.99");
	}
	
	private static void doAddBy1_pid_gold340x2(Dictionary<string, object> dict10)
	{
		dict10.Add("pid","com.affinity.historia.android.google.global.normal.gold340x2");
		dict10.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold340x2");
		dict10.Add("amountMicros","30000000000");
		dict10.Add("currencyCode","USD");
		dict10.Add("localizedTitle","340 금화x2 (Historia)");
		dict10.Add("formattedString","$29.99");
	}
	
	private static void doAddBy1_pid_gold580x2(Dictionary<string, object> dict11)
	{
		dict11.Add("pid","com.affinity.historia.android.google.global.normal.gold580x2");
		dict11.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold580x2");
		dict11.Add("amountMicros","50000000000");
		dict11.Add("currencyCode","USD");
		dict11.Add("localizedTitle","580 금화x2 (Historia)");
		dict11.Add("formattedString","$49.99");
	}
	
	private static void doAddBy1_pid_gold1200x2(Dictionary<string, object> dict12)
	{
		dict12.Add("pid","com.affinity.historia.android.google.global.normal.gold1200x2");
		dict12.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gold1200x2");
		dict12.Add("amountMicros","100000000000");
		dict12.Add("currencyCode","USD");
		// The title writes 1,200 with a thousands separator while the pid suffix is 1200x2; the
		// pid, not the title, is the string that identifies the product.
		dict12.Add("localizedTitle","1,200 금화x2 (Historia)");
		dict12.Add("formattedString","$99.99");
	}
	
	private static void doAddBy1_pid_specialpackage3(Dictionary<string, object> dict13)
	{
		dict13.Add("pid","com.affinity.historia.android.google.global.normal.specialpackage3");
		dict13.Add("localizedDescription","com.affinity.historia.android.google.global.normal.specialpackage3");
		dict13.Add("amountMicros","10000000000");
		dict13.Add("currencyCode","USD");
		dict13.Add("localizedTitle","스페셜패키지 3 (Historia)");
		dict13.Add("formattedString","$9.99");
	}
	
	private static void doAddBy1_pid_specialpackage5(Dictionary<string, object> dict14)
	{
		dict14.Add("pid","com.affinity.historia.android.google.global.normal.specialpackage5");
		dict14.Add("localizedDescription","com.affinity.historia.android.google.global.normal.specialpackage5");
		dict14.Add("amountMicros","50000000000");
		dict14.Add("currencyCode","USD");
		dict14.Add("localizedTitle","스페셜패키지 5 (Historia)");
		dict14.Add("formattedString","$49.99");
	}
	
	private static void doAddBy1_pid_specialpackage6(Dictionary<string, object> dict15)
	{
		dict15.Add("pid","com.affinity.historia.android.google.global.normal.specialpackage6");
		dict15.Add("localizedDescription","com.affinity.historia.android.google.global.normal.specialpackage6");
		dict15.Add("amountMicros","100000000000");
		dict15.Add("currencyCode","USD");
		dict15.Add("localizedTitle","스페셜패키지 6 (Historia)");
		dict15.Add("formattedString","$99.99");
	}
	
	private static void doAddBy1_pid_specialpackage7(Dictionary<string, object> dict16)
	{
		dict16.Add("pid","com.affinity.historia.android.google.global.normal.specialpackage7");
		dict16.Add("localizedDescription","com.affinity.historia.android.google.global.normal.specialpackage7");
		dict16.Add("amountMicros","10000000000");
		dict16.Add("currencyCode","USD");
		dict16.Add("localizedTitle","스페셜패키지 7 (Historia)");
		dict16.Add("formattedString","$9.99");
	}
	
	private static void doAddBy1_pid_specialpackage8(Dictionary<string, object> dict17)
	{
		dict17.Add("pid","com.affinity.historia.android.google.global.normal.specialpackage8");
		dict17.Add("localizedDescription","com.affinity.historia.android.google.global.normal.specialpackage8");
		dict17.Add("amountMicros","50000000000");
		dict17.Add("currencyCode","USD");
		dict17.Add("localizedTitle","스페셜패키지 8 (Historia)");
		dict17.Add("formattedString","$49.99");
	}
	
	private static void doAddBy1_pid_specialpackage9(Dictionary<string, object> dict18)
	{
		dict18.Add("pid","com.affinity.historia.android.google.global.normal.specialpackage9");
		dict18.Add("localizedDescription","com.affinity.historia.android.google.global.normal.specialpackage9");
		dict18.Add("amountMicros","100000000000");
		dict18.Add("currencyCode","USD");
		dict18.Add("localizedTitle","스페셜패키지 9 (Historia)");
		dict18.Add("formattedString","$99.99");
	}
	
	/// <summary>
	/// In both gechard package helpers amountMicros is the same 100000000000, yet the display
	/// prices are $0.99 and $8.99; code that needs the shown price should read formattedString.
	/// </summary>
	private static void doAddBy1_pid_gechardpackage1(Dictionary<string, object> dict19)
	{
		dict19.Add("pid","com.affinity.historia.android.google.global.normal.gechardpackage1");
		dict19.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardpackage1");
		dict19.Add("amountMicros","100000000000");
		dict19.Add("currencyCode","USD");
		dict19.Add("localizedTitle","게차일드의 파격적 제안");
		dict19.Add("formattedString","$0.99");
	}
	
	private static void doAddBy1_pid_gechardpackage2(Dictionary<string, object> dict20)
	{
		dict20.Add("pid","com.affinity.historia.android.google.global.normal.gechardpackage2");
		dict20.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardpackage2");
		dict20.Add("amountMicros","100000000000");
		dict20.Add("currencyCode","USD");
		dict20.Add("localizedTitle","게차일드의 강력한 제안");
		dict20.Add("formattedString","$8.99");
	}
	
	
	/// <summary>
	/// From here on, every gechardshady helper uses one identical localizedTitle and the same $8.99
	/// and 100000000000 pair, so pid is the only field that tells these fourteen entries apart.
	/// </summary>
	private static void doAddBy1_pid_gechardshady_gradepics(Dictionary<string, object> dict22)
	{
		dict22.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_gradepics");
		dict22.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_gradepics");
		dict22.Add("amountMicros","100000000000");
		dict22.Add("currencyCode","USD");
		dict22.Add("localizedTitle","게차일드의 수상한 거래");
		dict22.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_gradepica(Dictionary<string, object> dict23)
	{
		dict23.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_gradepica");
		dict23.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_gradepica");
		dict23.Add("amountMicros","100000000000");
		dict23.Add("currencyCode","USD");
		dict23.Add("localizedTitle","게차일드의 수상한 거래");
		dict23.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_expcherry(Dictionary<string, object> dict24)
	{
		dict24.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_expcherry");
		dict24.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_expcherry");
		dict24.Add("amountMicros","100000000000");
		dict24.Add("currencyCode","USD");
		dict24.Add("localizedTitle","게차일드의 수상한 거래");
		dict24.Add("formattedString","$8.99");
	}

	private static void doAddBy1_pid_gechardshady_foodcontract(Dictionary<string, object> dict25)
	{
		dict25.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_foodcontract");
		dict25.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_foodcontract");
		dict25.Add("amountMicros","100000000000");
		dict25.Add("currencyCode","USD");
		dict25.Add("localizedTitle","게차일드의 수상한 거래");
		dict25.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_piccontract(Dictionary<string, object> dict26)
	{
		dict26.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_piccontract");
		dict26.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_piccontract");
		dict26.Add("amountMicros","100000000000");
		dict26.Add("currencyCode","USD");
		dict26.Add("localizedTitle","게차일드의 수상한 거래");
		dict26.Add("formattedString","$8.99");
	}
	
	/// <summary>
	/// The skin helpers carry two numbers in the pid suffix, such as 12_1; this class treats them
	/// only as part of the string and parses nothing from them.
	/// </summary>
	private static void doAddBy1_pid_gechardshady_skin_12_1(Dictionary<string, object> dict27)
	{
		dict27.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_skin_12_1");
		dict27.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_skin_12_1");
		dict27.Add("amountMicros","100000000000");
		dict27.Add("currencyCode","USD");
		dict27.Add("localizedTitle","게차일드의 수상한 거래");
		dict27.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_skin_21_1(Dictionary<string, object> dict28)
	{
		dict28.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_skin_21_1");
		dict28.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_skin_21_1");
		dict28.Add("amountMicros","100000000000");
		dict28.Add("currencyCode","USD");
		dict28.Add("localizedTitle","게차일드의 수상한 거래");
		dict28.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_skin_33_1(Dictionary<string, object> dict29)
	{
		dict29.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_skin_33_1");
		dict29.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_skin_33_1");
		dict29.Add("amountMicros","100000000000");
		dict29.Add("currencyCode","USD");
		dict29.Add("localizedTitle","게차일드의 수상한 거래");
		dict29.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_skin_37_1(Dictionary<string, object> dict30)
	{
		dict30.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_skin_37_1");
		dict30.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_skin_37_1");
		dict30.Add("amountMicros","100000000000");
		dict30.Add("currencyCode","USD");
		dict30.Add("localizedTitle","게차일드의 수상한 거래");
		dict30.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_skin_51_1(Dictionary<string, object> dict31)
	{
		dict31.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_skin_51_1");
		dict31.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_skin_51_1");
		dict31.Add("amountMicros","100000000000");
		dict31.Add("currencyCode","USD");
		dict31.Add("localizedTitle","게차일드의 수상한 거래");
		dict31.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_skin_64_1(Dictionary<string, object> dict32)
	{
		dict32.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_skin_64_1");
		dict32.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_skin_64_1");
		dict32.Add("amountMicros","100000000000");
		dict32.Add("currencyCode","USD");
		dict32.Add("localizedTitle","게차일드의 수상한 거래");
		dict32.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_skin_84_1(Dictionary<string, object> dict33)
	{
		dict33.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_skin_84_1");
		dict33.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_skin_84_1");
		dict33.Add("amountMicros","100000000000");
		dict33.Add("currencyCode","USD");
		dict33.Add("localizedTitle","게차일드의 수상한 거래");
		dict33.Add("formattedString","$8.99");
	}
	
	private static void doAddBy1_pid_gechardshady_skin_87_1(Dictionary<string, object> dict34)
	{
		dict34.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_skin_87_1");
		dict34.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_skin_87_1");
		dict34.Add("amountMicros","100000000000");
		dict34.Add("currencyCode","USD");
		dict34.Add("localizedTitle","게차일드의 수상한 거래");
		dict34.Add("formattedString","$8.99");
	}
	
	/// <summary>
	/// This is the last helper called; adding a product means writing a helper like this and adding
	/// a matching create, fill and append step before the return in GetHardCodedPInfoDictForUnity.
	/// </summary>
	private static void doAddBy1_pid_gechardshady_skin_88_1(Dictionary<string, object> dict35)
	{
		dict35.Add("pid","com.affinity.historia.android.google.global.normal.gechardshady_skin_88_1");
		dict35.Add("localizedDescription","com.affinity.historia.android.google.global.normal.gechardshady_skin_88_1");
		dict35.Add("amountMicros","100000000000");
		dict35.Add("currencyCode","USD");
		dict35.Add("localizedTitle","게차일드의 수상한 거래");
		dict35.Add("formattedString","$8.99");
	}
}
