/// <summary>
/// Plain holder for a chest reward's item code and silver amount.
/// </summary>
public class DgChestReward
{
    public DgChestReward()
    {
    }

    public uint _itemCode;
    public int _silver;
}
