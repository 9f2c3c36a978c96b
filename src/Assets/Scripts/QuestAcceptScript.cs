using UnityEngine;

/// <summary>
/// Sends the hero of a miniature in the quest details window on the shown quest.
/// </summary>
public class QuestAcceptScript : MonoBehaviour {

    public int heroID;
    public QuestManager.QuestOnBoard questOnBoard;

    public void OnClick() {
        // A hero leaves his platform for the quest and comes back to it when it is done
        int? platformID = null;
        foreach (HeroPlatform platform in BarracksManager.HeroPlatforms) {
            if (platform.HeroId == heroID) {
                platformID = platform.GS_BuildingID;
                platform.AssignHero(-1);
                HeroManager.RemoveFromHeroesSelectedOnPlatforms(heroID);
                break;
            }
        }

        QuestManager.ActiveQuest activeQuest = new QuestManager.ActiveQuest(null, questOnBoard, heroID, platformID);
        QuestManager.GetActiveQuests.Add(activeQuest);
        QuestManager.QuestsOnBoard.Remove(questOnBoard);

        GS_Events.RequestEvent(GS_Events.QuestTake, heroID, questOnBoard, activeQuest);

        WindowManager.OpenPreviousWindow();
    }
}
