/*
 * Fills one row of the influences list and wires its buttons to server events. When the row is an
 * enemy invader with no player ID yet, Initialize shows only a request view. Otherwise it shows
 * the player or guild view, builds the hero avatar, skill and talent icons, and sets the remove
 * and view actions. Update then refreshes the remaining-time text once per second, but only while
 * InvadersManager still holds data for this row. The public flags, IDs and nickStr must be set
 * before Initialize runs, because its branches and click handlers read them.
 */
using UnityEngine;
using CatlikeCoding.TextBox;
using System;

public class InfluenceEntryScript : MonoBehaviour
{
    #region Variables
    public bool enemyInvader;
    public bool isGuildInfluence;
    public string playerID;
    public string nickStr;
    public TextBoxWidthScript might, nick, guildName;
    public TextBox wisdomPoints, wisdomPointsPerHour;
    public TextBox leftInfo;
    public ButtonScript button1, button2;
    public GameObject heroAvatar, heroSkill, heroTalent;
    public GameObject normalView, requestView, playerView, guildView;
    public SpriteRenderer nickLabel, button1Icon;
    SkillIconScript skillIcon;
    SkillIconScript talentIcon;
    /// <summary>
    /// Nullable, but the normal view reads heroID.Value, so a null here throws
    /// InvalidOperationException in Initialize.
    /// </summary>
    public int? heroID;
    int wpValue;
    int income;

    // request invader
    public TextBoxWidthScript requestInfoLabel;
    public TextBox requestLabel;
    public ButtonScript requestButton;

    public int Income
    {
        get
        {
            return income;
        }
        set
        {
            income = value;
            // Setting Income re-renders the per-hour line immediately, so the value and the text
            // stay in step.
            wisdomPointsPerHour.SetTextWithRender("<clipY>(" + SpecialIcons.GetKnowledgeY(income) + "/" + Translate.Simple("Info.Hour") + ")");
        }
    }
    public int WPValue
    {
        get
        {
            return wpValue;
        }
        set
        {
            wpValue = value;
            // The shown cap depends on the row kind: guild rows show "/500" and player or invader
            // rows show "/2500" after the formatted value.
            wisdomPoints.SetText("<clipY>" + SpecialMath.FormatNumber(wpValue) + (isGuildInfluence ? "/500</>" : "/2500</>") + "<symbolsy>K</>");
            wisdomPoints.RenderText();
        }
    }
    #endregion

    public void Initialize()
    {
        // A missing playerID on an invader row means no invader has been found yet, so only the
        // request button is offered.
        if (enemyInvader && playerID == null)
        {
            // request enemy invader
            normalView.SetActive(false);
            requestView.SetActive(true);
            requestButton.OnClickMethod = () =>
            {
                // The lock is created with minimalTime 0 and handed to RequestEvent together with
                // the request.
                LockItem lockInst = GlobalLock.Create();
                lockInst.text = Translate.Simple("OneMoment");
                lockInst.minimalTime = 0;
                GS_Events.RequestEvent(GS_Events.InvaderRequest, lockInst);
            };
            requestInfoLabel.SetText(Translate.Simple("InfluenceWindow.RequestInfo"));
            requestLabel.SetTextWithRender(Translate.Simple("InfluenceWindow.Request"));
        }
        else
        {
            normalView.SetActive(true);
            requestView.SetActive(false);
            playerView.SetActive(!isGuildInfluence);
            guildView.SetActive(isGuildInfluence);
            // normal view
            button1.OnClickMethod = () =>
            {
                if (enemyInvader)
                {
                    DialogWindow.AddMessage(Translate.Simple("InfluenceWindow.RejectDialog.Title"), Translate.WithParams("InfluenceWindow.RejectDialog.Body", "<nickName>" + nickStr + "</nickName>"), () =>
                    {
                        LockItem lockInst = GlobalLock.Create();
                        lockInst.text = Translate.Simple("OneMoment");
                        lockInst.minimalTime = 0;
                        GS_Events.RequestEvent(GS_Events.InfluenceReject, lockInst);
                    });
                }
                else if (isGuildInfluence)
                {
                    DialogWindow.AddMessage(Translate.Simple("InfluenceWindow.RemoveGuildTitle"), Translate.Var("InfluenceWindow.RemoveGuildBody", nickStr), () =>
                    {
                        LockItem lockInst = GlobalLock.Create();
                        lockInst.text = Translate.Simple("OneMoment");
                        lockInst.minimalTime = 0;
                        GS_Events.RequestEvent(GS_Events.InfluenceGuildRemove, heroID, lockInst, true);
                    });
                }
                else
                {
                    DialogWindow.AddMessage(Translate.Simple("InfluenceWindow.RemoveTitle"), Translate.Var("InfluenceWindow.RemoveBody", nickStr), () =>
                    {
                        LockItem lockInst = GlobalLock.Create();
                        lockInst.text = Translate.Simple("OneMoment");
                        lockInst.minimalTime = 0;
                        GS_Events.RequestEvent(GS_Events.InfluenceRemove, playerID, lockInst, true);
                    });
                }
            };
            // Button two opens the guild window for guild rows. For player rows it switches to
            // viewing that player's village.
            button2.OnClickMethod = () =>
            {
                if (isGuildInfluence)
                {
                    WindowManager.OpenWindow(WindowType.GUILD, true);
                }
                else
                {
                    // Whether an attack may be started is stored before the gameplay type changes,
                    // so the view mode can read it.
                    ViewConditionalScript.isPlayerCanAttack = UnitManager.Instance.CheckIfCanStartAttack();
                    GS_Events.RequestEvent(GS_Events.ChangeGameplayType, global::GameplayType.View, playerID);
                    ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
                }
            };

            // The hero must exist in HeroManager.DictionaryOfHeroes, or the indexer throws
            // KeyNotFoundException.
            Hero hero = HeroManager.DictionaryOfHeroes[heroID.Value];

            var avatarMini = Resources.Load<GameObject>("GUI/Prefabs/AvatarMiniature");
            var obj = Instantiate(avatarMini) as GameObject;
            var script = obj.GetComponent<AvatarMiniatureScript>();

            script.SetScale(0.7f);
            script.SetMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y), "clipY");
            // Each instantiated icon is parented under its placeholder object and placed at that
            // object's origin.
            obj.transform.parent = heroAvatar.transform;
            obj.transform.localPosition = StaticDefinition.Vector3Zero;
            script.SetAvatar(hero.HeroType, hero.Rarity, hero.Stars);
            script.SetLevel(hero.Level);
            script.SetMaterialSkin(hero.SkinMetaData);
            script.Disable(Color.white);
            var skillIconPrefab = Resources.Load<GameObject>("GUI/Prefabs/SkillIcon");
            // Both icons are instances of the same SkillIcon prefab. One is configured as the
            // skill and the other as the talent.
            skillIcon = (Instantiate(skillIconPrefab) as GameObject).GetComponent<SkillIconScript>();
            talentIcon = (Instantiate(skillIconPrefab) as GameObject).GetComponent<SkillIconScript>();
            skillIcon.transform.parent = heroSkill.transform;
            talentIcon.transform.parent = heroTalent.transform;
            skillIcon.transform.localPosition = StaticDefinition.Vector3Zero;
            talentIcon.transform.localPosition = StaticDefinition.Vector3Zero;
            skillIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1);
            talentIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1);
            skillIcon.OnlyIcon();
            talentIcon.OnlyIcon();

            // Both icons get the clip-Y material, so they clip like the avatar, which uses the
            // same material.
            SpecialMath.SetChildAndParentMaterials(talentIcon.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
            SpecialMath.SetChildAndParentMaterials(skillIcon.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));

            // Levels are shown 1-based. A skill at Level 0 is passed as 1 with a maximum of 14.
            skillIcon.SetSkillLevel(hero.Skill.Level + 1, 14, "<clipY>", false);
            ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, hero.HeroType.ToString(), skillIcon.icon, WindowType.INFLUENCES);
            // The colliders are turned off so that the icons do not take touches.
            skillIcon.GetComponent<BoxCollider2D>().enabled = false;
            talentIcon.GetComponent<BoxCollider2D>().enabled = false;
            // The talent text is written by hand. For example, Talent.Level 2 renders as "3/7".
            talentIcon.skillLevel.SetText("<clipY>" + (hero.Talent.Level + 1) + "/" + 7);
            talentIcon.skillLevel.RenderText();
            talentIcon.SetRecommended(hero.Talent.IsRecommendedFor(hero.HeroType));
            ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, hero.Talent.Type.ToString(), talentIcon.icon, WindowType.INFLUENCES);

            RefreshLeftInfo();
        }

    }

    public void SetClickAllowed(bool clickAllowed)
    {
        button1.SetClickAllowed = clickAllowed;
        button2.SetClickAllowed = clickAllowed;
    }
    void Update()
    {
        // The lookup keys must match RefreshLeftInfo: guild rows use heroID, invader rows use
        // "Invader_" plus playerID, and player rows use playerID. Without this check,
        // RefreshLeftInfo would run for a row whose data is gone.
        if (!(isGuildInfluence && heroID.HasValue && InvadersManager.Instance.ContainsGuildInfluenceData(heroID.Value))
            && !(playerID != null && InvadersManager.Instance.ContainsInfluenceData(enemyInvader ? "Invader_" + playerID : playerID)))
        {
            return;
        }
        // The text is rebuilt once per new second rather than every frame.
        if (CoreScript.NewSecondStarted)
        {
            RefreshLeftInfo();
        }
    }

    void RefreshLeftInfo()
    {
        if (isGuildInfluence)
        {
            var req = InvadersManager.Instance.GetGuildInfluenceData(heroID.Value);
            // Adding 0.5 before the int cast rounds to the nearest second: 12.6 gives 13 and 12.4
            // gives 12.
            leftInfo.SetTextWithRender("<nearY>" + Translate.WithParamsMultiline("Influence.LegateLeftInfo", SpecialMath.Format((int)(req.time + 0.5))));
        }
        else
        {
            // Player rows also show req.defenses together with the rounded remaining time.
            var req = InvadersManager.Instance.GetInfluenceData(enemyInvader ? "Invader_" + playerID : playerID);
            leftInfo.SetTextWithRender("<nearY>" + Translate.WithParamsMultiline("Influence.LeftInfo", req.defenses, SpecialMath.Format((int)(req.time + 0.5))));
        }
    }
}
