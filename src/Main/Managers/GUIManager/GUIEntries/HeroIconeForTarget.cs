/*
 * Shows a small hero icon on an order target and keeps the hero and the building that the order
 * concerns. PutIco loads the sprite whose path ends in the hero type name. RefreshTarget passes
 * the stored hero and building to UnitManager.FindOrderForHero, so both properties should be set
 * before it is called.
 */
using UnityEngine;

public class HeroIcoForOrderTarget : MonoBehaviour
{
    public GameObject icoHero;

    protected Building attackBuilding;
    protected HeroUnit heroUnitOrder;

    protected float timer = 1f;

    public void PutIco(HeroType ht)
    {
        icoHero.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("GUI/hero_mini_" + ht);
    }

    public void RefreshTarget()
    {
        UnitManager.Instance.FindOrderForHero(heroUnitOrder, attackBuilding);
    }

    public Building AttackBuilding
    {
        set
        {
            attackBuilding = value;
        }
        get
        {
            return attackBuilding;
        }
    }

    public HeroUnit HeroUnitOrder
    {
        set
        {
            heroUnitOrder = value;
        }
        get
        {
            return heroUnitOrder;
        }
    }
}
