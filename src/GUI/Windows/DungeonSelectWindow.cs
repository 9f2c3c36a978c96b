/*
 * Shows the eight rooms of one hero dungeon world as a 4 by 2 grid of buttons; the caller sets
 * SelectedWorld before the window opens. OnWindowManagerStart clones the first button into the
 * grid once. BeforeWindowIsShown then unlocks rooms from completion records, refreshes their stars
 * and shows the hero dungeon entry limiter, which OnWindowClose hides. Clicking a room fills the
 * details popup through SelectDungeon, and entry checks use the world-specific limit key.
 */
using System;
using UnityEngine;

public class DungeonSelectWindow : GenericWindow
{
    public int SelectedWorld { get; set; }
    public Vector2 buttonSpread;
    public Vector3 lockScale;
    public GameObject popUpDetailsWindow;
    public ButtonScript detailsWindowCloseBtn;
    public DungeonDetailsWindow detailsWindowScript;
    public DungeonButtonScript firstButton;
    private DungeonButtonScript[] buttons;

    public override void OnWindowManagerStart()
    {
        buttons = new DungeonButtonScript[8];

        for (int bx = 0; bx < 4; bx++)
        {
            for (int by = 0; by < 2; by++)
            {
                // Buttons are indexed row by row: bx = 2, by = 1 gives i = 6, the seventh button.
                // It is placed at the first button's x plus 2 * buttonSpread.x and at its y minus
                // buttonSpread.y.
                int i = by * 4 + bx;

                if (i == 0)
                {
                    buttons[i] = firstButton;
                    buttons[i].name = "Button #" + i;
                }
                else
                {
                    buttons[i] = (UnityEngine.Object.Instantiate(firstButton.gameObject) as GameObject).GetComponent<DungeonButtonScript>();
                    buttons[i].name = "Button #" + i;
                    buttons[i].transform.parent = firstButton.transform.parent;
                    buttons[i].transform.localPosition = new Vector3(firstButton.transform.localPosition.x + buttonSpread.x * bx, firstButton.transform.localPosition.y - buttonSpread.y * by, firstButton.transform.localPosition.z);
                }

                buttons[i].level.sprite = ReferenceDictionary.GetNumberSprite(i + 1);
                int curi = i;

                // Rooms are numbered from 1, so button index curi opens room curi + 1.
                buttons[i].OnClickMethod = new SimpleDelegate(() => SelectDungeon(curi + 1));

                detailsWindowCloseBtn.OnClickMethod = new SimpleDelegate(() => popUpDetailsWindow.SetActive(false));
            }
        }

        //small correction
        Vector3 position = buttons[0].level.transform.localPosition;
        position.x -= 0.042f;
        buttons[0].level.transform.localPosition = position;

    }

    public override void OnGameLoadCompleted()
    {
        detailsWindowScript.Initialize();
    }

    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("HeroDungeonWindow.Tier" + SelectedWorld);
        EntryLimiter.Show("HERO_DUNGEON");
        Material regular = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        Material disabled = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);

        // Room 1 opens in world 1, or in a later world once room 8 of the previous world is done;
        // in world 3 this checks "Dungeon2R8".
        if (SelectedWorld == 1 || DungeonHelper.WasDungeonCompleted("Dungeon" + (SelectedWorld - 1) + "R8"))
        {
            buttons[0].Enable(Color.white);
            buttons[0].gameObject.SetChildAndParentMaterials(regular);
        }
        else
        {
            buttons[0].Disable(Color.white);
            buttons[0].gameObject.SetChildAndParentMaterials(disabled);
        }

        for (int i = 1; i < buttons.Length; i++)
        {

            // Button i shows room i + 1 and unlocks after room i of this world is completed; in
            // world 2, button 3 checks "Dungeon2R3".
            if (DungeonHelper.WasDungeonCompleted("Dungeon" + SelectedWorld + "R" + i))
            {
                buttons[i].Enable(Color.white);
                buttons[i].gameObject.SetChildAndParentMaterials(regular);
            }
            else
            {
                buttons[i].Disable(Color.white);
                buttons[i].gameObject.SetChildAndParentMaterials(disabled);
            }
        }
        popUpDetailsWindow.SetActive(false);

        for (int i = 1; i <= buttons.Length; i++)
        {
            // Star indices run on across worlds, eight per world: in world 2, button index 0 gets
            // 1 + 8 = 9.
            buttons[i - 1].RefreshStars(i + (SelectedWorld - 1) * 8);
        }
    }

    public override void OnWindowClose()
    {
        EntryLimiter.Hide();
    }

    void SelectDungeon(int roomNumber)
    {
        detailsWindowScript.SetRoom(SelectedWorld, roomNumber);
        detailsWindowScript.UpdateWindow();
        popUpDetailsWindow.SetActive(true);
    }


    /// <summary>
    /// Checks if member can enter N times
    /// </summary>
    public bool CheckLimiter(int times=1, bool blitz = false)
    {
        // Blitz adds a tax of 1 per entry, so with cost c, three blitz entries need (c + 1) * 3
        // entries.
        return EntryLimiter.AllowEntryMulti("HERO_DUNGEON_" + SelectedWorld, times, blitz?1:0);
    }



    public void ClickEnterHeroDungeon(int roomNumber)
    {
        // Only a single entry at the world's cost is checked; if that fails, the helper bubble
        // shows the limit message instead of requesting entry.
        if(EntryLimiter.AllowEntry("HERO_DUNGEON_" + SelectedWorld))        
        {
            string dungeonName = "Dungeon" + SelectedWorld + "R" + roomNumber;
            
            DungeonHelper.RequestEnterDungeonEvent(dungeonName, "HERO_DUNGEON");
        }
        else
        {
            SpeechBubble.ShowHelper();
            SpeechBubble.AddBubble(Translate.Simple("Limit.HeroDungeon"));
            SpeechBubble.HideHelper();
        }
    }
}
