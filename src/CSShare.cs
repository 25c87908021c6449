using System;

/// <summary>
/// Stat formulas shared by client and server, built on Formula's curves.
/// </summary>
public static class CSShare
{
	// Max HP of one of the user's heroes, from its level, stats, cherries and items.
	public static double calcHeroFinalHP(uint heroCode)
	{
		return DbtUtil.calcHeroFinalHP(HeroData.MakeHeroPropDict(heroCode));
	}

	/// <summary>
	/// Dispatch formulas: final stats of a hero (stats already summed with items and cherries) and
	/// the damage an attack deals against a defence. Class 1 is knight, 2 archer (db_hero class).
	/// </summary>
	public static class CSDispatch
	{
		const int kKnight = 1;
		const int kArcher = 2;

		public static double calcHeroFinalTTC(double cls, double arm, double spd, double ttcItem)
		{
			return Formula.TTC((int)cls, 0, (int)arm, (int)spd) + ttcItem;
		}

		public static double calcHeroFinalHP(double level, double arm, double vit, double hpItem)
		{
			return Formula.HpMax(0, (int)level, (int)arm, (int)vit) + hpItem;
		}

		// Only knights and archers have a physical attack of their own, as in Formula.FinalPhysicalAtt.
		public static double calcHeroFinalPhysicalAttack(double level, double cls, double arm, double str, double spd, double spr, double intg, double item)
		{
			double att = 0;
			if ((int)cls == kKnight)
				att = Formula.PhysicalMeleeAtt(kKnight, (int)level, (int)arm, (int)str, (int)spr);
			else if ((int)cls == kArcher)
				att = Formula.PhysicalRangedAtt(kArcher, (int)level, (int)spd);
			return att + item;
		}

		public static double calcHeroFinalSpiritAttack(double level, double cls, double arm, double str, double spd, double spr, double intg, double item)
		{
			return Formula.SpiritAtt((int)cls, (int)level, (int)arm, (int)str, (int)spd, (int)spr, (int)intg) + item;
		}

		public static double calcHeroFinalMagicAttack(double level, double intg, double item)
		{
			return Formula.MagicalAtt(0, (int)level, (int)intg) + item;
		}

		// The armour bonus of arm type 1 (shield) belongs to knights, the only class that carries it.
		public static double calcHeroFinalPhysicalDefense(double level, double arm, double str, double item)
		{
			return Formula.PhysicalDef(kKnight, (int)arm, (int)level, (int)str) + item;
		}

		public static double calcHeroFinalSpiritDefense(double level, double arm, double spr, double item)
		{
			return Formula.SpiritDef(kKnight, (int)level, (int)arm, (int)spr) + item;
		}

		public static double calcHeroFinalMagicDefense(double level, double cls, double intg, double item)
		{
			return Formula.MagicalDef((int)cls, (int)level, (int)intg) + item;
		}

		public static double calcHeroPhysicalDamage(double att, double def) { return Damage(att, def); }
		public static double calcHeroSpiritDamage(double att, double def) { return Damage(att, def); }
		public static double calcHeroMagicDamage(double att, double def) { return Damage(att, def); }
		public static double calcMonsterPhysicalDamage(double att, double def) { return Damage(att, def); }
		public static double calcMonsterSpiritDamage(double att, double def) { return Damage(att, def); }
		public static double calcMonsterMagicDamage(double att, double def) { return Damage(att, def); }

		// Formula's defence factor without its random spread: defence 100 keeps about 66% of the attack.
		static double Damage(double att, double def)
		{
			return Math.Max(0.0, att * (1 - 0.026 * def / (5 + 0.026 * def)));
		}
	}
}
