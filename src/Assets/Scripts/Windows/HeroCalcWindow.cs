/*
 * Lets the player compare heroes on the built hero platforms. A row of platform avatars shows
 * which hero each platform holds, and a horizontally scrolling strip of miniatures lists every
 * hero in HeroManager order. Clicking a platform avatar selects or deselects it, and the selected
 * platform's hero id is pushed to each miniature; the public SelectNewHero and GetSelectedPlatform
 * expose that selection to other code. Total health and damage per second of the occupied
 * platforms are shown as text. Each showing builds avatars and miniatures afresh and closing
 * destroys them, so BeforeWindowIsShown and OnWindowClose must stay paired.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class HeroCalcWindow : GenericWindow {

	private const float SPACE_BETWEEN_SLOTS = 0.05f;
	private const float SPACE_BETWEEN_AVATARS = 0.05f;
	private const float AVATAR_SCALE = 0.83f;

	public GameObject avatarPlaceholder;
	public GameObject talentPlaceholder;
	public GameObject skillPlaceholder;
	public GameObject infoBtnPlaceHolder;
	public GameObject classIconPlaceholder;
	public TextBox hp;
	public TextBox dps;
	public GameObject shaderClippingArea;
	private ScrollingManagerX scrollManagerX;
	private float heroSlotWidth;

	/// <summary>
	/// For one platform avatar, the objects that must change when the hero on that platform
	/// changes.
	/// </summary>
	private struct CalcPlatformElement{
		public HeroPlatform platform;
		public SpriteRenderer heroClassIcon;
		public ButtonScript infoBtn;
	}
	/// <summary>
	/// Maps each platform avatar to its platform and attached widgets; ShowAvatars fills it and
	/// DestroyAvatars empties it.
	/// </summary>
	private Dictionary<AvatarMiniatureScript, CalcPlatformElement> platformAvatars;
	private AvatarMiniatureScript selectedHero;

	private float avatarYposition;
	private Vector3 infoBtnPos;
	private Vector3 classIconPos;
	private Vector3 classIconScale;

	/// <summary>
	/// Kept in OrderOfHeroes order, so index i fixes each miniature's x position in Update.
	/// </summary>
	private List<HeroDetailsButtonScript> heroMiniatures;

	private void ShowAvatars(){
		
		HashSet<Building> heroPlatforms = Map.ListAllBuildingsByType(Building.BUILDING_TYPE.HERO_PLATFORM);
		// Platforms still under construction get no avatar; the rest are ordered by building ID so
		// the row order is stable between showings.
		heroPlatforms.RemoveWhere( b=>b.IsUnderConstruction );

		List<Building> platforms = heroPlatforms.OrderBy( x=>x.GS_BuildingID ).ToList();

		// Centers the row on world x = 0: the unary minus applies before integer division, so 3
		// platforms start at -1 and give -1, 0, 1, while 4 start at -2, get +0.5 and give -1.5,
		// -0.5, 0.5, 1.5, each times the slot pitch.
		float position = -heroPlatforms.Count / 2;
		
		if(heroPlatforms.Count % 2 == 0)
			position += 0.5f;
		
		GameObject avatarPrefab = Resources.Load<GameObject>("GUI/Prefabs/AvatarMiniature");
		GameObject classIconPrefab = Resources.Load<GameObject>("GUI/Prefabs/HeroClassIcon");
		GameObject infoBtnPrefab = Resources.Load<GameObject>("GUI/Prefabs/InfoButton");
		
		// This local width, taken from the prefab's box collider, sets the avatar pitch; the field
		// of the same name is set separately in SetUpScroll from the miniature size.
		float heroSlotWidth = ((BoxCollider2D)avatarPrefab.GetComponent<Collider2D>()).size.x;

		foreach(HeroPlatform platform in platforms){
			
			GameObject avatar = (GameObject)GameObject.Instantiate(avatarPrefab);
			AvatarMiniatureScript avatarScript = avatar.GetComponent<AvatarMiniatureScript>();
			avatar.transform.parent = transform;
			avatar.transform.localScale = StaticDefinition.Vector3One;
			avatar.transform.localPosition = StaticDefinition.Vector3Zero;
			// The world position is set after parenting; z is 0.1 in front of the window.
			avatar.transform.position = new Vector3(position * (heroSlotWidth + SPACE_BETWEEN_SLOTS), avatarYposition, transform.position.z - 0.1f);
			avatarScript.OnClickMethod = delegate() {
				SelectHeroOnPlatform(avatarScript);
			};

			ButtonScript infoBtn = ((GameObject)GameObject.Instantiate(infoBtnPrefab)).GetComponent<ButtonScript>();
			infoBtn.transform.parent = avatar.transform;
			infoBtn.transform.localScale = StaticDefinition.Vector3One;
			infoBtn.transform.localPosition = infoBtnPos;
			// This handler is replaced in DisplayHero whenever the platform holds a hero.
			infoBtn.OnClickMethod = delegate() {
				if(platform.HeroId != -1){ HeroWindow.Open(platform.HeroId); }
			};

			SpriteRenderer classIcon = ((GameObject)GameObject.Instantiate(classIconPrefab)).GetComponent<SpriteRenderer>();
			if(platform.HeroId != -1){ classIcon.sprite = ReferenceDictionary.GetHeroClassSprite( HeroConfig.Get(HeroManager.DictionaryOfHeroes[platform.HeroId].HeroType).Class); }
			classIcon.transform.parent = avatar.transform;
			classIcon.transform.localScale = classIconScale;
			classIcon.transform.localPosition = classIconPos;

			CalcPlatformElement platformEl = new CalcPlatformElement();
			platformEl.platform = platform;
			platformEl.heroClassIcon = classIcon;
			platformEl.infoBtn = infoBtn;

			// The entry must exist before DisplayHero, which looks the avatar up in
			// platformAvatars.
			platformAvatars.Add(avatarScript, platformEl);

			DisplayHero(platform.HeroId, avatarScript);

			position += 1;
		}
	}

	/// <summary>
	/// Captures placeholder positions and the icon scale for later avatars before the avatar
	/// placeholder is destroyed.
	/// </summary>
	public override void OnWindowManagerStart(){
		scrollManagerX = new ScrollingManagerX(shaderClippingArea, gameObject);
		platformAvatars = new Dictionary<AvatarMiniatureScript, CalcPlatformElement>();
		heroMiniatures = new List<HeroDetailsButtonScript>();
		avatarYposition = avatarPlaceholder.transform.position.y;
		infoBtnPos = infoBtnPlaceHolder.transform.localPosition;
		classIconPos = classIconPlaceholder.transform.localPosition;
		classIconScale = classIconPlaceholder.transform.localScale;
		Destroy(avatarPlaceholder);
	}

	/// <summary>
	/// Order matters: avatars must exist before RefreshStats totals them, and miniatures must exist
	/// before SetShaderProperties passes them clip bounds.
	/// </summary>
	public override void BeforeWindowIsShown(){
		Title = Translate.Simple("HeroCalcWindow.Title");
		selectedHero = null;
		ShowAvatars();
		SetUpScroll();
		scrollManagerX.SetScrollToSoftLimitRight();
		RefreshStats();
		SetShaderProperties();
	}

	private void SetUpScroll(){
		
		if(HeroManager.OrderOfHeroes.Count > 0){
			
			GameObject miniaturePrefab = Resources.Load<GameObject>("GUI/Prefabs/HeroDetailsButton");
			
			for(int i = 0; i < HeroManager.OrderOfHeroes.Count; i++){
				Hero hero = HeroManager.DictionaryOfHeroes[ HeroManager.OrderOfHeroes[i] ];
				
				HeroDetailsButtonScript miniatureInstance = ((GameObject)GameObject.Instantiate(miniaturePrefab)).GetComponent<HeroDetailsButtonScript>();
				
				miniatureInstance.transform.parent = transform;
				miniatureInstance.transform.localScale = StaticDefinition.Vector3One;
				miniatureInstance.ManualActivation(hero, this);
				miniatureInstance.transform.localPosition = StaticDefinition.Vector3Zero;
				miniatureInstance.transform.position = new Vector3(miniatureInstance.transform.position.x, scrollManagerX.GetShaderAreaY, miniatureInstance.transform.position.z);

				if(hero.IsRespawning){ miniatureInstance.miniature.SetResurrectIcon(); }
				if(QuestManager.IsHeroQuesting(hero.Id)){ miniatureInstance.miniature.SetOnQuestIcon(); }
				if(hero.Invader){ miniatureInstance.miniature.SetOnInvasionIcon(); }

				miniatureInstance.miniature.SetLevel(hero.Level);
				// -1 means no platform is selected yet.
				miniatureInstance.MUpdate(-1);

				heroMiniatures.Add(miniatureInstance);
				miniatureInstance.miniature.SetScale(AVATAR_SCALE);
			}

			float scrollVelocity = 0f;

			if(heroMiniatures.Count > 0){
				heroSlotWidth = heroMiniatures[0].miniature.AvatarSize.x;
				// This is the total strip width; for 4 miniatures 1 unit wide it is 4*1 + 0.05*3 =
				// 4.15.
				scrollVelocity = heroSlotWidth * heroMiniatures.Count + SPACE_BETWEEN_SLOTS * (heroMiniatures.Count-1);
			}

			// The right limit puts the first miniature's left edge at the clip area's left edge,
			// and the left limit puts the last one's right edge at the area's right edge. With
			// area width 6 at x 0, slot width 1 and strip 4.15, right = -2.5 and left = -0.65.
			float scrollLimitLeft = -scrollVelocity + scrollManagerX.GetShaderAreaWidth / 2 + heroSlotWidth / 2 + scrollManagerX.GetShaderAreaX;
			float scrollLimitRight = -scrollManagerX.GetShaderAreaWidth / 2 + heroSlotWidth / 2 + scrollManagerX.GetShaderAreaX;

			// When the strip is narrower than the area, the left limit is lowered by the shortfall
			// so both limits match and the strip cannot move: -0.65 - (6 - 4.15) = -2.5.
			if(scrollVelocity < scrollManagerX.GetShaderAreaWidth){
				scrollManagerX.SetSoftScrollLimitLeft = scrollLimitLeft - (scrollManagerX.GetShaderAreaWidth - scrollVelocity);
			}else{
				scrollManagerX.SetSoftScrollLimitLeft = scrollLimitLeft;
			}
			scrollManagerX.SetSoftScrollLimitRight = scrollLimitRight;
		}

	}

	private void DestroyAvatars(){
		foreach(KeyValuePair<AvatarMiniatureScript, CalcPlatformElement> pair in platformAvatars){
			Destroy(pair.Key.gameObject);
		}
		platformAvatars.Clear();
	}

	private void DestroyMiniatures(){
		foreach(HeroDetailsButtonScript mrs in heroMiniatures){
			Destroy(mrs.gameObject);
		}
		heroMiniatures.Clear();
	}

	/// <summary>
	/// Destroys everything BeforeWindowIsShown built, so the next showing starts empty.
	/// </summary>
	public override void OnWindowClose(){
		DestroyAvatars();
		DestroyMiniatures();
	}

	/// <summary>
	/// Acts as a toggle: clicking the selected avatar clears the selection, and clicking another
	/// moves the selection there.
	/// </summary>
	private void SelectHeroOnPlatform(AvatarMiniatureScript mrs){
		// we want to unselect current selected hero if we can
		if(selectedHero != null){ selectedHero.SetSelected(false); }
		if(selectedHero != mrs){
			// selecting another hero
			selectedHero = mrs;
			selectedHero.SetSelected(true);
		}else{
			// selecting nothing ( unselect without select )
			selectedHero = null;
		}
		UpdateMiniatures();
	}

	private void Update(){
		// Miniature i sits i pitches of heroSlotWidth + SPACE_BETWEEN_SLOTS to the right of the
		// current scroll offset.
		if(scrollManagerX.IsScrollChanged){
			for(int i = 0;i < heroMiniatures.Count;i++){
				heroMiniatures[i].transform.localPosition = new Vector3(scrollManagerX.Scroll + i * (heroSlotWidth + SPACE_BETWEEN_SLOTS), heroMiniatures[i].transform.localPosition.y, heroMiniatures[i].transform.localPosition.z);
			}
		}
		// Copies the scroll manager's click allowance to every miniature whenever it changes.
		if(scrollManagerX.IsClickBanChanged){
			foreach(HeroDetailsButtonScript mrs in heroMiniatures){
				mrs.IsClickAllowed = scrollManagerX.IsClickAllowed;
			}
		}
	}

	private void UpdateMiniatures(){
		// -1 is passed when nothing is selected; otherwise the selected platform's hero id is
		// passed, and that id is itself -1 for an empty platform.
		int heroIdOnCurrentPlatform = -1;
		if(selectedHero != null){ heroIdOnCurrentPlatform = platformAvatars[selectedHero].platform.HeroId; }
		foreach(HeroDetailsButtonScript mrs in heroMiniatures){
			mrs.MUpdate(heroIdOnCurrentPlatform);
		}
	}

	/// <summary>
	/// The same left and right clip values go to both shared clip materials and to each miniature,
	/// so everything is clipped to the same scroll area.
	/// </summary>
	private void SetShaderProperties(){

		ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X).SetFloat("_CLIP_LEFT", scrollManagerX.GetLeftShaderValue);
		ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X).SetFloat("_CLIP_RIGHT", scrollManagerX.GetRightShaderValue);
		ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X).SetFloat("_CLIP_LEFT", scrollManagerX.GetLeftShaderValue);
		ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X).SetFloat("_CLIP_RIGHT", scrollManagerX.GetRightShaderValue);

		for(int i = 0; i < heroMiniatures.Count; i++){
			heroMiniatures[i].SetShaderProperties(scrollManagerX.GetLeftShaderValue, scrollManagerX.GetRightShaderValue);
		}

	}

	private void RefreshStats(){
		int currentHealth = 0;
		float currentDPS = 0;

		foreach(KeyValuePair<AvatarMiniatureScript, CalcPlatformElement> pair in platformAvatars){
			// Empty platforms hold -1 and add nothing.
			if(pair.Value.platform.HeroId != -1){
				Hero hero = HeroManager.DictionaryOfHeroes[pair.Value.platform.HeroId];
				currentHealth += hero.HP;
				// Damage per second is damage times attack speed, e.g. 10 * 1.5 = 15; the float
				// total is truncated to int for display.
				currentDPS += ( hero.Dmg * hero.AttackSpeed );
			}
		}

		hp.SetText( Translate.Simple("HeroCalcWindow.Health") + ": " + SpecialMath.FormatNumber(currentHealth));
		dps.SetText( Translate.Simple("HeroCalcWindow.DPS") + ": " + SpecialMath.FormatNumber((int)currentDPS));
		hp.RenderText();
		dps.RenderText();
	}

	/// <summary>
	/// Redraws the selected avatar from the hero id its platform now holds, then refreshes
	/// miniatures and totals; with no selection nothing changes.
	/// </summary>
	public void SelectNewHero(int id){
		if(selectedHero != null){
			int heroId = platformAvatars[selectedHero].platform.HeroId;
			DisplayHero(heroId, selectedHero);
			UpdateMiniatures();
			RefreshStats();
		}
	}

	/// <summary>
	/// Returns null when no platform avatar is selected.
	/// </summary>
	public HeroPlatform GetSelectedPlatform(){
		if(selectedHero == null){ return null; }
		return platformAvatars[selectedHero].platform;
	}

	/// <summary>
	/// The avatar must already be a key in platformAvatars. A negative id clears the avatar and
	/// hides its info button and class icon.
	/// </summary>
	private void DisplayHero(int heroID, AvatarMiniatureScript avatar){
		if(heroID >= 0)
		{
			Hero hero = HeroManager.DictionaryOfHeroes[heroID];
			avatar.SetAvatar(hero.HeroType, hero.Rarity, hero.Stars);
			avatar.SetLevel(hero.Level);
			// The new delegate captures this heroID, so the info button opens the hero now shown,
			// not the one bound when the avatar was created.
			platformAvatars[avatar].infoBtn.OnClickMethod = delegate {
				HeroWindow.Open(heroID);
			};
			platformAvatars[avatar].heroClassIcon.sprite = ReferenceDictionary.GetHeroClassSprite( HeroConfig.Get(HeroManager.DictionaryOfHeroes[heroID].HeroType).Class);
			platformAvatars[avatar].infoBtn.gameObject.SetActive(true);
			platformAvatars[avatar].heroClassIcon.gameObject.SetActive(true);
		}
		else
		{
			avatar.UnsetAvatar();
			platformAvatars[avatar].infoBtn.gameObject.SetActive(false);
			platformAvatars[avatar].heroClassIcon.gameObject.SetActive(false);
		}
	}
}
