/*
 * Drives the game's item and economy flows against a scripted GameSparks server. Each test loads
 * metadata into the cache or the bottle manager, starts a player action, runs frames until the
 * request with the expected eventKey arrives, then checks both the fields sent and the state the
 * canned answer leaves behind. Dialogs are stepped through by hand on the one DialogWindow the
 * constructor makes, with NextMessage, Accept and Cancel. Hero tests build the prefabs their
 * windows load from plain GameObjects through Prefab, Part, Fill and BottleSlot. Requests made
 * during setup are cleared, so each test sees only its own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// Items and the economy: bottles, bottle slots, crafting, spells, daily rewards, premium.
public class ItemsTests : GameTest
{
	/// <summary>
	/// xUnit makes a new instance for every test, so this setup runs again before each one.
	/// </summary>
	public ItemsTests()
	{
		// What the loading scene and the village's core and GUI set up: the controller that ticks the server events, the lock.
		ElementManager.Create();
		AutoUpdater.Create();
		new GameObject("GlobalController").AddComponent<GlobalController>();
		new GameObject("GlobalLock").AddComponent<GlobalLock>().Init();
		TasksManager.CreateInstance();
		LockManager.CreateLocks();
		GameData.CreateInstance(true);
		Map.CreateInstance(40, 40);
		// The dialog window that every helper below reads and clicks. Any message a test expects
		// is looked for here.
		dialog = CreateDialogWindow();
		new GameObject("WindowManager").AddComponent<WindowManager>();
		// A few frames let the new components start. Any requests they send are then cleared, so
		// Assert.Empty and the Single lookups in Sent only see the test's own requests.
		RunFrames(3);
		GameSparksServer.Requests.Clear();
	}

	/// <summary>
	/// Readonly and set only in the constructor, so NextMessage, Accept and Cancel all act on the
	/// same window.
	/// </summary>
	readonly DialogWindow dialog;

	// Shows the next message, as the window does on its update, and gives its title.
	string NextMessage()
	{
		// AutoUpdate brings up the next queued message. When none is showing, null is returned,
		// which the spell test uses to assert that no dialog came up at all.
		dialog.AutoUpdate();
		return DialogWindow.ShowingMessage ? dialog.title.TextBox.GetCurrentText() : null;
	}

	void Accept()
	{
		// Clicks the first accept button, which confirms the dialog now showing.
		dialog.accept[0].OnClickMethod();
	}

	void Cancel()
	{
		// Clicks the first cancel button. The training test uses it to close the no-premium dialog
		// before its second try.
		dialog.cancel[0].OnClickMethod();
	}

	// Runs frames until the server has received a request with this eventKey, then one more for its answer.
	static new GSData Sent(string eventKey)
	{
		// Gives up after 300 frames. If the request never came, the Single below throws and the
		// test fails. Single also throws when two requests share the key, so a test may expect
		// each eventKey only once.
		for (int i = 0; i < 300 && !GameSparksServer.Requests.Any(r => r.GetString("eventKey") == eventKey); i++)
			RunFrames(1);
		// The extra frame lets the server's answer be handled before the test checks the state.
		RunFrames(1);
		return GameSparksServer.Requests.Single(r => r.GetString("eventKey") == eventKey);
	}

	// The server's metadata as the game stores it in its cache: {"KEY": data}.
	static void Cache(string json)
	{
		// The save sits between PreSave and PostSave, as the game's own cache saving does. Callers
		// then call DeserializeCache for the key to read it into its config.
		CacheManager.CreateInstance();
		CacheManager.PreSave();
		CacheManager.SaveConfigCache(json.toJsonDict(), true);
		CacheManager.PostSave();
	}

	// The spells' levels (all alike) and the achievement a new level counts for: upgrading from level 1 costs 300 secondary and takes an hour; level 2 needs magic shop level 2.
	static MagicConfig LoadBallista(int secondary, int premium, int magicShopLevel)
	{
		// Every spell type except UNKNOWN gets the same two levels, so whichever type a code path
		// looks up has data. UNKNOWN is what GetUpgradeType reports when no upgrade is running.
		foreach (MagicManager.MAGIC_TYPE type in System.Enum.GetValues(typeof(MagicManager.MAGIC_TYPE)))
		{
			if (type == MagicManager.MAGIC_TYPE.UNKNOWN)
				continue;
			// Upgrading from the first level costs 300 secondary and 3600 s. The second level has
			// Unlock 2, which is checked against magicShopLevel.
			Cache("{\"" + type + "\":{\"Levels\":[" +
				"{\"Cost\":10,\"UpgradeCost\":300,\"UpgradeTime\":3600,\"Effect\":5,\"Unlock\":1}," +
				"{\"Cost\":20,\"UpgradeCost\":600,\"UpgradeTime\":7200,\"Effect\":8,\"Unlock\":2}]}}");
			CacheManager.DeserializeCache(type);
		}
		AchievementManager.CreateInstance();
		// A single achievement: SPELL_UNLOCK with a condition value of 7 and a reward of 10
		// premium. The tests' premium checks do not count it, so it is not reached here.
		Cache("{\"ACHIEVEMENTS\":[{\"ID\":1,\"RewardKey\":\"PREMIUM\",\"ConditionKey\":\"SPELL_UNLOCK\",\"Levels\":[{\"RewardValue\":10,\"ConditionValue\":7}]}]}");
		CacheManager.DeserializeCache(MiscCache.ACHIEVEMENTS);
		// The limit is set first, and high (10000), so the secondary loaded next sits well below
		// it.
		GameData.SetPlayerSecondaryLimit(10000);
		GameData.LoadPlayerSecondary(secondary);
		GameData.LoadPremium(premium);
		GameData.Magic.magicShopLevel = magicShopLevel;
		// The canned upgrade answer reports a cost of 300 and P 0. The premium test checks the
		// premium the client worked out itself.
		GameSparksServer.SetAnswer("SPELLS_UPGRADE", "{\"DATA\":{\"Success\":{\"Cost\":300,\"P\":0}}}");
		// Tests that call this again reuse the config object from the first call and only take the
		// new amounts and shop level.
		return MagicConfig.Load(MagicManager.MAGIC_TYPE.BALLISTA);
	}

	static void LoadBottles(string metaJson, string bottlesJson, int slots)
	{
		// Meta (each bottle type's data, such as its Reward) is loaded before the stacks. slots is
		// the number of unlocked slots, read back as BottleManager.UnlockedSlots.
		BottleManager.GameSparks.LoadMeta(((GSData)GSJson.From(metaJson)).BaseData);
		BottleManager.GameSparks.LoadBottles(((GSData)GSJson.From(bottlesJson)).BaseData, slots);
	}

	[Fact]
	public void UsingAResourceBottleAsksTheServerAndAddsItsReward()
	{
		// Three PRIMARY_S bottles worth 500 each, using 2 of them from 1000 primary: 1000 + 2 ×
		// 500 = 2000, and 3 − 2 = 1 bottle left.
		LoadBottles("{\"PRIMARY_S\":{\"Reward\":500}}", "{\"PRIMARY_S\":3}", 10);
		GameData.SetPlayerPrimaryLimit(10000);
		GameData.LoadPlayerPrimary(1000);

		BottleManager.UseBottle(Bottle.PRIMARY_S, 2, true, BottleManager.CreateLockItem());
		GSData sent = Sent("BOTTLE_USE");

		Assert.Equal("PRIMARY_S", sent.GetString("BOTTLE"));
		Assert.Equal(2, sent.GetInt("NR"));
		Assert.Equal(2000, GameData.Player.Primary);
		Assert.Equal(1, BottleManager.GetBottleStack(Bottle.PRIMARY_S));
	}

	[Fact]
	public void AnErrorAnswerToABottleLeavesTheBottleAndTheResources()
	{
		LoadBottles("{\"PRIMARY_S\":{\"Reward\":500}}", "{\"PRIMARY_S\":3}", 10);
		GameData.SetPlayerPrimaryLimit(10000);
		GameData.LoadPlayerPrimary(1000);
		// With an error answer, both must stay as they were: 1000 primary and 3 bottles.
		GameSparksServer.SetError("BOTTLE_USE", "{\"error\":\"no such bottle\"}");

		BottleManager.UseBottle(Bottle.PRIMARY_S, 1, true, BottleManager.CreateLockItem());
		Sent("BOTTLE_USE");

		Assert.Equal(1000, GameData.Player.Primary);
		Assert.Equal(3, BottleManager.GetBottleStack(Bottle.PRIMARY_S));
	}

	[Fact]
	public void AResourceBottlesRewardIsCutToTheRoomLeftInTheStorage()
	{
		LoadBottles("{\"PRIMARY_S\":{\"Reward\":500}}", "{\"PRIMARY_S\":3}", 10);
		// Room left is 1000 − 400 = 600. Three bottles would give 3 × 500 = 1500, which is cut to
		// 600.
		GameData.SetPlayerPrimaryLimit(1000);
		GameData.LoadPlayerPrimary(400);

		Assert.Equal(600, BottleManager.GetRewardValue(Bottle.PRIMARY_S, 3));

		// At 1000 of 1000 there is no room, so even one bottle is worth 0.
		GameData.LoadPlayerPrimary(1000);
		Assert.Equal(0, BottleManager.GetRewardValue(Bottle.PRIMARY_S, 1));
	}

	[Fact]
	public void BuyingABottleSlotSpendsPremiumAndTheServerAddsTheSlot()
	{
		LoadBottles("{}", "{}", 4);
		GameData.LoadPremium(50);
		bool bought = false;

		// BuySlot asks for confirmation first. NextMessage shows that dialog and Accept confirms
		// it. The request asks for one slot, and slots go from 4 to 5.
		BottleManager.BuySlot(delegate { bought = true; });
		NextMessage();
		Accept();
		GSData sent = Sent("BOTTLE_BUY_SLOT");

		Assert.Equal(1, sent.GetInt("HOW_MANY"));
		Assert.Equal(50 - BottleManager.SLOT_COST, GameData.Premium);
		Assert.Equal(5, BottleManager.UnlockedSlots);
		Assert.True(bought);
	}

	[Fact]
	public void ABottleSlotThePlayerCannotPayForIsRefused()
	{
		LoadBottles("{}", "{}", 4);
		// One premium short of the slot's cost. Accepting leads to the no-premium dialog; nothing
		// is spent and no request is sent.
		GameData.LoadPremium(BottleManager.SLOT_COST - 1);

		BottleManager.BuySlot(null);
		NextMessage();
		Accept();
		RunFrames(5);

		Assert.Equal(Translate.Simple("Dialog.NoPremiumTitle"), NextMessage());
		Assert.Equal(BottleManager.SLOT_COST - 1, GameData.Premium);
		Assert.Equal(4, BottleManager.UnlockedSlots);
		Assert.Empty(GameSparksServer.Requests);
	}

	[Fact]
	public void ASlotItemThePlayerHoldsIsUsedBeforePremium()
	{
		// Two ITEM_SLOT items and no premium. The slot comes from one item through BOTTLE_USE,
		// which leaves 1, and BOTTLE_BUY_SLOT is never sent.
		LoadBottles("{\"ITEM_SLOT\":{}}", "{\"ITEM_SLOT\":2}", 4);
		GameData.LoadPremium(0);

		BottleManager.BuySlot(null);
		NextMessage();
		Accept();
		GSData sent = Sent("BOTTLE_USE");

		Assert.Equal("ITEM_SLOT", sent.GetString("BOTTLE"));
		Assert.Equal(5, BottleManager.UnlockedSlots);
		Assert.Equal(1, BottleManager.GetBottleStack(Bottle.ITEM_SLOT));
		Assert.DoesNotContain(GameSparksServer.Requests, r => r.GetString("eventKey") == "BOTTLE_BUY_SLOT");
	}

	[Fact]
	public void UpgradingASpellSpendsItsCostStartsItsTimerAndTheServersSyncRaisesItsLevel()
	{
		// 1000 secondary, and shop level 2 meets level 2's Unlock of 2. 1000 − 300 = 700, and the
		// timer is set to 3600 s.
		MagicConfig ballista = LoadBallista(1000, 0, 2);

		MagicDetailsWindow.UpgradeSpell(ballista);
		GSData sent = Sent("SPELLS_UPGRADE");

		Assert.Equal("BALLISTA", sent.GetString("TYPE"));
		Assert.Equal(0, sent.GetInt("PREMIUM"));
		Assert.Equal(700, GameData.Player.Secondary);
		Assert.Equal(3600, GameData.Magic.UpgradeTime);
		Assert.Equal(MagicManager.MAGIC_TYPE.BALLISTA, GameData.Magic.GetUpgradeType);

		// The sync answer sets the level to 2, clears the running upgrade back to UNKNOWN and sets
		// Might to 120.
		GameSparksServer.SetAnswer("SPELLS_UPGRADE_SYNC", "{\"DATA\":{\"Success\":{\"Might\":120}}}");
		GS_Events.RequestEvent(GS_Events.SpellsUpgradeSync);
		Sent("SPELLS_UPGRADE_SYNC");

		Assert.Equal(2, GameData.Magic.GetMagicLevel(MagicManager.MAGIC_TYPE.BALLISTA));
		Assert.Equal(MagicManager.MAGIC_TYPE.UNKNOWN, GameData.Magic.GetUpgradeType);
		Assert.Equal(120, GameData.Might);
	}

	[Fact]
	public void ASpellUpgradeTheShopOrThePlayerCannotAffordIsRefused()
	{
		// Shop level 1 is below Unlock 2, so the upgrade is refused without any dialog.
		MagicConfig ballista = LoadBallista(1000, 0, 1);
		MagicDetailsWindow.UpgradeSpell(ballista);
		Assert.Null(NextMessage());

		// 100 secondary is 200 short of 300, and 1 premium cannot cover that, so the no-premium
		// dialog shows. No request is sent, and secondary, premium and the timer stay unchanged.
		LoadBallista(100, 1, 2);
		MagicDetailsWindow.UpgradeSpell(ballista);
		Assert.Equal(Translate.Simple("Dialog.NoPremiumTitle"), NextMessage());
		RunFrames(5);

		Assert.Empty(GameSparksServer.Requests);
		Assert.Equal(100, GameData.Player.Secondary);
		Assert.Equal(1, GameData.Premium);
		Assert.Equal(0, GameData.Magic.UpgradeTime);
	}

	[Fact]
	public void PremiumCoversTheSecondaryASpellUpgradeLacks()
	{
		// 100 secondary against a cost of 300: the missing 200 are paid in premium at
		// CurrencyExchange(200). The request is flagged PREMIUM 1, and secondary ends at 0.
		MagicConfig ballista = LoadBallista(100, 5, 2);

		MagicDetailsWindow.UpgradeSpell(ballista);
		NextMessage();
		Accept();
		GSData sent = Sent("SPELLS_UPGRADE");

		Assert.Equal(1, sent.GetInt("PREMIUM"));
		Assert.Equal(5 - GameData.CurrencyExchange(200), GameData.Premium);
		Assert.Equal(0, GameData.Player.Secondary);
		Assert.Equal(3600, GameData.Magic.UpgradeTime);
	}

	[Fact]
	public void CraftingARecipeSpendsItsCostsAndTheServerStartsTheCrafter()
	{
		// Crafting 3 of recipe 7: knowledge 500 − 3 × 100 = 200, dust 7 − 3 × 2 = 1, time 3 × 1h =
		// 10800 s. The new crafter is the last entry in CraftingArray.
		LoadBottles("{\"EVO_DUST\":{}}", "{\"EVO_DUST\":7}", 10);
		GameData.LoadExperiencePool(500);
		ItemCraftingWindow.Recipe recipe = new ItemCraftingWindow.Recipe(ItemCraftingWindow.RecipeCategory.EXP, ("{\"UID\":7,\"CreateItem\":\"HERO_XP_S\"," +
			"\"Cost\":{\"Time\":\"1h\",\"Knowledge\":100,\"Bottles\":{\"EVO_DUST\":2}},\"MinCraft\":1,\"MaxCraft\":10,\"PlusMinusStep\":1,\"IsHidden\":false}").toJsonDict());
		int craftersBusy = GameData.CraftingArray.Count;

		GS_Events.RequestEvent(GS_Events.AddBottle, recipe, (SimpleDelegate)delegate { }, 3);
		GSData sent = Sent("ADD_BOTTLE");

		Assert.Equal(7, sent.GetInt("UID"));
		Assert.Equal(3, sent.GetInt("CNT"));
		Assert.Equal(200, GameData.ExperiencePool);
		Assert.Equal(1, BottleManager.GetBottleStack(Bottle.EVO_DUST));
		GameData.CraftingRecipe crafting = GameData.CraftingArray.Last();
		Assert.Equal(craftersBusy + 1, GameData.CraftingArray.Count);
		Assert.Equal(7, crafting.RecipeUID);
		Assert.Equal(3, crafting.RecipeCNT);
		Assert.Equal(3 * 3600f, crafting.TimeLeft);
	}

	[Fact]
	public void PremiumSkipsTheRestOfAUnitsTrainingOnlyWhenThePlayerCanPay()
	{
		TrainingManager.CreateInstance();
		TrainingManager.Instance.RefreshTimes(0f, 600f);
		// cost is the premium price of skipping the 600 s left. The first try has one premium too
		// few and is refused. The second try has cost + 5 and ends with 5.
		int cost = GameData.TimeExchange(600f);
		GameData.LoadPremium(cost - 1);

		TrainingManager.Instance.PremiumSkipTime();
		NextMessage();
		Accept();
		Assert.Equal(Translate.Simple("Dialog.NoPremiumTitle"), NextMessage());
		// Closes the no-premium dialog before the second attempt, so the later NextMessage shows
		// that attempt's confirmation.
		Cancel();
		RunFrames(5);
		Assert.Equal(cost - 1, GameData.Premium);
		Assert.True(TrainingManager.Instance.IsTraining);
		Assert.Empty(GameSparksServer.Requests);

		GameData.LoadPremium(cost + 5);
		TrainingManager.Instance.PremiumSkipTime();
		NextMessage();
		Accept();
		Sent("UNIT_TRAIN_INSTANT");

		Assert.Equal(5, GameData.Premium);
		Assert.False(TrainingManager.Instance.IsTraining);
	}

	// Day one gives 50 premium and a bottle, day two 5 trophies; two days are left to collect.
	static void LoadDailyRewards()
	{
		Cache("{\"DAILY_REWARDS\":[{\"Rewards\":[{\"RewardType\":\"PREMIUM\",\"Value\":50},{\"RewardType\":\"BOTTLE\",\"Value\":\"PRIMARY_S\"}]}," +
			"{\"Rewards\":[{\"RewardType\":\"TROPHIES\",\"Value\":5}]}]}");
		// The bottle meta is loaded because day one gives a PRIMARY_S bottle. Bottle stacks start
		// empty, so the check after collecting expects exactly 1.
		CacheManager.DeserializeCache(MiscCache.DAILY_REWARDS);
		LoadBottles("{\"PRIMARY_S\":{\"Reward\":500}}", "{}", 10);
		GameData.LoadPremium(0);
		GameData.SetTrophies(0);
		// Index 0 is the first day. With two days left and the day not yet taken, collecting is
		// allowed.
		GameData.DailyReward = 0;
		GameData.DailyLeft = 2;
		GameData.DailyTaken = false;
	}

	[Fact]
	public void CollectingTheDailyRewardGivesTheDaysRewardsAndTellsTheServer()
	{
		LoadDailyRewards();
		// The answer moves the day to RD 1 and sets Might to 77. One of the two days is still
		// left, so the day does not count as taken.
		GameSparksServer.SetAnswer("DAILY_REWARD", "{\"DATA\":{\"Success\":{\"Might\":77,\"RD\":1,\"P\":50,\"T\":0}}}");

		GameData.CollectDailyReward(true);
		Sent("DAILY_REWARD");

		Assert.Equal(50, GameData.Premium);
		Assert.Equal(1, BottleManager.GetBottleStack(Bottle.PRIMARY_S));
		Assert.Equal(1, GameData.DailyReward);
		Assert.False(GameData.DailyTaken);
		Assert.Equal(77, GameData.Might);
	}

	[Fact]
	public void TheLastDailyRewardWrapsToTheFirstDayAndNothingMoreIsGivenThatDay()
	{
		LoadDailyRewards();
		// Index 1 is the last of the two days. Collecting it without the server (false) gives 5
		// trophies, wraps the index to 0 and marks the day taken. The second call then gives
		// nothing, and the request list stays empty.
		GameData.DailyReward = 1;
		GameData.DailyLeft = 1;

		GameData.CollectDailyReward(false);
		GameData.CollectDailyReward(true);
		RunFrames(5);

		Assert.Equal(5, GameData.Trophies);
		Assert.Equal(0, GameData.Premium);
		Assert.Equal(0, GameData.DailyReward);
		Assert.True(GameData.DailyTaken);
		Assert.Empty(GameSparksServer.Requests);
	}

	// The references the GUI loads: every material, every hero's avatar and miniature.
	static void LoadReferences()
	{
		// Every reference list is empty except materials, which holds one entry per MATERIAL_KEY
		// so a lookup by any key finds one. CommonReferences gets one entry per avatar key, with
		// no sprite set.
		ReferenceDictionary references = Prefab("GUI/ReferenceDictionary").AddComponent<ReferenceDictionary>();
		references.bottles = references.uiElements = references.glows = references.spells = references.statsIcons =
			references.taskCategoryIcons = references.bossFrames = references.numbers = new ReferenceDictionary.ReferenceElement[0];
		references.colors = new ReferenceDictionary.ReferenceColorElement[0];
		references.materials = System.Enum.GetValues(typeof(ReferenceDictionary.MATERIAL_KEY)).Cast<ReferenceDictionary.MATERIAL_KEY>()
			.Select(key => new ReferenceDictionary.ReferenceMaterialElement { key = key, material = new Material((Shader)null) }).ToArray();
		Prefab("GUI/CommonReferences").AddComponent<CommonReferences>().SpriteReferences = System.Enum.GetValues(typeof(CommonReferences.EAvatar))
			.Cast<CommonReferences.EAvatar>().Select(avatar => new CommonReferences.SpritePseudoDictionary { key = avatar }).ToArray();
	}

	// A part of a prefab on a child of its own: a text over its TextBox, a button with its sprite and collider.
	static T Part<T>(GameObject parent) where T : Component
	{
		// The part is made on a new child named after its type.
		return (T)Part(parent, typeof(T));
	}

	static Component Part(GameObject parent, System.Type type)
	{
		GameObject go = new GameObject(type.Name);
		go.transform.parent = parent.transform;
		// A button's SpriteRenderer and BoxCollider2D are added before the button itself, so both
		// are already on the object when the button component is added.
		if (typeof(ButtonScript).IsAssignableFrom(type))
		{
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<BoxCollider2D>();
		}
		Component part = go.AddComponent(type);
		// A TextBoxWidthScript gets its TextBox on the same child.
		if (part is TextBoxWidthScript text)
			text.TextBox = go.AddComponent<CatlikeCoding.TextBox.TextBox>();
		return part;
	}

	// Gives a script each object, sprite, text and button it declares, as parts of its prefab.
	static T Fill<T>(T script) where T : Component
	{
		// DeclaredOnly: only public fields that T itself declares are filled, not inherited ones.
		// GameObject fields get a child holding a SpriteRenderer; component fields get a child of
		// their own type made by Part. Other fields are left alone.
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (field.FieldType == typeof(GameObject))
				field.SetValue(script, Part<SpriteRenderer>(script.gameObject).gameObject);
			else if (typeof(Component).IsAssignableFrom(field.FieldType))
				field.SetValue(script, Part(script.gameObject, field.FieldType));
		}
		return script;
	}

	// The bottle slot's prefab: its sprite, the button it refers to, its texts' renderers of the clipped style.
	static GameObject BottleSlot()
	{
		GameObject slot = Prefab("GUI/Prefabs/BottleSlot");
		slot.AddComponent<SpriteRenderer>();
		// Fill runs first, so the loop below finds the text boxes that Fill's parts created.
		slot.AddComponent<BottleButtonReferenceScript>().childScript = Fill(Part<BottleButtonScript>(slot));
		foreach (CatlikeCoding.TextBox.TextBox text in slot.GetComponentsInChildren<CatlikeCoding.TextBox.TextBox>())
		{
			// Each text box gets a child TextRenderer named clipx with its own material.
			CatlikeCoding.TextBox.TextRenderer clipped = Part<CatlikeCoding.TextBox.TextRenderer>(text.gameObject);
			clipped.name = "clipx";
			clipped.sharedMaterial = new Material((Shader)null);
		}
		return slot;
	}

	// The metadata of DOMINATOR, the one hero type of these tests, and the server's HEROES_LOAD answer: hero 5 of that type.
	static void LoadDominator(string hero)
	{
		ResourceManager.CreateInstance();
		HeroManager.CreateInstance();
		InvadersManager.CreateInstance();
		Cache("{\"HEROIC_ABSTRACT\":{\"AHealth\":100,\"ADPS\":10,\"ScaleToMax\":20,\"STAR_STEP\":0.1,\"STAR_STEP_LEGEND\":0.2," +
			"\"COMMON\":1,\"RARE\":1.2,\"EPIC\":1.4,\"LEGEND\":1.6,\"Range\":{\"SHORT\":{\"Value\":1,\"HealthMod\":1,\"DamageMod\":1}}," +
			"\"Role\":{\"TANK\":{\"HealthMod\":1.5,\"DamageMod\":0.8}},\"AttackSpeed\":{\"NORMAL\":1}," +
			"\"Might\":{\"COMMON_0\":1,\"RARE_0\":1,\"EPIC_0\":1,\"LEGEND_0\":1,\"COMMON_1\":1,\"RARE_1\":1,\"EPIC_1\":1,\"LEGEND_1\":1," +
			"\"COMMON_2\":1,\"RARE_2\":1,\"EPIC_2\":1,\"LEGEND_2\":1,\"COMMON_3\":1,\"RARE_3\":1,\"EPIC_3\":1,\"LEGEND_3\":1," +
			"\"Talent\":[1],\"Skill\":[1],\"Attribute\":[1]}}}");
		// HeroicAbstract is read straight from the misc cache, before DOMINATOR's own config is
		// deserialized below.
		HeroicAbstract.Load((IDictionary<string, object>)CacheManager.GetCache(MiscCache.HEROIC_ABSTRACT)["HEROIC_ABSTRACT"]);
		Cache("{\"DOMINATOR\":{\"AttackType\":\"GROUND\",\"BaseSpeed\":1,\"Rarity\":\"RARE\",\"Class\":\"TANK\",\"Role\":\"TANK\"," +
			"\"Range\":\"SHORT\",\"AttackSpeed\":\"NORMAL\",\"SkillConst\":{\"CanTargetUnits\":true,\"CanTargetBuildings\":false,\"CanTargetNothing\":false,\"Type\":\"DISABLED\",\"Priority\":0,\"EnergyBlock\":0},\"SkillScaling\":" +
			"{\"Damage\":{\"Base\":10,\"Gain\":1,\"Every\":1},\"Heal\":{\"Base\":10,\"Gain\":1,\"Every\":1}}}}");
		CacheManager.DeserializeCache(HeroType.DOMINATOR);
		Cache("{\"RARITY_UPGRADE\":{}}");
		CacheManager.DeserializeCache(MiscCache.RARITY_UPGRADE);
		// The hero string is spliced into hero ID_5's fields, so each test sets that hero's level
		// and talent.
		GameSparksServer.SetAnswer("HEROES_LOAD", J("{'DATA':{'Success':{'ServerTime':1500000000000,'HeroesData':{'ID_5':{'HeroType':'DOMINATOR'," + hero + "}}}}}"));
	}

	// Hero 5 chosen in the hero shop's details window; the GUI's references, the window frame and the bottle slot prefab; a window of the hero shop after its start and before it is shown.
	static T OpenHeroShopWindow<T>(WindowType type) where T : GenericWindow
	{
		// The hero must be loaded from HEROES_LOAD before the window starts, because the details
		// window points at hero 5.
		LoadDominator("'Level':1,'SkillLevel':0,'TalentType':0,'TalentLevel':1");
		Request(GS_Events.HeroesLoad, false);
		LoadReferences();
		BottleSlot();
		CreateWindowFrame();
		HeroShopHeroDetailsWindow details = new GameObject("HeroDetails").AddComponent<HeroShopHeroDetailsWindow>();
		details.HeroId = 5;
		// The details window is registered under the same "WindowType." key form as the window
		// under test.
		ElementManager.Add("WindowType." + WindowType.HERO_SHOP_HERO_DETAILS, details.gameObject);
		// The window is filled before its start, so its declared parts exist when ExecuteSafeStart
		// runs. Start, game load and the pre-show step are then called in that order.
		T window = Fill(new GameObject(type.ToString()).AddComponent<T>());
		ElementManager.Add("WindowType." + type, window.gameObject);
		window.ExecuteSafeStart();
		window.ExecuteSafeGameLoad();
		window.BeforeWindowIsShown();
		return window;
	}

	// The GUI's references and the dialog's placeholder that shows the bottle's slot, as a bottle's use dialog has them.
	void ShowBottleSlotInDialog()
	{
		LoadReferences();
		dialog.replacePlaceholderScript = Child<ReplacePlaceholderScript>(dialog.gameObject);
		// MANUAL keeps the placeholder from being swapped on its own; the swap happens when the
		// bottle's dialog asks for it.
		dialog.replacePlaceholderScript.executeTime = ReplacePlaceholderScript.ExecuteTime.MANUAL;
		dialog.replacePlaceholderScript.replaceWith = BottleSlot();
	}

	// The queue goes on: the next request is sent.
	static void AssertTheQueueGoesOn()
	{
		// Sent only finds this request if the queue was not left blocked by the test's earlier
		// request.
		GS_Events.RequestEvent(GS_Events.HeroSetStoreXP, 5, true);
		Assert.Equal(5, Sent("HERO_SET_STOREXP").GetInt("HERO_ID"));
	}

	[Fact]
	public void AHeroWonAsDailyRewardJoinsTheHeroesTheServerSendsBack()
	{
		LoadDominator("'Level':1,'SkillLevel':0,'TalentType':0,'TalentLevel':1");
		Cache("{\"DAILY_REWARDS\":[{\"Rewards\":[{\"RewardType\":\"HERO\",\"Value\":\"DOMINATOR\"}]}]}");
		CacheManager.DeserializeCache(MiscCache.DAILY_REWARDS);
		GameData.DailyReward = 0;
		GameData.DailyLeft = 1;
		GameData.DailyTaken = false;
		GameSparksServer.SetAnswer("DAILY_REWARD", "{\"DATA\":{\"Success\":{\"Might\":90,\"RD\":1,\"P\":0,\"T\":0}}}");

		GameData.CollectDailyReward(true);
		Sent("DAILY_REWARD");
		Sent("HEROES_LOAD");

		Hero hero = HeroManager.DictionaryOfHeroes[5];
		Assert.Equal(HeroType.DOMINATOR, hero.HeroType);
		Assert.Equal(Rarity.RARE, hero.Rarity);
		Assert.Contains(5, HeroManager.AvailableHeroes);
	}

	[Fact]
	public void ASafeTalentUpgradeFromItsDialogSpendsPremiumAndTakesTheServersLevel()
	{
		TalentConfig.Set(TalentType.SCHOLAR, Data("{'BonusXP':[0.1,0.2,0.3,0.4]}").BaseData);
		// Hero 5 at level 10 with talent type 1 at level 2. The safe roll is sent with IS_CERTAIN
		// 1, and premium goes from 300 to 50, so that roll costs 250 here.
		LoadDominator("'Level':10,'SkillLevel':0,'TalentType':1,'TalentLevel':2");
		Request(GS_Events.HeroesLoad, false);
		GameData.LoadPremium(300);
		GameObject go = new GameObject("UpgradeTalentDialog");
		UpgradeTalentDialog talentDialog = go.AddComponent<UpgradeTalentDialog>();
		talentDialog.cheapContainer = new GameObject("Cheap");
		talentDialog.safeContainer = new GameObject("Safe");
		talentDialog.placeholder = new GameObject("Placeholder");
		talentDialog.cheapRollButton = Child<ButtonScript>(go);
		talentDialog.safeRollButton = Child<ButtonScript>(go);
		talentDialog.cancelButton = Child<ButtonScript>(go);
		talentDialog.titleLabel = talentDialog.cheapRollCostLabel = talentDialog.cheapRollChanceLabel = talentDialog.safeRollCostLabel =
			talentDialog.safeRollChanceLabel = talentDialog.descriptionLabel = Child<CatlikeCoding.TextBox.TextBox>(go);
		bool done = false;
		Answer("HERO_TALENT_UPGRADE", "{'Level':3,'Might':40}");

		Fill(Prefab("GUI/Prefabs/SkillIcon").AddComponent<SkillIconScript>());
		// The first callback sets done; the test asserts that it ran.
		talentDialog.Open(HeroManager.DictionaryOfHeroes[5].Talent, 5, () => done = true, () => { });
		RunFrames(1);
		talentDialog.safeRollButton.OnClickMethod();
		NextMessage();
		Accept();
		GSData sent = Sent("HERO_TALENT_UPGRADE");

		Assert.Equal(5, sent.GetInt("HERO_ID"));
		Assert.Equal(1, sent.GetInt("IS_CERTAIN"));
		Assert.Equal(50, GameData.Premium);
		Assert.Equal(2, HeroManager.DictionaryOfHeroes[5].Talent.Level);
		Assert.Equal(40, GameData.Might);
		Assert.True(done);
		AssertTheQueueGoesOn();
	}

	[Fact]
	public void FeedingHeroXPSendsTheBottlesAndTakesTheServersStoredXP()
	{
		Cache("{\"XP_TABLE\":[100,200,300]}");
		CacheManager.DeserializeCache(MiscCache.XP_TABLE);
		AchievementManager.CreateInstance();
		Cache("{\"ACHIEVEMENTS\":[{\"ID\":1,\"RewardKey\":\"PREMIUM\",\"ConditionKey\":\"HERO_LEVEL\",\"Levels\":[{\"RewardValue\":10,\"ConditionValue\":5}]}]}");
		CacheManager.DeserializeCache(MiscCache.ACHIEVEMENTS);
		LoadBottles("{\"HERO_XP_S\":{\"Reward\":60}}", "{\"HERO_XP_S\":3}", 10);
		Prefab("FxPrefabs/xHeroLevelUp");
		HeroShopHeroConsumeHeroExpWindow window = OpenHeroShopWindow<HeroShopHeroConsumeHeroExpWindow>(WindowType.HERO_SHOP_HERO_CONSUME_HERO_EXP);
		Answer("HERO_CONSUME_HERO_EXP", "{'Might':70,'StoreXP':900,'MercenaryInfo':{'HeroLevel':4,'TalentLevel':1,'SkillLevel':2}}");

		// Two small bottles, 120 XP: level 2 (100 XP) and 20 XP over.
		BottleButtonScript bottle = window.GetComponentsInChildren<BottleButtonScript>().Single(b => b.Bottle == Bottle.HERO_XP_S);
		bottle.OnClickMethod();
		bottle.OnClickMethod();
		window.confirmExpButton.OnClickMethod();
		GSData sent = Sent("HERO_CONSUME_HERO_EXP");

		// S, M, L and XL count bottles of each size. Only two S bottles go out, for hero 5.
		Assert.Equal(new long?[] { 5, 2, 0, 0, 0 }, new[] { "ID", "S", "M", "L", "XL" }.Select(f => sent.GetLong(f)));
		Assert.Equal(1, BottleManager.GetBottleStack(Bottle.HERO_XP_S));
		Assert.Equal(2, HeroManager.DictionaryOfHeroes[5].Level);
		Assert.Equal(20, HeroManager.DictionaryOfHeroes[5].Experience);
		// The answer's StoreXP of 900 becomes the experience pool, and its MercenaryInfo sets
		// MercenaryManager.HeroLevel to 4.
		Assert.Equal(900, GameData.ExperiencePool);
		Assert.Equal(70, GameData.Might);
		Assert.Equal(4, MercenaryManager.HeroLevel);
		AssertTheQueueGoesOn();
	}

	[Fact]
	public void FeedingSkillXPSendsTheBottlesAndTheHeroBottles()
	{
		// Only RARE has a skill level lock (1000). SORCERER is loaded as a COMMON hero bottle.
		Cache("{\"SKILLLEVELLOCK\":{\"COMMON\":[],\"RARE\":[1000],\"EPIC\":[],\"LEGEND\":[]}}");
		CacheManager.DeserializeCache(MiscCache.SKILLLEVELLOCK);
		LoadBottles("{\"SKILL_XP_S\":{\"Reward\":10},\"SORCERER\":{\"Rarity\":\"COMMON\"}}", "{\"SKILL_XP_S\":2,\"SORCERER\":1}", 10);
		Prefab("GUI/Prefabs/AvatarMiniature").AddComponent<BoxCollider2D>();
		UnitManager.CreateInstance();
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		// The camera is tagged MainCamera and also registered under "GUI" before CameraElement is
		// created.
		ElementManager.Add("GUI", camera.AddComponent<Camera>().gameObject);
		CameraElement.Create();
		Fill(Prefab("GUI/Prefabs/SkillIcon").AddComponent<SkillIconScript>());
		HeroShopHeroConsumeSkillExpWindow window = OpenHeroShopWindow<HeroShopHeroConsumeSkillExpWindow>(WindowType.HERO_SHOP_HERO_CONSUME_SKILL_EXP);
		Answer("HERO_CONSUME_SKILL_EXP", "{'Might':80}");

		window.GetComponentsInChildren<BottleButtonScript>().Single(b => b.Bottle == Bottle.SKILL_XP_S).OnClickMethod();
		window.GetComponentsInChildren<BottleButtonScript>().Single(b => b.Bottle == Bottle.SORCERER).OnClickMethod();
		window.confirmExpButton.OnClickMethod();
		GSData sent = Sent("HERO_CONSUME_SKILL_EXP");

		// One S skill bottle is sent. The SORCERER hero bottle goes into H_I by type, with a count
		// of 1, and HEROES stays empty.
		Assert.Equal(new long?[] { 5, 1, 0, 0, 0 }, new[] { "ID", "S", "M", "L", "XL" }.Select(f => sent.GetLong(f)));
		Assert.Empty(sent.GetStringList("HEROES"));
		Assert.Equal(1, sent.GetObject("H_I").GetInt("SORCERER"));
		Assert.Equal(80, GameData.Might);
		AssertTheQueueGoesOn();
	}

	[Fact]
	public void UsingAHeroBottleAsksTheServerAndTheHeroJoinsTheHeroes()
	{
		LoadDominator("'Level':1,'SkillLevel':0,'TalentType':0,'TalentLevel':1");
		LoadBottles("{\"DOMINATOR\":{}}", "{\"DOMINATOR\":1}", 10);
		ShowBottleSlotInDialog();

		BottleManager.UseBottleWithAction(Bottle.DOMINATOR);
		// The dialog title is the bottle kind's text, a space, then the hero's name.
		Assert.Equal(Translate.Simple("Bottle.Hero") + " " + Translate.Simple("Hero.DOMINATOR"), NextMessage());
		Accept();
		Assert.Equal("DOMINATOR", Sent("BOTTLE_USE").GetString("BOTTLE"));
		Sent("HEROES_LOAD");

		Assert.Equal(HeroType.DOMINATOR, HeroManager.DictionaryOfHeroes[5].HeroType);
		// The single DOMINATOR bottle is used up, going from 1 to 0.
		Assert.Equal(0, BottleManager.GetBottleStack(Bottle.DOMINATOR));
		AssertTheQueueGoesOn();
	}

	[Fact]
	public void UsingAUnitBottleAsksTheServer()
	{
		LoadBottles("{\"VIKING\":{}}", "{\"VIKING\":1}", 10);
		ShowBottleSlotInDialog();

		BottleManager.UseBottleWithAction(Bottle.VIKING);
		Assert.Equal(Translate.Simple("Bottle.Unit") + " " + Translate.Simple("Unit.VIKING"), NextMessage());
		Accept();

		// Unlike the hero bottle, no HEROES_LOAD follows. The test only checks that the unit
		// bottle was sent.
		Assert.Equal("VIKING", Sent("BOTTLE_USE").GetString("BOTTLE"));
	}

	[Fact]
	public void APremiumPackTheStoreDoesNotSellLeavesThePremiumAndAsksTheServerNothing()
	{
		new GameObject("IAPManager").AddComponent<IAPManager>();
		GameData.LoadPremium(10);

		// Buying the 600 pack brings up the error dialog, premium stays at 10, and no request goes
		// out.
		IAPManager.Instance.PurchasePremium(600, false);
		RunFrames(5);

		Assert.Equal(Translate.Simple("Dialog.ErrorTitle"), NextMessage());
		Assert.Equal(10, GameData.Premium);
		Assert.Empty(GameSparksServer.Requests);
	}
}
