// Equipment slots, numbered as ItemUtil.GetPartType numbers the part names.
public enum EqPartType
{
	larm = 1,
	rarm = 2,
	armor = 3,
	helmet = 4,
	cape = 5,
	ring = 6,
}
