/*
 * Builds a fixed, in-memory list of sixty-six friend records without any network or file access.
 * The single static method GetFacebookFriendInfoList allocates a new List<object> and fills it
 * with one Dictionary<string, object> per friend, each holding the keys facebookId, nickName and
 * profileImageURL. It then returns the list. No state is shared between calls: each call creates a
 * fresh list and fresh dictionaries, so a caller may sort, filter or edit the result without
 * affecting the next caller. Nothing has to be called first, since the method is static and the
 * constructor does no work.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds no fields; all data comes from the static method below, so no instance is needed to get
/// the list.
/// </summary>
public class FriendsInviteTestData
{
	/// <summary>
	/// Empty constructor; with no fields to set, an instance carries no data, and the static method
	/// does not depend on one.
	/// </summary>
	public FriendsInviteTestData ()
	{
	}
	
	/// <summary>
	/// Returns the records in insertion order, so index i holds the entry whose facebookId ends in
	/// the two-digit number i + 1. For example, index 0 is test-friend-token-01 and index 65, the
	/// last, is test-friend-token-66. The list is typed List&lt;object&gt;, so a caller must cast
	/// each element to Dictionary&lt;string, object&gt; and each value to string before use; a
	/// wrong cast throws InvalidCastException in the caller, not here. The result is never null or
	/// empty.
	/// </summary>
	public static List<object> GetFacebookFriendInfoList()
	{
		// No initial capacity is given, so the list grows as entries are added; its final Count is
		// 66.
		List<object> facebookIdsList = new List<object>();
		
		// A single variable is reused for every record. This works because each Add stores a
		// reference to the current dictionary before the variable is pointed at a new one. If a
		// block were edited to set a key after the next new Dictionary line, the write would land
		// in the following record instead.
		Dictionary<string, object> facebookIdInfo = null;
		
		// Every record is built the same way: a new dictionary, the three keys set through the
		// indexer, then Add. The indexer inserts a key or overwrites it, so setting the same key
		// twice within one block keeps only the last value and does not throw, unlike
		// Dictionary.Add.
		facebookIdInfo = new Dictionary<string, object>();
		// facebookId values are unique across the list and follow the pattern test-friend-token-
		// plus a zero-padded two-digit number from 01 to 66. A caller that looks records up by
		// this key, or builds a dictionary keyed by it, gets no collisions. Because the numbers
		// are padded to two digits, sorting the ids as text gives the same order as sorting by
		// number, which holds up to 99.
		facebookIdInfo["facebookId"] = "test-friend-token-01";
		// nickName is the display text. Most entries use Latin letters, but several use Hangul, so
		// anything that renders this list needs a font covering both scripts.
		facebookIdInfo["nickName"] = "Test Friend 01";
		// profileImageURL is a plain string, not a Uri; nothing here checks that it is well formed
		// or reachable.
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend01.jpg";
		// A record becomes part of the result only after this Add. Removing the Add line from a
		// block drops that friend and shifts every later index down by one, so index i would no
		// longer match token i + 1.
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-02";
		// First of the Hangul nicknames. The others are at entries 05, 08, 14, 20, 22, 39, 43, 50,
		// 55 and 57, eleven in all.
		facebookIdInfo["nickName"] = "테스트친구 02";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend02.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-03";
		facebookIdInfo["nickName"] = "Test Friend 03";
		// Several records share this default image path instead of a per-friend one: entries 03,
		// 08, 12, 15 and 43. A cache keyed by URL therefore sees a single key for all five.
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/default.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-04";
		facebookIdInfo["nickName"] = "Test Friend 04";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend04.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-05";
		facebookIdInfo["nickName"] = "테스트친구 05";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend05.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-06";
		facebookIdInfo["nickName"] = "Test Friend 06";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend06.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-07";
		facebookIdInfo["nickName"] = "Test Friend 07";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend07.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-08";
		facebookIdInfo["nickName"] = "테스트친구 08";
		// Entry 08 pairs a Hangul nickname with the default image path; entry 43 is the only other
		// record where both occur.
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/default.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-09";
		facebookIdInfo["nickName"] = "Test Friend 09";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend09.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-10";
		facebookIdInfo["nickName"] = "Test Friend 10";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend10.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-11";
		facebookIdInfo["nickName"] = "Test Friend 11";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend11.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		// From here the blocks repeat the same three-key pattern, and the ids stay in strictly
		// increasing order. A caller taking a prefix of the list can rely on this; for example,
		// the first 10 elements are tokens 01 to 10.
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-12";
		facebookIdInfo["nickName"] = "Test  Friend 12";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/default.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-13";
		facebookIdInfo["nickName"] = "Test Friend 13";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend13.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-14";
		facebookIdInfo["nickName"] = "테스트친구 14";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend14.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-15";
		facebookIdInfo["nickName"] = "Test Friend 15";
		// Entry 15 is the fourth default-image record. After it, the default path does not appear
		// again until entry 43, so entries 16 to 42 each point at their own file.
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/default.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-16";
		facebookIdInfo["nickName"] = "Test Friend 16";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend16.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-17";
		facebookIdInfo["nickName"] = "Test Friend 17";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend17.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-18";
		facebookIdInfo["nickName"] = "Test Friend 18";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend18.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-19";
		facebookIdInfo["nickName"] = "Test Friend 19";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend19.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-20";
		facebookIdInfo["nickName"] = "테스트친구 20";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend20.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-21";
		facebookIdInfo["nickName"] = "Test Friend 21";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend21.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-22";
		facebookIdInfo["nickName"] = "테스트친구 22";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend22.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		// Entries 23 through 38 are uniform: Latin nicknames and image files named after their own
		// number, for example friend27.jpg for token 27.
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-23";
		facebookIdInfo["nickName"] = "Test Friend 23";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend23.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-24";
		facebookIdInfo["nickName"] = "Test Friend 24";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend24.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-25";
		facebookIdInfo["nickName"] = "Test Friend 25";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend25.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-26";
		facebookIdInfo["nickName"] = "Test Friend 26";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend26.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-27";
		facebookIdInfo["nickName"] = "Test Friend 27";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend27.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-28";
		facebookIdInfo["nickName"] = "Test Friend 28";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend28.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-29";
		facebookIdInfo["nickName"] = "Test Friend 29";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend29.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-30";
		facebookIdInfo["nickName"] = "Test Friend 30";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend30.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-31";
		facebookIdInfo["nickName"] = "Test Friend 31";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend31.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-32";
		facebookIdInfo["nickName"] = "Test Friend 32";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend32.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-33";
		facebookIdInfo["nickName"] = "Test Friend 33";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend33.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-34";
		facebookIdInfo["nickName"] = "Test Friend 34";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend34.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-35";
		facebookIdInfo["nickName"] = "Test Friend 35";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend35.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-36";
		facebookIdInfo["nickName"] = "Test Friend 36";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend36.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-37";
		facebookIdInfo["nickName"] = "Test Friend 37";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend37.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-38";
		facebookIdInfo["nickName"] = "Test Friend 38";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend38.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-39";
		// Entry 39 breaks the run of Latin nicknames that began at entry 23.
		facebookIdInfo["nickName"] = "테스트친구 39";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend39.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-40";
		facebookIdInfo["nickName"] = "Test Friend 40";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend40.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-41";
		facebookIdInfo["nickName"] = "Test Friend 41";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend41.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-42";
		facebookIdInfo["nickName"] = "Test Friend 42";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend42.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		// Entry 43 is the last record using the default image; every entry from 44 to 66 has its
		// own image file named after its number.
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-43";
		facebookIdInfo["nickName"] = "테스트친구 43";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/default.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-44";
		facebookIdInfo["nickName"] = "Test Friend 44";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend44.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-45";
		facebookIdInfo["nickName"] = "Test Friend 45";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend45.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-46";
		facebookIdInfo["nickName"] = "Test Friend 46";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend46.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-47";
		facebookIdInfo["nickName"] = "Test Friend 47";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend47.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-48";
		facebookIdInfo["nickName"] = "Test Friend 48";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend48.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-49";
		facebookIdInfo["nickName"] = "Test Friend 49";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend49.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-50";
		facebookIdInfo["nickName"] = "테스트친구 50";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend50.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-51";
		facebookIdInfo["nickName"] = "Test Friend 51";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend51.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-52";
		facebookIdInfo["nickName"] = "Test Friend 52";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend52.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-53";
		facebookIdInfo["nickName"] = "Test Friend 53";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend53.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-54";
		facebookIdInfo["nickName"] = "Test Friend 54";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend54.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		// Entries 55 and 57 are the last Hangul nicknames. Entries 58 to 66 use Latin names only.
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-55";
		facebookIdInfo["nickName"] = "테스트친구 55";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend55.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-56";
		facebookIdInfo["nickName"] = "Test Friend 56";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend56.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-57";
		facebookIdInfo["nickName"] = "테스트친구 57";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend57.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-58";
		facebookIdInfo["nickName"] = "Test Friend 58";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend58.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-59";
		facebookIdInfo["nickName"] = "Test Friend 59";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend59.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-60";
		facebookIdInfo["nickName"] = "Test Friend 60";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend60.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-61";
		facebookIdInfo["nickName"] = "Test Friend 61";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend61.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-62";
		facebookIdInfo["nickName"] = "Test Friend 62";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend62.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-63";
		facebookIdInfo["nickName"] = "Test Friend 63";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend63.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-64";
		facebookIdInfo["nickName"] = "Test  Friend 64";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend64.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-65";
		facebookIdInfo["nickName"] = "Test Friend 65";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend65.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		// Last record, token 66. New entries belong after this block and before the return, and
		// must take the next number, 67, to keep the ids unique and increasing.
		facebookIdInfo = new Dictionary<string, object>();
		facebookIdInfo["facebookId"] = "test-friend-token-66";
		facebookIdInfo["nickName"] = "Test Friend 66";
		facebookIdInfo["profileImageURL"] = "https://images.example/profile/friend66.jpg";
		facebookIdsList.Add(facebookIdInfo);
		
		// Returns the freshly built list itself. The class keeps no reference to it, so nothing
		// here can change the list after the caller receives it.
		return facebookIdsList;
	}
}
