/*
 * Builds the horizontally scrolling row of spell buttons for a defense battle and keeps button
 * selection in step with AttackSpellManager. OnGUIScriptStart must run first: it sets the static
 * Instance and fetches the manager, the end-battle label and the scroll manager that OnLoad and
 * Update rely on. OnLoad creates one button per entry in attackSpellManager.spellsGO, sizes the
 * row and sets its scroll limits, and adds limit-task progress for the current mode. Each frame
 * Update moves buttons with the scroll and passes click bans to them. Button ids index spellsGO
 * and are kept equal to list positions when a spell is removed. Around TASK75, tutorial arrows
 * point to the ballista button, a target enemy or the speed button.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenseConditionalScript : AbstractConditionalScript
{

    /// <summary>
    /// Gap between adjacent buttons, used both for positioning and for the total row width.
    /// </summary>
    private const float SPACE_BETWEEN_SLOTS = 0.2f;

    public static DefenseConditionalScript Instance;
    private List<SpellButtonScript> spells;
    private AttackSpellManager attackSpellManager;
    /// <summary>
    /// Null when nothing is selected; its id indexes attackSpellManager.spellsGO.
    /// </summary>
    public SpellButtonScript selectedSpellButton;

    private TextBoxWidthScript endBattleLabel;

    private ScrollingManagerX scrollManagerX;
    private float spellWidth;
    private float totalWidth;
    /// <summary>
    /// Enemy the tutorial arrow points at; it is picked again only when null or dead.
    /// </summary>
    private Unit tutorialUnit;

    public static bool IsInstnaceSet
    {
        get
        {
            return (Instance != null);
        }
    }

    public override void OnGUIScriptStart()
    {
        Instance = this;
        spells = new List<SpellButtonScript>();
        attackSpellManager = ElementManager.Get<AttackSpellManager>("ConditionalLayer.Defense");
        endBattleLabel = ElementManager.Get<TextBoxWidthScript>("Defense.EndBattle");

        scrollManagerX = new ScrollingManagerX(null, gameObject);
        scrollManagerX.DontScaleShaderValue = true;

        endBattleLabel.SetText(Translate.Simple("EndBattle"));
    }

    public void OnLoad()
    {
        LoadSpells();
        TasksManager.IncreaseProgressLocalyIfContains(TasksManager.TaskID.TASK112);
        if (DefenseManager.IsClassicDefenseMode)
        {
            // The key is built from the level divided by 8 and rounded up, e.g. level 9 gives
            // 1.125, then 2, so "DEFENSE_W2", while level 8 gives "DEFENSE_W1".
            LimitManager.IncreaseLimitTasksProgress(LimitManager.entryCost["DEFENSE_W" + Mathf.Ceil((int)DefenseManager.CurrentLevel / 8f).ToString()]);
        }
        else
        {
            // Valhalla cost scales with the integer read from the "VH" misc data entry.
            LimitManager.IncreaseLimitTasksProgress(LimitManager.entryCost["VALHALLA"] * SpecialMath.ToInt(GameData.miscData["VH"], 0));
        }
    }

    private void UpdateScroll()
    {
        for (int i = 0; i < spells.Count; i++)
        {
            // x is the scroll plus i slots, e.g. width 1 and gap 0.2 put button 2 at scroll + 2.4;
            // y and z are kept.
            spells[i].transform.position = new Vector3(scrollManagerX.Scroll + (i * (spellWidth + SPACE_BETWEEN_SLOTS)), spells[i].transform.position.y, spells[i].transform.position.z);
        }
    }

    void Update()
    {
        if (!scrollManagerX.IsDisabled)
        {
            // Once the battle is finished, scroll changes no longer move the buttons.
            if (scrollManagerX.IsScrollChanged && !UnitManager.Instance.finishBattle)
            {
                UpdateScroll();
            }
            // The click flag is pushed to every button only when it changes.
            if (scrollManagerX.IsClickBanChanged)
            {
                foreach (var element in spells)
                {
                    element.SetClickAllowed = scrollManagerX.IsClickAllowed;
                }
            }
        }

        // Runs every frame, even when scrolling is disabled.
        ShowArrowOnEnemy();
    }

    /// <summary>
    /// Snaps to the right limit and disables scrolling when the whole row fits in the GUI camera
    /// width. It turns scrolling back on in no case. With calcRemovedSpell, one slot is subtracted
    /// first, e.g. 3.4 becomes 2.2 for width 1 and gap 0.2.
    /// </summary>
    public void LockScroll(bool calcRemovedSpell = false)
    {
        //Calculate the size of the group of spells
        if (calcRemovedSpell)
        {
            totalWidth -= (spellWidth + SPACE_BETWEEN_SLOTS);
        }

        if (CameraElement.GUICamera.GetWidth > totalWidth)
        {
            scrollManagerX.SetScrollToSoftLimitRight();
            UpdateScroll();
            scrollManagerX.Disable();
            foreach (var element in spells)
            {
                element.SetClickAllowed = true;//inouse for disable clicks on not in view buttons
            }
        }
    }

    private void LoadSpells()
    {
        Element spellsContainer = ElementManager.Get("Defense.BottomLeft");
        GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/SpellButton");
        // Half the prefab renderer's height becomes each button's local y in the container.
        float height = prefab.GetComponent<Renderer>().bounds.size.y * 0.5f;

        for (int i = 0; i < attackSpellManager.spellsGO.Count; i++)
        {
            SpellButtonScript spell = (Instantiate(prefab) as GameObject).GetComponent<SpellButtonScript>();
            spell.icon.sprite = ReferenceDictionary.GetSpellSprite(attackSpellManager.spellsGO[i].GetComponent<SpellItem>().magicType);
            spell.transform.parent = spellsContainer.GetTransform;
            spell.transform.localPosition = new Vector3(0, height, 0);
            // The index into spellsGO equals the button's position in spells.
            spell.id = i;
            spell.SetLevelLabel(attackSpellManager.spellsGO[i].GetComponent<SpellItem>().currentLevel);
            spells.Add(spell);
        }

        //dynamiccaly scrolling

        totalWidth = 0;
        if (spells.Count > 0)
        {
            // The first button's collider width times its world scale sets the spacing of all
            // buttons.
            spellWidth = spells[0].GetColliderSize().x * spells[0].GetColliderObjectLossyScale().x;
            // E.g. 3 buttons of width 1 with a 0.2 gap give 3 + 0.4 = 3.4.
            totalWidth = spellWidth * spells.Count + SPACE_BETWEEN_SLOTS * (spells.Count - 1);
        }

        // Scroll at which the last button's position sits half a button width inside the shader
        // area's right edge; limitFromLeft does the same for the first button at the left edge.
        float limitFromRight = -(totalWidth) + (scrollManagerX.GetShaderAreaWidth / 2.0f) + spellWidth / 2.0f + scrollManagerX.GetShaderAreaX;
        float limitFromLeft = -(scrollManagerX.GetShaderAreaWidth / 2.0f) + spellWidth / 2.0f + scrollManagerX.GetShaderAreaX;

        if (totalWidth >= scrollManagerX.GetShaderAreaWidth)
        {
            scrollManagerX.SetSoftScrollLimitLeft = limitFromRight;
        }
        else
        {
            // A row narrower than the area gets its left limit lowered by the spare width, e.g.
            // area 5 and row 3.4 lower it by 1.6.
            scrollManagerX.SetSoftScrollLimitLeft = limitFromRight - (scrollManagerX.GetShaderAreaWidth - totalWidth);
        }

        scrollManagerX.SetSoftScrollLimitRight = limitFromLeft;
        // The row starts at the right soft limit, with the first button at the left edge.
        scrollManagerX.SetScrollToSoftLimitRight();

        LockScroll();

        //arrow - only first time
        if (DefenseManager.IsClassicDefenseMode && TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
        {
            ArrowManager.ShowArrow(spells[0].gameObject, ArrowManager.ParentType.ELEMENT, 0, 1.3f, 0, 1.25f);
        }
    }

    public void SelectSpell(SpellButtonScript spell)
    {
        // The previous button is deselected and its spell released before the new one is
        // activated.
        UnselectSpell();
        selectedSpellButton = spell;
        attackSpellManager.ActiveSpell(spell.id);
        // Clearing the target makes ShowArrowOnEnemy pick a fresh enemy for the ballista arrow.
        tutorialUnit = null;
        ShowArrowOnEnemy();
    }

    private void ShowArrowOnEnemy()
    {
        if (DefenseManager.IsClassicDefenseMode && TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75 && !UnitManager.Instance.finishBattle && UnitManager.Instance.IsAnyUnitAlive(false) && 
            selectedSpellButton != null && attackSpellManager.spellsGO[selectedSpellButton.id].GetComponent<SpellItem>().magicType == MagicManager.MAGIC_TYPE.BALLISTA)
        {
            // The arrow stays on the same enemy until it dies.
            if(tutorialUnit == (null) || (tutorialUnit != null && tutorialUnit.IsDead))
            {
                // Finds the highest heat point, converts it to a map cell, and takes the nearest
                // non-friendly unit within 5 of it.
                Vector2 heatPoint = Skill.CalculateHighestHeatPoint(Vector2.zero, float.MaxValue, 0, false, false);
                Vector2 heatPointOnMap = Isometric.ScreenToMap(heatPoint);
                tutorialUnit = UnitManager.Instance.GetClosestNotFriendlyUnitInRange((int)heatPointOnMap.x, (int)heatPointOnMap.y, heatPoint, 5f);
                if(tutorialUnit != null)
                {
                    ArrowManager.ShowArrow(tutorialUnit.gameObject, ArrowManager.ParentType.ELEMENT, 0, 0.5f, 0, 3, -0.1f);
                }
            }
        }
    }

    public void UnselectSpell()
    {
        if (selectedSpellButton != null)
        {
            selectedSpellButton.SetSelect(false);
            attackSpellManager.UnselectActiveSpell();
            selectedSpellButton = null;
        }

        // Valhalla mode has no tutorial arrows, so the arrow logic below is skipped.
        if (DefenseManager.IsValhallaMode)
        {
            return;
        }
        //hide arrow only in first time
        if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75 && spells.Count > 0 && attackSpellManager.spellsGO[spells[0].id].GetComponent<SpellItem>().magicType == MagicManager.MAGIC_TYPE.BALLISTA)
        {
            // While fighting, the arrow goes back to the first button; after the battle it is
            // hidden.
            if(!UnitManager.Instance.finishBattle)
            {
                ArrowManager.ShowArrow(spells[0].gameObject, ArrowManager.ParentType.ELEMENT, 0, 1.3f, 0, 1.25f);
            }
            else
            {
                ArrowManager.HideArrow();
            }
        }
    }

    public void RemoveSpellFromList()
    {
        //hide arrow only in first time
        if (DefenseManager.IsClassicDefenseMode && TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75 && attackSpellManager.spellsGO[selectedSpellButton.id].GetComponent<SpellItem>().magicType == MagicManager.MAGIC_TYPE.BALLISTA)
        {
            // Below 4x speed the arrow points to the speed button; at 4x or more it is hidden.
            if (Time.timeScale < 4f)
            {
                ArrowManager.ShowArrow(ElementManager.Get<SpeedButtonScript>("SpeedButton").gameObject, ArrowManager.ParentType.NONE, 1.2f, -0.2f, -135, 1.25f);
            }
            else
            {
                ArrowManager.HideArrow();
            }
        }

        spells.Remove(selectedSpellButton);
        Destroy(selectedSpellButton.gameObject);

        // Renumbers ids to match list positions, e.g. removing index 1 of 3 turns the old id 2
        // into 1.
        for (int i = 0; i < spells.Count; i++)
        {
            spells[i].id = i;
        }

        // Forcing a scroll change makes Update reposition the remaining buttons and close the gap.
        scrollManagerX.ForceScrollChange();
    }
}
