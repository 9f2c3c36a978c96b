/*
 * Shows the player's arena rating and a list of opponents fetched from the server. RollEnemies
 * starts a matchmaking request under a global lock and blocks new requests until LoadData runs,
 * which clears the flag and builds one enemy entry per player. Rerolling costs RESET_COST premium,
 * confirmed through a dialog. During arena gameplay the buttons are hidden, and closing the window
 * asks the server to switch back to the village.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArenaWindow : GenericWindow
{
    /// <summary>
    /// Premium price of a reroll. For example, with 4 premium the shortfall dialog reports 6
    /// missing.
    /// </summary>
    public const int RESET_COST = 10;

    public CatlikeCoding.TextBox.TextBox rating;
    public CatlikeCoding.TextBox.TextBox resetCostLabel;
    public TextBoxWidthScript resetLabel;
    public GUIStackPanel stackPanel;
    public ButtonScript teamButton;
    public ButtonScript rankingButton;
    public ButtonScript rewardsButton;
    public ButtonScript resetButton;

    /// <summary>
    /// True while a matchmaking request is pending, from RollEnemies until LoadData, so overlapping
    /// requests are ignored.
    /// </summary>
    bool serverSync = false;
    [HideInInspector]
    public List<ArenaEnemyScript> enemies;

    public override void OnWindowManagerStart()
    {
        // Create enemies panel
        enemies = new List<ArenaEnemyScript>();

        // Button 01 - ARENA_TEAM_SELECTOR
        teamButton.OnClickMethod = () => { WindowManager.OpenWindow(WindowType.ARENA_TEAM_SELECTOR, true); };

        // Button 02 - RANKING
        rankingButton.OnClickMethod = () => { RankingWindow.Open(RankingWindow.RankingType.PLAYER_ARENA, true, false); };

        // Button 03 - REWARDS
        rewardsButton.OnClickMethod = () =>
        {
            // The rewards window is told to show arena rewards before it is opened.
            var rewardsWindow = ElementManager.Get<RewardsWindow>("WindowType." + WindowType.REWARDS);
            rewardsWindow.currType = RewardsWindow.EVENT_TYPE.ARENA;
            WindowManager.OpenWindow(WindowType.REWARDS, true);
        };

        // Button 04 - RESET
        resetButton.OnClickMethod = () => { ResetEnemies(); };
        resetLabel.SetText(Translate.Simple("Arena.Reset"));
        resetCostLabel.SetTextWithRender(SpecialIcons.GetPremium(RESET_COST));
    }

    public override void BeforeWindowIsShown()
    {
        // If the player is fighting right now
        if (Main.gameplayType == GameplayType.Arena)
        {
            // Disable buttons
            teamButton.gameObject.SetActive(false);
            rankingButton.gameObject.SetActive(false);
            rewardsButton.gameObject.SetActive(false);
            resetButton.gameObject.SetActive(false);

            // Set window properties to default
            GenericWindowPrefabProperties.Instance.SetToDefault();
        }
        else
        {
            var eventTimerScript = ElementManager.Get<EventTimerScript>("EventTimer");
            eventTimerScript.Show(true);
            eventTimerScript.SetTimer(RewardsWindow.EVENT_TYPE.ARENA);
        }

        // Set window title
        Title = Translate.Simple("ArenaWindow.Title");

        // Populate window with enemies
        RollEnemies(false);
    }

    void ResetEnemies()
    {
        // When premium is short, the dialog's accept opens the shop and sets
        // DialogWindow.LastAction to reopen this window and retry the reset.
        if (GameData.Premium < RESET_COST)
        {
            // Not enough premiums
            int remaining = RESET_COST - GameData.Premium;

            DialogWindow.AddMessage(
                Translate.Simple("Arena.Reset.Dialog.Title"),
                Translate.VarMultiline("Dialog.NoPremiumBody", SpecialMath.FormatNumber(remaining)),
                delegate
                {
                    DialogWindow.LastAction = delegate
                    {
                        WindowManager.OpenWindow(WindowType.ARENA, true);
                        ResetEnemies();
                    };
                    WindowManager.OpenShopAtPremium();
                },
                true);
        }
        else
        {
            DialogWindow.AddMessage(
                Translate.Simple("Arena.Reset.Dialog.Title"),
                Translate.VarMultiline("Dialog.SpendPremiumBody", SpecialIcons.GetPremium(RESET_COST)),
                delegate
                {
                    // The reroll happens only if SpendPremium succeeds.
                    if (GameData.SpendPremium(RESET_COST))
                        RollEnemies(true);
                },
                true);
        }
    }

    /// <summary>
    /// Clears the current enemies and shows a placeholder rating until LoadData rebuilds them. The
    /// ranking button stays disabled during the request. A call made while a request is pending
    /// does nothing.
    /// </summary>
    private void RollEnemies(bool premiumRoll)
    {
        if (!serverSync)
        {
            serverSync = true;
            // disable the ranking button
            rankingButton.Disable(Color.white);
            rankingButton.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            rating.SetTextWithRender(Translate.Simple("OneMoment"));
            // clear previous enemies
            Clear();

            LockItem lockItem = GlobalLock.Create();
            lockItem.minimalTime = 0f;
            GS_Events.RequestEvent(GS_Events.ArenaMatchmaking, new object[] { premiumRoll, lockItem });
        }
    }

    /// <summary>
    /// Ends the pending request, and the ranking button is re-enabled, even when the window is no
    /// longer current. In that case the player data is dropped without building entries.
    /// </summary>
    public void LoadData(int position, int elo, List<ArenaPlayerData> players)
    {
        serverSync = false;
        rankingButton.Enable(Color.white);
        rankingButton.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
        if (WindowManager.CurrentWindow != WindowType.ARENA)
        {
            return;
        }

        // Entries are listed by rankedPosition, whatever order the list arrived in.
        players = players.OrderBy(p => p.rankedPosition).ToList();

        // Rating shows "#position" above the elo, for example "#12" and then "1500".
        rating.SetTextWithRender("<near>#" + position + "\n" + elo + "<symbols>Q</>");
        EventInfoWindow.LastKnownUserElo = elo;

        GameObject prefabEnemy = Resources.Load<GameObject>("GUI/Prefabs/ArenaEnemy");
        GameObject avatarPrefab = Resources.Load<GameObject>("GUI/Prefabs/AvatarMiniature");
        // Locks event-driven refreshes while the entries are added; the panel is refreshed once
        // after the loop.
        stackPanel.LockRefreshFromEvents = true;

        // Create enemies here
        for (int i = 0; i < players.Count; i++)
        {
            ArenaEnemyScript enemy = Object.Instantiate(prefabEnemy).GetComponent<ArenaEnemyScript>();

            enemy.gameObject.transform.parent = stackPanel.transform;
            enemy.gameObject.transform.localPosition = StaticDefinition.Vector3Zero;

            enemy.Initialize(avatarPrefab, players[i]);

            enemies.Add(enemy);
        }

        stackPanel.Refresh();
    }

    public override void OnWindowClose()
    {
        Clear();
    }

    /// <summary>
    /// During arena gameplay, closing shows the sync shield under a transparent lock and requests
    /// the Village gameplay type instead of closing normally.
    /// </summary>
    public override void DefaultCloseAction()
    {
        if (Main.gameplayType == GameplayType.Arena)
        {
            LockItem lockItem = GlobalLock.Create();
            lockItem.shieldColor = new Color(0, 0, 0, 0);
            lockItem.showSnake = false;

            ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();

            GS_Events.RequestEvent(GS_Events.ChangeGameplayType, new object[] { GameplayType.Village.ToString() });
        }
        else
        {
            base.DefaultCloseAction();
        }
    }

    /// <summary>
    /// Destroys the current enemy entries; the panel is refreshed only if there were any.
    /// </summary>
    private void Clear()
    {
        if (enemies.Count > 0)
        {
            foreach (var enemy in enemies)
            {
                Destroy(enemy.gameObject);
            }

            enemies.Clear();

            stackPanel.Refresh();
        }
    }
}
