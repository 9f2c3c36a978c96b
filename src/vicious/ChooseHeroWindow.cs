/*
 * Window offering three heroes, one per class, with the close button hidden so a choice must be
 * made. Before it is shown, it reads the hero list from the static Data, creates three entry cards
 * at firstSlotPos, at the centre and at the mirrored x, and binds them to the archer, warrior and
 * mage frames. On close it restores the close button, clears Data and unloads every card's avatar.
 */
using UnityEngine;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class ChooseHeroWindow : GenericWindow
{
    /// <summary>
    /// Must hold a ChooseFrom list with at least three entries before the window is shown.
    /// </summary>
    public static IDictionary<string, object> Data = null;

    public GameObject class1Frame;
    public GameObject class2Frame;
    public GameObject class3Frame;
    public Vector2 firstSlotPos;
    /// <summary>
    /// Cards created in BeforeWindowIsShown, used by DisableAll and emptied on close.
    /// </summary>
    private List<ChooseHeroEntryScript> unloadMe;

    public override void BeforeWindowIsShown()
    {
        Title = Translate.Simple("ChooseHeroWindow.Title");
     

        GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/ChooseHeroEntry");
        GameObject g1 = (GameObject)Instantiate(prefab);
        g1.transform.parent = transform;
        g1.transform.localPosition = new Vector3(firstSlotPos.x, firstSlotPos.y, 0f);

        GameObject g2 = (GameObject)Instantiate(prefab);
        g2.transform.parent = transform;
        g2.transform.localPosition = new Vector3(0f, firstSlotPos.y, 0f);

        GameObject g3 = (GameObject)Instantiate(prefab);
        g3.transform.parent = transform;
        g3.transform.localPosition = new Vector3(-firstSlotPos.x, firstSlotPos.y, 0f);

        unloadMe = new List<ChooseHeroEntryScript>();
        // Order matters: entry 0 goes to the archer card, 1 to the warrior card, 2 to the mage
        // card.
        List<object> heroList = (List<object>)Data["ChooseFrom"];
        unloadMe.Add(g1.GetComponent<ChooseHeroEntryScript>().Init(this, Class.ARCHER, class1Frame, heroList[0].ToEnum<HeroType>()));
        unloadMe.Add(g2.GetComponent<ChooseHeroEntryScript>().Init(this, Class.WARRIOR, class2Frame, heroList[1].ToEnum<HeroType>()));
        unloadMe.Add(g3.GetComponent<ChooseHeroEntryScript>().Init(this, Class.MAGE, class3Frame, heroList[2].ToEnum<HeroType>()));

        CloseButton.SetActive(false);
    }


    public override void OnWindowClose()
    {
        Data = null;
        CloseButton.SetActive(true);

        // Each card releases its avatar atlas before the list is cleared.
        foreach (var m in unloadMe)
        {
            m.Unload();
        }

        unloadMe.Clear();
    }

    public void DisableAll()
    {
        foreach (var m in unloadMe)
        {
            m.Disable();
        }
    }
}
