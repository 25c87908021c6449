/*
 * Describes one expedition stage: its Id, the enemy Team and a prize list that can be added to,
 * read by index, removed from, cleared and sorted. Reads and removals by index ignore indexes out
 * of range, returning null or doing nothing.
 */
using System.Collections;
using System.Collections.Generic;

public class ExpeditionStage
{
	private List<CommonPrize> prizeList = new List<CommonPrize>();

	public ExpeditionStage()
	{
		
	}

	public int Id
	{
		get;
		set;
	}

	public TeamData.Team Team
	{
		get;
		set;
	}

	public void AddPrize(CommonPrize prize)
	{
		prizeList.Add(prize);
	}

	public List<CommonPrize> GetPrize()
	{
		return prizeList;
	}

	public CommonPrize GetPrize(int index)
	{
		if (index >= 0 && index < prizeList.Count) {
			return prizeList[index];
		}

		return null;
	}

	public void DelPrize(int index)
	{
		if (index >= 0 && index < prizeList.Count) {
			prizeList.RemoveAt(index);
		}
	}

	public void ClearPrize()
	{
		prizeList.Clear();
	}

	public void SortPrize()
	{
		// List.Sort is not stable, so prizes that tie on every check can change their relative
		// order.
		prizeList.Sort(new PrizeSort());
	}

	public int PrizeCount
	{
		get { return prizeList.Count;   }
	}

	/// <summary>
	/// Orders prizes by a chain of flags, each with true first: items, then pictures, then the
	/// Stone, Gold and Silver types, with all others last.
	/// </summary>
	public class PrizeSort : IComparer<CommonPrize>
	{
		int IComparer<CommonPrize>.Compare(CommonPrize p1, CommonPrize p2)
		{
			int order = 0;

			// bool.CompareTo ranks true above false, so negating it puts true first: if p1 is an
			// item and p2 is not, true.CompareTo(false) is 1, which negates to -1, so p1 sorts
			// earlier.
			order = -p1.IsItem.CompareTo(p2.IsItem);

			if (order == 0) {
				order = -p1.IsPicture.CompareTo(p2.IsPicture);

				if (order == 0) {
					order = -(p1.Type == CommonPrize.CommonType.Stone).CompareTo(p2.Type == CommonPrize.CommonType.Stone);

					if (order == 0) {
						order = -(p1.Type == CommonPrize.CommonType.Gold).CompareTo(p2.Type == CommonPrize.CommonType.Gold);

						if (order == 0) {
							order = -(p1.Type == CommonPrize.CommonType.Silver).CompareTo(p2.Type == CommonPrize.CommonType.Silver);
						}
					}
				}
			}

			return order;
		}
	}
}
