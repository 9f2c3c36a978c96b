/*
 * One offer card in the mercenary recruit list. Init receives one offer's values from the window
 * and builds Skill and Talent objects for the info dialogs. It also places two skill-icon prefabs
 * at marker positions, writes the duration and cost text, picks the miniature, banner, detail art
 * and stars, sets up the optional bonus and wires the hire button. The other methods use the icons
 * and fields that Init sets, so Init has to run before any click or Unbind. OnClickRecruit checks
 * whether the player can pay in the offer's currency and chooses between a confirmation, a premium
 * conversion, a premium purchase or a shop redirect. The paying paths send the MercenaryRecruit
 * event with the offer ID and a callback that spends the currency.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class MercenaryRecruitEntry : MonoBehaviour
{
	/// <summary>
	/// Pairs a hero type with its detail artwork. It is serializable so the array can be filled in
	/// the Unity inspector, and Init uses the first entry that matches.
	/// </summary>
	[Serializable]
	public class DetailData
	{
		public HeroType heroType;
		public Sprite detail;
	}
	
	public GameObject starPanel;
	public SpriteRenderer[] stars;
	public SpriteRenderer miniature;
	public GameObject skillPosition;
	public GameObject talentPosition;
	public SpriteRenderer nameBackground;
	public SpriteRenderer detail;
	public CatlikeCoding.TextBox.TextBox infoLabel;
	public CatlikeCoding.TextBox.TextBox bonusValueLabel;
	public TextBoxWidthScript heroNameLabel;
	public TextBoxWidthScript heroLevelLabel;
	public TextBoxWidthScript recruitLabel;
	public ButtonScript recruitButton;
    public ButtonScript bonusButton;
	public DetailData[] detailData;
	
	/// <summary>
	/// Offer values stored by Init for OnClickRecruit and the skill and talent dialogs.
	/// </summary>
	private int offerID;
	private Skill skill;
	private Talent talent;
	private SkillIconScript skillIcon;
	private SkillIconScript talentIcon;
	private int cost;
	private string currency;
	private HeroType heroType;
	private Rarity rarity;

	public void Init(int offerID, HeroType heroType, int heroStars, Rarity heroRarity, int heroLevel, int talentID, int talentLevel, int skillLevel, int days, SimpleScrollY simpleScrollY, int cost, string currency, IDictionary<string, object> bonus)
	{
		this.offerID = offerID;
		skill = Skill.Create(heroType, skillLevel);
		talent = Talent.Create(talentID, talentLevel);
		this.cost = cost;
		this.currency = currency;
		this.heroType = heroType;
		this.rarity = heroRarity;

		heroNameLabel.SetText("<clipY>"+Translate.Simple("Hero."+heroType.ToString()));

		GameObject iconPrefab = Resources.Load<GameObject>("GUI/Prefabs/SkillIcon");
		skillIcon = (Instantiate(iconPrefab) as GameObject).GetComponent<SkillIconScript>();
		skillIcon.brownBorder.SetActive(false);
		talentIcon = (Instantiate(iconPrefab) as GameObject).GetComponent<SkillIconScript>();
		talentIcon.brownBorder.SetActive(false);
		skillIcon.gameObject.AddComponent<ButtonScript>().OnClickMethod = OnClickSkill;
		talentIcon.gameObject.AddComponent<ButtonScript>().OnClickMethod = OnClickTalent;

		skillIcon.OnlyIcon(false);
		// The skill label shows the maximum skill level reachable for this rarity and star count,
		// plus one, rather than the skillLevel argument. That argument only goes into the Skill
		// object used by the dialog.
		int skillLevelMax = Hero.FindMaxSkillLevelForHero(heroRarity, heroStars) + 1;
		skillIcon.skillLevel.SetText("<clipY>" + skillLevelMax + '/' + 15);
		skillIcon.skillLevel.RenderText();
		skillIcon.SetRecommended(true);
		// The icons get the CLIP_Y material, which matches the <clipY> tags used in this card's
		// text.
		skillIcon.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));

		talentIcon.OnlyIcon(false);
		// The talent level is shown exactly as passed, without the +1 applied to the skill label.
		talentIcon.skillLevel.SetText("<clipY>" + talentLevel + "/" + 7);
		talentIcon.skillLevel.RenderText();
		talentIcon.SetRecommended(true);
		talentIcon.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));

		skillIcon.transform.parent = transform;
		talentIcon.transform.parent = transform;

		skillIcon.transform.position = skillPosition.transform.position;
		talentIcon.transform.position = talentPosition.transform.position;
		// Unlike the details window, the marker's scale is copied as well as its position, before
		// the markers are destroyed.
		skillIcon.transform.localScale = skillPosition.transform.localScale;
		talentIcon.transform.localScale = talentPosition.transform.localScale;
		Destroy(skillPosition);
		Destroy(talentPosition);

		// An unrecognised currency leaves "error" in the cost text. The Y-variant icon strings are
		// used here, while OnClickRecruit uses the plain variants.
		string currencyString = "error";
		switch(currency) {
		case "PRIMARY":
			currencyString = SpecialIcons.GetPrimaryY(cost);
			break;
		case "KNOWLEDGE":
			currencyString = SpecialIcons.GetKnowledgeY(cost);
			break;
		case "PREMIUM":
			currencyString = SpecialIcons.GetPremiumY(cost);
			break;
		}
		// The text has two lines, duration then cost. For example, days = 3 shows as "3d".
		infoLabel.SetText("<brownClipY>" + Translate.Simple("Mercenary.Duration") + "</brownClipY> <clipY>"+days+"d</clipY>\n<brownClipY>"+Translate.Simple("Mercenary.Cost")+"</brownClipY> "+currencyString);
		infoLabel.RenderText();
		recruitLabel.SetText("<clipY>"+Translate.Simple("Mercenary.Hire"));

		heroLevelLabel.SetText("<clipY>"+heroLevel);

		var targetAvatar = SpecialMath.ToEnum<CommonReferences.EAvatar>(heroType);
		// LINQ First throws if no sprite reference has this avatar key, so every offered hero type
		// needs an entry.
		miniature.sprite = CommonReferences.Get
			.SpriteReferences
			.First(f => f.key == targetAvatar)
			.miniature;

		// The miniature and the detail share one material, which is registered with the scroll.
		// The window removes it again through ClearCustomMaterials when it pulls a new list.
		miniature.sharedMaterial = BottleManager.DetectMaterial(MercenaryManager.FabricateSkinMetadata(heroType), AutoClip.Y);
		detail.sharedMaterial = miniature.sharedMaterial;
		simpleScrollY.AddCustomMaterial(miniature.sharedMaterial);

		nameBackground.sprite = Hero.GetAnyHeroBanner(heroRarity);
		
		ManagedAtlas.LoadAtlas(ManagedAtlas.AtlasName.HeroIcons);
		ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, heroType.ToString(), skillIcon.icon);
		// talentID is cast to TalentType to get the sprite name. The two bindings made here are
		// released by Unbind.
		ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, ((TalentType)talentID).ToString(), talentIcon.icon);

		// The detail sprite is cleared first, so a hero with no matching DetailData shows no
		// detail art.
		detail.sprite = null;
		foreach(var pair in detailData) {
			if(pair.heroType == heroType) {
				detail.sprite = pair.detail;
				break;
			}
		}
		
		// The star panel and the stars array are optional. When present, they follow the same fill
		// rule as the details window: gold for each star up to the slot count, empty for the rest.
		if(starPanel != null) {
			starPanel.SetActive(true);
			if(stars != null) {
				int i;
				for(i = 0; i < Mathf.Min(stars.Length, heroStars); i++) {
					stars[i].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR);
				}
				for(; i < stars.Length; i++) {
					stars[i].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
				}
			}
		}

        if (bonus == null)
        {
            bonusButton.gameObject.SetActive(false);
        }
        else
        {
            // The bonus dictionary must contain "Key" and "Value". The value is lowered by 1, so a
            // server value of 1.5 becomes 0.5, and true marks the recruit-list variant of the
            // button.
            MercenaryManager.Bonus type = SpecialMath.ToEnum<MercenaryManager.Bonus>(bonus["Key"]);
            float value = SpecialMath.ToFloat(bonus["Value"]) - 1;
            MercenaryManager.PrepareBonusButton(bonusButton, bonusValueLabel, type, value, true);
        }

		recruitButton.OnClickMethod = OnClickRecruit;
	}
	
	private void OnClickTalent()
	{
		DialogWindow.ShowTalentInfo(talent);
	}
	
	private void OnClickSkill()
	{
		DialogWindow.ShowSkillInfo(skill);
	}
	
	public void Unbind()
	{
		ManagedAtlas.UnbindSprite(ManagedAtlas.AtlasName.HeroIcons, skillIcon.icon);
		ManagedAtlas.UnbindSprite(ManagedAtlas.AtlasName.HeroIcons, talentIcon.icon);
	}

	private void OnClickRecruit()
	{
        SimpleDelegate onRecruitSuccess = null;

        bool canAfford = false;
        string useForPaymentText = null;
        string ifNotEnoughText = null;

        int? premiumExchange = null;

        // diff starts as the full cost. For PRIMARY it becomes the shortfall: a cost of 500 with
        // 300 primary gives diff = 200, which CurrencyExchange turns into a premium amount.
        int diff = cost;

        switch(currency) {
        case "PRIMARY":
            canAfford = cost <= GameData.Player.Primary;
            if(!canAfford) {
                diff -= GameData.Player.Primary;
                premiumExchange = GameData.CurrencyExchange(diff);
            }
            // On success, a shortfall purchase spends all the player's primary plus the exchanged
            // premium. Otherwise it spends diff, which still equals the cost. Analytics receives
            // diff in both cases.
            onRecruitSuccess = () => {
                if(premiumExchange.HasValue) {
                    GameData.SpendPrimary(GameData.Player.Primary);
                    GameData.SpendPremium(premiumExchange.Value);
                } else {
                    GameData.SpendPrimary(diff);
                }
                AnalyticsManager.LogMercenaryRecruit(heroType, rarity, diff, null, premiumExchange);
            };
            useForPaymentText = SpecialIcons.GetPrimary(cost);
            break;
        case "KNOWLEDGE":
            // Knowledge has no premium exchange. ifNotEnoughText shows the shortfall: for example,
            // a cost of 100 with 40 in the pool shows 60.
            canAfford = cost <= GameData.ExperiencePool;
            onRecruitSuccess = () => {
                GameData.AddToExperiencePool(-cost);
                AnalyticsManager.LogMercenaryRecruit(heroType, rarity, null, cost, null);
            };
            useForPaymentText = SpecialIcons.GetKnowledge(cost);
            ifNotEnoughText = SpecialIcons.GetKnowledge(cost - GameData.ExperiencePool);
            break;
        case "PREMIUM":
            canAfford = cost <= GameData.Premium;
            // When premium falls short, premiumExchange is set to the full cost. The check below
            // then always finds Premium below it and opens the buy dialog.
            if(!canAfford) {
                premiumExchange = cost;
            }
            onRecruitSuccess = () => {
                GameData.SpendPremium(cost);
                AnalyticsManager.LogMercenaryRecruit(heroType, rarity, null, null, cost);
            };
            useForPaymentText = SpecialIcons.GetPremium(cost);
            break;
        }

		// Creates a global loading lock and hands it to the MercenaryRecruit event together with
		// the offer ID and the spending callback. The lock is not released in this method.
		SimpleDelegate uiAddMercenaries = () => {
			LockItem lockMe = GlobalLock.Create();
			lockMe.text = '\n' + Translate.Simple("Loading");
			lockMe.textColor = Color.cyan;
			lockMe.characterSize = 0.12f;
			lockMe.minimalTime = 0;
			lockMe.shieldColor = new Color(0,0,0, 0.35f);

            GS_Events.RequestEvent(GS_Events.MercenaryRecruit, lockMe, offerID, onRecruitSuccess);
		};

        if(canAfford) {
            DialogWindow.AddMessage(Translate.Simple("MercenaryRecruit.ConfirmPayment.Title"), Translate.WithParams("MercenaryRecruit.ConfirmPayment.Body", useForPaymentText), uiAddMercenaries, true);
        } else {
            // For a primary shortfall, the player either confirms converting it to premium or,
            // lacking enough premium, gets the buy dialog. After a purchase the window reopens and
            // OnClickRecruit runs again, recomputing every balance.
            if(premiumExchange.HasValue) {
                if(GameData.Premium < premiumExchange.Value) {
                    DialogWindow.UsePremiumBuyDialog(premiumExchange.Value, () => {
                        WindowManager.OpenWindow(WindowType.MERCENARY_RECRUIT, true);
                        OnClickRecruit();
                    });
                } else {
                    DialogWindow.AddMessage(
                        Translate.Simple("Dialog.SpendPremiumTitle"),
                        string.Format(Translate.Simple("Dialog.NotEnoughResources"), (diff.FormatNumber() + " <symbols>P</>"), premiumExchange.Value.FormatNumber()),
                        uiAddMercenaries, true);
                }
            } else {
                // For a knowledge shortfall, accepting stores a retry in LastActionKnowledge and
                // opens the shop at the knowledge tab.
                DialogWindow.AddMessage(Translate.Simple("MercenaryRecruit.OutOfMoney.Title"), Translate.WithParams("MercenaryRecruit.OutOfMoney.Body", ifNotEnoughText),
                    () => {
                        DialogWindow.LastActionKnowledge = () => {
                            WindowManager.OpenWindow(WindowType.MERCENARY_RECRUIT, true);
                            OnClickRecruit();
                        };
                        WindowManager.OpenShopAtTrophiesAndKnowledge(true);
                    }, true);
                
            }
        }
	}
	
}
