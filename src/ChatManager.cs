using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class ChatManager {
    public const int KEEP_IN_MEMORY = 100;
    public const string GUILD_CHANNEL = "GUILD";

    static ChatManager instance;
    private ChatManager() {
        instance = this;
        channels = new Dictionary<string,ChatChannel>();
        parsedProbeData = new Dictionary<string, int>();
        WindowManager.ExecuteWhenAllWindowsAreReady(delegate() {
            SelectChannel(GUILD_CHANNEL, null);
        });
    }

    static int selectedGlobalChannel = -1;
    public static int GlobalChannelCount = 1;
    static string[] globalChannels = null;
    static Dictionary<string, string> playerIDtoChannelID = new Dictionary<string, string>();
    
    public static void CreatePermanentInstance() {
        if (instance == null) {
            new ChatManager();
        }
    }

    public static int SelectedGlobalChannel {
        get { return selectedGlobalChannel; }
        set {
            if (selectedGlobalChannel != value) {
                selectedGlobalChannel = value;
                // Removing the existing channel forces it to be recreated
                RemoveChannel("GLOBAL_" + value.ToString("000"));  
            }
        }
    }

    public static string ActiveChannel { get; private set; }
    public static string ActiveChannelLabel { get; private set; }

    Dictionary<string, ChatChannel> channels;
    Dictionary<string, int> parsedProbeData;

    /// <summary>
    /// Selects a channel and sets it to active;  reloads chat history if needed
    /// </summary>
    public static void SelectChannel(string channelID, string channelLabel) {
        PrepareChannel(channelID);
        ActiveChannel = channelID;
        ActiveChannelLabel = channelLabel;
    }

    /// <summary>
    /// Makes sure the selected channel is created;  loads chat history if needed
    /// </summary>
    public static void PrepareChannel(string channelID, SimpleDelegate onPreparationDone = null) {
        if (!instance.channels.ContainsKey(channelID)) {
            instance.channels.Add(channelID, new ChatChannel(channelID));
            ReloadChatHistory(channelID, onPreparationDone);
        }
        else if (onPreparationDone != null) {
            onPreparationDone();                
        }
    }

    public static void RemoveChannel(string channelID) {
        if (instance.channels.ContainsKey(channelID)) {
            instance.channels.Remove(channelID);
            RemoveProbe(channelID);
        }
    }

    public static string GetGlobalChannelName(int id) { 
        if (globalChannels == null) {
            globalChannels = CacheManager.ReadMisc<IEnumerable<object>>(MiscCache.GLOBAL_CHANNELS).ToStringArray();
        }
        if (globalChannels.Length >= id) {
            string name = globalChannels[id-1];
            if (string.IsNullOrEmpty(name) == false) {
                return name;
            }
        }
        return Translate.WithParams("GlobalChat.Room", id);
    }

    public static void SendChatMessage(string message, string channelID) {
        GenericDelegate<LogEventResponse> responseAction = delegate(LogEventResponse response) {
            if (channelID != GUILD_CHANNEL && channelID.StartsWith("GLOBAL") == false) {
                try {
                    RecieveChatMessage(response.ScriptData.GetObject("DATA").BaseData, channelID);
                }
                catch (System.Exception) {
                    DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"),
                                            Translate.Simple("Dialog.MessageDeliverFailed"),
                                            null, false, null, null);
                }
            }
        };

        GS_Events.RequestEvent(GS_Events.SendChatMessage, channelID, message, responseAction);
    }

    public static void ReloadChatHistory(string channelID, SimpleDelegate onReload = null) {
        GenericDelegate<LogEventResponse> responseAction = delegate(LogEventResponse response) {
            WindowManager.ExecuteWhenAllWindowsAreReady(delegate() {
                try {
                    instance.channels[channelID].messageIDs.Clear();
                    instance.channels[channelID].allMessages.Clear();
                    var list = (IEnumerable<object>)response.ScriptData.BaseData["DATA"];
                    foreach (IDictionary<string, object> messageData in list.Reverse()) {
                        RecieveChatMessage(messageData, channelID, historic: true);
                    }
                    instance.channels[channelID].newMessages.Clear();
                    ChatWindow chatWindow = ElementManager.Get<ChatWindow>("WindowType." + WindowType.CHAT);
                    if (chatWindow.LastLoadedChannel == channelID) {
                        chatWindow.OnChatHistoryReload();
                    }
                    if (onReload != null) {
                        onReload();
                    }
                    if (WindowManager.CurrentWindow == WindowType.CHAT) {
                        WindowManager.OpenWindow(WindowType.CHAT);
                    }
                }
                catch (System.Exception) {
                    DialogWindow.AddMessage(Translate.Simple("Dialog.ErrorTitle"),
                                            Translate.Simple("Dialog.MessageDeliverFailed"),
                                            null, false, null, null);
                }
            });
        };

        GS_Events.RequestEvent(GS_Events.ReloadChatHistory, channelID, responseAction);
    }

    public static void RecieveChatMessage(IDictionary<string, object> msgJson, string channelID, bool historic = false) {
        PrepareChannel(channelID, delegate() {
            long time = msgJson["DateTime"].ToLong();
            string senderID = msgJson["SenderID"].ToString();

            if (historic == false) {
                foreach (ChatMessage oldMessage in instance.channels[channelID].allMessages) {
                    if (oldMessage.time == time && oldMessage.senderID == senderID) {
                        oldMessage.isHistoric = historic;
                        instance.channels[channelID].newMessages.Add(oldMessage);
                        instance.channels[channelID].newMessages = instance.channels[channelID].newMessages
                            .OrderBy(m => m.time).ToList();
                        return;
                    }
                }
            }

            ChatMessage message = new ChatMessage() {
                UID = msgJson["_id"] is string ? (msgJson["_id"] as string) : ((msgJson["_id"] as IDictionary<string, object>)["$oid"] as string),
                message = msgJson["Message"].ToString(),
                time = time,
                sender = msgJson["Sender"] == null ? null : msgJson["Sender"].ToString(),
                senderID = senderID,
                isHistoric = historic && time < GetChannelTime(channelID),
                avatarKey = msgJson.ContainsKey("AvKey") ? msgJson["AvKey"] as string : null,
                parameters = msgJson.ContainsKey("Parameters") ? msgJson["Parameters"].ToStringArray() : new string[0],
                iconKey = msgJson.ContainsKey("IconKey") ? msgJson["IconKey"].ToEnum(ReferenceDictionary.REFERENCE_KEY.MISSING_REFERENCE) : (ReferenceDictionary.REFERENCE_KEY?)null,
                button = msgJson.ContainsKey("Button") ? msgJson["Button"] as string : null,
                isButtonConsumed = msgJson.ContainsKey("ButtonConsumed") ? msgJson["ButtonConsumed"].ToBool() : false,
                cosumeMessagesWithButton = msgJson.ContainsKey("CosumeMessagesWithButton") ? msgJson["CosumeMessagesWithButton"].ToStringArray() : new string[0],
                translateMessage = msgJson.ContainsKey("TranslateMessage") ? msgJson["TranslateMessage"].ToBool() : false,
            };

            //old messages need to be thrown out (and allow us to recieve old messages)
            while (instance.channels[channelID].allMessages.Count > KEEP_IN_MEMORY) {
                instance.channels[channelID].messageIDs.Remove(instance.channels[channelID].allMessages[0].UID);
                instance.channels[channelID].allMessages.RemoveAt(0);
            }

            if (!instance.channels[channelID].messageIDs.Contains(message.UID)) {
                if (message.cosumeMessagesWithButton.Length == 2) {
                    ConsumeChatMessageButtons(message.cosumeMessagesWithButton[0], message.cosumeMessagesWithButton[1]);
                }
                instance.channels[channelID].messageIDs.Add(message.UID);
                instance.channels[channelID].allMessages.Add(message);
                instance.channels[channelID].allMessages = instance.channels[channelID].allMessages.OrderBy(m => m.time).ToList();
                instance.channels[channelID].newMessages.Add(message);
                instance.channels[channelID].newMessages = instance.channels[channelID].newMessages.OrderBy(m => m.time).ToList();
            }
        });
    }

    public static void ConsumeChatMessageButtons(string button, string userID) {
        foreach (ChatMessage message in instance.channels[GUILD_CHANNEL].allMessages) {
            if (message.button == button && message.senderID == userID) {
                message.isButtonConsumed = true;
            }
        }

        ChatWindow chatWindow = ElementManager.Get<ChatWindow>("WindowType." + WindowType.CHAT);
        chatWindow.RefreshMessageButtonsState();
    }
    
    public static bool GotNewMessages(string channelID) {
        return CountNewMessages(channelID, true) > 0;
    }

    public static int CountNewMessages(string channelID, bool bypassGlobalHack = false) {
        int count = 0;
        if (instance.parsedProbeData.ContainsKey(channelID)) {
            count = instance.parsedProbeData[channelID];
        }
        if (instance.channels.ContainsKey(channelID)) {
            count += instance.channels[channelID].newMessages.Count;
        }
        return Mathf.Clamp(count, 0, KEEP_IN_MEMORY);
    }

    public static int CountAllNewMessages() {
        int count = 0;

        foreach (string friendID in FriendManager.GetFriendIDs()) {
            string channelID = CreateChannelName(friendID);
            if (IsChannelValid(channelID)) { 
                count += CountNewMessages(channelID, false);
            }
        }
        if (IsChannelValid(GUILD_CHANNEL)) {
            count += CountNewMessages(GUILD_CHANNEL, false);
        }

        string deprecatedGlobalChannelID = "GLOBAL_" + SelectedGlobalChannel.ToString("000");
        if (IsChannelValid(deprecatedGlobalChannelID)) {
            count += CountNewMessages(deprecatedGlobalChannelID, false);
        }

        return count;
    }

    public static bool IsChannelValid(string channelID) {
        if (channelID.Contains("GLOBAL")) {
            int globalChannelId = channelID.Replace("GLOBAL_", string.Empty).ToInt();
            return globalChannelId != -1 && globalChannelId <= GlobalChannelCount;
        } else if (channelID == GUILD_CHANNEL) { //not in a guild
            return GameData.GuildID != null;
        }
        return FriendManager.IsFriend(channelID.Replace(GlobalController.Instance.UserID, string.Empty));
    }

    public static ChatMessage[] GetAllMessages(string channelID) {
        instance.channels[channelID].newMessages.Clear();  //All messages removes all new links
        return instance.channels[channelID].allMessages.ToArray();
    }

    public static ChatMessage[] GetNewMessages(string channelID) {
        ChatMessage[] unreadMessages = instance.channels[channelID].newMessages.ToArray();
        instance.channels[channelID].newMessages.Clear();
        if (instance.parsedProbeData.ContainsKey(channelID)) {
            instance.parsedProbeData.Remove(channelID);
        }
        return unreadMessages;
    }

    public static void NewMessageAnimation(GameObject gameObject) { //expand for start of notice
        EasingManager.BatchProcessing(EasingManager.FinishAndRemove, EasingManager.ListEasingIDAffectingObject(gameObject));
        Vector3 scaleOriginal = StaticDefinition.Vector3One;
        Vector3 scaleBlowup = new Vector3(scaleOriginal.x * 1.5f, scaleOriginal.y * 1.5f, scaleOriginal.z);

        ulong easingID;
        easingID = EasingManager.Add(SpecialMath.EasingLerp, gameObject, EasingManager.EasingTargetVector3.SCALE, scaleOriginal, scaleBlowup, 0.1f);
        EasingManager.AddAfter(easingID, SpecialMath.EasingQuadOut, gameObject, EasingManager.EasingTargetVector3.SCALE, scaleBlowup, scaleOriginal, 0.4f);
    }

    private class ChatChannel {
        public HashSet<string> messageIDs;  //not to load the same message twice
        public List<ChatMessage> allMessages;
        public List<ChatMessage> newMessages;

        public ChatChannel(string channelID) {
            this.messageIDs = new HashSet<string>();
            this.allMessages = new List<ChatMessage>();
            this.newMessages = new List<ChatMessage>();
            this.ChannelID = channelID;
        }
        public string ChannelID { get; private set; }
    }

    public class ChatMessage {
        public string UID;
        public string message;
        public long time;
        public string sender;
        public string senderID;
        public bool isHistoric;
        public string avatarKey;
        public string[] parameters;
        public ReferenceDictionary.REFERENCE_KEY? iconKey;
        public string button;
        public bool isButtonConsumed;
        public string[] cosumeMessagesWithButton;
        public bool translateMessage;

        public string FormattedTime {
            get {
                System.DateTime dateTime = (new System.DateTime(1970, 1, 1) + new System.TimeSpan(time * 10000)).ToLocalTime();
                return dateTime.DateTimeToLocalString(System.DateTime.Now.DayOfYear != dateTime.DayOfYear);
            }
        }
    }

    public static void ApplyProbeData(GSData probeData) {
        foreach (KeyValuePair<string, object> chLastMsg in probeData.BaseData) {
            int unreadCount = chLastMsg.Value.ToInt();
            if (unreadCount > 0) {
                instance.parsedProbeData.Add(chLastMsg.Key, unreadCount);
            }
        }
    }

    public static void OnPlayerIDChange() {
        playerIDtoChannelID.Clear();
    }

    public static string CreateChannelName(string PlayerID) {
        if (playerIDtoChannelID.ContainsKey(PlayerID)) {
            return playerIDtoChannelID[PlayerID];
        }

        string channelPrefix = GlobalController.Instance.UserID;
        if (string.Compare(channelPrefix, PlayerID, false) > 0) {
            playerIDtoChannelID.Add(PlayerID, channelPrefix + PlayerID);
        } else {
            playerIDtoChannelID.Add(PlayerID, PlayerID + channelPrefix);
        }
        
        return playerIDtoChannelID[PlayerID];
    }

    public static IDictionary<string, object> GetPrivateChannelTimeDictionary() {
        IDictionary<string, object> privateChannels = new Dictionary<string, object>();
        
        foreach(string friendID in FriendManager.GetFriendIDs())
        {
            string channelID = CreateChannelName(friendID);
            privateChannels.Add(channelID, GetChannelTime(channelID));
        }

        for (int channelID = 1; channelID <= GlobalChannelCount; channelID++) {
            string globalID = "GLOBAL_" + channelID.ToString("000");
            privateChannels.Add(globalID, GetChannelTime(globalID));
        }

        return privateChannels;
    }

    public static long GetChannelTime(string channelID) {
        return PlayerPrefs.GetString("LastMsg." + channelID, "0").ToLong();
    }
    public static void ResetChannelTime(string channelID) {
        string time = ((long)(System.DateTime.UtcNow.Subtract(
                                        new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)
                             ).TotalMilliseconds + 5000)).ToString();
        PlayerPrefs.SetString("LastMsg." + channelID, time);
        PlayerPrefs.Save();
    }
    public static void RemoveProbe(string channeID) {
        if (instance.parsedProbeData.ContainsKey(channeID)) {
            instance.parsedProbeData.Remove(channeID);
        }
    }

    public static void HardReset() {
        if (instance == null) {
            return;
        }
        instance = null;
        CreatePermanentInstance();
    }
}
