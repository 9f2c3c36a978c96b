/*
 * Fills one arena opponent row with a rank-and-nick label, up to three hero avatars under a wrap
 * panel, and an attack button. Initialize must run first, because it stores the player data and
 * sets the button's click handler. On click, the player's arena team is checked for at least one
 * hero. An empty team gets a dialog that leads to the team selector. Otherwise a sync shield is
 * shown and a switch to Arena gameplay against this opponent's ID is requested.
 */
using UnityEngine;
using System;

public class ArenaEnemyScript : MonoBehaviour {
    public const float AVATAR_SCALE = 0.65f;

	public TextBoxWidthScript nick;
	public TextBoxWidthScript attackLabel;
	public ButtonScript attackButton;
	public GUIWrapPanel wrapPanel;

	private ArenaPlayerData playerData;
    public GameObject noHeroes;

    public void Initialize(GameObject avatarSourcePrefab, ArenaPlayerData playerData) {
		attackLabel.SetText(Translate.Simple("ArenaWindow.Attack"));
		this.playerData = playerData;

		// Set before avatars are added, with one explicit Refresh after the loop.
		wrapPanel.LockRefreshFromEvents = true;

        nick.SetText("#" + playerData.rankedPosition + " " + playerData.nick);

		// At most three heroes are shown; with none, only the noHeroes placeholder appears. For
		// example, five heroes give three avatars.
		int heo = Mathf.Min(3, playerData.heroes.Count);
        noHeroes.gameObject.SetActive(heo == 0);

        for (int i = 0; i < heo; i++) {
			AddHero(avatarSourcePrefab, playerData.heroes[i].heroType, playerData.heroes[i].skinMetaData, playerData.heroes[i].level, playerData.heroes[i].heroRarity, playerData.heroes[i].stars);
		}


		wrapPanel.Refresh();

		attackButton.OnClickMethod = delegate() {
			bool emptyTeam = true;
			// All six team slots are scanned, and the first non-null slot ends the check.
			for (int i = 0; i < 6; i++) {
				if (ArenaSettings.GetHeroInArenaTeam(i) != null) {
					emptyTeam = false;
					break;
				}
			}

			if (emptyTeam) {
				DialogWindow.AddMessage(Translate.Simple("ArenaWindow.Dialog.NoTeam.Title"), Translate.Simple("ArenaWindow.Dialog.NoTeam.Body"), delegate() {
					WindowManager.OpenWindow(WindowType.ARENA_TEAM_SELECTOR, true);
				}, true);
			}
			else { 
				ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
				GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Arena, this.playerData.playerID);
			}
		};
	}

	private void AddHero(GameObject avatarSourcePrefab, HeroType type, BottleMetaData skinData, int level, Rarity? heroRarity, int heroStars) {
        GameObject newAvatar = (GameObject)GameObject.Instantiate(avatarSourcePrefab);
		AvatarMiniatureScript avatar = newAvatar.GetComponent<AvatarMiniatureScript>();
		newAvatar.transform.parent = wrapPanel.transform;
		newAvatar.transform.localPosition = StaticDefinition.Vector3Zero;

        avatar.Disable(Color.white);
		avatar.SetAvatar(type, heroRarity, heroStars);
        avatar.SetLevel(level, true);
        avatar.SetScale(AVATAR_SCALE);
        avatar.SetMaterialSkin(skinData);
    }
}
