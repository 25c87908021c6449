// Page names, the keys of a stage's page table.
public static class ConstString
{
	public const string HeroPage = "HeroPage";
	public const string ShopBlacksmithPage = "ShopBlacksmithPage";
	public const string ShopGamblePage = "ShopGamblePage";
	public const string StockPage2 = "StockPage2";
}
