/*
 * Shows the saved quest giver party, a giver flanked by two minions, as an animated preview. Start
 * builds the party, and Update then advances the three animations every frame. The party comes
 * from the QuestGiver element's possibleParties, indexed by the QUEST_GIVER_PARTY preference
 * (default 0).
 */
using UnityEngine;

class QuestGiverPrefabScript : HostPrefabScript
{
    /// <summary>
    /// Three slots in fixed order: giver, left minion, right minion. Update needs all three filled
    /// by RefreshGiver.
    /// </summary>
    UnitsAnimation[] animations;

    public QuestGiverPrefabScript()
    {
        animations = new UnitsAnimation[3];
    }

    public void Start()
    {
        RefreshGiver();
    }

    public void RefreshGiver()
    {
        QuestGiverScript script = ElementManager.Get<QuestGiverScript>("QuestGiver");
        int i = PlayerPrefs.GetInt("QUEST_GIVER_PARTY", 0);
        QuestGiverScript.QuestGiverParty par = script.possibleParties[i];

        GameObject go = Instantiate(ResourceManager.GetResource(par.questGiver)) as GameObject;
        go.transform.SetParent(transform, false);
        go.transform.localPosition = par.questGiverEndPoint;
        go.transform.localScale = new Vector3(par.questGiverScale, par.questGiverScale, 1);
        animations[0] = go.GetComponentInChildren<UnitsAnimation>();

        GameObject left = Instantiate(ResourceManager.GetResource(par.leftMinion)) as GameObject;
        left.transform.SetParent(transform, false);
        left.transform.localPosition = par.leftMinionEndPoint;
        left.transform.localScale = new Vector3(1, 1, 1);
        animations[1] = left.GetComponentInChildren<UnitsAnimation>();

        GameObject right = Instantiate(ResourceManager.GetResource(par.rightMinion)) as GameObject;
        right.transform.SetParent(transform, false);
        right.transform.localPosition = par.rightMinionEndPoint;
        right.transform.localScale = new Vector3(1, 1, 1);
        animations[2] = right.GetComponentInChildren<UnitsAnimation>();

        // Every figure starts idle, facing front-left.
        foreach (UnitsAnimation anim in animations)
        {
            anim.LocalStart();
            anim.CurrentAnimationDirection = AUnitsAnimation.Direction.FrontLeft;
            anim.CurrentAnimationState = AUnitsAnimation.State.Idle;
        }

        // Fits the content first, then halves the local scale, which replaces the scale
        // RefreshPrefab just set.
        RefreshPrefab(gameObject);
        gameObject.transform.localScale = new Vector3(.5f, .5f, 1);
    }

    public void Update()
    {
        foreach (UnitsAnimation anim in animations)
        {
            anim.Animate();
        }
    }
}
