/*
 * Lists pending join requests for the player's guild. Before each show, old rows are destroyed and
 * the applications are requested from the server. ParseGuildApplications turns the returned data
 * into one GuildApplicationEntry per application and lays out the scroll. Update repositions all
 * rows whenever the Y scroll manager reports a change, and RemoveApplication drops a handled row
 * and recomputes the limits. guildApps is the list all of these share. Its count is copied to
 * GameData.GuildApplications after parsing and on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

public class GuildApplicationWindow : GenericWindow
{
    /// <summary>
    /// Vertical gap in local units between rows. It is added to the row height to give one slot.
    /// </summary>
    private const float SPACE_BETWEEN_ITEMS = 0.2f;

    private List<GuildApplicationEntry> guildApps;

    public TextBoxWidthScript membersInfo;
    public TextBoxWidthScript officersInfo;
    public GameObject shaderClippingArea;
    public GameObject applicationsList;

    private ScrollingManagerY scrollManagerY;
    /// <summary>
    /// Height of one row, read from the first entry's background. Every row is laid out with this
    /// same height.
    /// </summary>
    private float anyItemHeight;
    private float totalItemHeight;

    public override void OnWindowManagerStart()
    {
        // Both objects are created here. OnWindowManagerStart must therefore run before any other
        // method touches the list or the scroll manager.
        guildApps = new List<GuildApplicationEntry>();
        scrollManagerY = new ScrollingManagerY(shaderClippingArea, applicationsList);
    }

    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("GuildWindow.Title");
        ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").Show(true);
        PrepareGuildApplicationsList();
        membersInfo.gameObject.SetActive(false);
        officersInfo.gameObject.SetActive(false);

        // Pushes the scroll area's clip data into each clip material the rows use.
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);
        ElementManager.Get<GuildTrophiesScript>("GuildTrophies").Init(transform, 0.5f);
    }

    private void Update()
    {
        if (scrollManagerY.IsScrollChanged)
        {
            RefreshScroll();
        }
    }

    private void RefreshScroll()
    {
        for(int i = 0; i < guildApps.Count; i++)
        {
            // Row i sits at the scroll value minus i slots, lowered by a further 0.1. Example:
            // with height 1.0 and scroll 2.0, row 0 lands at 1.9 and row 2 at 2.0 - 2 * 1.2 - 0.1
            // = -0.5.
            guildApps[i].transform.localPosition = new Vector3(guildApps[i].transform.localPosition.x, scrollManagerY.Scroll - (i * (anyItemHeight + SPACE_BETWEEN_ITEMS)) - 0.1f, guildApps[i].transform.localPosition.z);
        }
    }

    public override void OnWindowClose()
    {
        ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").Show(false);
        // Rows removed by accept or decline are gone from the list, so the rows that remain become
        // the stored pending count.
        GameData.GuildApplications = guildApps.Count;
        // Requires a GUILDHALL building on the map that is a GuildCamp. Otherwise the cast or the
        // tooltip call throws.
        GuildCamp guildCamp = (GuildCamp)Map.FindFirstBuildingByType(Building.BUILDING_TYPE.GUILDHALL);
        guildCamp.RefreshToolTip();
    }

    private void PrepareGuildApplicationsList()
    {
        // Rows are cleared before the request. Without add, ParseGuildApplications ignores data
        // while rows exist, so a fresh list is accepted only after this.
        foreach (GuildApplicationEntry guildApplicationEntry in guildApps)
        {
            Destroy(guildApplicationEntry.gameObject);
        }
        guildApps.Clear();
        GS_Events.RequestEvent(GS_Events.GuildGetApplications);
    }

    public void RemoveApplication(string id)
    {
        // Only the first row with a matching id is removed; an unknown id changes nothing.
        for(int i = 0; i < guildApps.Count; i++)
        {
            if(guildApps[i].userID == id)
            {
                Destroy(guildApps[i].gameObject);
                guildApps.RemoveAt(i);
                CalcScroll();
                break;
            }
        }
    }

    public void RefreshTopInfo(int members, int limit, int officers)
    {
        string membersString = Translate.Simple("Guild.Members") + " ";

        // At or over the limit, the count gets the error style and every accept button is disabled
        // and desaturated. Under the limit, the accept buttons are enabled again.
        if(members >= limit)
        {
            membersString += "<error>" + members + "/" + limit + "</>";
            foreach (GuildApplicationEntry guildApp in guildApps)
            {
                guildApp.acceptButton.Disable(Color.white);
                guildApp.acceptButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
            }
        }
        else
        {
            membersString += members + "/" + limit;
            foreach (GuildApplicationEntry guildApp in guildApps)
            {
                guildApp.acceptButton.Enable();
                guildApp.acceptButton.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
            }
        }
        membersInfo.SetText(membersString);

        // The officer limit is derived from the member limit by GuildWindow. Reaching it only
        // changes the text style; no buttons change.
        var officersLimit = GuildWindow.CalcOfficersLimit(limit);

        string officersString = Translate.Simple("Guild.Officers") + " ";
        if (officers >= officersLimit)
        {
            officersString += "<error>" + officers + "/" + officersLimit + "</>";
        }
        else
        {
            officersString += officers + "/" + officersLimit;
        }
        officersInfo.SetText(officersString);

        membersInfo.gameObject.SetActive(true);
        officersInfo.gameObject.SetActive(true);
    }

    public void ParseGuildApplications(IDictionary<string, object> rawInfo, bool add = false)
    {
        // Without add, a second batch is dropped while rows exist. With add, the new rows are
        // appended after the existing ones.
        if (guildApps.Count > 0 && !add)
        {
            return;
        }
        var applications = (IEnumerable<object>)rawInfo["Applications"];
        var guildApplicationPrefab = Resources.Load<GameObject>("GUI/Prefabs/GuildApplicationEntry");
        // Index where the new rows begin: 0 for a fresh list, or the old count when appending.
        // Example: with 3 rows and 2 applications, rows 3 and 4 are filled from applications 0 and
        // 1.
        int startIndex = add ? guildApps.Count : 0;
        // All new rows are created first; the next loop fills only the range from startIndex
        // onward.
        for (int i = 0; i < applications.Count(); i++)
        {
            guildApps.Add(Instantiate(guildApplicationPrefab).GetComponent<GuildApplicationEntry>());
        }
        for (int j = startIndex; j < guildApps.Count; j++)
        {
            var application = guildApps[j];
            var app = (IDictionary<string, object>)applications.ElementAt(j - startIndex);
            var playerAtributes = (IDictionary<string, object>)app["PLAYER_DATA"];
            application.userID = app["_id"].ToString();
            application.might.SetText(SpecialIcons.GetMightY(SpecialMath.ToInt(playerAtributes["MIGHT"], 0)));
            // Place is the row's 1-based position in the whole list, not its index within this
            // batch.
            application.place.SetText(SpecialMath.FormatNumber(j + 1), "clipY");
            application.guildPoints.SetText(SpecialIcons.GetGuildPointsY(SpecialMath.ToLong(playerAtributes["GUILD_POINTS"])));
            string nick = null;
            // A null or empty NICK falls back to an anonymous name generated from the user id.
            if (playerAtributes["NICK"] != null)
            {
                nick = playerAtributes["NICK"].ToString();
            }
            if (nick != null && nick.Length > 0)
            {
                application.username.SetText(nick, "clipY");
            }
            else
            {
                application.username.SetText(SpecialMath.GenerateAnonymousName(application.userID));
            }
            // Rows are parented at the local origin with unit scale; CalcScroll then sets their Y
            // positions.
            application.transform.parent = transform;
            application.transform.localPosition = StaticDefinition.Vector3Zero;
            application.transform.localScale = StaticDefinition.Vector3One;
        }
        CalcScroll();
        GameData.GuildApplications = guildApps.Count;
        if (!add)
        {
            // Only a full, non-add list carries the Members, Limit and Officers values. Each must
            // be present and parse as an int.
            RefreshTopInfo(int.Parse(rawInfo["Members"].ToString()), int.Parse(rawInfo["Limit"].ToString()), int.Parse(rawInfo["Officers"].ToString()));
        }
        ElementManager.Get<GuildTopPanelScript>("GuildTopPanel").RefreshApplicationButtonLabel();
    }

    private void CalcScroll()
    {
        // Total height is count × (row height + gap). An empty list leaves both heights at zero.
        if (guildApps.Count > 0)
        {
            anyItemHeight = guildApps[0].background.Height;
            totalItemHeight = (anyItemHeight * guildApps.Count + SPACE_BETWEEN_ITEMS * guildApps.Count);
        }
        else
        {
            anyItemHeight = 0;
            totalItemHeight = 0;
        }

        // Content shorter than the visible area is treated as exactly that height, so short lists
        // keep a fixed scroll range.
        if (totalItemHeight < scrollManagerY.GetShaderAreaHeight)
        {
            totalItemHeight = scrollManagerY.GetShaderAreaHeight;
        }

        // The top limit is the area half-height minus half a row, offset by the area Y; the bottom
        // limit adds the content height to that. Example: area height 4 at Y 0, rows 1.0 tall, 5
        // rows (total 6) gives top = 2 - 0.5 = 1.5 and bottom = -2 + 6 - 0.5 = 3.5.
        scrollManagerY.SetSoftScrollLimitTop = scrollManagerY.GetShaderAreaHeight / 2 - anyItemHeight / 2 + scrollManagerY.GetShaderAreaY;
        scrollManagerY.SetSoftScrollLimitBot = -scrollManagerY.GetShaderAreaHeight / 2 + totalItemHeight - anyItemHeight / 2 + scrollManagerY.GetShaderAreaY;
        // Every recalculation, including after a single removal, resets the view to the top limit.
        scrollManagerY.SetScrollToSoftLimitTop();

        RefreshScroll();
    }
}
