/*
 * Requests a load event for the current gameplay mode and wipes local files. RequestLoadGameEvent
 * branches on Main.gameplayType and sends one GS_Events request with the arguments that mode
 * needs, such as a player id, a dungeon or a defense level. WipeLocalSave deletes the files in the
 * persistent data folder.
 */
using System.IO;

public class SaveData {

	public static void RequestLoadGameEvent ()
	{
		// switch different scenarios based on the current gameplaytype
		switch (Main.gameplayType) {
		case GameplayType.Village:
        case GameplayType.Edit:
                {
                    // Village and Edit share one request, and its argument is 1 when
                    // Main.AbandonWildHunt is set, otherwise 0.
                    GS_Events.RequestEvent(GS_Events.LoadGame, Main.AbandonWildHunt ? 1 : 0);
                    break;
                }

        case GameplayType.Defence:
            {
                if (DefenseManager.IsValhallaMode)
                {
                    // Level DEFENSE_10100 sends the tutorial event with no argument, while other
                    // Valhalla levels send their numeric enum value.
                    if (DefenseManager.CurrentLevel == DefenseManager.DEFENSE_LEVEL.DEFENSE_10100)
                        GS_Events.RequestEvent(GS_Events.ValhallaTutorialLoad);
                    else
                        GS_Events.RequestEvent(GS_Events.ValhallaLoad, (int)DefenseManager.CurrentLevel);
                }
                else
                    GS_Events.RequestEvent(GS_Events.DefenseLoad, (int)DefenseManager.CurrentLevel);          
            }
                break;

		case GameplayType.Attack:
                {
                    switch (Main.selectedType)
                    {
                        case Main.COMBAT_TYPE.DUNGEON:
                            {
                                // In uber mode no dungeon event is sent at all.
                                if (DungeonHelper.IsUberMode == false)
                                    GS_Events.RequestEvent(GS_Events.EnterDungeon, Main.DungeonID, Main.DungeonType, DungeonHelper.bossPremiumEnter);
                            }
                            break;

                        default:
                            {
                                // Any combat type other than DUNGEON is sent as an attack on
                                // Main.PlayerID.
                                GS_Events.RequestEvent(GS_Events.AttackPlayer, Main.PlayerID);
                            }
                            break;
                    }                
                }
                break;

		case GameplayType.View:
			GS_Events.RequestEvent(GS_Events.VillageView, Main.PlayerID);
			break;


        // Gameplay types not listed here send no request.
        case GameplayType.Arena:
            GS_Events.RequestEvent(GS_Events.ArenaLoad, Main.PlayerID);
            break;
        }
	}

    /// <summary>
    /// Only files directly in the folder are deleted, and subfolders and their contents remain.
    /// </summary>
    public static void WipeLocalSave ()
    {
        // get persistent data directory
        string villageDir = UnityEngine.Application.persistentDataPath + "/";

        // create directory info object
        DirectoryInfo directory = new DirectoryInfo(villageDir);

        // if directory exists
        if (directory.Exists)
        {
            // delete all files in directory
            foreach (FileInfo file in directory.GetFiles())
                file.Delete();
        }
    }
}
