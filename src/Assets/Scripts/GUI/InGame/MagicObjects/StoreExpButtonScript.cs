/*
 * Toggles a hero's store-XP flag on each click. It sends the new value with the hero's Id through
 * GS_Events and tints the sprite yellow while on and white while off.
 */
using UnityEngine;

public class StoreExpButtonScript : ButtonScript
{
	[HideInInspector]
	public Hero hero;
	
	public override void Start()
	{
		OnClickMethod = delegate
		{
			if (hero.storeXP)
			{
				hero.storeXP = false;
				GS_Events.RequestEvent(GS_Events.HeroSetStoreXP, hero.Id, false);
				GetComponent<SpriteRenderer>().color = Color.white;
			}
			else
			{
				hero.storeXP = true;
				GS_Events.RequestEvent(GS_Events.HeroSetStoreXP, hero.Id, true);
				GetComponent<SpriteRenderer>().color = Color.yellow;
			}
		};
	}
}
