/*
 * Checks the game's social features against a GameSparks server whose answers each test sets:
 * chat, guild, friends, mail, tasks, quests, entry limits and mercenaries. The constructor builds
 * the shared scene state again for each test, since xUnit makes a new instance per test and most
 * of these managers are static. A test then sets an answer for an event key with Answer or
 * GameSparksServer.SetAnswer. It drives the game with a GS_Events request, a pushed server message
 * or a button click, and runs frames so queued work happens. It checks the request recorded under
 * that key and the state the answer left. LoadTask puts a task in a slot, so tests can watch it
 * turn DONE after guild, limit or progress events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// Chat, guild, friends, mail, tasks, quests, entry limits and mercenaries.
public class SocialTests : GameTest
{
	// What the scenes hold for these jobs: the loading scene's GlobalController, whose Update logs in and runs
	// GS_Events' queue, the village's managers, and the GUI's global lock, dialog window and window manager.
	public SocialTests()
	{
		// Village is the gameplay type these flows start from; it is a static, so it is set again
		// here in case an earlier test left it elsewhere.
		Main.gameplayType = GameplayType.Village;
		GameData.CreateInstance(true);
		ResourceManager.CreateInstance();
		ElementManager.Create();
		AutoUpdater.Create();
		TasksManager.CreateInstance();
		QuestManager.CreateInstance();
		BarracksManager.CreateInstance();
		MailManager.DevHardReset();
		GS_Listener.CreatePermanentInstance();
		new GameObject("GlobalLock").AddComponent<GlobalLock>().Init();
		// Unity defers a component's Awake and OnEnable while its GameObject is inactive, so
		// DialogWindow is added to an inactive object and its button arrays are set before
		// activation runs them.
		GameObject dialog = new GameObject("Dialog");
		dialog.SetActive(false);
		DialogWindow dialogWindow = dialog.AddComponent<DialogWindow>();
		// The three arrays are one shared empty array, so the dialog has no buttons to wire up.
		dialogWindow.accept = dialogWindow.cancel = dialogWindow.misc = new ButtonScript[0];
		dialog.SetActive(true);
		new GameObject("Windows").AddComponent<WindowManager>();
		ChatManager.CreatePermanentInstance();
		ChatManager.HardReset();
		new GameObject("GlobalController").AddComponent<GlobalController>();
		// Three frames of one second let each object's Start and GlobalController's first Updates
		// run before a test begins.
		RunFrames(3, 1f);
	}

	/// <summary>
	/// Builds an ACTIVE task with a single goal and progress value and a skip cost of 30. For
	/// example, LoadTask(2, "TASK32", 3, 1) loads
	/// {'Slot':2,'ID':'TASK32','State':'ACTIVE','G':[3],'P':[1],'Skip':30}. It returns the task
	/// read back from that slot, so callers can watch its status.
	/// </summary>
	static TasksManager.Task LoadTask(int slot, string id, int goal, int progress = 0)
	{
		TasksManager.LoadTask(Data("{'Slot':" + slot + ",'ID':'" + id + "','State':'ACTIVE','G':[" + goal + "],'P':[" + progress + "],'Skip':30}"));
		return TasksManager.GetTask(slot);
	}

	#region Chat
	[Fact]
	public void ChatWindowSendsTheTypedMessageToTheGuild()
	{
		// The guild channel takes messages only for a member, as the theory below checks, so a
		// guild ID is set first.
		GameData.GuildID = "G1";
		ChatManager.SelectChannel(ChatManager.GUILD_CHANNEL, null);
		ChatWindow window = new GameObject("ChatWindow").AddComponent<ChatWindow>();
		// Empty miniature and emote arrays give ExecuteSafeStart nothing to build for them.
		window.miniatures = new ChatWindow.MiniatureData[0];
		window.emotes = new ChatWindow.EmoteData[0];
		window.sendButton = window.gameObject.AddComponent<ButtonScript>();
		window.selectAvatar = new GameObject("Avatar").AddComponent<ButtonScript>();
		window.messageInput = new GameObject("Input").AddComponent<InputFieldScript>();
		window.messageInput.buttonScript = window.selectAvatar;
		window.ExecuteSafeStart();

		// The padding shows that the sent text is trimmed; the input is expected to be empty after
		// sending.
		window.messageInput.Text = " Hello guild ";
		window.sendButton.OnClickMethod();
		RunFrames(4, 1f);

		Assert.Equal("Hello guild", Sent("GUILD_CHAT").GetString("MSG"));
		Assert.Equal(string.Empty, window.messageInput.Text);
	}

	[Fact]
	public void PrivateMessageIsSentOnTheFriendsChannelAndTheAnswerShowsInIt()
	{
		string channel = ChatManager.CreateChannelName("P2");
		ChatManager.SelectChannel(channel, "Bob");
		// The answer echoes the message back, and the assert at the end checks that the channel
		// holds exactly that one message, taken from the answer.
		GameSparksServer.SetAnswer("PRIVATE_CHAT", J("{'DATA':{'_id':'M7','Message':'Hi Bob','DateTime':9,'SenderID':'me','Sender':'Me'}}"));

		ChatManager.SendChatMessage("Hi Bob", channel);
		RunFrames(4, 1f);

		Assert.Equal(channel, Sent("PRIVATE_CHAT").GetString("CHANNELID"));
		Assert.Equal("Hi Bob", Sent("PRIVATE_CHAT").GetString("MSG"));
		Assert.Equal("Hi Bob", ChatManager.GetAllMessages(channel).Single().message);
	}

	/// <summary>
	/// With a guild ID one pulled message arrives; with null none does.
	/// </summary>
	[Theory]
	[InlineData("G1", 1)]
	[InlineData(null, 0)]
	public void PulledGuildChatMessageComesIntoTheGuildChannelOnlyForAMember(string guildID, int expected)
	{
		GameData.GuildID = guildID;
		ChatManager.SelectChannel(ChatManager.GUILD_CHANNEL, null);

		// Content is a JSON string that holds the message, not a nested object: serializing J's
		// string wraps it in quotes and escapes it.
		Push("{'Type':'GUILD_CHAT','Content':" + JsonSerializer.Serialize(J("{'_id':'M1','Message':'Hi all','DateTime':5,'SenderID':'P2','Sender':'Bob'}")) + "}");

		ChatManager.ChatMessage[] messages = ChatManager.GetNewMessages(ChatManager.GUILD_CHANNEL);
		Assert.Equal(expected, messages.Length);
		// Over zero messages Assert.All passes with nothing to check, so it constrains only the
		// member case.
		Assert.All(messages, m => Assert.Equal("Bob: Hi all", m.sender + ": " + m.message));
	}
	#endregion

	#region Guild
	[Fact]
	public void GuildNameInputCreatesTheGuild()
	{
		GameData.GuildID = null;
		// 700000 primary under a limit of 1000000; the request is expected to carry PREMIUM 0.
		GameData.SetPlayerPrimaryLimit(1000000);
		GameData.LoadPlayerPrimary(700000);
		GameObject go = new GameObject("GuildNameInput");
		GuildNameInput nameInput = go.AddComponent<GuildNameInput>();
		nameInput.confirm = go.AddComponent<ButtonScript>();
		nameInput.cancel = go.AddComponent<ButtonScript>();
		nameInput.input = go.AddComponent<InputFieldScript>();
		nameInput.input.buttonScript = nameInput.cancel;
		// All three labels are one TextBoxWidthScript, so setting its TextBox once serves all of
		// them.
		nameInput.titleLabel = nameInput.infoLabel = nameInput.costLabel = go.AddComponent<TextBoxWidthScript>();
		nameInput.titleLabel.TextBox = go.AddComponent<CatlikeCoding.TextBox.TextBox>();
		nameInput.Activate();
		Answer("GUILD_CREATE", "{'GuildID':'G9'}");

		// OnAccept puts the name into the input before the confirm click reads it.
		nameInput.input.OnAccept("Wolves");
		nameInput.confirm.OnClickMethod();
		RunFrames(4, 1f);

		Assert.Equal("Wolves", Sent("GUILD_CREATE").GetString("NAME"));
		Assert.Equal(0, Sent("GUILD_CREATE").GetInt("PREMIUM"));
		Assert.Equal("G9", GameData.GuildID);
	}

	[Fact]
	public void JoiningAGuildMakesThePlayerAMemberAndCountsForTheGuildTask()
	{
		GameData.GuildID = null;
		// With a goal of 1, joining a guild once is enough to make TASK20 DONE.
		TasksManager.Task task = LoadTask(4, "TASK20", 1);
		Answer("GUILD_JOIN", "{'GuildCompletedMaps':{'MAP1':true}}");

		Request(GS_Events.GuildJoin, "G7", null);

		Assert.Equal("G7", Sent("GUILD_JOIN").GetString("ID"));
		Assert.Equal("G7", GameData.GuildID);
		Assert.True(GameData.GuildCompletedMaps["MAP1"]);
		Assert.Equal(TasksManager.TaskState.DONE, task.status);
		// After joining, a pull of the guild chat is sent as well.
		Assert.NotNull(Sent("GUILD_CHAT_PULL"));
	}

	[Fact]
	public void GuildJoinIsRefusedWhenTheGuildIsFullAndNotAskedByAMember()
	{
		GameData.GuildID = null;
		// A full guild answer leaves the player without a guild.
		Answer("GUILD_JOIN", "{'Full':1}");
		Request(GS_Events.GuildJoin, "G7", null);
		Assert.Null(GameData.GuildID);

		GameData.GuildID = "G1";
		Request(GS_Events.GuildJoin, "G8", null);
		Request(GS_Events.GuildCreate, "Bears", false, 0, 600000);
		// Requests holds every recorded request, so the check is narrowed to ID G8 and the create
		// key; the earlier G7 join does not match.
		Assert.DoesNotContain(GameSparksServer.Requests, r => r.GetString("ID") == "G8" || r.GetString("eventKey") == "GUILD_CREATE");
		Assert.Equal("G1", GameData.GuildID);
	}

	[Fact]
	public void LeavingTheGuildClearsIt()
	{
		GameData.GuildID = "G1";
		GameData.GuildName = "Wolves";

		Request(GS_Events.GuildLeave, 0);

		Assert.NotNull(Sent("GUILD_LEAVE"));
		Assert.Null(GameData.GuildID);
		Assert.Null(GameData.GuildName);
	}

	[Fact]
	public void ServerMessagesSetTheGuildAndTheMembersRank()
	{
		GameData.GuildID = null;

		// A GUILD_SET with no Rank makes the player a MEMBER; a later one with a null ID clears
		// the guild and the rank to NONE.
		Push("{'Type':'GUILD_SET','ID':'G3','Name':'Wolves'}");
		Assert.Equal("G3", GameData.GuildID);
		Assert.Equal("Wolves", GameData.GuildName);
		Assert.Equal(GUILD_RANK.MEMBER, GameData.GuildRank);

		Push("{'Type':'GUILD_RANK','Rank':'OFFICER'}");
		Assert.Equal(GUILD_RANK.OFFICER, GameData.GuildRank);

		Push("{'Type':'GUILD_SET','ID':null}");
		Assert.Null(GameData.GuildID);
		Assert.Equal(GUILD_RANK.NONE, GameData.GuildRank);
	}
	#endregion

	#region Friends
	[Theory]
	[InlineData("{}", false, true)]
	[InlineData("{'DATA':{'Success':{'Friend':1}}}", true, false)]
	public void FriendRequestIsSentOrMakesFriendsWhenTheOtherAskedToo(string answer, bool friend, bool requestSent)
	{
		// Gives "PTrue" or "PFalse", a different player for each case.
		string player = "P" + friend;
		GameSparksServer.SetAnswer("FRIEND_REQ_SEND", J(answer));
		LockItem gsLock = GlobalLock.Create();
		// With no minimal time the lock's release does not wait on elapsed time, so the last
		// assert shows that the request's end unlocked it.
		gsLock.minimalTime = 0f;

		Request(GS_Events.FriendReqSend, player, gsLock);

		Assert.Equal(player, Sent("FRIEND_REQ_SEND").GetString("ID"));
		Assert.Equal(friend, FriendManager.IsFriend(player));
		Assert.Equal(requestSent, FriendManager.IsRequestSend(player));
		Assert.False(gsLock.IsLocked());
	}
	#endregion

	#region Mail
	[Fact]
	public void PushedMailIsLoadedAndReadingMarksIt()
	{
		// Time is the server time and Date the mail's own; the empty IsRead list makes it count as
		// unread.
		Push("{'Type':'MAIL','Time':2000,'Content':{'Type':'GUILD_MSG','Date':1500,'SenderID':'P2','SenderName':'Bob','SenderShield':0,"
			+ "'SenderMight':10,'IsRead':[],'Params':['Hello'],'RewardConsumed':[]}}");

		MailManager.Mail mail = MailManager.GetMails().Single();
		Assert.Equal("Bob", mail.SenderName);
		Assert.Equal(1, MailManager.GetUnreadMessagesCount());

		MailManager.MarkMailsAsRead();
		RunFrames(4, 1f);

		Assert.True(mail.IsRead);
		Assert.Equal(0, MailManager.GetUnreadMessagesCount());
		// NEWEST_DATE is the newest read mail's Date, 1500, not the push's Time of 2000.
		Assert.Equal(1500, Sent("MAIL_READ").GetLong("NEWEST_DATE"));
	}

	[Fact]
	public void ConsumingAMailWhoseRewardIsGoneRemovesIt()
	{
		MailManager.AddMail(Data("{'Type':'GUILD_MSG','Date':1500,'SenderID':'P2','SenderName':'Bob','SenderShield':0,'SenderMight':10,"
			+ "'IsRead':[],'Params':[],'Rewards':{'Premium':5},'RewardConsumed':[]}"), 2000);
		// A failure with Consumed means the reward was already taken; the mail is then dropped
		// locally.
		GameSparksServer.SetAnswer("MAIL_CONSUME", J("{'DATA':{'Failure':{'Consumed':1}}}"));

		Request(GS_Events.MailConsume, MailManager.GetMails().Single());

		Assert.Equal("GUILD_MSG", Sent("MAIL_CONSUME").GetString("MAIL_TYPE"));
		Assert.Equal(1500, Sent("MAIL_CONSUME").GetLong("MAIL_DATE"));
		Assert.Equal("P2", Sent("MAIL_CONSUME").GetString("SENDER_ID"));
		Assert.Empty(MailManager.GetMails());
	}
	#endregion

	#region Tasks
	[Fact]
	public void RolledTasksAreLoadedFromTheServersAnswer()
	{
		Answer("TASK_ROLL", "{'Tasks':[{'Slot':1,'ID':'TASK30','State':'ACTIVE','Category':2,'G':[3],'P':[1],'Skip':30,'Rewards':{'P':5}}],"
			+ "'Daily':[{'ID':'TASK89','State':'DONE','G':[1],'P':[1]}]}");

		Request(GS_Events.TaskRoll);

		TasksManager.Task task = TasksManager.GetTask(1);
		Assert.Equal(TasksManager.TaskID.TASK30, task.taskID);
		Assert.Equal(TasksManager.TaskCategory.CATEGORY2, task.category);
		// The reward's 'P' key is read as RewardPremium.
		Assert.Equal(5, task.Rewards.RewardPremium);
		Assert.Equal(TasksManager.TaskState.DONE, TasksManager.GetDailyTasks()[TasksManager.TaskID.TASK89].status);
	}

	[Fact]
	public void ProgressOnAnActionCompletesTheTaskAndIsSentToTheServer()
	{
		TasksManager.Task task = LoadTask(2, "TASK32", 3, 1);

		// Progress 1 plus 2 reaches the goal of 3. TASK_SYNC then sends the slot's progress keyed
		// by slot number as a string: {'2':[3]}.
		TasksManager.IncreaseProgress(TasksManager.TaskID.TASK32, 2, 0, true);
		RunFrames(4, 1f);

		Assert.Equal(TasksManager.TaskState.DONE, task.status);
		Assert.Equal(J("{'2':[3]}"), Sent("TASK_SYNC").GetObject("TASKS").JSON);
	}

	[Fact]
	public void ProgressCountsOnlyForAnActiveTaskWithTheGivenParameters()
	{
		TasksManager.LoadTask(Data("{'Slot':2,'ID':'TASK33','State':'ACTIVE','G':[1],'P':[0],'Params':['BOSS']}"));
		TasksManager.LoadTask(Data("{'Slot':3,'ID':'TASK34','State':'LOCKED','G':[1],'P':[0]}"));

		// TASK33 counts only when parameter 0 matches its Params entry 'BOSS', so 'ARENA' adds
		// nothing; TASK34 is LOCKED and ignores progress.
		TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK33, 1, 0, false, new Dictionary<int, string> { { 0, "ARENA" } });
		TasksManager.IncreaseProgress(TasksManager.TaskID.TASK34);
		Assert.Equal(TasksManager.TaskState.ACTIVE, TasksManager.GetTask(2).status);
		Assert.Equal(TasksManager.TaskState.LOCKED, TasksManager.GetTask(3).status);

		// The matching parameter adds 1 to progress 0, meeting the goal of 1.
		TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK33, 1, 0, false, new Dictionary<int, string> { { 0, "BOSS" } });
		Assert.Equal(TasksManager.TaskState.DONE, TasksManager.GetTask(2).status);
	}

	[Fact]
	public void CompletedTaskLeavesItsSlotWaitingForTheNext()
	{
		// Goal 1 with progress 1, so the task is ready to complete.
		LoadTask(3, "TASK35", 1, 1);
		Answer("TASK_COMPLETE", "{'T':60000}");

		Request(GS_Events.TaskComplete, 3);

		Assert.Equal(3, Sent("TASK_COMPLETE").GetInt("ID"));
		TasksManager.Task task = TasksManager.GetTask(3);
		// The slot waits for the server's T of 60000 with no task in it, shown by taskID NONE.
		Assert.Equal(TasksManager.TaskState.TIMER, task.status);
		Assert.Equal(TasksManager.TaskID.NONE, task.taskID);
		Assert.Equal(60000f, task.MaxTime);
	}

	[Fact]
	public void CompletedDailyTaskIsReplacedByTheServersNext()
	{
		TasksManager.LoadDailyTask(Data("{'ID':'TASK89','State':'DONE','G':[1],'P':[1]}"));
		Answer("TASK_DAILY_COMPLETE", "{'LuckyTasks':[],'Daily':[{'ID':'TASK90','State':'ACTIVE','G':[2],'P':[0]}]}");

		Request(GS_Events.TaskDailyComplete, TasksManager.TaskID.TASK89);

		Assert.Equal("TASK89", Sent("TASK_DAILY_COMPLETE").GetString("ID"));
		Assert.False(TasksManager.GetDailyTasks().ContainsKey(TasksManager.TaskID.TASK89));
		Assert.True(TasksManager.GetDailyTasks().ContainsKey(TasksManager.TaskID.TASK90));
	}

	[Theory]
	[InlineData(100, 70, "TASK37")]
	[InlineData(10, 10, "TASK36")]
	public void SkippingATaskCostsPremiumAndBringsAnotherOnlyWhenThePlayerCanPay(int premium, int premiumLeft, string taskAfter)
	{
		GameData.LoadPremium(premium);
		LoadTask(1, "TASK36", 5);
		Answer("TASK_SKIP", "{'Task':{'Slot':1,'ID':'TASK37','State':'ACTIVE','G':[1],'P':[0]}}");

		// The skip costs the 30 set by LoadTask. With 100 premium it is paid, leaving 70, and
		// TASK37 comes from the answer. With 10 it is not paid, nothing is sent and TASK36 stays.
		TasksManager.Skip(TasksManager.GetTask(1));
		RunFrames(4, 1f);

		Assert.Equal(premiumLeft, GameData.Premium);
		// Premium drops only when the request went out, so one comparison covers both cases.
		Assert.Equal(premium > premiumLeft, Sent("TASK_SKIP") != null);
		Assert.Equal(taskAfter, TasksManager.GetTask(1).taskID.ToString());
	}
	#endregion

	#region Quests
	[Fact]
	public void AcceptingAQuestSendsTheHeroOnIt()
	{
		// QUEST3's metadata must be loaded before a board entry that names it.
		QuestManager.LoadQuestMetadata(Data("{'N':'QUEST3','M':0,'P':2,'T':0.1,'XP':0.2,'R':[],'REQ':[],'L':3600}"));
		QuestManager.LoadQuestOnBoard(100f, Data("{'Q1':{'N':'QUEST3','TR':10,'XPR':20}}"));
		QuestAcceptScript accept = new GameObject("Accept").AddComponent<QuestAcceptScript>();
		accept.heroID = 5;
		accept.questOnBoard = QuestManager.QuestsOnBoard.Single();
		Answer("QUEST_TAKE", "{'ID':'AQ1'}");

		// it then goes back to the previous window, which needs the window prefabs that are not here
		Record.Exception(() => accept.OnClick());
		// The exception from the window change is caught and not asserted, so the checks below
		// still run on the quest state.
		RunFrames(4, 1f);

		Assert.Empty(QuestManager.QuestsOnBoard);
		QuestManager.ActiveQuest quest = QuestManager.GetActiveQuests.Single(q => q.HeroID == 5);
		Assert.Equal(10, quest.RewardTrophies);
		// The request carries the hero's ID and the board key Q1; the active quest then takes the
		// server's ID AQ1.
		Assert.Equal(5, Sent("QUEST_TAKE").GetInt("H"));
		Assert.Equal("Q1", Sent("QUEST_TAKE").GetString("Q"));
		Assert.Equal("AQ1", quest.QuestID);
	}
	#endregion

	#region Entry limits
	[Fact]
	public void UsedEntriesCountForTheLimitsTasks()
	{
		// BOSS costs 2 entries and TASK44 is tied to this limit.
		LimitManager.Load(Data("{'Entries':5,'Max':5,'Regen':60000,'Cost':{'BOSS':2},'Tasks':['TASK44']}"), 0);
		// Its goal is 2, and a single BOSS use is expected to make it DONE.
		TasksManager.Task task = LoadTask(5, "TASK44", 2);
		Answer("USE_LIMIT", "{'Use':1}");

		Request(GS_Events.UseLimit, "BOSS");

		Assert.Equal("BOSS", Sent("USE_LIMIT").GetString("TYPE"));
		Assert.Equal(TasksManager.TaskState.DONE, task.status);
	}

	[Fact]
	public void EntriesComeBackWithTimeBelowTheMaximumAndTheServersCountHolds()
	{
		// At the maximum of 3 no entry regenerates and no reload is asked for.
		LimitManager.Load(Data("{'Entries':3,'Max':3,'Regen':1000}"), 0);
		RunFrames(2, 1f);
		Assert.Equal(3, LimitManager.GetEntries());
		Assert.Null(Sent("RELOAD_LIMIT"));

		// Next of 1000 ms means that after 1.5 s one entry comes back locally, 1 to 2. The
		// following frames ask RELOAD_LIMIT, and its answer of 1 then replaces the local count.
		LimitManager.Load(Data("{'Entries':1,'Max':3,'Regen':1000,'Next':1000}"), 0);
		Answer("RELOAD_LIMIT", "{'ServerTime':0,'Limits':{'Entries':1,'Max':3,'Regen':60000}}");
		RunFrames(1, 1.5f);
		Assert.Equal(2, LimitManager.GetEntries());

		RunFrames(4, 1f);
		Assert.Equal(1, LimitManager.GetEntries());
		Assert.NotNull(Sent("RELOAD_LIMIT"));
	}

	[Fact]
	public void BoughtEntriesAreLoadedFromTheAnswer()
	{
		LimitManager.Load(Data("{'Entries':0,'Max':5,'Regen':60000}"), 0);
		TasksManager.Task task = LoadTask(6, "TASK31", 1);
		Answer("BUY_LIMIT", "{'ServerTime':0,'Limits':{'Entries':5,'Max':5}}");

		// The argument is sent as P; the answer's five entries are then loaded, and TASK31 is
		// expected to be done.
		Request(GS_Events.BuyLimit, 1);

		Assert.Equal(1, Sent("BUY_LIMIT").GetInt("P"));
		Assert.Equal(5, LimitManager.GetEntries());
		Assert.Equal(TasksManager.TaskState.DONE, task.status);
	}
	#endregion

	#region Mercenaries
	[Fact]
	public void RecruitedMercenaryGivesItsBonusForItsTime()
	{
		bool recruited = false;
		// Expires 3601000 less ServerTime 1000 leaves 3600000 ms, the 3600 s of TimeLeft asserted
		// below.
		Answer("MERCENARY_RECRUIT", "{'OfferExpired':false,'ServerTime':1000,"
			+ "'Mercenary':{'HeroType':'SORCERER','Rarity':'EPIC','TalentID':0,'Expires':3601000,'Bonus':{'Key':'HP','Value':1.2}}}");

		// The delegate is called only on a successful recruit, which the flag records.
		Request(GS_Events.MercenaryRecruit, GlobalLock.Create(), 3, (SimpleDelegate)(() => recruited = true));

		Assert.Equal(3, Sent("MERCENARY_RECRUIT").GetInt("OfferID"));
		Assert.True(recruited);
		Assert.Equal(HeroType.SORCERER, MercenaryManager.HeroType);
		Assert.Equal(MercenaryManager.Bonus.HP, MercenaryManager.BonusType);
		Assert.Equal(1.2f, MercenaryManager.BonusValue);
		Assert.Equal(3600d, MercenaryManager.TimeLeft);
	}

	[Fact]
	public void ExpiredOfferRecruitsNoMercenary()
	{
		Map.CreateInstance(40, 40);
		MercenaryManager.ReloadMercenary(null, 0);
		bool recruited = false;
		// An expired offer leaves the callback uncalled, marks the mercenary expired and leaves no
		// bonus.
		Answer("MERCENARY_RECRUIT", "{'OfferExpired':true}");

		Request(GS_Events.MercenaryRecruit, GlobalLock.Create(), 3, (SimpleDelegate)(() => recruited = true));

		Assert.False(recruited);
		Assert.True(MercenaryManager.MercenaryExpired);
		Assert.Equal(MercenaryManager.Bonus.None, MercenaryManager.BonusType);
	}
	#endregion
}
