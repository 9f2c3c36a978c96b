/*
 * Marks a Farm whose harvest is ready: Refresh shows the harvest icon or hides the marker, and a
 * click selects the farm. setMyFarm must be called before Refresh, because a null farm destroys
 * the marker.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class FarmHarvestMarkerScript : MonoBehaviour
{
    private Farm myFarm;
    public TextBox iconLabel;
    public ButtonScript button;
    public bool Active { get; private set; }

    private void Start()
    {
        // The lambda reads myFarm when clicked, so it uses whatever farm setMyFarm has set by
        // then.
        button.OnClickMethod = () => { myFarm.Select(); };
    }

    private void ShowIcon(Farm.resourceType resource)
    {
        iconLabel.SetTextWithRender(SpecialIcons.FarmSymbolHarvestIcon(resource));
        gameObject.SetActive(true);
        Active = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        Active = false;
    }

    private void Update()
    {
        if (CoreScript.DoRareUpdate)
        {
        }
    }

    public void Refresh()
    {
        if (myFarm != null)
        {
            // The icon shows only when the timer has run out and something other than NOTHING was
            // gathered.
            if (myFarm.TimeLeft <= 0 && myFarm.GatheredResource != Farm.resourceType.NOTHING)
            {
                ShowIcon(myFarm.GatheredResource);
            }
            else
            {
                Hide();
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void setMyFarm(Farm farm)
    {
        myFarm = farm;
    }
}
