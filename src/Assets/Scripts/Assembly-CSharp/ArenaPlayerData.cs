/*
 * Parses one arena player from a parsed dictionary with keys ID, ELO, POS, NICK and HEROES into
 * plain fields and a hero list, and formats a short text summary of it.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class ArenaPlayerData
{
	public class Hero
	{  
		public HeroType heroType;
		public int level = 0;
		public BottleMetaData skinMetaData;
		public Rarity? heroRarity = null;
		public int stars = 0;
	}

	public string playerID;
	public int rankedPoints = 0;
	public int rankedPosition = 0;
	public string nick;

	public List<Hero> heroes;

	/// <summary>
	/// ID, ELO, POS, NICK, HEROES and each hero's TYPE and LVL are read with no presence check;
	/// numeric fields pass 0 as the SpecialMath.ToInt fallback.
	/// </summary>
	public ArenaPlayerData (object parseMe)
	{		
		IDictionary<string, object> token = SpecialMath.CastToDictionary(parseMe);

		playerID = token["ID"] as string;
		rankedPoints = SpecialMath.ToInt(token["ELO"], 0);
		rankedPosition = SpecialMath.ToInt(token["POS"], 0);
		nick = token["NICK"] as string;
		
		heroes = new List<Hero>();
		IEnumerable<object> heroesToken = (IEnumerable<object>) token["HEROES"];
		
		foreach (IDictionary<string, object> heroToken in heroesToken)
		{
			Hero hero = new Hero();
			hero.heroType = SpecialMath.ToEnum<HeroType> (heroToken["TYPE"]);
			hero.level = SpecialMath.ToInt(heroToken["LVL"], 0);

			// SKIN, RARITY and STARS are optional: a missing or null value leaves skinMetaData
			// null, heroRarity null and stars 0.
			if(heroToken.ContainsKey("SKIN") && heroToken["SKIN"] != null)
			{
				hero.skinMetaData = BottleManager.ExtractMetaData(BottleManager.ParseBottle(heroToken["SKIN"]));
			}

			if(heroToken.ContainsKey("RARITY") && heroToken["RARITY"] != null)
			{
				hero.heroRarity = SpecialMath.ToEnum<Rarity>(heroToken["RARITY"]);
			}

			if(heroToken.ContainsKey("STARS") && heroToken["STARS"] != null)
			{
				hero.stars = SpecialMath.ToInt(heroToken["STARS"], 0);
			}
			
			heroes.Add (hero);
		}
	}

	public override string ToString ()
	{
		StringBuilder builder = new StringBuilder();
		builder.Append("{ PlayerID: ");
		builder.Append(playerID);
		builder.Append(", Nick: ");
		builder.Append(nick);
		builder.Append(", RankedPoints: ");
		builder.Append(rankedPoints);
		builder.Append(", RankedPosition: ");
		builder.Append(rankedPosition);
		builder.Append(", Heroes: [ ");

		// Writes ", " before every hero but the first, so two heroes give [ { Type: X, Level: 1 },
		// { Type: Y, Level: 2 } ] and none gives [  ]; only type and level appear.
		bool needComa = false;
		
		foreach (Hero hero in heroes)
		{
			if(needComa)
			{
				builder.Append(", ");
			}

			builder.Append("{ Type: ");
			builder.Append(hero.heroType);
			builder.Append(", Level: ");
			builder.Append(hero.level);
			builder.Append(" }");

			needComa = true;
		}

		builder.Append(" ] }");

		return builder.ToString ();
	}
}
