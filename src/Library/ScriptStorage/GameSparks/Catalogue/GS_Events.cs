public partial class GS_Events
{
	/// <summary>
	/// GetParam as this part calls it, with an empty params array.
	/// </summary>
	private static T GetParam<T>(int num, params object[] args)
	{
		return GS_Events.GetParam<T>(num);
	}

	public static void DevUnshield()
	{
		GameSparks.Api.Requests.LogEventRequest_DEV_UNSHIELD logEventRequest_DEV_UNSHIELD = new GameSparks.Api.Requests.LogEventRequest_DEV_UNSHIELD();
		// The callback is stored in the shared instance.lastCallback before Send, so that field
		// holds the handler of the request built most recently; most methods below follow this
		// pattern.
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			// Every local effect in these callbacks is gated on noErrors from OnReceive, and the
			// reply's fields are read from its success object.
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				ShieldDisplayScript shieldDisplayScript = ElementManager.GetIfContains<ShieldDisplayScript>("ShieldDisplay");
				if (shieldDisplayScript != null)
				{
					shieldDisplayScript.SetShieldTime(0L);
				}
			}
		};
		logEventRequest_DEV_UNSHIELD.Send(instance.lastCallback);
	}

	/// <summary>
	/// DEV_RESET_AD takes no parameters. The local ad timer is reset only after the server accepts
	/// the event, so a failed reply leaves the client timer unchanged.
	/// </summary>
	public static void DevResetAd()
	{
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("DEV_RESET_AD");
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				AdManager.DevResetTimer();
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// On success, DEV_OLD_ACC shows the sync shield and then queues a change to the Village
	/// gameplay type through RequestEvent. DevProgress and DevResBoss use the same reload sequence.
	/// </summary>
	public static void DevOldAcc()
	{
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("DEV_OLD_ACC");
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				// This is the same SyncEventShield that LoadGameCoroutine hides at its end. Show
				// runs before the Village change is queued.
				ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
				GS_Events.RequestEvent(new SimpleDelegate(GS_Events.ChangeGameplayType), new object[]
				{
					GameplayType.Village
				});
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// The local handling is identical to DevOldAcc; only the event name sent differs.
	/// </summary>
	public static void DevProgress()
	{
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("DEV_PROGRESS");
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
				GS_Events.RequestEvent(new SimpleDelegate(GS_Events.ChangeGameplayType), new object[]
				{
					GameplayType.Village
				});
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameter 0 must be a LockItem. It is read when the request is built and captured by the
	/// callback, which releases it only on an error-free reply, before starting the same village
	/// reload as DevOldAcc.
	/// </summary>
	public static void DevResBoss()
	{
		LockItem li = GS_Events.GetParam<LockItem>(0, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_DEV_RES_BOSS logEventRequest_DEV_RES_BOSS = new GameSparks.Api.Requests.LogEventRequest_DEV_RES_BOSS();
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				li.Release();
				ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
				GS_Events.RequestEvent(new SimpleDelegate(GS_Events.ChangeGameplayType), new object[]
				{
					GameplayType.Village
				});
			}
		};
		logEventRequest_DEV_RES_BOSS.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameter 0 is a LockItem and parameter 1 is the map id, sent as MapID. On success the lock
	/// is released and the server's Text field is shown in a dialog titled Result.
	/// </summary>
	public static void DevHashDungeon()
	{
		LockItem li = GS_Events.GetParam<LockItem>(0, new object[0]);
		string mapId = GS_Events.GetParam<string>(1, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("DEV_HASH_DUNGEON");
		logEventRequest_Manual.SetString("MapID", mapId);
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				li.Release();
				DialogWindow.AddMessage("Result", onReceiveStruct.success.GetString("Text"), null, false, null, null, null);
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameters are read by position: 0 is a LockItem, 1 the current step, 2 whether this is the
	/// last step, and 3 the total number of steps. None of them is sent with the request; they only
	/// drive the progress text and the final step.
	/// </summary>
	public static void DevCompareMetadata()
	{
		LockItem li = GS_Events.GetParam<LockItem>(0, new object[0]);
		int step = GS_Events.GetParam<int>(1, new object[0]);
		bool isLast = GS_Events.GetParam<bool>(2, new object[0]);
		int maxStep = GS_Events.GetParam<int>(3, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("DEV_COMPARE_METADATA");
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				string description = onReceiveStruct.success.GetString("Description");
				// Builds the lock's progress text. For example, step 3, maxStep 10 and Description
				// "x" give "Processing Metadata: 3/10", a newline, then "x".
				li.text = string.Concat(new object[]
				{
					"Processing Metadata: ",
					step,
					"/",
					maxStep,
					"\n",
					description
				});
				// Only the last step releases the lock and shows a dialog whose confirm delegate
				// is CoreScript.Quit. Earlier steps keep the lock held and only update its text.
				if (isLast)
				{
					li.Release();
					DialogWindow.AddMessage("Gotowe", "Gra zostanie teraz zamknięta, by przy uruchomieniu pobrać nowe metadane.", new SimpleDelegate(CoreScript.Quit), false, null, null, null);
				}
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// DEV_UBER_CLEAR, DEV_UBER_RESET and DEV_THE_END_OF_UBER change no local state; each callback
	/// only passes the reply to OnReceive.
	/// </summary>
	public static void DevUberClear()
	{
		GameSparks.Api.Requests.LogEventRequest_DEV_UBER_CLEAR logEventRequest_DEV_UBER_CLEAR = new GameSparks.Api.Requests.LogEventRequest_DEV_UBER_CLEAR();
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceive(response);
		};
		logEventRequest_DEV_UBER_CLEAR.Send(instance.lastCallback);
	}

	public static void DevUberReset()
	{
		GameSparks.Api.Requests.LogEventRequest_DEV_UBER_RESET logEventRequest_DEV_UBER_RESET = new GameSparks.Api.Requests.LogEventRequest_DEV_UBER_RESET();
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceive(response);
		};
		logEventRequest_DEV_UBER_RESET.Send(instance.lastCallback);
	}

	public static void DevTheEndOfUber()
	{
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("DEV_THE_END_OF_UBER");
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceive(response);
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameter 0 is a LockItem. LimitManager.DevUnlimitLocal runs before the lock is released,
	/// and both happen only when the server reports no errors.
	/// </summary>
	public static void DevUnlimit()
	{
		LockItem li = GS_Events.GetParam<LockItem>(0, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_DEV_UNLIMIT logEventRequest_DEV_UNLIMIT = new GameSparks.Api.Requests.LogEventRequest_DEV_UNLIMIT();
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				LimitManager.DevUnlimitLocal();
				li.Release();
			}
		};
		logEventRequest_DEV_UNLIMIT.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameter 0 is a LockItem. It is released as soon as an error-free reply arrives, before the
	/// dialog opens.
	/// </summary>
	public static void DevSuperHero()
	{
		LockItem li = GS_Events.GetParam<LockItem>(0, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("DEV_SUPERHERO");
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				li.Release();
				string heroValue = onReceiveStruct.success.GetString("Value");
				string text = onReceiveStruct.success.GetString("Error");
				bool reload = false;
				// A present Value means the server granted a hero. Its name is converted to
				// HeroType and translated under the "Hero." key prefix, and reload is set. Without
				// Value, the dialog shows the server's Error string instead.
				if (heroValue != null)
				{
					reload = true;
					text = Translate.Simple("Hero." + SpecialMath.ToEnum<HeroType>(heroValue), false);
				}
				// The dialog's delegate captures reload. The village reload therefore starts only
				// after the player dismisses the dialog, and only when a hero was granted.
				DialogWindow.AddMessage("Adopcja", "Ty hakerze ty.\nAdoptowałeś " + text, delegate
				{
					if (reload)
					{
						ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
						GS_Events.RequestEvent(new SimpleDelegate(GS_Events.ChangeGameplayType), new object[]
						{
							GameplayType.Village
						});
					}
				}, false, null, null, null);
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameter 0 decides whether heroes are reloaded afterwards. When it is true and the reply
	/// has no errors, HeroesLoad is queued with false as its argument.
	/// </summary>
	public static void DevInvadeReset()
	{
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("DEV_INVADE_RESET");
		bool reloadHeroes = GS_Events.GetParam<bool>(0, new object[0]);
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors && reloadHeroes)
			{
				GS_Events.RequestEvent(new SimpleDelegate(GS_Events.HeroesLoad), new object[]
				{
					false
				});
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// On success every farm in Farm.AllFarms gets setTime(1, 0) and then RecievedRespose with
	/// NOTHING and 0. An empty AllFarms makes this a no-op.
	/// </summary>
	public static void DevHarvestReady()
	{
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("DEV_READY_HARVEST");
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				foreach (Farm farm in Farm.AllFarms)
				{
					farm.setTime(1L, 0L);
					farm.RecievedRespose(Farm.resourceType.NOTHING, 0);
				}
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	public static void GetVersion()
	{
		// Parameter 0 is the VersionDelegate that receives the result. It is called only on an
		// error-free reply, so on failure the caller gets no answer through it.
		GS_Events.VersionDelegate versionDelegate = GS_Events.GetParam<GS_Events.VersionDelegate>(0, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("GET_VERSION");
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				// Info is read from the response's ScriptData directly, by casting to
				// GSTypedResponse, rather than from onReceiveStruct.success.
				GameSparks.Core.GSData info = ((GameSparks.Core.GSTypedResponse)response).ScriptData.GetObject("Info");
				bool banned = false;
				long banTime = 0L;
				// A ban is signalled by the mere presence of the BAN key; when it is absent,
				// banned stays false and banTime stays 0. BAN, when present, and WAIT_FOR_MARKET
				// must both hold values, or Value throws.
				if (info.ContainsKey("BAN"))
				{
					banned = true;
					banTime = info.GetLong("BAN").Value;
				}
				// The delegate receives the required client version string, the market-wait flag,
				// the ban flag and the ban time, in that order.
				versionDelegate(info.GetString("REQUIRED_CLIENT_VERSION"), info.GetBoolean("WAIT_FOR_MARKET").Value, banned, banTime);
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameter 0 is the attendance day. It is used only for analytics and is not sent with the
	/// request.
	/// </summary>
	public static void AttendanceCollect()
	{
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("ATTENDANCE_COLLECT");
		int day = GS_Events.GetParam<int>(0, new object[0]);
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			// A reply without Reward changes nothing locally. With one, Item is parsed as a bottle
			// and Count copies are added (for example, Count 3 adds three of that bottle), and the
			// same day, bottle and count are logged.
			if (onReceiveStruct.noErrors && onReceiveStruct.success.ContainsKey("Reward"))
			{
				GameSparks.Core.GSData reward = onReceiveStruct.success.GetObject("Reward");
				Bottle bottle = BottleManager.ParseBottle(reward.GetString("Item"));
				int count = reward.GetInt("Count").Value;
				BottleManager.GameSparks.Add(bottle, count);
				AnalyticsManager.LogAttendance(day, bottle, count);
			}
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	public static void LoadGame()
	{
		GameSparks.Api.Requests.LogEventRequest_GAME_LOAD logEventRequest_GAME_LOAD = new GameSparks.Api.Requests.LogEventRequest_GAME_LOAD();
		// Parameter 0 is sent as WHA. The selected language code is upper-cased for LANG, so "en"
		// becomes "EN".
		logEventRequest_GAME_LOAD.Set_WHA(GS_Events.GetParam<int>(0, new object[0]));
		logEventRequest_GAME_LOAD.Set_LANG(GlobalController.SelectedLangCode.ToUpper());
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				// The reply is not applied inside the callback. It is handed to LoadGameCoroutine
				// on the shared asyncCoroutineExecutor, which spreads the work over several
				// frames.
				instance.asyncCoroutineExecutor.StartCoroutine(GS_Events.LoadGameCoroutine(response));
			}
		};
		// Unlike the other requests here, this Send call gets a second argument of 60.
		logEventRequest_GAME_LOAD.Send(instance.lastCallback, 60);
	}

	/// <summary>
	/// Mails must be a list whose elements are each a string-keyed dictionary; any other element
	/// type makes the cast throw. Each mail goes to MailManager.AddMail with the server time and
	/// false, and an empty list adds nothing.
	/// </summary>
	public static void LoadMails(GameSparks.Core.GSData item, long serverTime)
	{
		System.Collections.Generic.IEnumerable<object> enumerable = (System.Collections.Generic.IEnumerable<object>)item.BaseData["Mails"];
		foreach (object current in enumerable)
		{
			System.Collections.Generic.IDictionary<string, object> dictionary = (System.Collections.Generic.IDictionary<string, object>)current;
			MailManager.AddMail(dictionary, serverTime, false);
		}
	}

	/// <summary>
	/// Applies the answer of GAME_LOAD: the player's data, then the village, heroes and spells, then the limits, mails, bottles,
	/// items, quests, attendance, dungeons, cyclic and bonus events, achievements and friends, a frame apart; the other requests wait meanwhile (isAsyncLoading).
	/// </summary>
	static System.Collections.IEnumerator LoadGameCoroutine(GameSparks.Api.Responses.LogEventResponse response)
	{
		// The flag is set first so that it stays true across every yield below. It is cleared only
		// after the last loader has run.
		instance.isAsyncLoading = true;
		// Every value read with .Value in this method must be present in the reply. Otherwise
		// Value on the null result throws and ends the coroutine before isAsyncLoading is cleared.
		GameSparks.Core.GSData success = response.ScriptData.GetObject("DATA").GetObject("Success");
		long serverTime = success.GetLong("ServerTime").Value;

		// Currencies, limits, subscription and lottery fields are written straight from the reply
		// before any yield, so they are all in place before the village loads.
		GameData.LoadPlayerPrimary(success.GetInt("Primary").Value);
		GameData.LoadPlayerSecondary(success.GetInt("Secondary").Value);
		GameData.SetPlayerPrimaryLimit(success.GetInt("MaxPrimary").Value);
		GameData.SetPlayerSecondaryLimit(success.GetInt("MaxSecondary").Value);
		GameData.LoadPremium(success.GetInt("Premium").Value);
		GameData.SetTrophies(success.GetInt("Trophies").Value);
		GameData.LoadExperiencePool(success.GetInt("Knowledge").Value);
		GameData.SetMight(success.GetInt("Might").Value, success.GetInt("MaxMight").Value);
		GameData.Payer = success.GetBoolean("Payer").Value;
		GameData.SubscriptionLeft = success.GetInt("SubscriptionLeft").Value;
		GameData.SubscriptionDuration = success.GetInt("SubscriptionDuration").Value;
		GameData.PremiumLotteryMode = success.GetInt("PremiumLotteryMode").Value;
		GameData.TrophiesLotteryMode = success.GetInt("TrophiesLotteryMode").Value;
		GameData.Created = success.GetLong("Created").Value;
		GameData.UsingSeedForUnits = success.GetBoolean("UsingSeedForUnits").Value;

		GameData.WorkerLimit = success.GetInt("Workers").Value;
		GameData.AvailableWorkers = success.GetInt("AvailableWorkers").Value;
		GameData.HeroSlots = success.GetInt("HeroSlots").Value;
		GameData.HeroSlotsMax = success.GetInt("HeroSlotsMax").Value;
		GameData.MaxCrafters = success.GetInt("MaxCrafters").Value;
		GameData.IsCrafterDailyCollected = success.GetBoolean("CrafterDailyCollected").Value;
		// The crafting list is cleared before it is refilled, so a reload replaces the recipes
		// instead of appending to them. TimeLeft is read as a float, UID and Count as ints.
		GameData.CraftingArray.Clear();
		foreach (GameSparks.Core.GSData recipe in success.GetObjectList("Crafting"))
		{
			GameData.CraftingArray.Add(new GameData.CraftingRecipe
			{
				RecipeUID = recipe.GetInt("UID").Value,
				TimeLeft = recipe.GetFloat("TimeLeft").Value,
				RecipeCNT = recipe.GetInt("Count").Value
			});
		}

		GameData.DailyReward = success.GetInt("DailyReward").Value;
		GameData.DailyLeft = success.GetInt("DailyLeft").Value;
		GameData.DailyTaken = success.GetBoolean("DailyTaken").Value;

		// no guild: no GuildID, rank NONE
		GameData.GuildID = success.GetString("GuildID");
		GameData.GuildName = success.GetString("GuildName");
		GameData.GuildRank = SpecialMath.ToEnum<GUILD_RANK>(success.GetString("GuildRank"));
		GameData.GuildApplications = success.GetInt("GuildApplications").Value;
		GS_Events.LoadGuildPoints(success);
		GS_Events.LoadGuildUpgrades(success, true);

		// The maps from here on are written key by key and are not cleared in this method. A key
		// missing from this reply keeps whatever value the map already held.
		foreach (System.Collections.Generic.KeyValuePair<string, object> unlock in success.GetObject("ModeUnlocks").BaseData)
		{
			GameData.ModeUnlocks[unlock.Key] = SpecialMath.ToInt(unlock.Value);
		}
		foreach (System.Collections.Generic.KeyValuePair<string, object> cost in success.GetObject("UberEntryCost").BaseData)
		{
			// Keys name dungeon maps and are converted to DungeonHelper.MapName; values go through
			// SpecialMath.ToInt.
			GameData.UberEntryCost[SpecialMath.ToEnum<DungeonHelper.MapName>(cost.Key)] = SpecialMath.ToInt(cost.Value);
		}
		GameData.UnlockedDefenseLevels = success.GetInt("UnlockedDefenseLevels").Value;
		foreach (System.Collections.Generic.KeyValuePair<string, object> stars in success.GetObject("DefenseStars").BaseData)
		{
			// Keys must be integer strings for int.Parse. For example, key "3" stores its star
			// count under 3, and a non-numeric key throws FormatException.
			GameData.DefenseStars[int.Parse(stars.Key)] = SpecialMath.ToInt(stars.Value);
		}
		foreach (System.Collections.Generic.KeyValuePair<string, object> boss in success.GetObject("Bosses").BaseData)
		{
			// Each boss entry must itself be a GSData object for this cast. Chances and Cleared
			// are then stored per map under the same converted key.
			GameSparks.Core.GSData bossData = (GameSparks.Core.GSData)boss.Value;
			GameData.SetBossChances(SpecialMath.ToEnum<DungeonHelper.MapName>(boss.Key), bossData.GetInt("Chances").Value);
			GameData.SetBossCleared(SpecialMath.ToEnum<DungeonHelper.MapName>(boss.Key), bossData.GetBoolean("Cleared").Value);
		}
		GameData.UltraBossCounter = success.GetInt("UltraBossCounter").Value;
		foreach (System.Collections.Generic.KeyValuePair<string, object> plant in success.GetObject("PlantValues").BaseData)
		{
			GameSparks.Core.GSData plantData = (GameSparks.Core.GSData)plant.Value;
			// Each plant entry becomes a FarmResourcesConfig built from Cost, Production,
			// GrowthTime and UseWorker, in that constructor order.
			GameData.PlantValues[plant.Key] = new FarmResourcesConfig(plantData.GetInt("Cost").Value, plantData.GetInt("Production").Value, plantData.GetInt("GrowthTime").Value, plantData.GetBoolean("UseWorker").Value);
		}
		foreach (System.Collections.Generic.KeyValuePair<string, object> unlock in success.GetObject("PlantingUnlocks").BaseData)
		{
			GameData.ResourcesPlantingUnlocks[unlock.Key] = SpecialMath.ToInt(unlock.Value);
		}
		foreach (System.Collections.Generic.KeyValuePair<string, object> misc in success.GetObject("Misc").BaseData)
		{
			// Misc values are stored exactly as deserialized, without any conversion, so readers
			// must handle their runtime types.
			GameData.miscData[misc.Key] = misc.Value;
		}

		foreach (System.Collections.Generic.KeyValuePair<string, object> skin in success.GetObject("UnitSkins").BaseData)
		{
			// Skin keys are unit type names converted to Unit.UnitType. The values are kept as
			// their ToString text.
			GameData.ActiveUnitSkins[SpecialMath.ToEnum<Unit.UnitType>(skin.Key)] = skin.Value.ToString();
		}
		// Bought skins are only ever set to true here; a duplicate name in the list just rewrites
		// the same entry.
		foreach (string skin in success.GetStringList("BoughtUnitSkins"))
		{
			GameData.BoughtUnitSkins[skin] = true;
		}
		// Avatars are replaced wholesale: the list is cleared, then filled from the reply.
		GameData.AvatarArray.Clear();
		GameData.AvatarArray.AddRange(success.GetStringList("Avatars"));
		GameData.CurrentAvatar = success.GetString("AvKey");
		GameData.FreeNickChange = success.GetBoolean("FreeNickChange").Value;
		TutorialManager.LoadData(success.GetObject("Tutorial"));
		// The first yield ends the frame after the player data, tutorial included. The village,
		// then heroes and magic, each get their own frame, and the remaining loaders run together
		// in the last one.
		yield return null;

		GS_Events.LoadVillage(success.BaseData, serverTime);
		yield return null;

		// Hero textures are loaded before the heroes themselves, both from the same raw BaseData.
		GS_Events.LoadHeroesTextures(success.BaseData);
		GS_Events.LoadHeroes(success.BaseData, serverTime, false, true, false);
		// The magic shop level is set before LoadMagic runs.
		GameData.Magic.magicShopLevel = success.GetInt("MagicShopLvl").Value;
		GS_Events.LoadMagic(success);
		yield return null;

		// Limits, quests, cyclic events and bonus events all take the one serverTime read at the
		// start, so every time-based loader in this pass shares the same reference.
		LimitManager.Load(success.GetObject("Limits"), serverTime);
		GS_Events.LoadMails(success, serverTime);
		BottleManager.GameSparks.LoadBottles(success.GetObject("Bottles").BaseData, success.GetInt("BottleSlots").Value);
		// NewItems and NewStones are copied into new lists before being handed on; both keys must
		// hold enumerables.
		BottleManager.LoadNewItems(new System.Collections.Generic.List<object>((System.Collections.Generic.IEnumerable<object>)success.BaseData["NewItems"]));
		BottleManager.LoadNewStones(new System.Collections.Generic.List<object>((System.Collections.Generic.IEnumerable<object>)success.BaseData["NewStones"]));
		ItemManager.LoadAll(success.GetObject("Items").BaseData);
		QuestManager.LoadQuestsData(success.GetObject("Quests").BaseData, serverTime);
		AttendanceManager.Load(success.GetObject("Attendance").BaseData);
		DungeonHelper.Load(success.GetObject("Dungeons").BaseData);
		// CyclicEvents, BonusEvents and Friends are passed as raw enumerables taken straight from
		// BaseData, with no conversion here.
		CyclicEventManager.ReloadData((System.Collections.Generic.IEnumerable<object>)success.BaseData["CyclicEvents"], serverTime);
		BonusEventManager.ReloadEventData((System.Collections.Generic.IEnumerable<object>)success.BaseData["BonusEvents"], serverTime);
		AchievementManager.FillProgress(success.GetObject("Achievements"));
		FriendManager.ReloadFriends((System.Collections.Generic.IEnumerable<object>)success.BaseData["Friends"], success.GetObject("FriendRequestsRecv").BaseData, success.GetObject("FriendRequestsSend").BaseData);

		// The flag is cleared before GUIScript and Main are told the load finished. Hiding the
		// sync shield and resetting Main.Loading come last.
		instance.isAsyncLoading = false;
		UnityEngine.Object.FindObjectOfType<GUIScript>().OnGameLoadCompleted();
		Main.OnGameLoadCompleted();
		ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Hide();
		Main.Loading = false;
	}

	/// <summary>
	/// Parameter 0 is the unit type and parameter 1 the barracks id. An id of -1 sends nothing and
	/// clears GS_Events.requesting directly, because no callback runs on this path.
	/// </summary>
	public static void BarracksSetUnit()
	{
		Unit.UnitType unitType = GS_Events.GetParam<Unit.UnitType>(0, new object[0]);
		int barracksId = GS_Events.GetParam<int>(1, new object[0]);
		if (barracksId == -1)
		{
			GS_Events.requesting = false;
			return;
		}
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("BARRACKS_SET_UNIT");
		// The unit type is sent by its enum name, for example VIKING as "VIKING", with the
		// barracks id as ID.
		logEventRequest_Manual.SetString("UNIT", unitType.ToString());
		logEventRequest_Manual.SetInt("ID", barracksId);
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceive(response);
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	/// <summary>
	/// Parameters: 0 is the unit type, 1 the upgrade id, and 2 a bool sent as PREMIUM, 1 for true
	/// and 0 for false.
	/// </summary>
	public static void UnitTrain()
	{
		Unit.UnitType unitType = GS_Events.GetParam<Unit.UnitType>(0, new object[0]);
		int upgID = GS_Events.GetParam<int>(1, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_UNIT_TRAIN logEventRequest_UNIT_TRAIN = new GameSparks.Api.Requests.LogEventRequest_UNIT_TRAIN();
		logEventRequest_UNIT_TRAIN.Set_TYPE(unitType.ToString());
		logEventRequest_UNIT_TRAIN.Set_UPG(upgID);
		logEventRequest_UNIT_TRAIN.Set_PREMIUM((!GS_Events.GetParam<bool>(2, new object[0])) ? 0 : 1);
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors && onReceiveStruct.success != null)
			{
				int time = onReceiveStruct.success.GetInt("Time").Value;
				// The reply's Time becomes the total training time in TrainingManager.
				TrainingManager.Instance.SetTotalTime(time);
				// Analytics get one-based numbers: upgID 0 is logged as upgrade 1, and the current
				// level at that index is logged plus one (level 2 logs 3). The reply's Cost and P
				// go with them.
				AnalyticsManager.LogUnitUpgrade(unitType, upgID + 1, GameData.Player.GetUnitLevels(unitType)[upgID] + 1, onReceiveStruct.success.GetInt("Cost").Value, onReceiveStruct.success.GetInt("P").Value);
			}
		};
		logEventRequest_UNIT_TRAIN.Send(instance.lastCallback);
	}

	public static void UnitTrainSync()
	{
		// Parameter 0 is the delegate to run when the server reports the training as finished.
		SimpleDelegate onComplete = GS_Events.GetParam<SimpleDelegate>(0, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_UNIT_TRAIN_SYNC logEventRequest_UNIT_TRAIN_SYNC = new GameSparks.Api.Requests.LogEventRequest_UNIT_TRAIN_SYNC();
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors)
			{
				// The presence of Might marks finished training, and task progress, might,
				// onComplete and optional rewards follow. Without it, the reply carries only
				// timing, and only the training times are refreshed.
				if (onReceiveStruct.success.ContainsKey("Might"))
				{
					TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK9, 1, 0, null, true);
					// TASK9 advances on every finished training; TASK82 also advances when the
					// unit in training is VIKING.
					if (TrainingManager.Instance.trainingUnit == Unit.UnitType.VIKING)
					{
						TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK82, 1, 0, null, true);
					}
					GameData.SetMight(onReceiveStruct.success.GetInt("Might").Value, null);
					onComplete.Invoke();
					// AddStone and K are each applied only when the key exists and its value is
					// non-null.
					if (onReceiveStruct.success.ContainsKey("AddStone") && onReceiveStruct.success.BaseData["AddStone"] != null)
					{
						BottleManager.GameSparks.Add(onReceiveStruct.success.GetString("AddStone"));
					}
					if (onReceiveStruct.success.ContainsKey("K") && onReceiveStruct.success.BaseData["K"] != null)
					{
						GameData.AddToExperiencePool(onReceiveStruct.success.GetInt("K").Value);
					}
				}
				else
				{
					// TimeLeft is divided by 1000 and subtracted from TotalTime to give elapsed
					// time. For example, TimeLeft 30000 and TotalTime 120 refresh with 90 of 120.
					float timeLeft = onReceiveStruct.success.GetFloat("TimeLeft").Value / 1000f;
					int totalTime = onReceiveStruct.success.GetInt("TotalTime").Value;
					TrainingManager.Instance.RefreshTimes((float)totalTime - timeLeft, totalTime);
				}
			}
		};
		logEventRequest_UNIT_TRAIN_SYNC.Send(instance.lastCallback);
	}

	public static void UnitTrainInstant()
	{
		// Parameter 0 is the completion delegate. Parameter 1 is the premium amount the caller
		// held when it built the request.
		SimpleDelegate onComplete = GS_Events.GetParam<SimpleDelegate>(0, new object[0]);
		int localPremium = GS_Events.GetParam<int>(1, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_UNIT_TRAIN_INSTANT logEventRequest_UNIT_TRAIN_INSTANT = new GameSparks.Api.Requests.LogEventRequest_UNIT_TRAIN_INSTANT();
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors && onReceiveStruct.success != null)
			{
				TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK9, 1, 0, null, true);
				if (TrainingManager.Instance.trainingUnit == Unit.UnitType.VIKING)
				{
					TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK82, 1, 0, null, true);
				}
				// This is logged before onComplete runs, from TrainingManager's current unit and
				// upgrade id, using the same one-based numbering as UnitTrain.
				AnalyticsManager.LogUnitUpgradeFinish(TrainingManager.Instance.trainingUnit, TrainingManager.Instance.trainingUpgradeID + 1, GameData.Player.GetUnitLevels(TrainingManager.Instance.trainingUnit)[TrainingManager.Instance.trainingUpgradeID] + 1, onReceiveStruct.success.GetInt("P").Value);
				onComplete.Invoke();
				int premium = onReceiveStruct.success.GetInt("Premium").Value;
				// Local premium changes made after the request was built are kept on top of the
				// server value. For example, localPremium 100, GameData.Premium now 80 and server
				// Premium 100 give premiumDiff 20, so 80 is loaded.
				int premiumDiff = localPremium - GameData.Premium;
				GameData.LoadPremium(premium - premiumDiff);
				GameData.SetMight(onReceiveStruct.success.GetInt("Might").Value, null);
				// The optional stone and knowledge rewards follow the same non-null checks as in
				// UnitTrainSync.
				if (onReceiveStruct.success.ContainsKey("AddStone") && onReceiveStruct.success.BaseData["AddStone"] != null)
				{
					BottleManager.GameSparks.Add(onReceiveStruct.success.GetString("AddStone"));
				}
				if (onReceiveStruct.success.ContainsKey("K") && onReceiveStruct.success.BaseData["K"] != null)
				{
					GameData.AddToExperiencePool(onReceiveStruct.success.GetInt("K").Value);
				}
			}
		};
		logEventRequest_UNIT_TRAIN_INSTANT.Send(instance.lastCallback);
	}

	/// <summary>
	/// HeroRestore, UnitRestore and the spell requests below change nothing locally; each callback
	/// only hands the reply to OnReceive.
	/// </summary>
	public static void HeroRestore()
	{
		GameSparks.Api.Requests.LogEventRequest_HERO_RESTORE logEventRequest_HERO_RESTORE = new GameSparks.Api.Requests.LogEventRequest_HERO_RESTORE();
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceive(response);
		};
		logEventRequest_HERO_RESTORE.Send(instance.lastCallback);
	}

	public static void UnitRestore()
	{
		GameSparks.Api.Requests.LogEventRequest_UNIT_RESTORE logEventRequest_UNIT_RESTORE = new GameSparks.Api.Requests.LogEventRequest_UNIT_RESTORE();
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceive(response);
		};
		logEventRequest_UNIT_RESTORE.Send(instance.lastCallback);
	}

	public static void SpellsRestore()
	{
		GameSparks.Api.Requests.LogEventRequest_SPELLS_RESTORE logEventRequest_SPELLS_RESTORE = new GameSparks.Api.Requests.LogEventRequest_SPELLS_RESTORE();
		// Parameter 0 is sent as P.
		logEventRequest_SPELLS_RESTORE.Set_P(GS_Events.GetParam<int>(0, new object[0]));
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceive(response);
		};
		logEventRequest_SPELLS_RESTORE.Send(instance.lastCallback);
	}

	public static void SpellDefenseUsed()
	{
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("SPELL_DEFENSE_USED");
		// Parameter 0, a string id, is sent as ID.
		logEventRequest_Manual.SetString("ID", GS_Events.GetParam<string>(0, new object[0]));
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceive(response);
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	public static void SpellsDefenseRebuy()
	{
		GameSparks.Api.Requests.LogEventRequest_Manual logEventRequest_Manual = new GameSparks.Api.Requests.LogEventRequest_Manual("SPELLS_DEFENSE_REBUY");
		// Parameter 0 is sent as REBUY.
		logEventRequest_Manual.SetInt("REBUY", GS_Events.GetParam<int>(0, new object[0]));
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceive(response);
		};
		logEventRequest_Manual.Send(instance.lastCallback);
	}

	public static void UpdateMight()
	{
		GameSparks.Api.Requests.LogEventRequest_UPDATE_MIGHT logEventRequest_UPDATE_MIGHT = new GameSparks.Api.Requests.LogEventRequest_UPDATE_MIGHT();
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors && onReceiveStruct.success != null)
			{
				// Might is updated from the reply. SetMight gets null as its second argument here,
				// whereas LoadGameCoroutine passes MaxMight.
				GameData.SetMight(onReceiveStruct.success.GetInt("Might").Value, null);
			}
		};
		logEventRequest_UPDATE_MIGHT.Send(instance.lastCallback);
	}

	public static void DefenseFinish()
	{
		// Parameter 0 is a LockItem, and parameter 1 the integer list sent as DH. The lock is
		// released and the summary opened only when the reply has no errors and a non-null success
		// object.
		LockItem li = GS_Events.GetParam<LockItem>(0, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_DEFENSE_FINISH logEventRequest_DEFENSE_FINISH = new GameSparks.Api.Requests.LogEventRequest_DEFENSE_FINISH();
		logEventRequest_DEFENSE_FINISH.Set_DH(GS_Events.GetParam<System.Collections.Generic.List<int>>(1, new object[0]));
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors && onReceiveStruct.success != null)
			{
				// When Restore is present, P, S and R must be present too; they reload primary,
				// secondary and premium. The Hero and Magic costs go to SetBuyValues in
				// magic-then-hero order.
				if (onReceiveStruct.success.ContainsKey("Restore"))
				{
					GameData.Player.LoadPrimary(onReceiveStruct.success.GetInt("P").Value);
					GameData.Player.LoadSecondary(onReceiveStruct.success.GetInt("S").Value);
					GameData.LoadPremium(onReceiveStruct.success.GetInt("R").Value);
					GameSparks.Core.GSData restore = (GameSparks.Core.GSData)onReceiveStruct.success.BaseData["Restore"];
					int heroCost = restore.GetInt("Hero").Value;
					int magicCost = restore.GetInt("Magic").Value;
					ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).SetBuyValues(magicCost, heroCost);
				}
				if (onReceiveStruct.success.ContainsKey("Stars"))
				{
					// Stars is stored on the summary window only when the key exists; otherwise
					// starsToSet keeps its current value.
					ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY).starsToSet = onReceiveStruct.success.GetInt("Stars").Value;
				}
				li.Release();
				WindowManager.OpenWindow(WindowType.SUMMARY, true);
			}
		};
		logEventRequest_DEFENSE_FINISH.Send(instance.lastCallback);
	}

	/// <summary>
	/// Sends nothing. It fills the summary window with fixed tutorial values, releases the given
	/// lock, opens the summary, sets main tutorial progress to 1, and reports FinishCombat to the
	/// tutorial.
	/// </summary>
	public static void FinishCombatTutorial(LockItem li)
	{
		SummaryWindow summaryWindow = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY);
		summaryWindow.xp = 100;
		summaryWindow.wildHuntBonusXP = 0;
		summaryWindow.wildHuntTotalXP = 0;
		summaryWindow.primary = 25000;
		summaryWindow.wildHuntBonusPrimary = 0;
		summaryWindow.wildHuntTotalPrimary = 0;
		summaryWindow.secondary = 25000;
		summaryWindow.wildHuntBonusSecondary = 0;
		summaryWindow.wildHuntTotalSecondary = 0;
		summaryWindow.trophies = 0;
		summaryWindow.wildHuntBonusTrophies = 0;
		summaryWindow.wildHuntTotalTrophies = 0;
		summaryWindow.tryCost = 0;
		summaryWindow.canBuyRetry = false;
		// Both buy costs are zero, matching tryCost 0 and canBuyRetry false set just above.
		summaryWindow.SetBuyValues(0, 0);
		li.Release();
		WindowManager.OpenWindow(WindowType.SUMMARY, true);
		TutorialManager.SetProgress(TutorialType.MAIN_TUTORIAL, 1, true);
		Tutorial.Instance.OnClickDelegate("FinishCombat");
	}

	public static void FinishCombat()
	{
		// ForceUpdate runs first, so the hit count and real elapsed seconds are read after it.
		// Both are sent with the request as CC and ET.
		CheatDetectionManager.ForceUpdate();
		int cheatDetectionHits = CheatDetectionManager.GetCheatDetectionHits();
		double realElapsedSeconds = CheatDetectionManager.GetRealElapsedSeconds();
		// Parameters by position: 0 is the target id, 1 and 2 the primary and secondary amounts, 3
		// the attack type, 4 victory, 5 percent, 6 the hero ids, 7 a LockItem, and 8 the DH list.
		string targetId = GS_Events.GetParam<string>(0, new object[0]);
		// Each float passes through decimal and is rounded to 8 decimal places, with midpoints
		// rounded away from zero, before going back to float.
		float primary = (float)System.Math.Round((decimal)GS_Events.GetParam<float>(1, new object[0]), 8, System.MidpointRounding.AwayFromZero);
		float secondary = (float)System.Math.Round((decimal)GS_Events.GetParam<float>(2, new object[0]), 8, System.MidpointRounding.AwayFromZero);
		string attackType = GS_Events.GetParam<string>(3, new object[0]);
		bool victory = GS_Events.GetParam<bool>(4, new object[0]);
		float percent = GS_Events.GetParam<float>(5, new object[0]);
		int[] heroes = GS_Events.GetParam<int[]>(6, new object[0]);
		LockItem li = GS_Events.GetParam<LockItem>(7, new object[0]);
		System.Collections.Generic.List<int> dh = GS_Events.GetParam<System.Collections.Generic.List<int>>(8, new object[0]);
		GameSparks.Api.Requests.LogEventRequest_FINISH_COMBAT logEventRequest_FINISH_COMBAT = new GameSparks.Api.Requests.LogEventRequest_FINISH_COMBAT();
		logEventRequest_FINISH_COMBAT.Set_TargetID(targetId);
		logEventRequest_FINISH_COMBAT.Set_Primary(primary);
		logEventRequest_FINISH_COMBAT.Set_Secondary(secondary);
		logEventRequest_FINISH_COMBAT.Set_AttackType(attackType);
		// Victory is sent as 1 or 0, and the hero id array is converted to a List.
		logEventRequest_FINISH_COMBAT.Set_Victory((!victory) ? 0 : 1);
		logEventRequest_FINISH_COMBAT.Set_Percent(percent);
		logEventRequest_FINISH_COMBAT.Set_Heroes(System.Linq.Enumerable.ToList<int>(heroes));
		logEventRequest_FINISH_COMBAT.Set_DH(dh);
		logEventRequest_FINISH_COMBAT.Set_CC(cheatDetectionHits);
		logEventRequest_FINISH_COMBAT.Set_ET(realElapsedSeconds);
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors && onReceiveStruct.success != null)
			{
				if (onReceiveStruct.success.ContainsKey("IsBanned"))
				{
					// A true IsBanned quits the game and returns, so the lock is not released and
					// the summary never opens. A false or absent flag continues.
					if (onReceiveStruct.success.GetBoolean("IsBanned").Value)
					{
						CoreScript.Quit();
						return;
					}
				}
				SummaryWindow summaryWindow = ElementManager.Get<SummaryWindow>("WindowType." + WindowType.SUMMARY);
				// Each reward group is reset to 0 before its optional keys are read. A key missing
				// from this reply then shows 0 rather than a value left on the window by an
				// earlier combat.
				summaryWindow.xp = 0;
				summaryWindow.wildHuntBonusXP = 0;
				summaryWindow.wildHuntTotalXP = 0;
				if (onReceiveStruct.success.ContainsKey("XP"))
				{
					summaryWindow.xp = onReceiveStruct.success.GetInt("XP").Value;
				}
				if (onReceiveStruct.success.ContainsKey("WildXPBonus"))
				{
					summaryWindow.wildHuntBonusXP = onReceiveStruct.success.GetInt("WildXPBonus").Value;
				}
				if (onReceiveStruct.success.ContainsKey("WildXP"))
				{
					summaryWindow.wildHuntTotalXP = onReceiveStruct.success.GetInt("WildXP").Value;
				}
				// Primary and Secondary are required in the reply; their wild hunt bonus and total
				// keys are optional.
				summaryWindow.primary = onReceiveStruct.success.GetInt("Primary").Value;
				summaryWindow.wildHuntBonusPrimary = 0;
				summaryWindow.wildHuntTotalPrimary = 0;
				if (onReceiveStruct.success.ContainsKey("WildPrimaryBonus"))
				{
					summaryWindow.wildHuntBonusPrimary = onReceiveStruct.success.GetInt("WildPrimaryBonus").Value;
				}
				if (onReceiveStruct.success.ContainsKey("WildPrimary"))
				{
					summaryWindow.wildHuntTotalPrimary = onReceiveStruct.success.GetInt("WildPrimary").Value;
				}
				summaryWindow.secondary = onReceiveStruct.success.GetInt("Secondary").Value;
				summaryWindow.wildHuntBonusSecondary = 0;
				summaryWindow.wildHuntTotalSecondary = 0;
				if (onReceiveStruct.success.ContainsKey("WildSecondaryBonus"))
				{
					summaryWindow.wildHuntBonusSecondary = onReceiveStruct.success.GetInt("WildSecondaryBonus").Value;
				}
				if (onReceiveStruct.success.ContainsKey("WildSecondary"))
				{
					summaryWindow.wildHuntTotalSecondary = onReceiveStruct.success.GetInt("WildSecondary").Value;
				}
				summaryWindow.trophies = 0;
				summaryWindow.wildHuntBonusTrophies = 0;
				summaryWindow.wildHuntTotalTrophies = 0;
				if (onReceiveStruct.success.ContainsKey("Trophies"))
				{
					summaryWindow.trophies = onReceiveStruct.success.GetInt("Trophies").Value;
				}
				if (onReceiveStruct.success.ContainsKey("WildTrophiesBonus"))
				{
					summaryWindow.wildHuntBonusTrophies = onReceiveStruct.success.GetInt("WildTrophiesBonus").Value;
				}
				if (onReceiveStruct.success.ContainsKey("WildTrophies"))
				{
					summaryWindow.wildHuntTotalTrophies = onReceiveStruct.success.GetInt("WildTrophies").Value;
				}
				summaryWindow.dusts = 0;
				summaryWindow.wildHuntTotalDusts = 0;
				if (onReceiveStruct.success.ContainsKey("Dusts"))
				{
					summaryWindow.dusts = onReceiveStruct.success.GetInt("Dusts").Value;
				}
				if (onReceiveStruct.success.ContainsKey("WildDusts"))
				{
					summaryWindow.wildHuntTotalDusts = onReceiveStruct.success.GetInt("WildDusts").Value;
				}
				summaryWindow.tryCost = 0;
				if (onReceiveStruct.success.ContainsKey("TryCost"))
				{
					summaryWindow.tryCost = onReceiveStruct.success.GetInt("TryCost").Value;
				}
				// canBuyRetry and knowledgePoints are set only when their keys exist; unlike the
				// reward fields, they are not reset to 0 beforehand.
				if (onReceiveStruct.success.ContainsKey("CanRetry"))
				{
					summaryWindow.canBuyRetry = onReceiveStruct.success.GetBoolean("CanRetry").Value;
				}
				// Restore is handled as in DefenseFinish, but on the summaryWindow already fetched
				// above.
				if (onReceiveStruct.success.ContainsKey("Restore"))
				{
					GameData.Player.LoadPrimary(onReceiveStruct.success.GetInt("P").Value);
					GameData.Player.LoadSecondary(onReceiveStruct.success.GetInt("S").Value);
					GameData.LoadPremium(onReceiveStruct.success.GetInt("R").Value);
					GameSparks.Core.GSData restore = (GameSparks.Core.GSData)onReceiveStruct.success.BaseData["Restore"];
					int heroCost = restore.GetInt("Hero").Value;
					int magicCost = restore.GetInt("Magic").Value;
					summaryWindow.SetBuyValues(magicCost, heroCost);
				}
				if (onReceiveStruct.success.ContainsKey("KP"))
				{
					summaryWindow.knowledgePoints = onReceiveStruct.success.GetInt("KP").Value;
				}
				// The lock is released and the summary opened only after every field has been set.
				li.Release();
				WindowManager.OpenWindow(WindowType.SUMMARY, true);
			}
		};
		logEventRequest_FINISH_COMBAT.Send(instance.lastCallback);
	}

	public static void HeroDungeonWin()
	{
		// Parameters: 0 is the dungeon id, 1 the hero ids (sent as a List), 2 the percent, and 3 a
		// LockItem, which is read after the request is filled.
		GameSparks.Api.Requests.LogEventRequest_HERO_DUNGEON_WIN logEventRequest_HERO_DUNGEON_WIN = new GameSparks.Api.Requests.LogEventRequest_HERO_DUNGEON_WIN();
		logEventRequest_HERO_DUNGEON_WIN.Set_ID(GS_Events.GetParam<string>(0, new object[0]));
		logEventRequest_HERO_DUNGEON_WIN.Set_HEROES(System.Linq.Enumerable.ToList<int>(GS_Events.GetParam<int[]>(1, new object[0])));
		logEventRequest_HERO_DUNGEON_WIN.Set_PERCENT(GS_Events.GetParam<float>(2, new object[0]));
		LockItem li = GS_Events.GetParam<LockItem>(3, new object[0]);
		instance.lastCallback = delegate(GameSparks.Api.Responses.LogEventResponse response)
		{
			GS_Events.OnReceiveStruct onReceiveStruct = GS_Events.OnReceive(response);
			if (onReceiveStruct.noErrors && onReceiveStruct.success != null)
			{
				// XP is added to DungeonHelper.StoredXP rather than replacing it, so wins
				// accumulate: replies of 50 then 30 raise it by 80.
				DungeonHelper.StoredXP += onReceiveStruct.success.GetInt("XP").Value;
				li.Release();
			}
		};
		logEventRequest_HERO_DUNGEON_WIN.Send(instance.lastCallback);
	}
}
