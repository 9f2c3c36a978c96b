/*
 * Shows one mercenary hero, the one built by MercenaryManager.FabricateHero, with its avatar,
 * banner, class symbol, stars, stats, skill and talent icons, and an optional bonus button.
 * OnWindowManagerStart creates the two skill-icon prefabs, places them at marker objects and wires
 * the buttons. BeforeWindowIsShown fills every widget from the fabricated hero and binds atlas
 * sprites, and OnWindowClose unbinds them using the same atlas keys. The hero is kept in merc
 * between show and close. Update counts down MercenaryManager.TimeLeft each frame and switches to
 * the recruit window once it runs out.
 */
using System;
using UnityEngine;

/* Mercenary detail window. */
public class MercenaryDetailsWindow : GenericWindow
{
	public SpriteRenderer avatar;
	public SpriteRenderer avatarShadow;
	public SpriteRenderer banner;
	public SpriteRenderer classSymbol;
	public SpriteRenderer[] stars;
	public GameObject skillPosition;
	public GameObject talentPosition;
	public ButtonScript dismissButton;
    public ButtonScript bonusButton;
    public ButtonScript infoButton;
	public CatlikeCoding.TextBox.TextBox levelLabel;
	public CatlikeCoding.TextBox.TextBox timeLeftValueLabel;
    public CatlikeCoding.TextBox.TextBox bonusValueLabel;
	public TextBoxWidthScript timeLeftTitleLabel;
	public TextBoxWidthScript heroLabel;
	public TextBoxWidthScript dismissLabel;
	public TextBoxWidthScript damageLabel;
	public TextBoxWidthScript healthLabel;
	public TextBoxWidthScript movementLabel;
	public TextBoxWidthScript attackSpeedLabel;
	public TextBoxWidthScript rangeLabel;

	private SkillIconScript skillIcon;
	private SkillIconScript talentIcon;
	/// <summary>
	/// Hero currently on display. It is null when FabricateHero returned null and after a close,
	/// and OnWindowClose uses that to skip unbinding.
	/// </summary>
	private Hero merc;
	
	public override void OnWindowManagerStart()
	{
		GameObject iconPrefab = Resources.Load<GameObject>("GUI/Prefabs/SkillIcon");
		// The same prefab is instantiated twice: once for the skill icon and once for the talent
		// icon.
		skillIcon = (Instantiate(iconPrefab) as GameObject).GetComponent<SkillIconScript>();
		skillIcon.brownBorder.SetActive(false);
		talentIcon = (Instantiate(iconPrefab) as GameObject).GetComponent<SkillIconScript>();
		talentIcon.brownBorder.SetActive(false);
		skillIcon.gameObject.AddComponent<ButtonScript>().OnClickMethod = OnClickSkill;
		talentIcon.gameObject.AddComponent<ButtonScript>().OnClickMethod = OnClickTalent;
		dismissButton.OnClickMethod = OnClickDismiss;
		
		skillIcon.transform.parent = transform;
		talentIcon.transform.parent = transform;

		// Each icon takes the world position of its placeholder, and the placeholders are then
		// destroyed. They serve only to hold a position, so this placement cannot be repeated on
		// the same window.
		skillIcon.transform.position = skillPosition.transform.position;
		talentIcon.transform.position = talentPosition.transform.position;
		Destroy(skillPosition);
		Destroy(talentPosition);
		
		timeLeftTitleLabel.SetText(Translate.Simple("Mercenary.TimeLeft"));
		dismissLabel.SetText(Translate.Simple("Mercenary.Dismiss"));
        infoButton.OnClickMethod = MercenaryManager.OnClickInfoButton;

        // Remove the '+' from the skill icons
        skillIcon.DestroyPlusIcon();
		talentIcon.DestroyPlusIcon();
	}

	public override void BeforeWindowIsShown()
	{
		// If no hero can be fabricated, the method returns before touching any widget, so the old
		// contents stay. merc stays null, which makes OnWindowClose skip the unbinding.
		merc = MercenaryManager.FabricateHero();
		if(merc == null) {
			return;
		}
		Title = Translate.Simple("MercenaryDetails.WindowTitle");

		ManagedAtlas.LoadAtlas(ManagedAtlas.AtlasName.HeroIcons);

		skillIcon.skillName.SetText(merc.Skill.GetTranslatedName());
		// The stored level is shown one-based against a fixed maximum: a skill level of 0 shows as
		// "1/15". The talent below uses 7 as its maximum.
		skillIcon.skillLevel.SetText((merc.Skill.Level + 1) + "/" + 15);
		skillIcon.skillLevel.RenderText();
		skillIcon.SetRecommended(true);
		// The skill icon's sprite is keyed by the hero type, and the talent icon's by the talent
		// type. Both come from the HeroIcons atlas loaded just above.
		ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, merc.HeroType.ToString(), skillIcon.icon);
		

		talentIcon.skillName.SetText(merc.Talent.GetTranslatedName());
		talentIcon.skillLevel.SetText((merc.Talent.Level + 1) + "/" + 7);
		talentIcon.skillLevel.RenderText();
		talentIcon.SetRecommended(true);
		ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, merc.Talent.Type.ToString(), talentIcon.icon);
		

		var heroKey = merc.HeroType.ToString();
		// The per-hero atlas is found by parsing the hero type's name as an AtlasName. The same
		// name then selects the avatar sprite inside that atlas, and OnWindowClose rebuilds this
		// key the same way.
		var atlasKey = SpecialMath.ToEnum<ManagedAtlas.AtlasName>(heroKey);
		ManagedAtlas.LoadAtlas(atlasKey);
		ManagedAtlas.BindSprite(atlasKey, heroKey, avatar);
		ManagedAtlas.BindSprite(atlasKey, heroKey, avatarShadow);
		// Clipping is disabled here. The recruit entries use AutoClip.Y because they sit inside a
		// scroll.
		avatar.sharedMaterial = BottleManager.DetectMaterial(MercenaryManager.FabricateSkinMetadata(merc.HeroType), AutoClip.DISABLED);

		levelLabel.SetText(merc.Level.ToString());
		levelLabel.RenderText();

		heroLabel.SetText(Translate.Simple("Hero."+heroKey));

		banner.sprite = merc.GetHeroBanner();
		classSymbol.sprite = ReferenceDictionary.GetHeroClassSprite(HeroConfig.Get(merc.HeroType).Class);

		int i;
		// The first min(stars.Length, merc.Stars) slots get a gold star and the rest an empty one.
		// For example, 5 slots and 3 stars give 3 gold and 2 empty, and a star count above the
		// slot count fills every slot with gold.
		for(i = 0; i < Mathf.Min(stars.Length, merc.Stars); i++) {
			stars[i].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR);
		}
		for(; i < stars.Length; i++) {
			stars[i].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
		}

		damageLabel.Text = merc.Dmg.FormatNumber();
		healthLabel.Text = merc.HP.FormatNumber();
		attackSpeedLabel.Text = merc.AttackSpeed.ToString("0.00");
		rangeLabel.Text = merc.AttackRange.ToString("0.00");
		// Movement is the base speed scaled by the talent's multiplier. For example, 2 × 1.25
		// shows as "2.50".
		movementLabel.Text = (merc.BaseSpeed * merc.Talent.GetMovementSpeedMultiplier()).ToString("0.00");

        // The bonus button is hidden when there is no bonus. Otherwise it receives BonusValue
        // minus 1, so a multiplier of 1.2 is passed as 0.2.
        if (MercenaryManager.BonusType == MercenaryManager.Bonus.None)
        {
            bonusButton.gameObject.SetActive(false);
        }
        else
        {
            bonusButton.gameObject.SetActive(true);
            MercenaryManager.PrepareBonusButton(bonusButton, bonusValueLabel, MercenaryManager.BonusType, MercenaryManager.BonusValue - 1f, false);
        }
	}
	
	private void OnClickTalent()
	{
		DialogWindow.ShowTalentInfo(merc.Talent);
	}
	
	private void OnClickSkill()
	{
		DialogWindow.ShowSkillInfo(merc.Skill);
	}
	
	private void OnClickDismiss()
	{
		DialogWindow.AddMessage(
			Translate.Simple("Mercenary.DismissDialog.Title"),
			Translate.Simple("Mercenary.DismissDialog.Body"),
			() => {
				AnalyticsManager.LogMercenaryDismiss(MercenaryManager.HeroType, MercenaryManager.Rarity);
				WindowManager.OpenWindow(WindowType.MERCENARY_RECRUIT);
				MercenaryManager.ReloadMercenary(null, 0, false);
				GS_Events.RequestEvent(GS_Events.MercenaryKick);
			},
			true
		);
	}

	public override void OnWindowClose()
	{
		if(merc == null) {
			return;
		}

		var heroKey = merc.HeroType.ToString();
		var atlasKey = SpecialMath.ToEnum<ManagedAtlas.AtlasName>(heroKey);
		ManagedAtlas.UnbindSprite(atlasKey, avatar);
		ManagedAtlas.UnbindSprite(atlasKey, avatarShadow);
		
		ManagedAtlas.UnbindSprite(ManagedAtlas.AtlasName.HeroIcons, skillIcon.icon);
		ManagedAtlas.UnbindSprite(ManagedAtlas.AtlasName.HeroIcons, talentIcon.icon);
		merc = null;
	}

	void Update()
	{
		// Ceiling rounds the remaining time up, so 0.2 seconds shows as 1. Once TimeLeft is zero
		// or less, the recruit window is opened instead.
		if(MercenaryManager.TimeLeft > 0) {
			timeLeftValueLabel.SetText(SpecialMath.FormatShort((int)Math.Ceiling(MercenaryManager.TimeLeft)));
			timeLeftValueLabel.RenderText();
		} else {
			WindowManager.OpenWindow(WindowType.MERCENARY_RECRUIT);
		}
	}
}
