/// <summary>
/// Cherry (stat fruit) types, in the numbering of CherryUtil.GetCherryTypeName.
/// </summary>
public static class CherryKind
{
	public const int Att = 1;		// str
	public const int Speed = 2;		// spd
	public const int Def = 3;		// spr
	public const int Wizard = 4;	// int
	public const int Wisdom = 5;	// vit
	public const int HP = 6;		// exp
	public const int Adv = 10;		// random
}
