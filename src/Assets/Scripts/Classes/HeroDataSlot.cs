using UnityEngine;
using System.Linq;
using CatlikeCoding.TextBox;

public class HeroDataSlot : MonoBehaviour
{
	public delegate void CallbackDelegate (HeroDataSlot caller);
	
	private	int myID = -1;
	
	public SpriteRenderer 		heroIcon;
	public SpriteRenderer 		skillIcon;
	public SpriteRenderer 		talentIcon;
	public SpriteRenderer 		frameIcon;
	public SpriteRenderer 		ribbonIcon;
	public GameObject			skillGO;
	public GameObject			talentGO;
	public GameObject			lvlGO;
	public TextBox 				skillLevel;
	public TextBox 				talentLevel;
	public TextBox 				heroLevel;
	public ButtonScript			button;
	public GameObject 			deadIcon;
	public GameObject 			invaderIcon;
	public GameObject			questIcon;
	public SpriteRenderer[]		stars;
	public GameObject			starPanel;
	public SpriteRenderer		starPanelBG;
	
	private CallbackDelegate	callbackDelegate;
	private Hero				currHero;
	
	[HideInInspector]
	public bool					IgnoreQuestStatus;
	[HideInInspector]
	public bool					IgnoreInvaderStatus;
	[HideInInspector]
	public bool					IgnoreDeadStatus;
	
	private bool				isInitialised;

	/// <summary>
	/// Used for animating hero frame preview.
	/// </summary>
	private string clipStyle = string.Empty;
	
	/// <summary>
	/// Represents the X position in world coordinate system of the
	/// HeroLevel TextBox without parent sliding window transformations.
	/// Used when switching the shader of the HeroDataSlot. 
	/// </summary>
	private float initialHeroLevelX;

	/// <summary>
	/// Saved ShaderMaterial for hero Miniature.
	/// Required for updating shader properties.
	/// </summary>
	private Material skinMaterial;

	/// <summary>
	/// The last used autoclip by the main skin.
	/// </summary>
	private AutoClip lastAutoclip;
	
	public Hero Hero
	{
		get
		{
			return currHero;
		}
		set
		{
			SetHero(value);
		}
	}

	public int UniqueID 
	{
		get 
			{ return myID; }
		set 
		{ myID = value; }
	}
	
	void Start()
	{
		if (isInitialised)
			return;
		isInitialised = true;

		// Save the initial position of the HeroLevel TextBox.
		initialHeroLevelX = heroLevel.transform.localPosition.x;
		ApplyHeroData();
		RebindIcon();
	}
	
	public void SetHero(Hero hero)
	{
		Start();
		if (currHero != hero)
		{
			currHero = hero;
			ApplyHeroData();
		}
		RebindIcon();

		// Set ShaderMaterial for hero Miniature
		// depring on hero skin
		if (Hero != null) {
			this.heroIcon.sharedMaterial = this.skinMaterial
				= BottleManager.DetectMaterial(Hero.SkinMetaData, lastAutoclip);
		}
	}

	private void ApplyHeroData()
	{
		if (currHero == null)
		{
			// Center align HeroLevel.
			Vector3 p = heroLevel.transform.localPosition;
			p.x = 0;
			heroLevel.transform.localPosition = p;

			frameIcon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);

			heroIcon.gameObject.SetActive(false);
			
			frameIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.UNIT_FRAME);
			ribbonIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.DEFAULT_BANNER);
			
			lvlGO.SetActive(false);
			skillGO.SetActive(false);
			talentGO.SetActive(false);
			
			heroLevel.SetText(clipStyle + Translate.Simple("HeroDataSlot.Empty"));
			heroLevel.RenderText();
			
			button.Disable(Color.white);

			if (starPanel != null)
				starPanel.SetActive(false);
		}
		else
		{
			// Default: Left align HeroLevel TextBox.
			Vector3 p = heroLevel.transform.localPosition;
			p.x = initialHeroLevelX;
			heroLevel.transform.localPosition = p;
		
			frameIcon.transform.localScale = new Vector3(1f, 1f, 1f);
		
			heroIcon.gameObject.SetActive(true);
			
			CommonReferences.EAvatar hType = this.currHero.HeroType.ToEnum<CommonReferences.EAvatar>();
			heroIcon.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == hType).miniature;
			
			switch (currHero.Rarity)
			{
				case Rarity.COMMON:
					frameIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_BLUE);
					ribbonIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COMMON_BANNER);
					if (starPanelBG != null)
						starPanelBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STARPANEL_COMMON);
					break;
				case Rarity.RARE:
					frameIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_PURPLE);
					ribbonIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.RARE_BANNER);
					if (starPanelBG != null)
						starPanelBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STARPANEL_RARE);
					break;
				case Rarity.EPIC:
					frameIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_RED);
					ribbonIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.EPIC_BANNER);
					if (starPanelBG != null)
						starPanelBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STARPANEL_EPIC);
					break;
				case Rarity.LEGEND:
					frameIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_GOLD);
					ribbonIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.LEGEND_BANNER);
					if (starPanelBG != null)
						starPanelBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STARPANEL_LEGEND);
					break;
			}
			
			
			// set icons
			lvlGO.SetActive(true);
			skillGO.SetActive(true);
			talentGO.SetActive(true);
			
			heroLevel.SetText(clipStyle + currHero.Level.ToString());
			heroLevel.RenderText();
			
			skillLevel.SetText(clipStyle + (currHero.Skill.Level + 1).ToString());
			skillLevel.RenderText();
			
			talentLevel.SetText(clipStyle + (currHero.Talent.Level + 1).ToString());
			talentLevel.RenderText();
					
			button.Enable(Color.white);

			if (starPanel != null)
			{
				starPanel.SetActive(true);
				if (stars != null)
				{
					int i = 0;
					for (; i < Mathf.Min(stars.Length, currHero.Stars); i++)
						stars[i].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR);
					for (; i < stars.Length; i++)
						stars[i].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
				}
			}
		}
		
		RefreshStatus();
	}

	/// <summary>
	/// This is a cheap insurance from a terrible bug with icon atlas 
	/// being able to unlink from the slot if the window is keeping
	/// the window reference.
	/// </summary>
	private void RebindIcon()
	{
		if (currHero != null) {
			ManagedAtlas.BindSprite
				(ManagedAtlas.AtlasName.HeroIcons, currHero.HeroType.ToString(), skillIcon);
			
			ManagedAtlas.BindSprite
				(ManagedAtlas.AtlasName.HeroIcons, currHero.Talent.Type.ToString(), talentIcon);
		}
	}
	
	public void SetCallback (int uniqueID, CallbackDelegate callbackDelegate)
	{
		myID = uniqueID;
		this.callbackDelegate = callbackDelegate;
		button.OnClickMethod = OnClick;
	}
	
	private void OnClick() 
	{
		if (callbackDelegate != null)
			callbackDelegate (this);
	}
	
	// Called once per second.
	private void RefreshStatus()
	{
		if (currHero == null)
		{
			deadIcon.SetActive(false);
			invaderIcon.SetActive(false);
			questIcon.SetActive(false);
		}
		else
		{

			if (!IgnoreInvaderStatus && currHero.Invader)
			{
				deadIcon.SetActive(false);
				invaderIcon.SetActive(true);
				questIcon.SetActive(false);
			}
			else if (!IgnoreQuestStatus && QuestManager.IsHeroQuesting(currHero.Id))
			{
				deadIcon.SetActive(false);
				invaderIcon.SetActive(false);
				questIcon.SetActive(true);
			}
			else if (!IgnoreDeadStatus && currHero.IsRespawning)
			{
				deadIcon.SetActive(true);
				invaderIcon.SetActive(false);
				questIcon.SetActive(false);
			}
			else
			{
				deadIcon.SetActive(false);
				invaderIcon.SetActive(false);
				questIcon.SetActive(false);
			}
		}
	}
	
	private void Update()
	{
		if (CoreScript.NewSecondStarted)
		{
			RefreshStatus();
		}
	}

	public void SetMaterialClipX()
	{
		SetMaterial("<clipX>", ReferenceDictionary.MATERIAL_KEY.CLIP_X,
			AutoClip.X);
	}

	public void SetMaterialClipY()
	{
		SetMaterial("<clipY>", ReferenceDictionary.MATERIAL_KEY.CLIP_Y,
			AutoClip.Y);
	}

	/// <summary>
	/// Loads the correct material and switches it to *all* 
	/// text boxes (may be very elegant).
	/// Do not expect that Instantiate() wont complain the material mismatch,
	/// because it will...
	/// Also thanx nonsense unity5 shader analizer for not immediatelly showin 
	/// an error of discastec shader program, but seting child attachment.
	/// Update rebinds icon, because it starts unlinking very frequently.
	/// </summary>
	/// <param name="materialKey">Material key.</param>
	private void SetMaterial(string textStyle, 
		ReferenceDictionary.MATERIAL_KEY materialKey, AutoClip autoclip)
	{
		this.lastAutoclip = autoclip;
		this.clipStyle = textStyle;
		gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(materialKey));

		Start();
		ApplyHeroData();
		RebindIcon();

		// Adapt skin shader for miniature.
		if (Hero != null) {
			this.heroIcon.sharedMaterial = this.skinMaterial
				= BottleManager.DetectMaterial(Hero.SkinMetaData, autoclip);
		}
	}

	/// <summary>
	/// Custom update - for bug fixing.
	/// </summary>
	public void UpdateSkinMaterial(ScrollingMananger scrollingManager)
	{
		if (skinMaterial != null) {
			skinMaterial.SetFloat("_CLIP_LEFT", scrollingManager.LeftShaderValue);
			skinMaterial.SetFloat("_CLIP_RIGHT", scrollingManager.RightShaderValue);
			skinMaterial.SetFloat("_CLIP_TOP", scrollingManager.TopShaderValue);
			skinMaterial.SetFloat("_CLIP_DOWN", scrollingManager.BotShaderValue);
		}
	}
}
