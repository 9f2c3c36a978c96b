/*
 * Builds a hero avatar button for the hero platform windows, where a click puts that hero on a
 * platform, takes it off, or swaps it with a hero of the same type. A ManualActivation overload
 * stores the hero and the parent window, creates the miniature through OnActivation and binds the
 * click. SetHeroOnPlatform then updates the platform, HeroManager's selection list and the server
 * event together. MUpdate recolours and locks the button against a given hero id, and
 * IsClickAllowed honours that lock.
 */
using UnityEngine;

public class HeroDetailsButtonScript : MonoBehaviour
{
	Hero heroData;
	GenericWindow parent;

	[HideInInspector]
	public AvatarMiniatureScript miniature;

	/// <summary>
	/// Set by MUpdate when the avatar is greyed out; while true, IsClickAllowed can only switch
	/// clicking off.
	/// </summary>
	bool isLocked;

	public Hero HeroData
	{
		get { return heroData; }
	}

	/// <summary>
	/// Does nothing for a questing hero, or when this hero or its type is already selected and the
	/// platform's hero is of another type. Example: the platform holds hero 7 of type X and hero 9
	/// is also type X; clicking 9 passes the type test, so 7 leaves the selection and 9 is
	/// assigned.
	/// </summary>
	void SetHeroOnPlatform(HeroPlatform platform)
	{
		if (QuestManager.IsHeroQuesting(HeroData.Id))
		{
			return;
		}

		if (Tutorial.isTutorial)
		{
			Tutorial.Instance.OnClickDelegate(gameObject.name);
			AnalyticsManager.LogTutorialStep(AnalyticsManager.Action.SetHero, null);
		}

		int platformHeroId = platform.HeroId;

		// Clicking the hero already on the platform clears it; -1 marks an empty platform both in
		// AssignHero and in the server event.
		if (platformHeroId == heroData.Id)
		{
			GS_Events.RequestEvent(new SimpleDelegate(GS_Events.HeroSetPlatformID), platformHeroId, -1);
			platform.AssignHero(-1);
			HeroManager.RemoveFromHeroesSelectedOnPlatforms(platformHeroId);
		}
		else if (!HeroManager.CheckIfHeroOrTypeIsSelected(heroData.Id) ||
			(HeroManager.DictionaryOfHeroes.ContainsKey(platformHeroId) && HeroManager.DictionaryOfHeroes[platformHeroId].HeroType == heroData.HeroType))
		{
			if (platformHeroId != -1)
			{
				HeroManager.RemoveFromHeroesSelectedOnPlatforms(platformHeroId);
			}

			platform.AssignHero(heroData.Id);
			HeroManager.AddToHeroesSelectedOnPlatforms(heroData.Id);
			GS_Events.RequestEvent(new SimpleDelegate(GS_Events.HeroSetPlatformID), heroData.Id, platform.GS_BuildingID);
		}
	}

	/// <summary>
	/// OnActivation must run first because it creates the miniature whose click is bound here. The
	/// platform is the building currently selected on the map, cast to HeroPlatform.
	/// </summary>
	public void ManualActivation(Hero heroData, HeroPlatformWindow parent)
	{
		this.heroData = heroData;
		this.parent = parent;
		OnActivation();

		miniature.OnClickMethod = delegate() {
			SetHeroOnPlatform((HeroPlatform)Map.GetSelectedBuildingInfo().GetBuilding);
			((HeroPlatformWindow)this.parent).RefreshInfo();
		};
	}

	public void ManualActivation(Hero heroData, HeroCalcWindow parent)
	{
		this.heroData = heroData;
		this.parent = parent;
		OnActivation();

		// Uses the captured HeroCalcWindow parameter; with no platform selected in that window,
		// the click does nothing.
		miniature.OnClickMethod = delegate() {
			HeroPlatform platform = parent.GetSelectedPlatform();
			if (platform != null)
			{
				SetHeroOnPlatform(platform);
				parent.SelectNewHero(heroData.Id);
			}
		};
	}

	public void ShowAvatarPlus(bool showPlus)
	{
		miniature.ShowPlus(showPlus);
	}

	public void ShowAvatarUpgrade(bool showUpgrade)
	{
		miniature.ShowUpgrade(showUpgrade);
	}

	protected void OnActivation()
	{
		GameObject avatarObject = Instantiate(Resources.Load<GameObject>("GUI/Prefabs/AvatarMiniature"));
		AvatarMiniatureScript avatar = avatarObject.GetComponent<AvatarMiniatureScript>();
		avatarObject.transform.parent = transform;
		avatarObject.transform.localPosition = StaticDefinition.Vector3Zero;

		avatar.SetMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), "clipX", null, AutoClip.DISABLED);
		avatar.SetAvatar(heroData.HeroType, heroData.Rarity, heroData.Stars);

		miniature = avatar;

		if (heroData.SkinMetaData != null)
		{
			miniature.SetMaterialSkin(heroData.SkinMetaData, AutoClip.X);
		}
	}

	public void SetShaderProperties(float left, float right)
	{
		miniature.SetShaderProperties(left, right);
	}

	/// <summary>
	/// Write-only; a locked avatar stays unclickable even when true is passed.
	/// </summary>
	public bool IsClickAllowed
	{
		set { miniature.SetClickAllowed = value && !isLocked; }
	}

	/// <summary>
	/// The special icon is kept on the plain clip material, and the skin is reapplied only for the
	/// non-desaturated look.
	/// </summary>
	void ChangeColor(Color color, ReferenceDictionary.MATERIAL_KEY matKey)
	{
		miniature.icon.color = color;
		SpecialMath.SetChildMaterials(miniature.transform, ReferenceDictionary.GetMaterial(matKey));

		if (miniature.specialIcon != null)
		{
			miniature.specialIcon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
		}

		if (heroData.SkinMetaData != null && matKey != ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X)
		{
			miniature.SetMaterialSkin(heroData.SkinMetaData, AutoClip.X);
		}

		miniature.RefreshShaderProperties();
	}

	/// <summary>
	/// Picks one of four looks against id. This hero itself is shown selected. A hero that is
	/// neither selected nor unavailable stays normal. A selected or unavailable hero is greyed and
	/// locked when id is unknown (such as -1), of another type, or this hero is questing or an
	/// invader. Otherwise it stays enabled, matching the same-type swap that SetHeroOnPlatform
	/// allows.
	/// </summary>
	public void MUpdate(int id)
	{
		isLocked = false;
		miniature.SetSelected(false, null, false);

		bool unavailable = QuestManager.IsHeroQuesting(HeroData.Id) || HeroData.Invader;

		if (HeroManager.CheckIfHeroOrTypeIsSelected(HeroData.Id) || unavailable)
		{
			if (HeroData.Id == id)
			{
				miniature.Enable();
				ChangeColor(Color.white, ReferenceDictionary.MATERIAL_KEY.CLIP_X);
				miniature.SetSelected(true, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), false);
			}
			else if (!HeroManager.DictionaryOfHeroes.ContainsKey(id) || HeroData.HeroType != HeroManager.DictionaryOfHeroes[id].HeroType || unavailable)
			{
				miniature.Disable(Color.white);
				ChangeColor(Color.white, ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
				isLocked = true;
			}
			else
			{
				miniature.Enable();
				ChangeColor(Color.white, ReferenceDictionary.MATERIAL_KEY.CLIP_X);
			}
		}
		else
		{
			miniature.Enable();
			ChangeColor(Color.white, ReferenceDictionary.MATERIAL_KEY.CLIP_X);
		}
	}
}
