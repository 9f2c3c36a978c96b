/*
 * Builds a scaled hero whose child object EffectSafeRoot cancels that scale. Its counter-scale and
 * vertical offset let effects parented to it keep normal size. Create builds the unit and then
 * runs the hero skill's spawn hook. AssignXffect and OnDestroy keep myEffects limited to effects
 * still parented to the safe root.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Effect Safe Root Unit
/// </summary>
public class ESRUnit: HeroUnit
{
    public GameObject EffectSafeRoot { get; private set; }
    public float Scale { get; private set; }

    protected ESRUnit(int dataPosX, int dataPosY, bool friendly, Hero heroArg, float objectScale): base(dataPosX, dataPosY, friendly, heroArg)
    {
        Scale = objectScale;
        // Attack range is scaled by the object size, then clamped between the "Melee" value and
        // the "HighRA" value plus 0.5.
        AttackRange = Mathf.Clamp(AttackRange * objectScale, HeroicAbstract.DRange["Melee"].Value, HeroicAbstract.DRange["HighRA"].Value + 0.5f);

        gameObject.transform.localScale = new Vector3(objectScale, objectScale, 1f);
        EffectSafeRoot = new GameObject("EffectSafeRoot");
        EffectSafeRoot.transform.parent = gameObject.transform;
        // With scale 2, the offset is 0.5 local units and the counter-scale is 0.5, so children
        // end up at net scale 1.
        EffectSafeRoot.transform.localPosition = new Vector3(0f, (objectScale - 1f) / 2f, 0f);
        EffectSafeRoot.transform.localScale = new Vector3(1f / objectScale, 1f / objectScale, 1f);
    }

    public static ESRUnit Create(int dataPosX, int dataPosY, bool friendly, Hero heroArg, float objectScale)
    {
        ESRUnit unit = new ESRUnit(dataPosX, dataPosY, friendly, heroArg, objectScale);
        // The spawn hook runs only after the constructor finishes, so it sees a fully set-up unit
        // and safe root.
        unit.Hero.Skill.OnHeroSpawn(unit);
        return unit;
    }

    public override void OnDestroy()
    {
        if (myEffects != null)
        {
            foreach (XffectElementScript myEffect in myEffects)
            {
                // Only effects still under the safe root are unregistered, but the whole list is
                // cleared either way.
                if (myEffect.transform.parent == EffectSafeRoot.transform)
                    XffectManager.Unregister(myEffect);
            }
            myEffects.Clear();
        }

        base.OnDestroy();
    }

    public override void AssignXffect(XffectElementScript xffect)
    {
        // Effects that do not use the manager are never tracked.
        if (!xffect.useManager)
        {
            return;
        }

        if (myEffects == null)
            myEffects = new List<XffectElementScript>();

        // The loop runs backwards so RemoveAt does not skip entries. Entries no longer parented to
        // the safe root are dropped, while the new effect is added without that check.
        for (int i = myEffects.Count - 1; i >= 0; i--)
        {
            if (myEffects[i].transform.parent != EffectSafeRoot.transform)
                myEffects.RemoveAt(i);
        }

        myEffects.Add(xffect);
    }
}
