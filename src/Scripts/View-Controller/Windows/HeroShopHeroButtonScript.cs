/*
 * Drives one slot in the hero shop list through a cloned avatar miniature, and the slot's look and
 * click action depend on the stored hero id. A known id shows that hero with platform, quest and
 * invasion markers. The id -1 leaves an empty, disabled slot, and any other id shows a locked slot
 * priced at 50 premium. CreateMiniature has to run before HeroId is set or Start runs, because
 * both use the miniature. A click on a locked slot with id -2 buys a hero slot; a click on a hero
 * opens the window that matches the shop's display mode.
 */
using UnityEngine;

public class HeroShopHeroButtonScript : MonoBehaviour
{
	[HideInInspector]
	public const int cost = 50;

	/// <summary>
	/// -1 means empty; -2 is the purchasable locked slot handled in Start and SetShaderProperties.
	/// </summary>
	private int heroId = -1;

	private AvatarMiniatureScript miniatureScript;

	public int HeroId
	{
		get
		{
			return heroId;
		}
		set
		{
			heroId = value;
			if (HeroManager.DictionaryOfHeroes.ContainsKey(heroId))
			{
				Hero hero = HeroManager.DictionaryOfHeroes[heroId];
				miniatureScript.SetAvatar(hero.HeroType);
				miniatureScript.SetLevel(hero.Level);
				if (HeroManager.FindHeroOnPlatforms(heroId))
				{
					miniatureScript.SetOnPlatformIcon();
				}
				if (QuestManager.IsHeroQuesting(heroId))
				{
					miniatureScript.SetOnQuestIcon();
				}
				if (hero.Invader)
				{
					miniatureScript.SetOnInvasionIcon();
				}
				miniatureScript.SetMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), "clipX");
				miniatureScript.Enable();
			}
			else if (heroId == -1)
			{
				miniatureScript.UnsetAvatar();
				miniatureScript.Disable(Color.white);
			}
			else
			{
				// Any id not found in the hero dictionary, other than -1, is drawn as a locked
				// slot with the slot price.
				miniatureScript.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.LOCKED);
				miniatureScript.levelBG.SetActive(false);
				miniatureScript.nameBG.gameObject.SetActive(true);
				miniatureScript.nameTxt.SetText(SpecialIcons.GetPremiumX(50));
				SpecialMath.SetChildMaterials(miniatureScript.transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
				miniatureScript.Enable();
			}
		}
	}

	public bool IsClickAllowed
	{
		set
		{
			// Empty slots keep their current click state.
			if (heroId != -1)
			{
				miniatureScript.SetClickAllowed = value;
			}
		}
	}

	public float Width => miniatureScript.AvatarSize.x;

	private void Start()
	{
		miniatureScript.OnClickMethod = delegate
		{
			if (heroId == -2)
			{
				// A hero-slot bottle in stock is used before any premium is asked for.
				if (BottleManager.BottleInStack(Bottle.HERO_SLOT))
				{
					BottleManager.UseBottleWithAction(Bottle.HERO_SLOT, 1);
				}
				else if (GameData.Premium < 50)
				{
					// With 30 premium, this reports 20 missing. The dialog action sets a follow-up
					// that reopens the hero shop and repeats this click, then opens the premium
					// shop.
					int missingPremium = 50 - GameData.Premium;
					DialogWindow.AddMessage(Translate.Simple("Dialog.NoPremiumTitle"), Translate.VarMultiline("Dialog.NoPremiumBody", missingPremium.ToString()), delegate
					{
						DialogWindow.LastAction = delegate
						{
							WindowManager.OpenWindow(WindowType.HERO_SHOP);
							miniatureScript.OnClickMethod();
						};
						WindowManager.OpenShopAtPremium();
					});
				}
				else
				{
					DialogWindow.AddMessage(Translate.Simple("Dialog.BuyHeroSlotTitle"), Translate.VarMultiline("Dialog.BuyHeroSlotBody", 50 + "<symbols>$</>"), delegate
					{
						// SpendPremium is checked again at confirm time; if it fails, a warning
						// appears and no slot is added.
						if (GameData.SpendPremium(50))
						{
							GS_Events.RequestEvent(GS_Events.HeroSlotBuy);
							GameData.AddHeroSlot();
						}
						else
						{
							DialogWindow.AddMessage(Translate.Simple("Dialog.HackedPremiumTitle"), Translate.Multiline("Dialog.HackedPremiumBody"), null, false);
						}
					});
				}
			}
			else if (heroId != -1)
			{
				// The details window receives the id first, because the windows opened below read
				// the hero from it.
				ElementManager.Get<HeroShopHeroDetailsWindow>("WindowType." + WindowType.HERO_SHOP_HERO_DETAILS).HeroId = heroId;
				switch (ElementManager.Get<HeroShopWindow>("WindowType." + WindowType.HERO_SHOP).currentDisplayMode)
				{
				case HeroShopWindow.DISPLAY_MODE.DEFAULT:
					WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_DETAILS);
					break;
				case HeroShopWindow.DISPLAY_MODE.HERO_XP:
					WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_CONSUME_HERO_EXP);
					break;
				case HeroShopWindow.DISPLAY_MODE.SKILL_XP:
					WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_CONSUME_SKILL_EXP);
					break;
				case HeroShopWindow.DISPLAY_MODE.TALENT:
					WindowManager.OpenWindow(WindowType.TALENT);
					break;
				case HeroShopWindow.DISPLAY_MODE.EVO_STONE:
					HeroEvoWindow.OpenForHeroID = heroId;
					WindowManager.OpenWindow(WindowType.HERO_EVO);
					break;
				}
			}
		};
	}

	public void CreateMiniature()
	{
		// The guard means repeat calls reuse the miniature that already exists.
		if (miniatureScript == null)
		{
			miniatureScript = Object.Instantiate(Resources.Load<GameObject>("GUI/Prefabs/AvatarMiniature")).GetComponent<AvatarMiniatureScript>();
			miniatureScript.transform.parent = base.transform;
			miniatureScript.transform.localPosition = Vector3.zero;
			miniatureScript.SetMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), "clipX");
		}
	}

	public void SetShaderProperties(float left, float right)
	{
		miniatureScript.SetShaderProperties(left, right);
		// The price text on a purchasable slot is clipped too, so it scrolls out with the icon.
		if (HeroId == -2)
		{
			miniatureScript.nameTxt.TextBox.SetPropertyToTextBox("symbolsx", "_CLIP_LEFT", left);
			miniatureScript.nameTxt.TextBox.SetPropertyToTextBox("symbolsx", "_CLIP_RIGHT", right);
		}
	}
}
