/*
 * Builds and maintains one row of the mailbox list, showing either a server mail or a bonus event.
 * SetMail or SetEvent fills the title, date and body labels from translation keys chosen by the
 * mail type. SetMail also lays out any reward slots and a claim button under the text, and both
 * resize the row and its side panel to fit. The first call records the prefab's sizes so that
 * later calls recompute from them. Update runs whichever refresh routine the setter chose, and the
 * button handlers open related windows, grant rewards after a delayed claim and delete the mail.
 * The public query methods let the parent mailbox sort and compare rows, and they treat a null
 * mail as an event row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatlikeCoding.TextBox;

/// <summary>
/// One instance backs one row. Either mail is set (by SetMail) or eventData is set (by SetEvent),
/// and most methods branch on whether mail is null.
/// </summary>
public class MailMessageScript : MonoBehaviour {

	/// <summary>
	/// Horizontal gap added after the rendered title width when placing the date label beside it.
	/// </summary>
	private const float TIME_SPACING = 0.05f;
	/// <summary>
	/// Seconds, counted down with CoreScript.DynamicDelta, between refreshes of the relative mail
	/// date.
	/// </summary>
	private const float UPDATE_INTERVAL = 60f;

	public TextBox titleLabel,dateTimeLabel,secondaryLabel,messageLabel;
	public ButtonScript deleteButton, viewButton, attackButton;
	public SizeScript sizeScript;
	public AutoPanel autoPanel;
	
	/// <summary>
	/// Null for an event row. IsMailRead, GetMailCategory, GetMailDate and the equality checks use
	/// this to tell the two kinds apart.
	/// </summary>
	private MailManager.Mail mail;
	private BonusEventManager.EventData eventData;
	private MailboxWindow parentWindow;
	/// <summary>
	/// Starts at the full interval, so a mail's date is first refreshed by Update only after 60
	/// seconds. SetEvent lowers it to 1 for events.
	/// </summary>
	private float updateTimer = UPDATE_INTERVAL;
	[HideInInspector]
	public bool justCreated = true;
	/// <summary>
	/// Only the NOTIFICATION branch of SetMail sets this. Once it is true, the date label is hidden
	/// and RefreshTime and RefreshTimeEvt return early.
	/// </summary>
	private bool noDate = false;
	/// <summary>
	/// Prefab sizes captured on the first layout only. SetMail can run again on the same row every
	/// second for bottling notifications, and recomputing from these base values keeps the height
	/// from growing on each call.
	/// </summary>
	private float? initialSizeHeight, initialPanelSize, initialPanelOffset;
	/// <summary>
	/// Non-null only while a claimable, unclaimed reward is shown. OnClickClaim clears it, so a
	/// second click does nothing.
	/// </summary>
	private ButtonScript rewardClaimButton;
	/// <summary>
	/// Claim effect objects spawned under this row, kept so that OnWindowClose can destroy any that
	/// are still alive.
	/// </summary>
	private List<GameObject> fx = new List<GameObject>();
	/// <summary>
	/// Icon materials of meta bottles. UpdateCustomMaterials forwards them to the scroll manager.
	/// </summary>
	private List<Material> customMaterials = new List<Material>();
	/// <summary>
	/// Per-frame routine run by Update: UpdateForMail or UpdateForEvent. It is assigned only in
	/// SetMail or SetEvent, so one of them must run before the first Update.
	/// </summary>
	private SimpleDelegate updateFunction;
	/// <summary>
	/// isDeletable is reported by CanBeDeleted. isClaiming is true during the 2 second claim delay.
	/// autoDeleteAfterClaim makes the delayed claim finish by deleting the mail.
	/// </summary>
	private bool autoDeleteAfterClaim, isDeletable, isClaiming;
	/// <summary>
	/// Clickable collectable bottle slots, toggled together through SetSpecialClickAllowed.
	/// </summary>
	private List<ButtonScript> specialButtons = new List<ButtonScript>();

	/// <summary>
	/// Rebuilds the row for a mail. It wires the buttons, picks the title and body per type,
	/// renders them, adds rewards, then resizes the row. Mail parameters are read by position, so
	/// each case relies on the order in which that type stores its Params.
	/// </summary>
	public void SetMail(MailManager.Mail mail, MailboxWindow parentWindow) {
		deleteButton.OnClickMethod = OnClickDelete;
		attackButton.OnClickMethod = OnClickAttack;
		viewButton.OnClickMethod = OnClickView;

		this.mail = mail;
		this.parentWindow = parentWindow;
		
		string title = string.Empty, body = string.Empty;
		// Set on every call, which also switches a row back to mail refreshing if it was used for
		// an event.
		updateFunction = UpdateForMail;

		//Defaults
		isDeletable = true;

		switch (mail.Type) {
			case MailManager.MailType.NOTIFICATION:
				// Notification title and body keys are built from the notification type, such as
				// "Notification.BOTTLING.Title".
				title = Translate.Simple("Notification."+mail.NotificationType.Value+".Title",loadAllTranslations:false);
				body = Translate.Simple("Notification."+mail.NotificationType.Value+".Body",loadAllTranslations:false);
				switch (mail.NotificationType.Value) {
						case MailManager.NotificationType.BOTTLING:
						// Lists each finished crafting recipe in the body's {0} slot. The helper
						// flag puts ", " before every entry except the first. Two finished
						// recipes, the second with count 3, give "A, B x3", each part highlighted.
						string recipesDone = string.Empty;
						bool helper = false;
						foreach (GameData.CraftingRecipe recipe in GameData.CraftingArray) {
							if (recipe.TimeLeft <= 0) {
								ItemCraftingWindow.Recipe compare = ItemCraftingWindow.FindRecipe(recipe.RecipeUID);
								if (helper) {
									recipesDone += ", ";
								}
								helper = true;
								// A count suffix is added only when RecipeCNT is above 1, so a
								// single bottle shows just its name.
								recipesDone += GetHighlight(Translate.Simple("Bottle."+compare.CreateItem,loadAllTranslations:false)+(recipe.RecipeCNT > 1 ? " x"+recipe.RecipeCNT : string.Empty));
							}
						}
						body = body.Replace("{0}",recipesDone);
						break;
						case MailManager.NotificationType.UBER:
						body = body.Replace("{0}",GetHighlight(Translate.Simple("Uber."+GuildWindow.ActiveUber+".Title",loadAllTranslations:false)));
						break;
				}
				// Notifications have no date, attack or delete button. The view button takes the
				// delete button's place, and the row cannot be deleted.
				noDate = true;
				deleteButton.gameObject.SetActive(false);
				attackButton.gameObject.SetActive(false);
				viewButton.transform.localPosition = deleteButton.transform.localPosition;
				isDeletable = false;
				break;
			case MailManager.MailType.REPORT:
				// REPORT params: 0 = lost gold (primary), 1 = lost elixir (secondary), 2 = defeat
				// flag, 3 = percentage, and optionally 4 = a flag selecting the ".Ranking" line
				// variants.
				bool lost = mail.Params.ElementAt(2).ToBool();
				bool useFull = (mail.Params.Count()>4?mail.Params.ElementAt(4).ToBool():false);
				// The percentage is cast to int, so 73.8 shows as "(73%)".
				title = Translate.Simple("MailReport.Defense",loadAllTranslations:false)+": "+(lost ? Translate.Simple("MailReport.Defeat",loadAllTranslations:false) : Translate.Simple("MailReport.Successful",loadAllTranslations:false))+" ("+((int)mail.Params.ElementAt(3).ToFloat())+"%)";
				string mainLine = lost ? Translate.Simple("Mail.REPORT.Line1.Defeat"+(useFull?".Ranking":string.Empty),loadAllTranslations:false) : Translate.Simple("Mail.REPORT.Line1.Victory"+(useFull?".Ranking":string.Empty),loadAllTranslations:false);
				mainLine = mainLine.Replace("{0}",GetPlayerName(mail.SenderName, mail.SenderMight));
				
				string lostLine;
				int totalGold = mail.Params.ElementAt(0).ToInt(0);
				int totalElixir = mail.Params.ElementAt(1).ToInt(0);
				// Picks the loss line by which amounts are zero. Gold 0 with elixir 500 uses the
				// single-loss text with the secondary icon, and both non-zero uses the multi-loss
				// text with both icons.
				if(totalGold == 0 && totalElixir == 0) {
					lostLine = Translate.Simple("Mail.REPORT.Line2.NoLoses",loadAllTranslations:false);
				} else if(totalGold == 0) {
					lostLine = Translate.WithParams("Mail.REPORT.Line2.SingeLose",new object[] {SpecialIcons.GetSecondaryY(totalElixir)});
				} else if(totalElixir == 0) {
					lostLine = Translate.WithParams("Mail.REPORT.Line2.SingeLose",new object[] {SpecialIcons.GetPrimaryY(totalGold)});
				} else {
					lostLine = Translate.WithParams("Mail.REPORT.Line2.MultiLose",new object[] {SpecialIcons.GetPrimaryY(totalGold),SpecialIcons.GetSecondaryY(totalElixir)});
				}
				// The <clipY> tag restarts the clip style for the second line after the player
				// name markup of the first.
				body = mainLine + "\n<clipY>" + lostLine;
				break;
			case MailManager.MailType.UP_BUILDING:
				title = Translate.Simple("Mail.UP_BUILDING.Title",loadAllTranslations:false);
				int buildingID = mail.Params.ElementAt(0).ToInt(0);
				// The building is looked up by the ID in Params[0], and its config supplies the
				// name key. Params[1] is passed as the body's numeric parameter.
				Building.BUILDING_TYPE buildingType = Map.FindBuildingByID(buildingID).Type;
				BuildingConfig cfg = BuildingConfig.Load(buildingType);
				body = Translate.WithParams("Mail.UP_BUILDING.Body",new object[] {GetHighlight(Translate.Simple(cfg.name,loadAllTranslations:false)),mail.Params.ElementAt(1).ToInt(0)});
				// Upgrade mails drop the attack button and show an icon on the left. AddIcon also
				// narrows the message label to make room for it.
				DisableAttack();
				AddIcon(
					"GUI/Prefabs/MailWorkerIcon"
				).GetComponent<ButtonScript>().OnClickMethod = delegate {
					WindowManager.OpenWindow(WindowType.QUICKUPGRADE);
				};
				break;
			case MailManager.MailType.UP_SPELL:
				title = Translate.Simple("Mail.UP_SPELL.Title",loadAllTranslations:false);
				// Params[0] is parsed as the spell enum and Params[1] is passed as the body's
				// numeric parameter.
				MagicManager.MAGIC_TYPE magicType = mail.Params.ElementAt(0).ToEnum<MagicManager.MAGIC_TYPE>();
				body = Translate.WithParams("Mail.UP_SPELL.Body",new object[] {GetHighlight(Translate.Simple("Magic."+magicType,loadAllTranslations:false)),mail.Params.ElementAt(1).ToInt(0)});
				DisableAttack();
				AddIcon(
					"GUI/Prefabs/MailSpellIcon"
				).GetComponent<ButtonScript>().OnClickMethod = OnClickView;
				break;
			case MailManager.MailType.UP_UNIT:
				title = Translate.Simple("Mail.UP_UNIT.Title",loadAllTranslations:false);
				Unit.UnitType unitType = mail.Params.ElementAt(0).ToEnum<Unit.UnitType>();
				// Params[1] indexes the four-entry stat key list chosen for the unit type below,
				// so it is expected to be 0 to 3. Params[2] is passed as the body's numeric
				// parameter.
				int upgradeIndex = mail.Params.ElementAt(1).ToInt(0);
				string[] texts = null;
				switch (unitType) {
					case Unit.UnitType.VIKING:
						//Viking "Attack","Defense","Movement","AttackSpeed"
						texts = new string[] { "Unit.Upgrade.ATK", "Unit.Upgrade.DEF", "Unit.Upgrade.MOVE", "Unit.Upgrade.ATKSPD" };					
						break;
					case Unit.UnitType.SHIELDMAIDEN:
						texts = new string[] { "Unit.Upgrade.ATK", "Unit.Upgrade.DEF", "Unit.Upgrade.ATKSPD", "Unit.Upgrade.RANGE" };
						break;
					case Unit.UnitType.DRAGON:
						texts = new string[] { "Unit.Upgrade.ATK", "Unit.Upgrade.ATKSPD", "Unit.Upgrade.RANGE", "Unit.Upgrade.AOE" };					
						break;
					case Unit.UnitType.BERSERKER:
						//Berserker "Attack","Defense","SlowRes","Fury"
						texts = new string[] { "Unit.Upgrade.ATK", "Unit.Upgrade.DEF", "Unit.Upgrade.SLOWRES", "Unit.Upgrade.FURY" };					
						break;
					case Unit.UnitType.DESTROYER:
						texts = new string[] { "Unit.Upgrade.ATK", "Unit.Upgrade.DEF", "Unit.Upgrade.ATKSPD", "Unit.Upgrade.SIEGE" };					
						break;
					case Unit.UnitType.THIEF:
						//Thief "Movement","AttackSpeed","Thievery","SlowRes"
						texts = new string[] { "Unit.Upgrade.MOVE", "Unit.Upgrade.ATKSPD", "Unit.Upgrade.THIEVERY", "Unit.Upgrade.SLOWRES" };					
						break;
					case Unit.UnitType.VALKYRIE:
						texts = new string[] { "Unit.Upgrade.ATK", "Unit.Upgrade.DEF", "Unit.Upgrade.MOVE", "Unit.Upgrade.ATKSPD" };					
						break;
					case Unit.UnitType.WITCH:
						//Witch "Movement","HealValue","HealSpeed","HealRange"
						texts = new string[] { "Unit.Upgrade.MOVE", "Unit.Upgrade.HEAL", "Unit.Upgrade.HEALSPD", "Unit.Upgrade.HEALRA" };					
						break;
				}
				body = Translate.WithParams("Mail.UP_UNIT.Body",new object[] {GetHighlight(Translate.Simple(texts[upgradeIndex],loadAllTranslations:false)),GetHighlight(Translate.Simple("Unit."+unitType,loadAllTranslations:false)),mail.Params.ElementAt(2).ToInt(0)});
				DisableAttack();
				AddIcon(
					"GUI/Prefabs/MailTrainingIcon"
				).GetComponent<ButtonScript>().OnClickMethod = OnClickView;
				break;
			case MailManager.MailType.INV_REJECT:
				// The timeout variant is used only when a fourth parameter exists and is true. It
				// switches both the title and body keys to their ".Timeout." forms.
				bool timeout = mail.Params.Count() >= 4 && mail.Params.ElementAt(3).ToBool();
				title = Translate.Simple("Mail.INV_REJECT."+(timeout ? "Timeout." : string.Empty)+"Title",loadAllTranslations:false);
				int playerDifference = mail.Params.ElementAt(2).ToInt(0);
				// The bonus factor is scaled to a percent string, so 0.5 becomes "50%".
				string bonusExpBonusAmount = (InvadersManager.Instance.GetBonusExp(playerDifference) * 100f)+"%";
				body = Translate.WithParams("Mail.INV_REJECT."+(timeout ? "Timeout." : string.Empty)+"Body",new object[] {GetPlayerName(mail.SenderName, mail.SenderMight),mail.Params.ElementAt(1).ToInt(0).FormatNumber()+"<symbolsy>E</>",bonusExpBonusAmount,SpecialIcons.GetKnowledgeY(mail.Params.ElementAt(0).ToInt(0))});
				DisableAttack();
				break;
			case MailManager.MailType.GUILD_INF_EXPIRED:
				title = Translate.Simple("Mail.GUILD_INF_EXPIRED.Title",loadAllTranslations:false);
				
				int expBonusIndex = mail.Params.ElementAt(2).ToInt(0);
				string expBonusAmount = (InvadersManager.Instance.GetBonusExp(expBonusIndex) * 100f)+"%";
				body = Translate.WithParams("Mail.GUILD_INF_EXPIRED.Body",new object[] {mail.Params.ElementAt(1).ToInt(0).FormatNumber()+"<symbolsy>E</>", expBonusAmount, SpecialIcons.GetKnowledgeY(mail.Params.ElementAt(0).ToInt(0))});
				DisableAttack();
				break;
			case MailManager.MailType.INV_LOST:
				title = Translate.Simple("Mail.INV_LOST.Title",loadAllTranslations:false);

				// Falls back to index 0 when the mail carries fewer than three parameters.
				int expBonusIndex3 = 0;
				if (mail.Params.Count() > 2) {
					expBonusIndex3 = mail.Params.ElementAt(2).ToInt(0);
				}
				string expBonusAmount3 = (InvadersManager.Instance.GetBonusExp(expBonusIndex3) * 100f)+"%";

				// When the sender is also the other party, the revenge text is used. Otherwise the
				// conquest text names both players.
				if (mail.SenderID == mail.OtherID) {
					body = Translate.WithParams("Mail.INV_LOST.Revenge",new object[] {GetPlayerName(mail.SenderName, mail.SenderMight),mail.Params.ElementAt(1).ToInt(0).FormatNumber()+"<symbolsy>E</>",expBonusAmount3});
				} else {
					body = Translate.WithParams("Mail.INV_LOST.Conquest",new object[] {GetPlayerName(mail.OtherName, mail.OtherMight),GetPlayerName(mail.SenderName, mail.SenderMight),mail.Params.ElementAt(1).ToInt(0).FormatNumber()+"<symbolsy>E</>",expBonusAmount3});
				}				
				DisableAttack();
				break;
			case MailManager.MailType.INV_GET:
				title = Translate.Simple("Mail.INV_GET.Title",loadAllTranslations:false);
				HeroType heroType = mail.Params.ElementAt(0).ToEnum<HeroType>();
				int duration = mail.Params.ElementAt(1).ToInt(0);
				body = Translate.WithParams("Mail.INV_GET.Body",new object[] {GetPlayerName(mail.SenderName, mail.SenderMight),GetHighlight(Translate.Simple("Hero."+heroType,loadAllTranslations:false)),duration});
				break;
			case MailManager.MailType.INV_DELETE:
				// Timeout only when a first parameter exists and is true.
				bool timeout2 = mail.Params.Count() >= 1 && mail.Params.ElementAt(0).ToBool();
				title = Translate.Simple("Mail.INV_DELETE."+(timeout2 ? "Timeout." : string.Empty)+"Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.INV_DELETE."+(timeout2 ? "Timeout." : string.Empty)+"Body",new object[] {GetPlayerName(mail.SenderName, mail.SenderMight)});
				DisableAttack();
				break;
			case MailManager.MailType.INF_DEF:
				title = Translate.WithParams("Mail.INF_DEF.Title",new object[] {mail.Params.ElementAt(0).ToInt(0)});
				body = Translate.WithParams("Mail.INF_DEF.Body",new object[] {GetPlayerName(mail.SenderName, mail.SenderMight)});
				DisableAttack();
				break;
			//Guild
			case MailManager.MailType.GUILD_APP:
				bool isAccepted = mail.Params.ElementAt(0).ToBool();
				title = Translate.Simple("Mail.GUILD_APP.Title",loadAllTranslations:false);
				// An accepted application keeps the view button (to the guild window). A declined
				// one hides both attack and view.
				if (isAccepted) {
					body = Translate.WithParams("Mail.GUILD_APP.Accept",new object[] {GetHighlight(mail.GuildName),GetPlayerName(mail.SenderName, mail.SenderMight)});
					DisableAttack();
				} else {
					body = Translate.WithParams("Mail.GUILD_APP.Decline",new object[] {GetHighlight(mail.GuildName),GetPlayerName(mail.SenderName, mail.SenderMight)});
					DisableAll();
				}
				break;
			case MailManager.MailType.GUILD_KICK:
				title = Translate.Simple("Mail.GUILD_KICK.Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.GUILD_KICK.Body",new object[] {GetHighlight(mail.GuildName),GetPlayerName(mail.SenderName, mail.SenderMight)});
				DisableAll();
				break;
			case MailManager.MailType.GUILD_RANK:
				title = Translate.Simple("Mail.GUILD_RANK.Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.GUILD_RANK.Body",new object[] {GetHighlight(Translate.Simple("Guild.Rank."+mail.Params.ElementAt(0).ToString(),loadAllTranslations:false)),GetHighlight(Translate.Simple("Guild.Rank."+mail.Params.ElementAt(1).ToString(),loadAllTranslations:false)),GetPlayerName(mail.SenderName, mail.SenderMight)});
				DisableAttack();
				break;
			case MailManager.MailType.GUILD_RENAME:
				title = Translate.Simple("Mail.GUILD_RENAME.Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.GUILD_RENAME.Body",new object[] {GetHighlight(mail.Params.ElementAt(0).ToString()),GetHighlight(mail.Params.ElementAt(1).ToString()),GetPlayerName(mail.SenderName, mail.SenderMight)});
				DisableAttack();
				break;
			case MailManager.MailType.GUILD_MSG:
				title = Translate.Simple("Mail.GUILD_MSG.Title",loadAllTranslations:false);
				// The quoted member message is appended after the translated line. The highlight's
				// own trailing <clipY> is followed by the closing quote.
				body = Translate.WithParams("Mail.GUILD_MSG.Body",new object[] {GetPlayerName(mail.SenderName, mail.SenderMight)})+"\n\""+GetHighlight(mail.Params.ElementAt(0).ToString()+"</><clipY>\"");
				DisableAttack();
				break;
			case MailManager.MailType.GUILD_POINTS_RANK:
				title = Translate.Simple("Mail.GUILD_POINTS_RANK.Title",loadAllTranslations:false);
				int pointsIndex = mail.Params.ElementAt(0).ToInt(0);
				// Params[0] indexes the guild rank config directly. Its damage and hp values fill
				// the multiline body.
				GuildRanksConfig.GuildPointsRank pointsRank = GuildRanksConfig.config.guildRanks[pointsIndex];
				body = Translate.WithParamsMultiline("Mail.GUILD_POINTS_RANK.Body",new object[] {Translate.Simple("GuildRank"+pointsIndex,loadAllTranslations:false),pointsRank.dmg,pointsRank.hp});
				DisableAttack();
				break;
			case MailManager.MailType.GUILD_MIGHT:
				title = Translate.Simple("Mail.GUILD_MIGHT.Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.GUILD_MIGHT.Body",new object[] {SpecialIcons.GetMightY(mail.Params.ElementAt(0).ToInt(0)),SpecialIcons.GetMightY(mail.Params.ElementAt(1).ToInt(0)),GetPlayerName(mail.SenderName, mail.SenderMight)});
				DisableAttack();
				break;
			case MailManager.MailType.GUILD_RECR:
				// True selects the open recruitment text, false the application-only text.
				bool isOpen = mail.Params.ElementAt(0).ToBool();
				title = Translate.Simple("Mail.GUILD_RECR.Title",loadAllTranslations:false);
				if (isOpen) {
					body = Translate.WithParams("Mail.GUILD_RECR.Open",new object[] {GetPlayerName(mail.SenderName, mail.SenderMight)});
				} else {
					body = Translate.WithParams("Mail.GUILD_RECR.Appl",new object[] {GetPlayerName(mail.SenderName, mail.SenderMight)});
				}
				DisableAttack();
				break;
			case MailManager.MailType.GUILD_UPGR:
				title = Translate.Simple("Mail.GUILD_UPGR.Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.GUILD_UPGR.Body",new object[] {GetHighlight(Translate.Simple("GuildUpgrades."+mail.Params.ElementAt(0).ToString()+".Desc",loadAllTranslations:false)),GetHighlight(mail.Params.ElementAt(1).ToString())});
				DisableAttack();
				break;
			//Uber
			case MailManager.MailType.UBER_WHO_STARTED:
				title = Translate.Simple("Mail.UBER_WHO_STARTED.Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.UBER_WHO_STARTED.Body",new object[] {GetHighlight(Translate.Simple("Uber."+mail.Params.ElementAt(0).ToString()+".Title",loadAllTranslations:false)),GetPlayerName(mail.SenderName, mail.SenderMight)});
				DisableAll();
				break;
			case MailManager.MailType.UBER_WHO_AUTOSTARTED:
				title = Translate.Simple("Mail.UBER_WHO_AUTOSTARTED.Title",loadAllTranslations:false);
				// Params[1] equal to 1 selects the ".Activated" body, and any other value selects
				// ".Deactivated". Params[2] is formatted as a time string.
				body = Translate.WithParams("Mail.UBER_WHO_AUTOSTARTED.Body."+(mail.Params.ElementAt(1).ToInt(0) == 1 ? "Activated" : "Deactivated"),new object[] {GetHighlight(Translate.Simple("Uber."+mail.Params.ElementAt(0).ToString()+".Title",loadAllTranslations:false)),GetPlayerName(mail.SenderName, mail.SenderMight),AutoGuildWarDialogScript.GetTimeString(mail.Params.ElementAt(2).ToInt(0))});
				DisableAll();
				break;
			case MailManager.MailType.UBER_LOST:
				title = Translate.Simple("Mail.UBER_LOST.Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.UBER_LOST.Body",new object[] {GetHighlight(Translate.Simple("Uber."+mail.Params.ElementAt(2).ToString()+".Title",loadAllTranslations:false))});
				DisableAttack();
				break;
			case MailManager.MailType.UBER_WON:
				title = Translate.Simple("Mail.UBER_WON.Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.UBER_WON.Body",new object[] {GetHighlight(Translate.Simple("Uber."+mail.Params.ElementAt(2).ToString()+".Title",loadAllTranslations:false))});
				DisableAttack();
				break;
			case MailManager.MailType.MESSAGE:
				title = GetPlayerName(mail.SenderName, mail.SenderMight);
				// Player messages show the sender as the title and the raw text as the body, with
				// no translation.
				body = mail.Params.ElementAt(0).ToString();
				break;
			case MailManager.MailType.GENERIC:
				// GENERIC mails carry one dictionary whose "Title" and "Body" entries are
				// per-language text maps resolved by ExtractText. The body's emote codes are then
				// decoded.
				IDictionary<string,object> contents = (IDictionary<string,object>)mail.Params.ElementAt(0);
				title = ExtractText((IDictionary<string,object>)contents["Title"]);
				body = ChatWindow.DecodeEmotes(ExtractText((IDictionary<string,object>)contents["Body"]));
				DisableAll();
				break;
			case MailManager.MailType.ARENA_SEASON:
				int season = mail.Params.ElementAt(0).ToInt(0);
				// The stored season is shown one higher, so a param of 0 shows as season 1.
				title = Translate.WithParams("Mail.ARENA_SEASON.Title",new object[] {season+1});
				body = Translate.Simple("Mail.ARENA_SEASON.Body",loadAllTranslations:false);
				DisableAll();
				break;
			case MailManager.MailType.SUBSCRIPTION:
				title = Translate.WithParams("Mail.SUBSCRIPTION.Title",new object[] {mail.Params.ElementAt(0).ToString(),mail.Params.ElementAt(1).ToString()});
				body = Translate.Simple("Mail.SUBSCRIPTION.Body",loadAllTranslations:false);
				DisableAll();
				break;
			case MailManager.MailType.EVENT_PROGRESS_REWARD:
				// With at most two params the title shows the event name and a count pair. Longer
				// mails use the translated title with Params[2] and Params[3].
				if (mail.Params.Count() <= 2) {
					// The "symbols" style tag in the event name is replaced by "symbolsy",
					// matching the "Y" styles used across this row.
					title = Translate.Simple("Ranking.Event."+mail.Params.ElementAt(0).ToString(),loadAllTranslations:false).Replace("symbols","symbolsy")+" ("+mail.Params.ElementAt(1).ToInt(0).FormatNumber()+"/"+mail.Params.ElementAt(1).ToInt(0).FormatNumber()+")";
				} else {
					title = Translate.WithParams("Mail.EVENT_PROGRESS_REWARD.Title",new object[] {Translate.Simple("Ranking.Event."+mail.Params.ElementAt(0).ToString(),loadAllTranslations:false).Replace("symbols","symbolsy"),mail.Params.ElementAt(2).ToInt(0),mail.Params.ElementAt(3).ToInt(0)});
				}
				body = Translate.Simple("Mail.EVENT_PROGRESS_REWARD.Body",loadAllTranslations:false);
				DisableAttack();
				AddIcon(
					"GUI/Prefabs/MailEventIcon"
				).GetComponent<ButtonScript>().OnClickMethod = OnClickMailEventIcon;
				break;
			case MailManager.MailType.EVENT_END:
				title = Translate.WithParams("Mail.EVENT_END.Title",new object[] {Translate.Simple("Ranking.Event."+mail.Params.ElementAt(0).ToString(),loadAllTranslations:false).Replace("symbols","symbolsy")});
				body = Translate.Simple("Mail.EVENT_END.Body",loadAllTranslations:false);
				DisableAttack();
				break;
			case MailManager.MailType.MERC_EXPIRED:
				string mercTypeName = Translate.Simple("Hero."+mail.Params.ElementAt(0).ToString(),loadAllTranslations:false);
				// Builds a style tag from the colour param, so "Gold" gives "<goldY>" around the
				// hero name and "</goldY>" after it.
				string mercColor = mail.Params.ElementAt(1).ToString().ToLower()+"Y>";
				title = Translate.Simple("Mail.MERC_EXPIRED.Title",loadAllTranslations:false);
				body = Translate.WithParams("Mail.MERC_EXPIRED.Body",new object[] {"<"+mercColor+mercTypeName+"</"+mercColor});
				DisableAttack();
				break;
				default:
				break;
		}
		
		titleLabel.SetText("<silvery>"+title);
		titleLabel.RenderText();

		if (noDate) {
			dateTimeLabel.gameObject.SetActive(false);
		} else {
			// Renders the date first, then places its label just right of the rendered title: the
			// title's x, plus the width of its "clipy" renderer, plus TIME_SPACING.
			RefreshTime();
			Vector3 lPos = dateTimeLabel.transform.localPosition;
			lPos.x = titleLabel.transform.localPosition.x + titleLabel.FindTextBoxRenderer("clipy").bounds.size.x + TIME_SPACING;
			dateTimeLabel.transform.localPosition = lPos;
		}
		
		messageLabel.SetText("<clipY>"+body);
		messageLabel.RenderText();
		
		// Measured body height drives the whole layout below. Reward rows, the claim button and
		// the final row size are all offset from it.
		float totalHeight = messageLabel.FindTextBoxRenderer("clipy").bounds.size.y;

		// Rewards are claimable through a button. ReadOnlyRewards are display-only, but some slots
		// can be clicked. When both exist, Rewards is shown and acceptClick is still true.
		if (mail.Rewards != null || mail.ReadOnlyRewards != null) {
			IDictionary<string,object> tmpRewards = mail.Rewards ?? mail.ReadOnlyRewards;
			bool acceptClick = mail.ReadOnlyRewards != null;

			GameObject bottlePrefab = ResourceManager.Load("GUI/Prefabs/BottleSlot");
			GameObject symbolPrefab = ResourceManager.Load("GUI/Prefabs/AnySymbolSlot");
			Material maskMat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
			List<GameObject> rewardsToLayout = new List<GameObject>();
			TryCreateSymbolReward("Premium", rewardsToLayout, symbolPrefab, "<symbolsy>$</>", maskMat, tmpRewards);
			TryCreateSymbolReward("Primary", rewardsToLayout, symbolPrefab, "<symbolsy>P</>", maskMat, tmpRewards);
			TryCreateSymbolReward("Secondary", rewardsToLayout, symbolPrefab, "<symbolsy>S</>", maskMat, tmpRewards);
			// Only the trophy slot gets a click handler, and only for read-only rewards.
			TryCreateSymbolReward("Trophies", rewardsToLayout, symbolPrefab, "<symbolsy>C</>", maskMat, tmpRewards, acceptClick ? OnClickTrophy : (SimpleDelegate)null);
			TryCreateSymbolReward("Knowledge", rewardsToLayout, symbolPrefab, "<symbolsy>K</>", maskMat, tmpRewards);
			// Each bottle entry maps a bottle key to a count. A slot is made per entry and clipped
			// with the same mask material as the other slots.
			if (tmpRewards.ContainsKey("Bottles")) {
				IDictionary<string,object> tmpBottles = (IDictionary<string,object>)tmpRewards["Bottles"];
				foreach (KeyValuePair<string, object> kvp in tmpBottles) {

					Bottle b = BottleManager.ParseBottle(kvp.Key);
					int count = kvp.Value.ToInt(0);

					GameObject rewardGO = Instantiate(bottlePrefab) as GameObject;
					BottleButtonScript rewardScript = rewardGO.GetComponent<BottleButtonReferenceScript>().childScript;
					rewardScript.style = "<clipY>";
					rewardScript.bottleName.style = "clipy";
					rewardScript.Initialize();
					rewardScript.autoClip = AutoClip.Y;
					rewardGO.SetChildAndParentMaterials(maskMat);
					rewardScript.SetBottle(b,count);
					// For read-only rewards only collectable bottles stay clickable. Every other
					// slot loses its script and collider so it is purely visual.
					if (acceptClick) {
						if (BottleManager.FindBottleType(b) == BottleType.COLLECTABLE) {
							rewardScript.OnClickMethod = OnClickCollectable;
							specialButtons.Add(rewardScript);
						} else {
							rewardScript.DestroyScriptAndCollider();
						}
					} else {
						rewardScript.DestroyScriptAndCollider();
					}
					rewardsToLayout.Add(rewardGO);
					// Meta bottles' icon materials are remembered so that scroll clipping values
					// can be pushed to them later.
					if (BottleManager.IsMeta(b)) {
						customMaterials.Add(rewardScript.bottleIcon.sharedMaterial);
					}
				}
			}

			//Line management
			int totalRewards = rewardsToLayout.Count;
			// Reward rows start below the text by a fixed gap. Later rows step down 2.2 each.
			float colOffset, baseY = messageLabel.transform.localPosition.y - totalHeight - 0.96f - 0.4f;
			// Five slots per row. Seven rewards need two rows, of 5 and 2.
			int rowsNeeded = Mathf.CeilToInt((float)totalRewards/5f);
			for (int row=0;row<rowsNeeded;row++) {
				int rowStartIndex = row * 5;
				int rowEndIndex = Mathf.Min(rowStartIndex + 5,totalRewards);
				// Centres each row around x = 0. For a full row, colOffset = 2.5 * 2.2 + 1.1 =
				// 6.6, and x = -6.6 + (5 - col) * 2.2 places the five slots at 4.4, 2.2, 0, -2.2,
				// -4.4. So the first reward sits rightmost. A two-slot row gets 3.3 and slots at
				// 1.1 and -1.1.
				colOffset = ((float)(rowEndIndex - rowStartIndex) / 2f) * 2.2f + 1.1f;
				for (int col=rowStartIndex;col<rowEndIndex;col++) {
					GameObject thisReward = rewardsToLayout[col];
					thisReward.transform.parent = gameObject.transform;
					thisReward.transform.localPosition = new Vector3(-colOffset + ((float)(rowEndIndex - col) * 2.2f),baseY - 2.2f * row,-0.01f);
				}
			}
			// Read-only rewards add only the slot rows plus a small margin. Claimable rewards add
			// the rows, the claim button's height and a larger margin.
			if (acceptClick) {
				totalHeight += 2.2f * rowsNeeded + 0.2f;
			} else {
				GameObject claimButton = Instantiate(ResourceManager.Load("GUI/Prefabs/MailClaimButton")) as GameObject;
				claimButton.SetChildAndParentMaterials(maskMat);
				SizeScript ss = claimButton.GetComponent<SizeScript>();
				claimButton.transform.parent = gameObject.transform;
				// The claim button is placed under the last reward row and shifted up by half its
				// height.
				claimButton.transform.localPosition = new Vector3(0f,baseY - 2.2f * rowsNeeded + 0.5f * (float)ss.Height,-0.01f);
				// Already claimed mail shows a desaturated "claimed" button with its script and
				// collider removed, so it cannot be clicked again.
				if (mail.IsClaimed) {
					claimButton.transform.GetChild(0).GetComponent<TextBoxWidthScript>().SetText("<clipY>"+Translate.Simple("Mail.ClaimedButton",loadAllTranslations:false));
					Material desatClipY = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
					claimButton.SetChildAndParentMaterials(desatClipY);
					claimButton.GetComponent<ButtonScript>().DestroyScriptAndCollider();
				} else {
					claimButton.transform.GetChild(0).GetComponent<TextBoxWidthScript>().SetText("<clipY>"+Translate.Simple("Mail.ClaimButton",loadAllTranslations:false));
					rewardClaimButton = claimButton.GetComponent<ButtonScript>();
					rewardClaimButton.OnClickMethod = OnClickClaim;
				}
				totalHeight += 2.2f * rowsNeeded + (float)ss.Height + 0.4f;
			}
		}

		// Captures the prefab's sizes on the first call only. See the nullable fields above.
		if (!initialSizeHeight.HasValue) {
			initialSizeHeight = sizeScript.Height;
			initialPanelSize = autoPanel.panelSize.y;
			initialPanelOffset = autoPanel.panelOffset.y;
		}
		// The row keeps its original height when the body measures 0.96. A body of 2.0 makes it
		// 1.04 taller. The visual offset then hangs the row downward from its anchor.
		sizeScript.Height = initialSizeHeight.Value -0.96f + totalHeight;
		sizeScript.VisualOffset.y = -sizeScript.Height / 2f;

		//Left hand panel adjust
		autoPanel.panelSize.y = initialPanelSize.Value -0.96f + totalHeight;
		// The panel grows by the same amount and its centre moves down by half of it. With a total
		// of 2.0 the offset drops by 0.52, so a panel centred on this offset keeps its upper edge.
		autoPanel.panelOffset.y = initialPanelOffset.Value + ((0.96f - totalHeight) / 2f);

		//Force panel update
		autoPanel.RefreshAll();
	}

	/// <summary>
	/// Narrows and shifts the message label to leave space on the left, then adds the icon prefab
	/// there at a fixed position and 1.2 scale. The caller wires the returned object's button.
	/// </summary>
	private GameObject AddIcon(string path) {
		//Update main body size
		messageLabel.width = 9.6f;
		Vector3 newLabelPos = messageLabel.transform.localPosition;
		newLabelPos.x = -3.85f;
		messageLabel.transform.localPosition = newLabelPos;
		
		//Instatiate icon prefab
		GameObject g = Instantiate(Resources.Load<GameObject>(path)) as GameObject;
		g.transform.parent = transform;
		g.transform.localScale = new Vector3(1.2f,1.2f,1f);
		g.transform.localPosition = new Vector3(-4.8f,-1.85f,-0.02f);
		return g;
	}

	/// <summary>
	/// Selects the main building by its saved tile, scrolls the camera to its position and opens
	/// the hero list.
	/// </summary>
	private void OnClickCollectable() {
		Building b = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.MAIN_BUILDING);
		Map.SelectBuilding((int)b.SavedPosition.x,(int)b.SavedPosition.y);
		Vector2 pos = b.Position;
		DraggableCamera.ScrollCameraToTile((int)pos.x,(int)pos.y,false);
		WindowManager.OpenWindow(WindowType.HERO_LIST);
	}

	/// <summary>
	/// Same navigation as for collectables, but to the hero shop and the window for heroes bought
	/// with runes.
	/// </summary>
	private void OnClickTrophy() {
		Building b = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.HERO_SHOP);
		Map.SelectBuilding((int)b.SavedPosition.x,(int)b.SavedPosition.y);
		Vector2 pos = b.Position;
		DraggableCamera.ScrollCameraToTile((int)pos.x,(int)pos.y,false);
		WindowManager.OpenWindow(WindowType.HERO_FOR_RUNES);
	}

	/// <summary>
	/// Only the first cyclic event whose name matches decides. The ranking window opens only if
	/// that event has not really ended, and nothing happens when no event matches.
	/// </summary>
	private void OnClickMailEventIcon() {
		RankingWindow.MiscType eventType = mail.Params.ElementAt(0).ToEnum<RankingWindow.MiscType>();
		bool eventExists = false;
		foreach (CyclicEventManager.CyclicData data in CyclicEventManager.AllCyclicData) {
			if (data.Name == eventType) {
				if (!data.IsRealEnded()) {
					eventExists = true;
				}
				break;
			}
		}
		if (eventExists) {
			RankingWindow.Open(eventType,true,true);
		}
	}

	/// <summary>
	/// Sets the row up for a bonus event instead of a mail. There are no rewards or button wiring,
	/// but the same measure-and-resize step is used as in SetMail.
	/// </summary>
	public void SetEvent(BonusEventManager.EventData eventData, MailboxWindow parentWindow) {
		this.eventData = eventData;
		this.parentWindow = parentWindow;
		this.updateFunction = UpdateForEvent;
		
		string title = string.Empty, body = string.Empty;
		// Event countdowns change by the second, so the first refresh comes after 1 second rather
		// than UPDATE_INTERVAL.
		updateTimer = 1f;
		
		if (string.IsNullOrEmpty(eventData.TranslatedTitle)) {
			title = Translate.Simple("BonusEvent.DefaultTitle",loadAllTranslations:false);
		} else {
			title = eventData.TranslatedTitle;
		}
		// Without a translated body, each bonus's formatted line becomes one body line, so three
		// bonuses give three newline-separated lines.
		if (string.IsNullOrEmpty(eventData.TranslatedBody)) {
			bool helper = false;
			for (int i=0;i<eventData.Bonuses.Length;i++) {
				if (helper) {
					body += "\n";
				}
				body += eventData.Bonuses[i].GetFormattedLine();
				helper = true;
			}
		} else {
			body = eventData.TranslatedBody;
		}
		body = ChatWindow.DecodeEmotes(body);
		titleLabel.SetText("<silvery>"+title);
		titleLabel.RenderText();

		// Must run after eventData is assigned, because it reads its timers.
		RefreshTimeEvt();
		
		messageLabel.SetText("<clipY>"+body);
		messageLabel.RenderText();
		
		float totalHeight = messageLabel.FindTextBoxRenderer("clipy").bounds.size.y;

		if (!initialSizeHeight.HasValue) {
			initialSizeHeight = sizeScript.Height;
			initialPanelSize = autoPanel.panelSize.y;
			initialPanelOffset = autoPanel.panelOffset.y;
		}
		sizeScript.Height = initialSizeHeight.Value -0.96f + totalHeight;
		sizeScript.VisualOffset.y = -sizeScript.Height / 2f;

		//Left hand panel adjust
		autoPanel.panelSize.y = initialPanelSize.Value -0.96f + totalHeight;
		autoPanel.panelOffset.y = initialPanelOffset.Value + ((0.96f - totalHeight) / 2f);

		//Force panel update
		autoPanel.RefreshAll();
	}

	#region OnClick
	/// <summary>
	/// Starts a claim. The handler is cleared at once and the delete button is disabled and
	/// desaturated, then an effect plays. After 2 seconds the rewards are granted, and the mail is
	/// either deleted or the buttons are restored. Returns at once if no claimable button is shown.
	/// </summary>
	private void OnClickClaim() {
		if (rewardClaimButton != null) {
			isClaiming = true;
			rewardClaimButton.OnClickMethod = null;
			// Keeps the button object separately because rewardClaimButton is set to null at the
			// end of this method.
			GameObject tmpGO = rewardClaimButton.gameObject;
			deleteButton.enabled = false;
			Material desat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
			deleteButton.gameObject.SetChildAndParentMaterials(desat);
			DelayDelegate.Add(2f,delegate() {
				// The delayed step does nothing if the button object has been destroyed by then.
				if (tmpGO != null) {
					isClaiming = false;
					tmpGO.transform.GetChild(0).GetComponent<TextBoxWidthScript>().SetText("<clipY>"+Translate.Simple("Mail.ClaimedButton",loadAllTranslations:false));
					GetRewards();
					// Set when delete was pressed during or before the claim, so that deletion
					// follows the grant.
					if (autoDeleteAfterClaim) {
						OnClickDelete();
					} else {
						deleteButton.enabled = true;
						deleteButton.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
						tmpGO.SetChildAndParentMaterials(desat);
					}
				}
			});
			GameObject g = Instantiate(ResourceManager.GetResource("FxPrefabs/MailRewardFX")) as GameObject;
			g.transform.parent = rewardClaimButton.gameObject.transform;
			g.transform.localPosition = new Vector3(0f,0f,-0.01f);
			fx.Add(g);
			// The effect removes itself after 8 seconds. OnWindowClose removes it earlier if the
			// window closes.
			Destroy(g,8f);
			// Removing the script and collider stops further clicks during the 2 second delay.
			rewardClaimButton.DestroyScriptAndCollider();
			rewardClaimButton = null;
		}
	}
	#endregion

	/// <summary>
	/// Lets the scroll manager apply its clipping shader values to the meta bottle materials
	/// gathered during layout.
	/// </summary>
	public void UpdateCustomMaterials(ScrollingManagerY scroll) {
		foreach (Material mat in customMaterials) {
			scroll.UpdateShaderProperties(mat);
		}
	}

	public void SetSpecialClickAllowed(bool value) {
		foreach (ButtonScript script in specialButtons) {
			script.SetClickAllowed = value;
		}
	}

	/// <summary>
	/// Destroys claim effects still alive under this row. Entries already destroyed after 8 seconds
	/// read as null and are skipped.
	/// </summary>
	public void OnWindowClose() {
		for	(int i=0; i<fx.Count; i++) {
			if (fx[i] != null) {
				Destroy(fx[i]);
			}
		}
		fx.Clear();
	}

	/// <summary>
	/// Marks the mail claimed, then adds each positive currency to the game data and logs them
	/// together if any were granted. Each bottle is added and logged one by one, and a MailConsume
	/// event is sent last. It is reached only through the claim button, which exists only when
	/// ReadOnlyRewards is null, so mail.Rewards is used.
	/// </summary>
	private void GetRewards() {
		int? gold = null, elixir = null, premium = null, trophies = null, experience = null; 
		bool helper = false;
		
		mail.MarkAsClaimed();

		if (RewardExists("Premium")) {
			premium = mail.Rewards["Premium"].ToInt(0);
			GameData.AddPremium(premium.Value);
			helper = true;
		}

		if (RewardExists("Primary")) {
			gold = mail.Rewards["Primary"].ToInt(0);
			GameData.AddPrimary(gold.Value);
			helper = true;
		}
		
		if (RewardExists("Secondary")) {
			elixir = mail.Rewards["Secondary"].ToInt(0);
			GameData.AddSecondary(elixir.Value);
			helper = true;
		}
		
		if (RewardExists("Trophies")) {
			trophies = mail.Rewards["Trophies"].ToInt(0);
			GameData.AddTrophies(trophies.Value);
			helper = true;
		}
		
		if (RewardExists("Knowledge")) {
			experience = mail.Rewards["Knowledge"].ToInt(0);
			GameData.AddToExperiencePool(experience.Value);
			helper = true;
		}

		// Logged once with all currency amounts. Those not granted stay null.
		if (helper) {
			AnalyticsManager.LogMailReceiveItem(gold,elixir,premium,trophies,experience);
		}

		if (mail.Rewards.ContainsKey("Bottles")) {
			IDictionary<string,object> tmpBottles = (IDictionary<string,object>)mail.Rewards["Bottles"];
			foreach (KeyValuePair<string, object> kvp in tmpBottles) {
				Bottle b = BottleManager.ParseBottle(kvp.Key);
				int count = kvp.Value.ToInt(0);
				
				BottleManager.GameSparks.Add(b,count);

				AnalyticsManager.LogMailReceiveItem(b,count);
			}
		}

		GS_Events.RequestEvent(GS_Events.MailConsume,new object[] {mail});
	}
	
	/// <summary>
	/// True only for a present key with a positive value, so a reward of 0 or a negative amount is
	/// skipped.
	/// </summary>
	private bool RewardExists(string key) {
		return (mail.Rewards.ContainsKey(key) && mail.Rewards[key].ToInt(0) > 0);
	}

	/// <summary>
	/// Adds one symbol slot when the key exists with a positive amount. The amount is formatted
	/// before the given symbol, and the inner button becomes clickable only when a delegate is
	/// passed.
	/// </summary>
	private void TryCreateSymbolReward(string key, List<GameObject> outputList, GameObject srcPrefab, string symbol, Material clipyMat, IDictionary<string,object> tmpRewards, SimpleDelegate onClickDelegate = null) {
		if (tmpRewards.ContainsKey(key)) {
			int amount = tmpRewards[key].ToInt(0);
			if (amount > 0) {
				GameObject rewardGO = Instantiate(srcPrefab) as GameObject;
				AnySymbolSlotScript rewardScript = rewardGO.GetComponent<AnySymbolSlotScript>();
				rewardScript.valueTB.SetText("<clipY>"+amount.FormatNumber());
				rewardScript.symbolTB.SetText(symbol);
				if (onClickDelegate != null) {
					rewardScript.innerButton.OnClickMethod = onClickDelegate;
					rewardScript.innerButton.SetColliderEnable(true);
				}
				rewardGO.SetChildAndParentMaterials(clipyMat);
				outputList.Add(rewardGO);
			}
		}
	}

	/// <summary>
	/// Picks the text for the selected language, trying its upper-case code, then its lower-case
	/// code, then "EN". With code "de" it checks "DE", then "de", then "EN", and it returns an
	/// empty string when none exists.
	/// </summary>
	public static string ExtractText(IDictionary<string,object> texts) {
		if (texts.ContainsKey(GlobalController.SelectedLangCode.ToUpper())) {
			return texts[GlobalController.SelectedLangCode.ToUpper()].ToString();
		} else if (texts.ContainsKey(GlobalController.SelectedLangCode.ToLower())) {
			return texts[GlobalController.SelectedLangCode.ToLower()].ToString();
		} else if (texts.ContainsKey("EN")) {
			return texts["EN"].ToString();
		}
		return string.Empty;
	}

	#region utils
	/// <summary>
	/// Wraps text in the highlight style and reopens &lt;clipY&gt;, so any text after it keeps the
	/// row's clip style.
	/// </summary>
	private string GetHighlight(string input) {
		return "<brownClipY>"+input+"</><clipY>";
	}
	/// <summary>
	/// Styles the name, returns to &lt;clipY&gt;, then appends a fixed character and the might
	/// value in brackets.
	/// </summary>
	private string GetPlayerName(string input,int might) {
		return "<nickNameY>"+input+"</><clipY>"+"\uEA60"+"("+SpecialIcons.GetMightY(might)+")";
	}

	/// <summary>
	/// Hides attack and moves the view button into attack's slot, so there is no gap.
	/// </summary>
	private void DisableAttack() {
		attackButton.gameObject.SetActive(false);
		viewButton.transform.localPosition = attackButton.transform.localPosition;
	}
	/// <summary>
	/// Hides both attack and view. The delete button is unaffected.
	/// </summary>
	private void DisableAll() {
		attackButton.gameObject.SetActive(false);
		viewButton.gameObject.SetActive(false);
	}
	#endregion

	public void RefreshTime() {
		if (noDate) {
			return;
		}
		// Shows the mail time as a relative difference string in the gray style.
		dateTimeLabel.SetText("<grayy>"+SpecialMath.JavascriptTimeToDiffString(mail.Date,true));
		dateTimeLabel.RenderText();
	}

	public void RefreshTimeEvt() {
		if (noDate) {
			return;
		}
		// Before activation, both the total duration and the time until activation are shown. Once
		// the event is active, only the time until deactivation is shown and the second label is
		// cleared.
		if (eventData.TimeBeforeActivation > 0d) {
			dateTimeLabel.SetText("<grayy>"+Translate.WithParamsMultiline("BonusEvent.EstimatedDuration",new object[] {((int)eventData.TotalDuration).FormatNoZeros()}));
			dateTimeLabel.RenderText();
			secondaryLabel.SetText("<grayy>"+Translate.WithParamsMultiline("BonusEvent.TimeBeforeActivation",new object[] {((int)eventData.TimeBeforeActivation).FormatNoZeros()}));
			secondaryLabel.RenderText();
		} else {
			dateTimeLabel.SetText("<grayy>"+Translate.WithParamsMultiline("BonusEvent.TimeBeforeDeactivation",new object[] {((int)eventData.TimeBeforeDeactivation).FormatNoZeros()}));
			dateTimeLabel.RenderText();
			secondaryLabel.SetText(string.Empty);
			secondaryLabel.RenderText();
		}
	}
	
	/// <summary>
	/// Refreshes the date every UPDATE_INTERVAL seconds. It also rebuilds the whole row every new
	/// second for a bottling notification while crafting entries exist, so the list of finished
	/// recipes stays current.
	/// </summary>
	private void UpdateForMail() {
		updateTimer -= CoreScript.DynamicDelta;
		if (updateTimer <= 0f) {
			updateTimer = UPDATE_INTERVAL;
			RefreshTime();
		}
		//Refresh crafting ones every second
		if (CoreScript.NewSecondStarted) {
			if (mail.Type == MailManager.MailType.NOTIFICATION) {
				if (mail.NotificationType == MailManager.NotificationType.BOTTLING) {
					// The rebuild is skipped while the row is being eased.
					if (!EasingManager.IsObjectEased(gameObject)) {
						//Not being eased
						if (GameData.CraftingArray.Count > 0) {
							SetMail(mail,parentWindow);
						}
					}
				}
			}
		}
	}
	private void UpdateForEvent() {
		updateTimer -= CoreScript.DynamicDelta;
		if (updateTimer <= 0f) {
			updateTimer = 1f;
			RefreshTimeEvt();
		}
	}
	/// <summary>
	/// updateFunction is assigned only by SetMail or SetEvent.
	/// </summary>
	private void Update () {
		updateFunction();
	}
	
	#region Mailbox usages
	public bool IsMailRead() {
		if (mail == null) {
			//Is event
			return eventData.IsRead();
		}
		return mail.IsRead;
	}
	
	public MailManager.MailCategory GetMailCategory() {
		if (mail == null) {
			//Is event
			return MailManager.MailCategory.EVENTS;
		}
		return mail.MailCategory;
	}
	
	//Events are set to the bottom of each category
	public long GetMailDate() {
		// An event returns long.MaxValue minus its local ID. LocalID 3 gives MaxValue - 3, so
		// every event sorts beyond every mail date, and a higher ID gives a smaller value.
		return mail == null ? (long.MaxValue - eventData.LocalID) : mail.Date;
	}
	
	#pragma warning disable RECS0091
	/// <summary>
	/// Always false for an event row, even if otherMail matches nothing.
	/// </summary>
	public bool IsMailEqual(MailManager.Mail otherMail) {
		if (mail == null) {
			//Is event
			return false;
		}
		return otherMail.Equals(mail);
	}
	
	/// <summary>
	/// Compares event IDs for event rows. A mail row never matches an event.
	/// </summary>
	public bool IsEventEqual(BonusEventManager.EventData otherEvent) {
		if (mail == null) {
			//Is event
			return eventData.EventID == otherEvent.EventID;
		}
		return false;
	}
	#pragma warning restore RECS0091
	
	/// <summary>
	/// An event expires when its time before deactivation reaches zero. A mail expires once
	/// MailManager no longer holds it.
	/// </summary>
	public bool IsMailExpired() {
		if (mail == null) {
			//Is event
			return eventData.TimeBeforeDeactivation <= 0d;
		}
		return !MailManager.ContainsMail(mail);
	}
	
	public bool CanBeDeleted() {
		return isDeletable;
	}
	#endregion
	
	#region OnClick
	/// <summary>
	/// Opens the window related to the mail type. Types with no case here do nothing.
	/// </summary>
	private void OnClickView() {
		switch (mail.Type) {
			case MailManager.MailType.NOTIFICATION:
				switch (mail.NotificationType.Value) {
					case MailManager.NotificationType.APPLICATIONS:
						WindowManager.OpenWindow(WindowType.GUILD_APP);
						break;
					case MailManager.NotificationType.QUEST:
						WindowManager.OpenWindow(WindowType.QUEST_STATUS);
						break;
					case MailManager.NotificationType.BOTTLING:
						WindowManager.OpenWindow(WindowType.ITEM_CRAFTING);
						break;
					case MailManager.NotificationType.UBER:
						UberModeButtonScript.ExecuteClick();
						break;
				}
				break;
			case MailManager.MailType.INV_LOST:
			case MailManager.MailType.INV_REJECT:
			case MailManager.MailType.GUILD_INF_EXPIRED:
			case MailManager.MailType.INV_GET:
			case MailManager.MailType.INV_DELETE:
				WindowManager.OpenWindow(WindowType.INFLUENCES);
				break;
			case MailManager.MailType.REPORT:
			case MailManager.MailType.MESSAGE:
				// Sets the mailbox as the window to open on start, records whether an attack can
				// start, then asks for the gameplay type to change to viewing the sender, and
				// shows the server sync shield.
				Main.openOnStart = WindowType.MAILBOX;
				ViewConditionalScript.isPlayerCanAttack = UnitManager.Instance.CheckIfCanStartAttack();
				GS_Events.RequestEvent(GS_Events.ChangeGameplayType,new object[] {GameplayType.View,mail.SenderID});
				ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
				break;
			case MailManager.MailType.UP_BUILDING:
				// Selects the upgraded building found by the ID in Params[0], scrolls to its saved
				// tile and opens its info window.
				Building b = Map.FindBuildingByID(mail.Params.ElementAt(0).ToInt(0));
				Map.SelectBuilding((int)b.SavedPosition.x,(int)b.SavedPosition.y);
				DraggableCamera.ScrollCameraToTile((int)b.SavedPosition.x,(int)b.SavedPosition.y,true);
				WindowManager.OpenWindow(WindowType.INFO);
				break;
			case MailManager.MailType.UP_SPELL:
				Building b2 = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.MAGIC_SHOP);
				Map.SelectBuilding((int)b2.SavedPosition.x,(int)b2.SavedPosition.y);
				DraggableCamera.ScrollCameraToTile((int)b2.SavedPosition.x,(int)b2.SavedPosition.y,true);
				// The magic details window is given the spell from Params[0] before it is opened.
				ElementManager.Get<MagicDetailsWindow>("WindowType."+WindowType.MAGIC_DETAILS).SetMagic(mail.Params.ElementAt(0).ToEnum<MagicManager.MAGIC_TYPE>(),true);
				WindowManager.OpenWindow(WindowType.MAGIC_DETAILS);
				break;
			case MailManager.MailType.UP_UNIT:
				Building b3 = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP);
				Map.SelectBuilding((int)b3.SavedPosition.x,(int)b3.SavedPosition.y);
				DraggableCamera.ScrollCameraToTile((int)b3.SavedPosition.x,(int)b3.SavedPosition.y,true);
				ElementManager.Get<TrainingDetailsWindow>("WindowType."+WindowType.TRAINING_DETAILS).ActiveUnit = mail.Params.ElementAt(0).ToEnum<Unit.UnitType>();
				WindowManager.OpenWindow(WindowType.TRAINING_DETAILS);
				break;
			case MailManager.MailType.GUILD_APP:
			case MailManager.MailType.GUILD_RANK:
			case MailManager.MailType.GUILD_RENAME:
			case MailManager.MailType.GUILD_MSG:
			case MailManager.MailType.GUILD_MIGHT:
			case MailManager.MailType.GUILD_RECR:
			case MailManager.MailType.GUILD_POINTS_RANK:
				WindowManager.OpenWindow(WindowType.GUILD);
				break;
			case MailManager.MailType.GUILD_UPGR:
				GuildTopPanelScript gtps = ElementManager.Get<GuildTopPanelScript>("GuildTopPanel");
				// The guild top panel is started and its upgrades button selected before the
				// upgrades window opens.
				gtps.Start();
				gtps.SelectButton(gtps.upgrades);
				WindowManager.OpenWindow(WindowType.GUILD_UPGRADES);
				break;
			case MailManager.MailType.UBER_LOST:
			case MailManager.MailType.UBER_WON:
				int uberIndex = 0;
				// The summary index is read from Params[3] only when it exists. Otherwise 0 is
				// used.
				if (mail.Params.Count() > 3) {
					uberIndex = mail.Params.ElementAt(3).TryToInt(0);
				}
				ElementManager.Get<UberModeSummaryWindow>("WindowType."+WindowType.UBER_MODE_SUMMARY_WINDOW).ShowCustom(
					mail.Params.ElementAt(0).ToFloat(),
					uberIndex,
					(IDictionary<string,object>)mail.Params.ElementAt(1),
					Translate.Simple("Uber."+mail.Params.ElementAt(2).ToString()+".Title",loadAllTranslations:false)+": "+SpecialMath.JavascriptTimeToLocalString(mail.Date,true)
				);
				WindowManager.OpenWindow(WindowType.UBER_MODE_SUMMARY_WINDOW);
				break;
			case MailManager.MailType.EVENT_PROGRESS_REWARD:
			case MailManager.MailType.EVENT_END:
				RankingWindow.MiscType eventType = mail.Params.ElementAt(0).ToString().ToEnum<RankingWindow.MiscType>();
				// Uses the matching event, or the first known event when none matches. Nothing
				// opens when no events exist.
				CyclicEventManager.CyclicData data = CyclicEventManager.FindEvent(eventType);
				if (data == null) {
					data = CyclicEventManager.AllCyclicData.FirstOrDefault();
				}
				if (data != null) {
					RankingWindow.Open(data.Name,true,false);
				}
				break;
			case MailManager.MailType.MERC_EXPIRED:
				// Opens the mercenary details while a mercenary still has time left, and the
				// recruit window otherwise.
				if (MercenaryManager.TimeLeft > 0d) {
					WindowManager.OpenWindow(WindowType.MERCENARY_DETAILS);
				} else {
					WindowManager.OpenWindow(WindowType.MERCENARY_RECRUIT);
				}
				break;
		}
	}
	/// <summary>
	/// The parent window handles the attack on the sender.
	/// </summary>
	private void OnClickAttack() {
		parentWindow.ClickAttack(mail.SenderID);
	}
	/// <summary>
	/// Marks the row undeletable first. During a claim, deletion is deferred to the claim callback.
	/// Mail with no claimable rewards, or already claimed, is removed at once. Otherwise the
	/// rewards are claimed first and the mail is deleted 2 seconds later.
	/// </summary>
	public void OnClickDelete() {
		isDeletable = false;
		if (isClaiming) {
			autoDeleteAfterClaim = true;
		} else if (mail.Rewards == null || mail.IsClaimed) {
			MailManager.RemoveMail(mail);
		} else {
			autoDeleteAfterClaim = true;
			OnClickClaim();
		}
	}
	#endregion
}
