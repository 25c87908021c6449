// A hero's roster state, "regular" or "irregular" in hero replies and hero_rearrange.
public enum HeroArrange
{
	Regular,
	Irregular,
}
