using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MailManager
{
	public class Mail
	{
		public MailManager.MailType Type
		{
			get;
			private set;
		}

		public MailManager.MailCategory MailCategory
		{
			get;
			private set;
		}

		public long Date
		{
			get;
			private set;
		}

		public string SenderID
		{
			get;
			private set;
		}

		public string SenderName
		{
			get;
			private set;
		}

		public long SenderShield
		{
			get;
			private set;
		}

		public int SenderMight
		{
			get;
			private set;
		}

		public string OtherID
		{
			get;
			private set;
		}

		public string OtherName
		{
			get;
			private set;
		}

		public long OtherShield
		{
			get;
			private set;
		}

		public int OtherMight
		{
			get;
			private set;
		}

		public string GuildID
		{
			get;
			private set;
		}

		public string GuildName
		{
			get;
			private set;
		}

		public IEnumerable<object> Params
		{
			get;
			private set;
		}

		public MailManager.NotificationType? NotificationType
		{
			get;
			private set;
		}

		public bool IsRead
		{
			get;
			private set;
		}

		public IDictionary<string, object> Rewards
		{
			get;
			private set;
		}

		public IDictionary<string, object> ReadOnlyRewards
		{
			get;
			private set;
		}

		public bool IsClaimed
		{
			get;
			private set;
		}

		private float age;

		private Mail()
		{
		}

		public static MailManager.Mail Parse(IDictionary<string, object> rawMail)
		{
			MailManager.Mail mail = new MailManager.Mail();
			mail.Type = SpecialMath.ToEnum<MailManager.MailType>(rawMail["Type"]);
			mail.MailCategory = MailManager.Mail.FindCategory(mail.Type);
			mail.Date = SpecialMath.ToLong(rawMail["Date"]);
			if (rawMail.ContainsKey("SenderID") && rawMail["SenderID"] != null)
			{
				mail.SenderID = (string)rawMail["SenderID"];
				if (rawMail["SenderName"] != null)
				{
					mail.SenderName = (string)rawMail["SenderName"];
				}
				mail.SenderShield = SpecialMath.ToLong(rawMail["SenderShield"]);
				mail.SenderMight = SpecialMath.ToInt(rawMail["SenderMight"], 0);
			}
			if (rawMail.ContainsKey("OtherID") && rawMail["OtherID"] != null)
			{
				mail.OtherID = (string)rawMail["OtherID"];
				if (rawMail["OtherName"] != null)
				{
					mail.OtherName = (string)rawMail["OtherName"];
				}
				mail.OtherShield = SpecialMath.ToLong(rawMail["OtherShield"]);
				mail.OtherMight = SpecialMath.ToInt(rawMail["OtherMight"], 0);
			}
			if (rawMail.ContainsKey("GuildID"))
			{
				mail.GuildID = (string)rawMail["GuildID"];
				if (rawMail["GuildName"] != null)
				{
					mail.GuildName = (string)rawMail["GuildName"];
				}
			}
			foreach (string readerID in ((IEnumerable<object>)rawMail["IsRead"]))
			{
				if (readerID == GlobalController.Instance.UserID)
				{
					mail.IsRead = true;
					break;
				}
			}
			mail.Params = (IEnumerable<object>)rawMail["Params"];
			if (rawMail.ContainsKey("Rewards") && rawMail["Rewards"] != null)
			{
				mail.Rewards = (IDictionary<string, object>)rawMail["Rewards"];
			}
			if (rawMail.ContainsKey("ReadOnlyRewards") && rawMail["ReadOnlyRewards"] != null)
			{
				mail.ReadOnlyRewards = (IDictionary<string, object>)rawMail["ReadOnlyRewards"];
			}
			foreach (string consumerID in ((IEnumerable<object>)rawMail["RewardConsumed"]))
			{
				if (consumerID == GlobalController.Instance.UserID)
				{
					mail.IsClaimed = true;
					break;
				}
			}
			return mail;
		}

		public static MailManager.Mail BuildNotification(MailManager.NotificationType notificationType)
		{
			return new MailManager.Mail
			{
				Type = MailManager.MailType.NOTIFICATION,
				NotificationType = new MailManager.NotificationType?(notificationType),
				MailCategory = MailManager.Mail.FindCategory(notificationType),
				Date = 9223372036854765807L - (long)notificationType
			};
		}

		public bool IsEqual(MailManager.Mail otherMail)
		{
			return this.Type == otherMail.Type && this.Date == otherMail.Date && this.SenderID == otherMail.SenderID && this.NotificationType == otherMail.NotificationType;
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"Type: ",
				this.Type.ToString(),
				", Date: ",
				this.Date,
				", Sender: ",
				this.SenderName,
				", Guild: ",
				this.GuildName,
				", Params: ",
				(this.Params != null) ? this.Params.Count<object>().ToString() : "null"
			});
		}

		public void MarkAsRead()
		{
			this.IsRead = true;
		}

		public void MarkAsClaimed()
		{
			if (!this.IsClaimed)
			{
				this.IsClaimed = true;
			}
		}

		public void RefreshAge(long serverTime)
		{
			this.age = (float)(serverTime - this.Date) / 1000f;
		}

		public void Update()
		{
			if (this.Type == MailManager.MailType.NOTIFICATION)
			{
				return;
			}
			this.age += CoreScript.DynamicDelta;
			if (this.age >= 604800f || this.age < 0f)
			{
				MailManager.RemoveMail(this, false);
			}
		}

		public static MailManager.MailCategory FindCategory(MailManager.MailType mailType)
		{
			switch (mailType)
			{
			case MailManager.MailType.REPORT:
				return MailManager.MailCategory.COMBAT;
			case MailManager.MailType.INV_LOST:
			case MailManager.MailType.INV_REJECT:
			case MailManager.MailType.GUILD_INF_EXPIRED:
			case MailManager.MailType.INV_GET:
			case MailManager.MailType.INV_DELETE:
			case MailManager.MailType.GUILD_APP:
			case MailManager.MailType.GUILD_KICK:
			case MailManager.MailType.GUILD_RANK:
			case MailManager.MailType.GUILD_RENAME:
			case MailManager.MailType.GUILD_MSG:
			case MailManager.MailType.GUILD_MIGHT:
			case MailManager.MailType.GUILD_RECR:
			case MailManager.MailType.GUILD_UPGR:
			case MailManager.MailType.UBER_WHO_STARTED:
			case MailManager.MailType.UBER_WHO_AUTOSTARTED:
			case MailManager.MailType.UBER_LOST:
			case MailManager.MailType.UBER_WON:
			case MailManager.MailType.GUILD_POINTS_RANK:
				return MailManager.MailCategory.GUILD;
			case MailManager.MailType.EVENT_PROGRESS_REWARD:
			case MailManager.MailType.EVENT_END:
				return MailManager.MailCategory.EVENTS;
			default:
				return MailManager.MailCategory.VILLAGE;
			}
		}

		public static MailManager.MailCategory FindCategory(MailManager.NotificationType notificationType)
		{
			switch (notificationType)
			{
			case MailManager.NotificationType.APPLICATIONS:
			case MailManager.NotificationType.UBER:
				return MailManager.MailCategory.GUILD;
			default:
				return MailManager.MailCategory.VILLAGE;
			}
		}
	}

	public enum MailCategory
	{
		ALL,
		COMBAT,
		VILLAGE,
		GUILD,
		EVENTS
	}

	public enum MailType
	{
		NOTIFICATION,
		REPORT,
		UP_BUILDING,
		UP_SPELL,
		UP_UNIT,
		INV_LOST,
		INV_REJECT,
		GUILD_INF_EXPIRED,
		INV_GET,
		INV_DELETE,
		INF_DEF,
		GUILD_APP,
		GUILD_KICK,
		GUILD_RANK,
		GUILD_RENAME,
		GUILD_MSG,
		GUILD_MIGHT,
		GUILD_RECR,
		GUILD_UPGR,
		UBER_WHO_STARTED,
		UBER_WHO_AUTOSTARTED,
		UBER_LOST,
		UBER_WON,
		GENERIC,
		MESSAGE,
		ARENA_SEASON,
		SUBSCRIPTION,
		EVENT_PROGRESS_REWARD,
		EVENT_END,
		MERC_EXPIRED,
		GUILD_POINTS_RANK
	}

	public enum NotificationType
	{
		QUEST,
		BOTTLING,
		APPLICATIONS,
		UBER
	}

	private List<MailManager.Mail> allMails;

	public static long GUIRefreshID
	{
		get;
		private set;
	}

	private float refreshNotificationsTimer;

	private HashSet<MailManager.NotificationType> notificationSet;

	private int unreadCount;

	private int deletableMailCount;

	private static MailManager instance = new MailManager();

	private MailManager()
	{
		this.allMails = new List<MailManager.Mail>();
		this.notificationSet = new HashSet<MailManager.NotificationType>();
	}

	public static void AddMail(IDictionary<string, object> rawMail, long serverTime, bool isFromListener = false)
	{
		MailManager.Mail mail = MailManager.Mail.Parse(rawMail);
		if (isFromListener)
		{
			switch (mail.Type)
			{
			case MailManager.MailType.GUILD_APP:
				if (SpecialMath.ToBool(mail.Params.ElementAt<object>(0)))
				{
					TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK20, 1, 0, null, true);
				}
				break;
			case MailManager.MailType.ARENA_SEASON:
				GameData.CurrentArenaSeason = SpecialMath.ToInt(mail.Params.ElementAt<object>(0), 0);
				GameData.CurrentArenaSeasonEnd = SpecialMath.ToLong(mail.Params.ElementAt<object>(2));
				if (WindowManager.CurrentWindow == WindowType.REWARDS)
				{
					RewardsWindow rewardsWindow = ElementManager.Get<RewardsWindow>("WindowType." + WindowType.REWARDS);
					if (rewardsWindow.currType == RewardsWindow.EVENT_TYPE.ARENA)
					{
						rewardsWindow.RefreshRewards();
					}
				}
				else if (WindowManager.CurrentWindow == WindowType.ARENA)
				{
					ElementManager.Get<EventTimerScript>("EventTimer").SetTimer(RewardsWindow.EVENT_TYPE.ARENA);
				}
				break;
			case MailManager.MailType.EVENT_PROGRESS_REWARD:
			{
				RankingWindow.MiscType miscType = SpecialMath.ToEnum<RankingWindow.MiscType>(mail.Params.ElementAt<object>(0));
				if (miscType == RankingWindow.MiscType.STARTER && TutorialManager.GetProgress(TutorialType.EVENT) == 0)
				{
					VillageConditionalScript villageConditional = ElementManager.GetIfContains<VillageConditionalScript>("ConditionalLayer.Village");
					if (villageConditional != null)
					{
						TutorialManager.SetProgress(TutorialType.EVENT, 1, true);
						villageConditional.ShowEventTutorial();
					}
				}
				CyclicEventManager.ShowFx(miscType, SpecialMath.ToInt(mail.Params.ElementAt<object>(2), 0));
				break;
			}
			}
		}
		MailManager.TryInsertMail(mail, serverTime);
	}

	private static void TryInsertMail(MailManager.Mail mail, long serverTime)
	{
		MailManager.Mail existingMail = null;
		foreach (MailManager.Mail storedMail in MailManager.instance.allMails)
		{
			if (mail.IsEqual(storedMail))
			{
				existingMail = storedMail;
				break;
			}
		}
		if (existingMail == null)
		{
			mail.RefreshAge(serverTime);
			MailManager.instance.allMails.Add(mail);
			MailManager.instance.allMails = Enumerable.ToList<MailManager.Mail>(Enumerable.OrderBy<MailManager.Mail, long>(MailManager.instance.allMails, (MailManager.Mail m) => m.Date));
			MailManager.GUIRefreshID = DateTime.Now.Ticks;
			if (!mail.IsRead)
			{
				MailManager.instance.unreadCount++;
			}
			if (mail.Type != MailManager.MailType.NOTIFICATION)
			{
				MailManager.instance.deletableMailCount++;
			}
		}
		else
		{
			existingMail.RefreshAge(serverTime);
		}
	}

	public static void RequestGUIRefresh()
	{
		MailManager.GUIRefreshID = DateTime.Now.Ticks;
	}

	public static void MarkMailsAsRead()
	{
		long newestDate = -1L;
		foreach (MailManager.Mail storedMail in MailManager.instance.allMails)
		{
			if (!storedMail.IsRead)
			{
				if (storedMail.Date > newestDate && storedMail.Type != MailManager.MailType.NOTIFICATION)
				{
					newestDate = storedMail.Date;
				}
				storedMail.MarkAsRead();
			}
		}
		MailManager.instance.unreadCount = 0;
		MailManager.GUIRefreshID = DateTime.Now.Ticks;
		if (newestDate != -1L)
		{
			GS_Events.RequestEvent(new SimpleDelegate(GS_Events.MailRead), new object[]
			{
				newestDate
			});
		}
		foreach (BonusEventManager.EventData eventData in BonusEventManager.GetAllData())
		{
			eventData.MarkAsRead();
		}
	}

	public static int GetUnreadMessagesCount()
	{
		return MailManager.instance.unreadCount;
	}

	public static void DevHardReset()
	{
		MailManager.instance.allMails.Clear();
		MailManager.GUIRefreshID = DateTime.Now.Ticks;
		MailManager.instance.unreadCount = 0;
		MailManager.instance.deletableMailCount = 0;
	}

	public static List<MailManager.Mail> GetMails()
	{
		return MailManager.instance.allMails;
	}

	public static void RemoveMail(MailManager.Mail mail, bool sendGSEvent = true)
	{
		if (MailManager.instance.allMails.Remove(mail))
		{
			if (mail.Type != MailManager.MailType.NOTIFICATION)
			{
				MailManager.instance.deletableMailCount--;
			}
			if (!mail.IsRead)
			{
				MailManager.instance.unreadCount--;
			}
			if (sendGSEvent)
			{
				GS_Events.RequestEvent(new SimpleDelegate(GS_Events.MailDelete), new object[]
				{
					mail
				});
			}
			MailManager.GUIRefreshID = DateTime.Now.Ticks;
		}
	}

	public static int GetDeletableMailCount()
	{
		return MailManager.instance.deletableMailCount;
	}

	public static long FindNewestMailWithoutRewards()
	{
		long newestDate = -1L;
		for (int i = MailManager.instance.allMails.Count - 1; i >= 0; i--)
		{
			if (MailManager.instance.allMails[i].Rewards == null || MailManager.instance.allMails[i].IsClaimed)
			{
				if (MailManager.instance.allMails[i].Date > newestDate && MailManager.instance.allMails[i].Type != MailManager.MailType.NOTIFICATION)
				{
					newestDate = MailManager.instance.allMails[i].Date;
				}
			}
		}
		return newestDate;
	}

	public static bool ContainsMail(MailManager.Mail mail)
	{
		return MailManager.instance.allMails.Contains(mail);
	}

	public static bool ContainsNonUpgradeMail()
	{
		for (int i = 0; i < MailManager.instance.allMails.Count; i++)
		{
			if (MailManager.instance.allMails[i].Type != MailManager.MailType.UP_BUILDING && MailManager.instance.allMails[i].Type != MailManager.MailType.UP_SPELL && MailManager.instance.allMails[i].Type != MailManager.MailType.UP_UNIT)
			{
				return true;
			}
		}
		return false;
	}

	public static bool ContainsAnyMail()
	{
		return MailManager.instance.allMails.Count > 0;
	}

	public static bool ContainsMailOfType(MailManager.MailType mailType)
	{
		for (int i = 0; i < MailManager.instance.allMails.Count; i++)
		{
			if (MailManager.instance.allMails[i].Type == mailType)
			{
				return true;
			}
		}
		return false;
	}

	public static void Update()
	{
		for (int i = MailManager.instance.allMails.Count - 1; i >= 0; i--)
		{
			MailManager.instance.allMails[i].Update();
		}
		MailManager.instance.refreshNotificationsTimer -= CoreScript.DynamicDelta;
		if (MailManager.instance.refreshNotificationsTimer > 0f)
		{
			return;
		}
		MailManager.instance.refreshNotificationsTimer = 1f;
		MailManager.UpdateNotification(QuestManager.CanCollectAny(), MailManager.NotificationType.QUEST);
		bool anyRecipeReady = false;
		GameData.CraftingRecipe[] craftingArray = GameData.CraftingArray.ToArray();
		for (int j = 0; j < craftingArray.Length; j++)
		{
			GameData.CraftingRecipe craftingRecipe = craftingArray[j];
			if (craftingRecipe.TimeLeft <= 0f)
			{
				anyRecipeReady = true;
				break;
			}
		}
		MailManager.UpdateNotification(anyRecipeReady, MailManager.NotificationType.BOTTLING);
		MailManager.UpdateNotification((GameData.GuildRank == GUILD_RANK.OFFICER || GameData.GuildRank == GUILD_RANK.LEADER) && GameData.GuildApplications > 0, MailManager.NotificationType.APPLICATIONS);
		MailManager.UpdateNotification(GuildWindow.ActiveUber != null && GuildWindow.UberStart > 0f && GuildWindow.UberState < 100f, MailManager.NotificationType.UBER);
	}

	private static void UpdateNotification(bool condition, MailManager.NotificationType notificationType)
	{
		if (condition)
		{
			if (!MailManager.instance.notificationSet.Contains(notificationType))
			{
				MailManager.Mail mail = MailManager.Mail.BuildNotification(notificationType);
				MailManager.TryInsertMail(mail, 0L);
				MailManager.instance.notificationSet.Add(notificationType);
			}
		}
		else if (MailManager.instance.notificationSet.Contains(notificationType))
		{
			foreach (MailManager.Mail storedMail in MailManager.instance.allMails)
			{
				if (storedMail.Type == MailManager.MailType.NOTIFICATION && storedMail.NotificationType.Value == notificationType)
				{
					MailManager.instance.allMails.Remove(storedMail);
					if (!storedMail.IsRead)
					{
						MailManager.instance.unreadCount--;
					}
					break;
				}
			}
			MailManager.GUIRefreshID = DateTime.Now.Ticks;
			MailManager.instance.notificationSet.Remove(notificationType);
		}
	}
}
