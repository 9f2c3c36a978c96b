/*
 * Avatar button for one hero type: it shows either the owned hero with rarity, stars and level, or
 * a greyed preview of what creation would give, together with the player's stone count against the
 * cost. Setting HeroNum drives everything: it resolves the bottle, cost and avatar, rewrites the
 * cost text through StonesCount, and may spawn an availability effect through _Enable.
 * ShowSimpleVersion and the filter fields only take effect at the next HeroNum set.
 */
using UnityEngine;
using CatlikeCoding.TextBox;
using System;

public class HeroCreatingButtonScript : AvatarMiniatureScript
{
	public TextBoxWidthScript costInStones;
	private int stonesCount;
	private int collCost;

	protected int heroNum = -1;
	private HeroType heroType;
	private Bottle currentBottle;
	protected bool transformMode = false;
	protected bool simplifiedMode = false;
	private Rarity lastKnownRarity;
	
	public TutorialArrowAnimation crystalAnimation;
	public GameObject fx;
	public GameObject newItemMarker;
	
	[NonSerialized]
	[HideInInspector]
	public bool UsesFilter = false;
	[NonSerialized]
	[HideInInspector]
	public bool EnabledByFilter = true;
	
	public bool autoAddSpecialIcon = false;
	
	public HeroCreatingButtonScript(){
		style = "clipY";
		// By default, a click opens the hero window for the current hero type.
		OnClickMethod = delegate() {
			HeroWindow.Open(heroType, HeroWindow.View.MAIN, true);
		};
	}
	
	public HeroType HeroType{
		get{ return heroType; }
	}
	
	/// <summary>
	/// The setter rewrites the cost text from collCost: -1 gives "12/MAX", a positive cost such as
	/// 30 gives "12/30", and 0 gives just "12", each followed by symbol markup.
	/// </summary>
	public int StonesCount{
		get{ return stonesCount; }
		set{
			stonesCount = value;
			if(collCost == -1){
				SetCost( stonesCount + "/MAX<symbolsy>@</symbolsy>" );
			}else if(collCost > 0){
				SetCost( stonesCount + "/" + collCost + "<symbolsy>@</symbolsy>" );
			}else{
				SetCost( stonesCount + "<symbolsy>@</symbolsy>" );
			}
		}
	}
	
	public int CollCost{
		get{ return collCost; }
	}

	public int HeroNum
	{
		get
		{
			return heroNum;
		}
		set
		{
			heroNum = value;
			// The number is cast straight to HeroType, so it must match the enum's values.
			heroType = (HeroType)heroNum;
			// Reset here so the effect tint in _Enable follows whatever rarity ChangeRarityFrame
			// sets below, or stays COMMON if none is set.
			lastKnownRarity = Rarity.COMMON;
			
			if (levelBG != null) { levelBG.SetActive(false); }

			// NONE shows an empty slot; the name background is shown only if the cost text is
			// active.
			if (heroType == HeroType.NONE)
			{
				UnsetAvatar();
				nameBG.gameObject.SetActive(costInStones.gameObject.activeSelf);
				return;
			}
			
			currentBottle = BottleManager.GetHeroBottleByType(heroType);
			
			Hero hero = HeroManager.FindFirstHeroOfType(heroType);
			
			if (hero == null)
			{

				// No owned hero: the cost comes from the creation data for this hero's bottle, or
				// 0 if there is none.
				Hero.RarityUpgradeData.GroupSubCreation rarityUpgrade = Hero.RarityUpgradeAllData.FindCreationData(currentBottle);

				SetMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y), "clipY", null, AutoClip.DISABLED);
				
				if(rarityUpgrade == null){
					collCost = 0;
					SetAvatar(heroType);
				}else{
					collCost = rarityUpgrade.Stones;
					SetAvatar(heroType, rarityUpgrade.Rarity, rarityUpgrade.Stars);
					ChangeRarityFrame(rarityUpgrade.Rarity);
					
					// Outside transform mode, the unowned preview is desaturated and grey.
					if(!transformMode){
						icon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
						SpecialMath.SetChildAndParentColor(gameObject, Color.gray);
					}
				}
			}
			else
			{

				// Owned hero: the upgrade cost is looked up by a key such as "RARE_2", built from
				// rarity and stars; a missing entry leaves -1, which is shown as MAX.
				string heroTypeRarity = hero.Rarity + "_" + hero.Stars;
				
				collCost = -1;
				if(Hero.RarityUpgradeAllEntries.ContainsKey(heroTypeRarity)){
					collCost = Hero.RarityUpgradeAllEntries[heroTypeRarity].Stones;
				}
				
				SetAvatar(heroType, hero.Rarity, hero.Stars);
				ChangeRarityFrame(hero.Rarity);

				if (levelBG != null)
				{
					levelBG.SetActive(true);
					
					if (level != null){
						level.SetText("<clipY>" + hero.Level);
					}
				}
				// special icon sync
				if(autoAddSpecialIcon){
					// Only the first matching state gets an icon, checked in the order platform,
					// respawning, quest, invasion.
					if(HeroManager.FindHeroOnPlatforms(hero.Id)){ SetOnPlatformIcon(); }
					else if(hero.IsRespawning){ SetResurrectIcon(); }
					else if(QuestManager.IsHeroQuesting(hero.Id)){ SetOnQuestIcon(); }
					else if(hero.Invader){ SetOnInvasionIcon(); }
					if(specialIcon != null){
						// The icon is nudged left and down, brought forward to z -0.04 and shrunk
						// to 90 percent.
						Vector3 pos = specialIcon.transform.localPosition + new Vector3(-0.1f, -0.1f, 0);
						pos.z = -0.04f;
						specialIcon.transform.localPosition = pos;
						specialIcon.transform.localScale = specialIcon.transform.localScale * 0.9f;
					}
				}

				SetMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y), "clipY", hero.SkinMetaData, AutoClip.Y);
				
			}

			if(simplifiedMode){
				if (levelBG != null){ levelBG.SetActive(false); }
				if(specialIcon != null){ specialIcon.gameObject.SetActive(false); }
			}
			
			if(costInStones.gameObject.activeSelf){
				nameBG.gameObject.SetActive(true);
				if(starPanel != null){ starPanel.gameObject.SetActive(true); }
			}else{
				nameBG.gameObject.SetActive(false);
				if(starPanel != null){ starPanel.gameObject.SetActive(false); }
			}
			
			// Assigning through the property also rewrites the cost text.
			StonesCount = BottleManager.GetBottleStack(currentBottle);
			
			if(!UsesFilter || (UsesFilter && EnabledByFilter) ){
				// The effect is offered only in the hero list window and only when the stones
				// cover a positive cost, so a MAX or zero cost never qualifies.
				if(WindowManager.CurrentWindow == WindowType.HERO_LIST && StonesCount >= collCost && collCost > 0){
					_Enable();
				}
			}else{
				// Filtered-out buttons are greyed and their collider is disabled so they cannot be
				// clicked.
				icon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
				SpecialMath.SetChildAndParentColor(gameObject, Color.gray);
				SetColliderEnable(false);
			}
			
			// With a filter, the hero's translated name overwrites the cost text just written.
			if(UsesFilter){
				costInStones.SetText("<" + style + ">" + Translate.Simple("Hero."+heroType) + "</>");
			}
			
		}
	}
	
	public void SetCost(string cst){
		costInStones.SetText("<"+style+">"+cst.ToString()+"</>");
	}
	
	/// <summary>
	/// The body runs only while fx is null, so the effect spawns once per button; the upgrade
	/// marker shows only for an owned hero that can still gain rarity.
	/// </summary>
	public void _Enable(){
		if(fx == null){
			fx = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("FX/HeroSummoningAvailableY"));
			SpecialMath.RecolorParticlesByRarity(fx, lastKnownRarity);
			fx.transform.parent = gameObject.transform;
			fx.transform.localPosition = new Vector3(0, 0, -0.15f);
			Hero hero = HeroManager.FindFirstHeroOfType(heroType);
			if(hero != null){
				if(!hero.CanGainRarity()){ return; }
				ShowUpgrade(true);
			}
		}
	}


	public bool IsClickAllowed{
		set{
			// Ignored until a hero number has been set.
			if(heroNum != -1)
			{
				SetClickAllowed = value;
			}
		}
	}
	
	public float Width{
		get{ return AvatarSize.x; }
	}
	
	/// <summary>
	/// Hides cost, name and stars, and sets simplifiedMode so later HeroNum sets also keep the
	/// level and special icon hidden.
	/// </summary>
	public void ShowSimpleVersion(Rarity borderRarity){
		costInStones.gameObject.SetActive(false);
		nameBG.gameObject.SetActive(false);
		
		starPanel.SetActive(false);
		
		ChangeRarityFrame(borderRarity);
		
		if (levelBG != null){ levelBG.SetActive(false); }
		if(specialIcon != null){ specialIcon.gameObject.SetActive(false); }
		simplifiedMode = true;
	}
	
	public void ChangeRarityFrame(Rarity borderRarity)
	{
		// Stored for the effect tint in _Enable; any rarity outside the four cases keeps the
		// current sprites.
		lastKnownRarity = borderRarity;
		switch (borderRarity)
		{
			case Rarity.COMMON:
				frame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_BLUE);
				
				if(starPanelBG != null){ starPanelBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STARPANEL_COMMON); }
				
			break;
			case Rarity.RARE:
				frame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_PURPLE);
				
				if(starPanelBG != null){ starPanelBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STARPANEL_RARE); }
				
			break;
			case Rarity.EPIC:
				frame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_RED);
				
				if(starPanelBG != null){ starPanelBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STARPANEL_EPIC); }
				
			break;
			case Rarity.LEGEND:
				frame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_GOLD);
				
				if(starPanelBG != null){ starPanelBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STARPANEL_LEGEND); }
				
			break;
		}
	}
	
	public void PutMark(string prefab, float posZ, float scale){
		GameObject mark = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(prefab));
		mark.transform.parent = transform;
		// The prefab is loaded by Resources path; the mark is centered at the given z and scaled
		// in x and y only.
		mark.transform.localPosition = new Vector3(0, 0, posZ);
		mark.transform.localScale = new Vector3(scale, scale, 1);
	}

}
