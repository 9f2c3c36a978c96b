/// <summary>
/// Tutorials whose progress the server keeps, by name (TutorialManager).
/// </summary>
public enum TutorialType {
	MAIN_TUTORIAL = 0,
	END,
	INVALID_NICK,
	SHOW_ICON_FLAG,
	MAIL,
	EVENT,
	INVADE,
	INFLUENCE_GET,
	UNLOCK_QUESTS,
	SHIELD,
	ATTACK,
	WILD_HUNT,
	DEFENSE,
	HERO_DUNGEON,
	ARENA,
	BOSS,
	UNCHAIN_ARENA,
	UNCHAIN_WILDHUNT,
	UNCHAIN_DEFENSE,
	UNCHAIN_DUNGEON,
	UNCHAIN_BOSS,
	RESTORE,
	RES_HERO
}
