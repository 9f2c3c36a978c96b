/*
 * Sets up one miniature portrait for a hero or a unit. SetAvatar takes the portrait sprite from a
 * lookup of CommonReferences entries that is built on first use. It then picks frame, banner,
 * hero-symbol and star-panel sprites by rarity, and the HeroType and UnitType overloads also write
 * the translated name and the star row. Text written after SetMaterials is wrapped in the stored
 * style tag, so the style should be set before any text. Overlays such as cancel, plus, upgrade,
 * dead, the selection glow and the special icons are toggled on their own, and the clip values
 * given to the X shader methods are kept so they can be applied again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Also acts as an ISetShaderProperties target, so outside code can push clip ranges into its icon
/// and text materials.
/// </summary>
public class AvatarMiniatureScript : ButtonScript, ISetShaderProperties {
	public CommonReferences.EAvatar ActiveAvatar;

	public SpriteRenderer icon;
	public SpriteRenderer frame;
	public SpriteRenderer nameBG;
	public SpriteRenderer heroSymbol;
	public TextBoxWidthScript nameTxt;
	public TextBoxWidthScript level;

	public GameObject levelBG;

	public GameObject cancelGO;
	public GameObject plusIcon;
	public GameObject upgradeIcon;
	public GameObject dead;

	public GameObject starPanel;
	public SpriteRenderer starPanelBG;	
	public SpriteRenderer[] stars;		
	
	/// <summary>
	/// Only assigned when SetSelected is called with useFx, and destroyed only when deselection
	/// also passes useFx.
	/// </summary>
	private GameObject glowFx;
	/// <summary>
	/// Guards SetSelected so repeated show calls do not stack glows, and repeated hide calls do not
	/// delete twice.
	/// </summary>
	private bool isSelected;

	/// <summary>
	/// When true, non-hero avatars keep levelBG instead of destroying it, so unit counts can still
	/// be shown.
	/// </summary>
	public bool dontDestroyLevel;

	/// <summary>
	/// Filled once from CommonReferences.Get.SpriteReferences. Dictionary.Add throws if two entries
	/// share a key.
	/// </summary>
	protected Dictionary<CommonReferences.EAvatar, CommonReferences.SpritePseudoDictionary> _sprites;

	/// <summary>
	/// Holds at most one overlay icon, because every Set*Icon method removes the previous one
	/// before creating its own.
	/// </summary>
	[HideInInspector] public SpriteRenderer specialIcon;

	/// <summary>
	/// Tag name wrapped around every text this class writes. With the default empty value, a level
	/// of 7 becomes "&lt;&gt;7&lt;/&gt;".
	/// </summary>
	protected string style = string.Empty;

	/// <summary>
	/// Only set by the HeroType overload of SetAvatar. SetOnPlatformIcon reads it to find the hero.
	/// </summary>
	private HeroType heroType;
	
	private void RefreshDict () {
		if ( _sprites == null) {
		
			_sprites = new Dictionary<CommonReferences.EAvatar, CommonReferences.SpritePseudoDictionary>();
		
			foreach ( CommonReferences.SpritePseudoDictionary _sprite in CommonReferences.Get.SpriteReferences ) {
				_sprites.Add ( _sprite.key, _sprite );
			}
			
		}
	}
	
	public void SetCancelVisible ( bool value ) {
		cancelGO.SetActive(value);
	}
	
	public void ShowPlus(bool show) {
		plusIcon.SetActive(show);
	}

	public void ShowUpgrade(bool show) {
		upgradeIcon.SetActive(show);
	}

	/// <summary>
	/// Remembers the hero type, then delegates to the core overload. The name is written only in
	/// the Village gameplay type and only while a name banner exists. For example, with 5 stars and
	/// starCount 3, stars 0 to 2 get GOLD_STAR and 3 to 4 get NO_STAR. A count above the array
	/// length is clamped by Mathf.Min, a negative count leaves every star empty, and null hides the
	/// panel.
	/// </summary>
	public void SetAvatar(HeroType heroType, Rarity? rarity = null, int? starCount = null)
	{
		this.heroType = heroType;
		SetAvatar(heroType.ToEnum<CommonReferences.EAvatar>(), rarity);

		if ( Main.gameplayType == GameplayType.Village && nameBG != null )
		{
			nameTxt.SetText ( "<" + style + ">" + Translate.Simple("Hero." + heroType) );
		}

		if ( starPanel != null )
		{
			if ( starCount != null )
			{
				// i is declared outside both loops so the second loop continues where the gold
				// stars stopped.
				int i=0;
				for ( ; i<Mathf.Min (stars.Length, starCount.Value) ; i++ ) 
					stars [i].sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.GOLD_STAR  );
				
				for ( ; i<stars.Length ; i++ ) 
					stars [i].sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.NO_STAR  );

				
				starPanel.SetActive ( true  );
			}
			else
			{
				starPanel.SetActive ( false  );
			}
		}
	}
	
	/// <summary>
	/// Units get their name in every gameplay type and never show stars.
	/// </summary>
	public void SetAvatar( Unit.UnitType unitType) {
		SetAvatar(unitType.ToEnum<CommonReferences.EAvatar>(), null);

		nameTxt.SetText ( "<" + style + ">" + Translate.Simple("Unit." + unitType.ToString()) );	

		if ( starPanel != null )
		{
			starPanel.SetActive ( false  );
		}
	}
	
	/// <summary>
	/// Reuses the level box to show a count. It does not switch the name text to level mode.
	/// </summary>
	public void SetUnitCount(int count) {
		if ( levelBG != null )
			levelBG.SetActive(true);
		if ( level != null )
			level.SetText ( "<" + style + ">" + count + "</>" );
	}

	/// <summary>
	/// Outside Village the level is written into the name text, as a nick, instead of the level
	/// box.
	/// </summary>
	public void SetLevel(int level) {
		SetLevel(level, !(Main.gameplayType == GameplayType.Village));
	}

	/// <summary>
	/// In nick mode the level background is hidden, and the formatter is chosen by style: "clipX"
	/// uses GetLevelX, "clipY" uses GetLevelY, any other style uses GetLevel. Otherwise the level
	/// box is shown, so style "clipX" and level 7 give "&lt;clipX&gt;7&lt;/&gt;".
	/// </summary>
	public void SetLevel(int level, bool showAsNick) {
		if (showAsNick) {
			levelBG.SetActive(false);
			switch (style) {
				case "clipX":
					nameTxt.SetText ( SpecialIcons.GetLevelX(level));	
					break;
				case "clipY":
					nameTxt.SetText ( SpecialIcons.GetLevelY(level));	
					break;
				default:
					nameTxt.SetText ( SpecialIcons.GetLevel(level));	
					break;
			}
		} else 
		{
			levelBG.SetActive(true);
			this.level.SetText ( "<" + style + ">" + level + "</>");
		}
	}

	/// <summary>
	/// Converts the avatar to HeroType with UNKNOWN as the fallback. UNKNOWN is treated as a unit:
	/// the level background (unless dontDestroyLevel) and the hero symbol are destroyed, and the
	/// unit frame is used. Heroes get rarity-based sprites instead.
	/// </summary>
	public void SetAvatar(CommonReferences.EAvatar avatar, Rarity? rarity) {
		RefreshDict ();
		
		ActiveAvatar = avatar;
		
		// Indexing throws KeyNotFoundException if the avatar has no entry in SpriteReferences.
		icon.sprite = _sprites[ActiveAvatar].miniature;

		HeroType heroType = avatar.ToEnum<HeroType> (HeroType.UNKNOWN);

		// Default banner. It stays in use for units and for any rarity not handled by the switch
		// below.
		Sprite bannerSprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.MINIATURE_DEFAULT_BANNER );

		if (heroType == HeroType.UNKNOWN)
		{
			if ( !dontDestroyLevel )
				Destroy(levelBG);
			
			Destroy(heroSymbol.gameObject);
			frame.sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.UNIT_FRAME   );
		} else  
		{	
			// A null rarity falls back to the hero's configured rarity, so callers only pass one
			// to override it.
			if (rarity == null)
				rarity = HeroConfig.Get (heroType).rarity;

			if ( heroSymbol != null )
			{				
				heroSymbol.gameObject.SetActive(true);
			
				switch (rarity.Value)
				{
					case Rarity.COMMON :
					bannerSprite	 = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.MINIATURE_COMMON_BANNER );
					heroSymbol.sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_COMMON   );
						if ( starPanelBG != null )
						{
							starPanelBG.sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.STARPANEL_COMMON   );
						}
						break;
					
					case Rarity.RARE :
						bannerSprite	 = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.MINIATURE_RARE_BANNER );
						heroSymbol.sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_RARE   );
						if ( starPanelBG != null )
						{
							starPanelBG.sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.STARPANEL_RARE   );
						}
						break;
					
					case Rarity.EPIC :
						bannerSprite	 = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.MINIATURE_EPIC_BANNER );
						heroSymbol.sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_EPIC   );	
						if ( starPanelBG != null )
						{
							starPanelBG.sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.STARPANEL_EPIC   );
						}
						break;
					
					case Rarity.LEGEND :
						bannerSprite	 = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.MINIATURE_LEGEND_BANNER );
						heroSymbol.sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_LEGEND   );
						if ( starPanelBG != null )
						{
							starPanelBG.sprite = ReferenceDictionary.GetSprite( ReferenceDictionary.REFERENCE_KEY.STARPANEL_LEGEND   );
						}
						break;
				}	
			}
			else
			{
				// Without a hero symbol, the banner keeps whatever sprite nameBG already shows.
				if ( nameBG != null )
					bannerSprite = nameBG.sprite;
			}			
		}

		// The banner is shown again here because UnsetAvatar hides it.
		if (nameBG != null)
		{
			nameBG.gameObject.SetActive(true);
			nameBG.sprite = bannerSprite;
		}
	}

	/// <summary>
	/// Turns off the frame renderer and adds a child SubFrame renderer with the mercenary sprite.
	/// Each call adds one more child.
	/// </summary>
	public void SetAsMercenary() {
		frame.enabled = false;
		SpriteRenderer subFrame = new GameObject("SubFrame"){ transform = { parent = frame.transform , localScale = Vector3.one, localPosition = Vector3.zero } }.AddComponent<SpriteRenderer>();
		subFrame.sprite = ReferenceDictionary.GetSprite (ReferenceDictionary.REFERENCE_KEY.MERCENARY_FRAME);
		heroSymbol.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only hides the visuals and clears the icon. ActiveAvatar, stars and overlays are left as
	/// they are.
	/// </summary>
	public virtual void UnsetAvatar() {
		if (icon != null)
			icon.sprite = null;

		if (nameBG != null)
			nameBG.gameObject.SetActive(false);

		if (levelBG != null)
			levelBG.SetActive(false);

		if (heroSymbol != null)
			heroSymbol.gameObject.SetActive(false);
	}

	/// <summary>
	/// A null material leaves the current materials in place, and a null style keeps the previous
	/// style. The style is pushed to both text boxes before the skin material is applied.
	/// </summary>
	public void SetMaterials(Material spriteMaterial, string style, BottleMetaData skinMetaData = null, AutoClip autoClip = AutoClip.NO) {
		if (spriteMaterial != null) {
			SpecialMath.SetChildMaterials(this.transform, spriteMaterial);
			if (specialIcon != null)
				specialIcon.sharedMaterial = spriteMaterial;
		}
		if (style != null) {
			this.style = style;
			if (level != null)
				level.style = style;
			nameTxt.style = style;
		}
		SetMaterialSkin(skinMetaData, autoClip);
	}

	/// <summary>
	/// A skin replaces the icon's shared material, so clip values set earlier on the old material
	/// do not carry over.
	/// </summary>
	public void SetMaterialSkin(BottleMetaData skinMetaData, AutoClip autoClip = AutoClip.NO) {
		if (skinMetaData != null)
			icon.sharedMaterial = BottleManager.DetectMaterial(skinMetaData, autoClip);
	}
	
	/// <summary>
	/// The glow is attached to the frame object. Deselecting removes glowFx only when useFx is true
	/// again, so callers must pass the same value on both calls.
	/// </summary>
	public void SetSelected(bool show, Material material = null, bool useFx = false) {
		if (show) {
			if (!isSelected) {
				isSelected = true;
				if (material == null)
					GlowScript.CreateGlow(frame.gameObject, GlowScript.GLOW_TYPE.MINIATURE, null);
				else
					GlowScript.CreateGlow(frame.gameObject, GlowScript.GLOW_TYPE.MINIATURE, material);
				if (useFx) {
					glowFx = (GameObject)GameObject.Instantiate(ResourceManager.GetResource("FxPrefabs/HeroGlow"));
					glowFx.transform.parent = transform;
					glowFx.transform.localPosition = new Vector3(0, 0, -0.019f);
				}
			}
		} else if (isSelected) {
			isSelected = false;
			GlowScript.DeleteGlow(frame.gameObject);
			if (useFx)
				Destroy(glowFx);
		}
	}

	public void SetDead(bool show) {
		if (dead != null)
			dead.SetActive(show);
	}

	/// <summary>
	/// Each special icon replaces any earlier one and is placed as a child at a fixed local offset
	/// and scale.
	/// </summary>
	public void SetOnInvasionIcon() {
		RemoveSpecialIcon();
		GameObject go = new GameObject("SpecialIcon");
		go.transform.parent = this.transform;
		specialIcon = go.AddComponent<SpriteRenderer>();
		go.transform.localPosition = new Vector3(0.79f, 0.85f, -0.2f);
		go.transform.localScale = new Vector3(0.45f, 0.45f, 1);
		specialIcon.sprite = ReferenceDictionary.GetSprite (ReferenceDictionary.REFERENCE_KEY.ON_INVASION_ICON);
	}
	
	public void SetOnQuestIcon() {
		RemoveSpecialIcon();
		GameObject go = new GameObject("SpecialIcon");
		go.transform.parent = this.transform;
		specialIcon = go.AddComponent<SpriteRenderer>();
		go.transform.localPosition = new Vector3(0.79f, 0.85f, -0.2f);
		go.transform.localScale = new Vector3(0.9f, 0.9f, 1);
		specialIcon.sprite = ReferenceDictionary.GetSprite (ReferenceDictionary.REFERENCE_KEY.ON_QUEST_ICON);
	}
	
	public void SetResurrectIcon() {
		RemoveSpecialIcon();
		GameObject go = new GameObject("SpecialIcon");
		go.transform.parent = this.transform;
		specialIcon = go.AddComponent<SpriteRenderer>();
		go.transform.localPosition = new Vector3(0.79f, 0.85f, -0.2f);
		go.transform.localScale = new Vector3(0.9f, 0.9f, 1);
		specialIcon.sprite = ReferenceDictionary.GetSprite (ReferenceDictionary.REFERENCE_KEY.RESURRECT_ICON);
	}

	/// <summary>
	/// The Roman-numeral platform label is added only when a hero of the stored heroType is found.
	/// </summary>
	public void SetOnPlatformIcon() {
		RemoveSpecialIcon();
		GameObject go = new GameObject("SpecialIcon");
		go.transform.parent = this.transform;
		specialIcon = go.AddComponent<SpriteRenderer>();
		go.transform.localPosition = new Vector3(0.7f, 0.9f, -0.2f);
		go.transform.localScale = new Vector3(0.83f, 0.83f, 1);
		specialIcon.sprite = ReferenceDictionary.GetSprite (ReferenceDictionary.REFERENCE_KEY.ON_PLATFORM_ICON);

		Hero hero = HeroManager.FindFirstHeroOfType ( heroType );

		if ( hero != null )
		{
			GameObject textBox = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("GUI/Prefabs/PlatformIDLabel"));
			textBox.transform.parent = go.transform;
			textBox.transform.localPosition = new Vector3(0, 0, -0.01f);
			textBox.transform.localScale = new Vector3( 1, 1, 1);
			textBox.GetComponent<CatlikeCoding.TextBox.TextBox>().SetTextWithRender ( "<" + style + ">" + ( BarracksManager.GetPlatformNumber ( hero.Id ) ).ToRoman () );
		}
	}
	
	public void RemoveSpecialIcon() {
		if (specialIcon != null)
			Destroy(specialIcon.gameObject);
	}

	/// <summary>
	/// Last X clip range, applied again by RefreshShaderProperties and RefreshSkinShaderProperties.
	/// </summary>
	private float lastLeft = 0f;
	private float lastRight;
	
	public void RefreshShaderProperties () {
		SetShaderProperties ( lastLeft, lastRight );
	}
	
	/// <summary>
	/// Writes the range to the icon's shared material and to the global CLIP_X and
	/// DESATURATION_CLIP_X materials, so every renderer using those materials is clipped the same
	/// way. The text boxes are clipped only while their backgrounds exist.
	/// </summary>
	public void SetShaderProperties(float left, float right) {
		lastLeft = left;
		lastRight = right;

		icon.sharedMaterial.SetFloat("_CLIP_LEFT", left );
		icon.sharedMaterial.SetFloat("_CLIP_RIGHT", right  );
		
		Material sMaterial = ReferenceDictionary.GetMaterial ( ReferenceDictionary.MATERIAL_KEY.CLIP_X  );
		
		sMaterial.SetFloat ( "_CLIP_LEFT", left );
		sMaterial.SetFloat ( "_CLIP_RIGHT", right );		

		Material sdMaterial = ReferenceDictionary.GetMaterial ( ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X   );
		
		sdMaterial.SetFloat ( "_CLIP_LEFT", left );
		sdMaterial.SetFloat ( "_CLIP_RIGHT", right );	
		
		if ( levelBG != null )
		{	
			SpecialMath.SetPropertyToTextBox ( level.TextBox, "clipx", "_CLIP_LEFT", left );
			SpecialMath.SetPropertyToTextBox ( level.TextBox, "clipx", "_CLIP_RIGHT", right );
		}
		
		if ( nameBG != null )
		{	
			SpecialMath.SetPropertyToTextBox ( nameTxt.TextBox, "clipx", "_CLIP_LEFT", left );
			SpecialMath.SetPropertyToTextBox ( nameTxt.TextBox, "clipx", "_CLIP_RIGHT", right );

		}
	}

	/// <summary>
	/// Clips only the icon but still stores the range, so a later RefreshShaderProperties applies
	/// it everywhere.
	/// </summary>
	public void SetSkinShaderProperties(float left, float right) {
		lastLeft = left;
		lastRight = right;

		icon.sharedMaterial.SetFloat("_CLIP_LEFT", left );
		icon.sharedMaterial.SetFloat("_CLIP_RIGHT", right  );		
	}
	
	public void RefreshSkinShaderProperties () {
		SetSkinShaderProperties ( lastLeft, lastRight );
	}

	/// <summary>
	/// Vertical clipping is not stored and has no refresh counterpart.
	/// </summary>
	public void SetShaderPropertiesY(float top, float down) { 
		icon.sharedMaterial.SetFloat("_CLIP_TOP", top);
		icon.sharedMaterial.SetFloat("_CLIP_DOWN", down);		

		if ( levelBG != null )
		{	
			SpecialMath.SetPropertyToTextBox ( level.TextBox, "clipy", "_CLIP_TOP", top );
			SpecialMath.SetPropertyToTextBox ( level.TextBox, "clipy", "_CLIP_DOWN", down );
		}
		
		if ( nameBG != null )
		{	
			SpecialMath.SetPropertyToTextBox ( nameTxt.TextBox, "clipy", "_CLIP_TOP", top );
			SpecialMath.SetPropertyToTextBox ( nameTxt.TextBox, "clipy", "_CLIP_DOWN", down );
		}
	}
	
	public void SetScale(float scale) {
		transform.localScale = new Vector3( scale, scale, 1);
	}
	
	/// <summary>
	/// For example, a collider size of (2, 3) with an x scale of 0.5 gives (1, 1.5). Only the x
	/// scale is used for both axes.
	/// </summary>
	public Vector2 AvatarSize {
		get {
			return this.GetColliderSize() * this.GetColliderObjectLocalScale().x;
		}
	}

	/// <summary>
	/// Setting nameBG to null makes later name, banner and name-clipping steps skip, because they
	/// check nameBG first.
	/// </summary>
	public void HideNames () {
		GameObject.Destroy ( this.nameBG.gameObject  );
		this.nameBG = null;
	}
}
