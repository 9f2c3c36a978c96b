/*
 * Lets guild leaders and officers pick one of four uber maps and pay guild trophies to start it,
 * and shows the automatic start setting. Maps two to four stay chained and grayed until the
 * previous map is marked completed in GameData.GuildCompletedMaps. Selecting a map goes through
 * OnMapSelect, which records selectedMapName, moves the selection effect and recomputes the enter
 * and auto buttons in EnableButtons. Auto start data can arrive through the static
 * SetDelayedGuildWarAuto; BeforeWindowIsShown applies it via SetGuildWarAuto, which also decides
 * the preselected map. OnWindowManagerStart must run first, because BeforeWindowIsShown invokes
 * the map button handlers it installs.
 */
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;
using CatlikeCoding.TextBox;

public class UberModeSelectWindow : GenericWindow 
{
  /// <summary>
  /// Indexed 0 to 3 by map number minus one; used for icon sprites by the enter window, as parents
  /// for the auto start label, and for the gray check in EnableButtons.
  /// </summary>
  public SpriteRenderer[] icons;
  public ButtonScript map1Button;
  public ButtonScript map2Button;
  public ButtonScript map3Button;
  public ButtonScript map4Button;
  public GameObject chainMap2;
  public GameObject chainMap3;
  public GameObject chainMap4;
  public SpriteRenderer map1Glow;
  public SpriteRenderer map2Glow;
  public SpriteRenderer map3Glow;
  public SpriteRenderer map4Glow;
  public TextBoxWidthScript xpText1;
  public TextBoxWidthScript xpText2;
  public TextBoxWidthScript xpText3;
  public TextBoxWidthScript xpText4;

  public TextBoxWidthScript autoLabel;

  /// <summary>
  /// Map whose cost and name the enter button uses; only OnMapSelect sets it.
  /// </summary>
  public DungeonHelper.MapName selectedMapName { get; private set; }
  /// <summary>
  /// Map named by the automatic start setting; when auto start is active, it decides which map is
  /// preselected.
  /// </summary>
  public DungeonHelper.MapName autoSelectedMap { get; private set; }

  public TextBox descriptionTextBox;

  public TextBox autoStartInfo;

  public ButtonScript enterButton;
  public ButtonScript autoButton;
  public ButtonScript rewardInfoButton;
  public TextBox enterText;
  public AutoGuildWarDialogScript autoGuildWar;

  public GUIScrollBehaviour scroll;

  /// <summary>
  /// Currently highlighted map button, kept disabled so it cannot be selected again; null until the
  /// first selection.
  /// </summary>
  private ButtonScript selectedButton;

  /// <summary>
  /// Single effect instance that is created on demand, moved between map buttons and destroyed when
  /// the window closes.
  /// </summary>
  private GameObject selectionFX;

  public override void OnWindowManagerStart()
  {
    enterButton.OnClickMethod = (() =>
    {
      // Only leaders and officers may spend trophies; everyone else gets a permission message.
      if (GameData.GuildRank == GUILD_RANK.LEADER || GameData.GuildRank == GUILD_RANK.OFFICER)
      {
        // The cost is looked up per map; with a cost of 50 and 30 trophies, the shortage dialog
        // shows 20.
        if (GuildWindow.GuildTrophies >= GameData.UberEntryCost[selectedMapName])
        {
          DialogWindow.AddMessage(Translate.Simple("Uber.SpendTrophies.Title"),
            Translate.Simple("Uber.SpendTrophies.Body").Replace("{0}", GameData.UberEntryCost[selectedMapName] + "<symbols>G</>"), () =>
          {
            // Runs only if the player confirms; the map is sent by its enum name together with a
            // lock that has zero minimal time.
            LockItem lockItem = GlobalLock.Create();
            lockItem.minimalTime = 0f;
            GS_Events.RequestEvent(GS_Events.UberSelect, new object[] {selectedMapName.ToString(), lockItem});
          });
        }
        else
        {
          DialogWindow.AddMessage(Translate.Simple("Uber.NoTrophies.Title"),
            Translate.Simple("Uber.NoTrophies.Body").Replace("{0}", (GameData.UberEntryCost[selectedMapName] - GuildWindow.GuildTrophies) + "<symbols>G</>"));
        }
      }
      else
      {
        DialogWindow.AddTranslatedMessage("Uber.NoPermission.Title", "Uber.NoPermission.Body");
      }
    });

    // Each map button selects its map and lights only its own glow, so exactly one glow is on
    // after any click.
    map1Button.OnClickMethod = () =>
    {
      OnMapSelect(map1Button, DungeonHelper.MapName.UBER01);
      map1Glow.enabled = true;
      map2Glow.enabled = false;
      map3Glow.enabled = false;
      map4Glow.enabled = false;
    };
    map2Button.OnClickMethod = () =>
    {
      OnMapSelect(map2Button, DungeonHelper.MapName.UBER02);
      map1Glow.enabled = false;
      map2Glow.enabled = true;
      map3Glow.enabled = false;
      map4Glow.enabled = false;
    };
    map3Button.OnClickMethod = () =>
    {
      OnMapSelect(map3Button, DungeonHelper.MapName.UBER03);
      map1Glow.enabled = false;
      map2Glow.enabled = false;
      map3Glow.enabled = true;
      map4Glow.enabled = false;
    };
    map4Button.OnClickMethod = () =>
    {
      OnMapSelect(map4Button, DungeonHelper.MapName.UBER04);
      map1Glow.enabled = false;
      map2Glow.enabled = false;
      map3Glow.enabled = false;
      map4Glow.enabled = true;
    };

    // The auto dialog is initialized and then hidden, and its info label stays hidden until
    // SetGuildWarAuto receives active data.
    autoGuildWar.Initialize();
    autoButton.OnClickMethod = () =>
    {
      // Scrolling is turned off while the auto dialog is open; UnlockScroll turns it back on.
      scroll.enabled = false;
      autoGuildWar.Show(true);
    };
    autoGuildWar.Show(false);
    autoStartInfo.gameObject.SetActive(false);
    autoLabel.SetText(Translate.Simple("UberAuto.Auto"));

    rewardInfoButton.OnClickMethod = () =>
    {
      ShowRewardInfo();
    };
  }

  /// <summary>
  /// Shared with the enter window; it adds three translated bubbles between ShowHelper and
  /// HideHelper.
  /// </summary>
  public static void ShowRewardInfo()
  {
    SpeechBubble.ShowHelper();
    SpeechBubble.AddBubble(Translate.Simple("Uber.Rewards.Info1"));
    SpeechBubble.AddBubble(Translate.Simple("Uber.Rewards.Info2"));
    SpeechBubble.AddBubble(Translate.Simple("Uber.Rewards.Info3"));
    SpeechBubble.HideHelper();
  }

  public void UnlockScroll()
  {
    scroll.enabled = true;
  }

  void SetSelectionFX(ButtonScript mapButton)
  {
    // Creates the effect only once; later calls just reparent it.
    if (selectionFX == null)
    {
      selectionFX = Instantiate(ResourceManager.GetResource("FxPrefabs/guild_wars_fx"));
    }
    selectionFX.transform.parent = mapButton.gameObject.transform;
    // Places the effect at the button's origin, offset 0.01 along z.
    selectionFX.transform.localPosition = new Vector3(0, 0, .01f);
  }

  public override void BeforeWindowIsShown()
  {
    Title = Translate.Simple("Uber.WindowTitle");

    // Pending auto start data is applied first so that serverActive and autoSelectedMap are
    // current for the preselection below.
    if (delayed_isValid)
    {
      SetGuildWarAuto(delayed_active, delayed_hour, delayed_mapName);
    }

    ElementManager.Get<GuildTrophiesScript>("GuildTrophies").Init(transform, .5f);

    // With auto start active, the auto map is preselected by running its button handler, which
    // also sets its glow; otherwise map 1 is preselected.
    if (autoGuildWar.serverActive)
    {
      ButtonScript buttonScript = null;
      switch (autoSelectedMap)
      {
        case (DungeonHelper.MapName.UBER01):
          buttonScript = map1Button;
          break;
        case (DungeonHelper.MapName.UBER02):
          buttonScript = map2Button;
          break;
        case (DungeonHelper.MapName.UBER03):
          buttonScript = map3Button;
          break;
        case (DungeonHelper.MapName.UBER04):
          buttonScript = map4Button;
          break;
      }
      SetSelectionFX(buttonScript);
      buttonScript.OnClickMethod();
    }
    else
    {
      SetSelectionFX(map1Button);

      map1Button.OnClickMethod.Invoke();
    }

    xpText1.SetText(SpecialIcons.GetGuildPointsX(GameData.UberEntryCost[DungeonHelper.MapName.UBER01]));
    xpText2.SetText(SpecialIcons.GetGuildPointsX(GameData.UberEntryCost[DungeonHelper.MapName.UBER02]));
    xpText3.SetText(SpecialIcons.GetGuildPointsX(GameData.UberEntryCost[DungeonHelper.MapName.UBER03]));
    xpText4.SetText(SpecialIcons.GetGuildPointsX(GameData.UberEntryCost[DungeonHelper.MapName.UBER04]));

    // Map N+1 unlocks only when map N is present and true in GuildCompletedMaps. A missing key
    // counts as not completed, which shows the chain, disables the button and applies the
    // desaturating material.
    if (GameData.GuildCompletedMaps.ContainsKey(DungeonHelper.MapName.UBER01.ToString()) && GameData.GuildCompletedMaps[DungeonHelper.MapName.UBER01.ToString()])
    {
      chainMap2.gameObject.SetActive(false);
      map2Button.Enable(Color.white);
      SpecialMath.SetChildAndParentMaterials(map2Button.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
    }
    else
    {
      chainMap2.gameObject.SetActive(true);
      map2Button.Disable(Color.white);
      SpecialMath.SetChildAndParentMaterials(map2Button.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
    }

    if (GameData.GuildCompletedMaps.ContainsKey(DungeonHelper.MapName.UBER02.ToString()) && GameData.GuildCompletedMaps[DungeonHelper.MapName.UBER02.ToString()])
    {
      chainMap3.gameObject.SetActive(false);
      map3Button.Enable(Color.white);
      SpecialMath.SetChildAndParentMaterials(map3Button.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
    }
    else
    {
      chainMap3.gameObject.SetActive(true);
      map3Button.Disable(Color.white);
      SpecialMath.SetChildAndParentMaterials(map3Button.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
    }

    if (GameData.GuildCompletedMaps.ContainsKey(DungeonHelper.MapName.UBER03.ToString()) && GameData.GuildCompletedMaps[DungeonHelper.MapName.UBER03.ToString()])
    {
      chainMap4.gameObject.SetActive(false);
      map4Button.Enable(Color.white);
      SpecialMath.SetChildAndParentMaterials(map4Button.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
    }
    else
    {
      chainMap4.gameObject.SetActive(true);
      map4Button.Disable(Color.white);
      SpecialMath.SetChildAndParentMaterials(map4Button.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
    }

    // Leaders and officers see enter and auto side by side at x -2 and 2; everyone else sees only
    // enter, centered at 0, on the auto button's row.
    Vector3 p = autoButton.transform.localPosition;

    if (GameData.GuildRank == GUILD_RANK.LEADER || GameData.GuildRank == GUILD_RANK.OFFICER)
    {
      autoButton.gameObject.SetActive(true);
      autoButton.transform.localPosition = new Vector3(2, p.y, p.z);
      enterButton.transform.localPosition = new Vector3(-2, p.y, p.z);
    }
    else
    {
      enterButton.transform.localPosition = new Vector3(0, p.y, p.z);
      autoButton.gameObject.SetActive(false);
    }
  }

  void OnMapSelect(ButtonScript mapButton, DungeonHelper.MapName mapName)
  {
    // Clicking the map that is already selected does nothing; otherwise the previous button is
    // re-enabled and the new one is disabled.
    if (selectedButton != mapButton)
    {
      if (selectedButton != null)
      {
        selectedButton.Enable();
      }
      selectedButton = mapButton;
      selectedButton.Disable();
      selectedMapName = mapName;
      descriptionTextBox.SetText("<flatBrown>" + Translate.Simple("Uber." + mapName.ToString() + ".Title") + "</>\n" + Translate.Simple("Uber." + mapName.ToString() + ".Description"));
      descriptionTextBox.RenderText();
      enterText.SetText(Translate.Simple("Uber.Enter"));
      enterText.RenderText();

      SetSelectionFX(mapButton);

      EnableButtons();
    }
  }

  public override void OnWindowClose()
  {
    GuildCamp gc = ((GuildCamp)Map.FindFirstBuildingByType(Building.BUILDING_TYPE.GUILDHALL));
    gc.RefreshToolTip();

    autoGuildWar.Show(false);

    // Unity then treats the destroyed effect as null, so SetSelectionFX creates a fresh instance
    // on the next showing.
    Destroy(selectionFX);
  }


  /// <summary>
  /// Auto start settings buffered by SetDelayedGuildWarAuto until BeforeWindowIsShown applies them;
  /// delayed_isValid marks whether any are pending.
  /// </summary>
  static bool delayed_active;
  static int delayed_hour;
  static DungeonHelper.MapName delayed_mapName;
  static bool delayed_isValid;

  public static void ResetDelayedData()
  {
    delayed_isValid = false;
  }

  public static void SetDelayedGuildWarAuto(bool active, int hour, DungeonHelper.MapName mapName)
  {
    delayed_active = active;
    delayed_hour = hour;
    delayed_mapName = mapName;
    delayed_isValid = true;
  }

  public void SetGuildWarAuto(bool active, int hour, DungeonHelper.MapName mapName)
  {
    // Clears the pending flag so the same buffered data is not applied again on the next showing.
    ResetDelayedData();

    autoSelectedMap = mapName;
    autoGuildWar.serverActive = active;
    autoGuildWar.serverTime = hour;
    autoStartInfo.gameObject.SetActive(active);
    // Derives the icon index from the map name: UBER03 gives "03", which is trimmed to "3", parsed
    // as 3 and reduced by 1 to index 2.
    int mapNr = int.Parse(mapName.ToString().Substring(4).TrimStart(new char[] { '0' })) - 1;
    Vector3 p = autoStartInfo.transform.localPosition;
    // The info label moves under the auto map's icon and keeps its previous local position.
    autoStartInfo.transform.parent = icons[mapNr].transform;
    autoStartInfo.transform.localPosition = p;

    autoStartInfo.SetTextWithRender("<clipX>" + Translate.VarMultiline("UberAuto.AutoStart", AutoGuildWarDialogScript.GetTimeString(hour)));
    EnableButtons();

    if (autoGuildWar.serverActive)
    {
      // Scrolls the auto map into view: UBER04 scrolls by 1.05 elements and UBER03 by 0.05, while
      // UBER01 and UBER02 give negative values that are clamped to 0.
      this.scroll.ScrollInXByElementsFromLeft(Mathf.Max(0, int.Parse(autoSelectedMap.ToString().Substring(4).TrimStart(new char[] { '0' })) - 2.95f));
    }
  }

  void EnableButtons()
  {
    // gray is true when the selected map's icon material uses the desaturation shader; for
    // example, UBER02 checks icons[1]. With no selection, gray is false.
    bool gray = selectedButton != null && icons[int.Parse(selectedMapName.ToString().Substring(4).TrimStart(new char[] { '0' })) - 1].sharedMaterial.shader == ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X).shader;

    // Manual entry is blocked while auto start is active or the selected map is grayed; the auto
    // button is blocked only in the gray case.
    if (autoGuildWar.serverActive || gray)
    {
      enterButton.Disable(Color.white);
      SpecialMath.SetChildAndParentMaterials(enterButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
    }
    else
    {
      enterButton.Enable();
      SpecialMath.SetChildAndParentMaterials(enterButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
    }
    if (gray)
    {
      autoButton.Disable(Color.white);
      SpecialMath.SetChildAndParentMaterials(autoButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
    }
    else
    {
      autoButton.Enable();
      SpecialMath.SetChildAndParentMaterials(autoButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
    }
  }

}
