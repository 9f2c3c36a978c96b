/*
 * Shows the rewards from an opened chest. Show merges duplicate bottles, lays out one slot per
 * bottle kind in centred rows, credits each amount to BottleManager.GameSparks and reveals the
 * slots after a short delay. Update runs three one-shot countdowns: one shows the spawn container,
 * one plays a rarity-coloured end effect and one unlocks the shield, whose click closes the
 * dialog. The static flag tells other code whether the dialog is open; Close clears it and
 * restores scrolling on the bottle window.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestRewardsDialog : MonoBehaviour
{
    public EventShieldButtonScript shield;
    public GameObject fxOpenChest;
    public ParticleColorScript colorScript;
    public GameObject spawnContainer;
    public GameObject spawnExample;

    /// <summary>
    /// Countdowns in seconds consumed by Update; each fires its action once, when it drops to zero
    /// or below, and then stays non-positive.
    /// </summary>
    private float spawnRewards = 0.25f;
    private float shieldLock = 1.5f;
    private float spawnEndFx = 0.75f;

    private BottleRarity rarity;

    /// <summary>
    /// Shared by all instances; set at the end of Show and cleared in Close.
    /// </summary>
    private static bool chestRewardDialogIsOpen = false;

    public static bool ChestRewardDialogIsOpen
    {
        get
        {
            return chestRewardDialogIsOpen;
        }
    }

    /// <summary>
    /// rewards and stacks are parallel lists where stacks[i] is the amount for rewards[i], so
    /// stacks needs at least rewards.Count entries.
    /// </summary>
    public void Show(List<Bottle> rewards, List<int> stacks, BottleRarity rarity)
    {
        this.rarity = rarity;

        shield.OnClickMethod = () => {
            Close();
        };
        // The shield stays disabled until shieldLock runs out in Update, so a click cannot close
        // the dialog during the first 1.5 seconds.
        shield.Disable(Color.white);

        spawnExample.SetActive(false);
        ElementManager.Get<BottleWindow>("WindowType." + WindowType.BOTTLES).EnableScroll(false);

        // Duplicate bottles are summed, e.g. rewards [A, B, A] with stacks [2, 1, 3] give A=5 and
        // B=1, one slot each.
        Dictionary<Bottle, int> merged = new Dictionary<Bottle, int>();
        for (int i = 0; i < rewards.Count; i++)
        {
            if (merged.ContainsKey(rewards[i]))
                merged[rewards[i]] += stacks[i];
            else
                merged.Add(rewards[i], stacks[i]);
        }

        bool newFragments = !merged.ContainsKey(Bottle.EVO_DUST);

        var btPrefab = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");

        // t is the most slots per row, and space and space2 are the horizontal and vertical
        // spacing. Above 15 slots the rows are wider and tighter, and decrease starts at -0.35,
        // which lifts every row by 0.35 * space2.
        float t = 5.0f;
        float space = 2.5f;
        float space2 = 3.0f;
        float decrease = 0.0f;
        if (merged.Count > 15)
        {
            t = 7.0f;
            space = 1.8f;
            space2 = 2.0f;
            decrease -= 0.35f;
        }
        // The division is done in float, then modulo spreads the slots evenly: 12 slots give rows
        // = ceil(2.4) = 3 and modulo = 4 per row.
        int rows = Mathf.CeilToInt(merged.Count / t);
        int modulo = Mathf.CeilToInt((float)merged.Count / (float)rows);
        int counter = 0;
        float bottleCount = merged.Count;
        List<EasingComponent> allEasings = new List<EasingComponent>();
        foreach (KeyValuePair<Bottle, int> kvp in merged)
        {
            GameObject parent = Instantiate(spawnExample);
            parent.transform.parent = spawnExample.transform.parent;
            Vector3 pos = spawnExample.transform.position;
            // Exactly one slot is pulled forward on z: the EVO_DUST slot if there is one,
            // otherwise the first slot. This works because newFragments starts true only when
            // EVO_DUST is absent and is cleared after use.
            if(kvp.Key == Bottle.EVO_DUST || newFragments)
            {
                pos.z -= 0.15f;
                newFragments = false;
            }
            parent.transform.position = pos;
            foreach(ParticleSystem ps in parent.GetComponentsInChildren<ParticleSystem>())
            {
                colorScript.particles.Add(ps);
            }

            var easing = parent.GetComponent<EasingComponent>();
            // bottleCount holds the slots not yet placed in finished rows, so a short last row is
            // centred on its own count. With 7 slots and modulo 4, the second row gets min(4, 3) -
            // 1 = 2, giving x offsets of -1, 0 and 1 times space.
            var selectedRowCount = Mathf.Min((float)modulo, (float)bottleCount) - 1.0f;
            // y centres the rows around zero and steps down by space2 per row: with 3 rows, rows
            // 0, 1 and 2 get 3, 0 and -3 at the default spacing.
            easing.actionData[0].change = new Vector3((counter - (selectedRowCount / 2.0f)) * space, (-decrease + (rows - 1) / 2.0f) * space2, 0.0f);

            // disable until particles have spawned
            easing.enabled = false;

            parent.SetActive(true);
            // update counter
            ++counter;
            if(counter >= modulo)
            {
                // next row
                counter = 0;
                ++decrease;

                bottleCount -= modulo;
            }

            var go = (GameObject)Instantiate(btPrefab);

            var btckarr = go.GetComponent<BottleButtonReferenceScript>();
            var btc = btckarr.childScript;

            btc.parentSlot = go;

            //setup positions
            go.transform.parent = parent.transform;
            go.transform.localPosition = StaticDefinition.Vector3Zero;

            // disable the bottle button so the user doesn´t launch an rush requester clicking on the bottle - the using the rush bottles otherwise
            btc.SetColliderEnable(false);

            // overwrite text
            btc.SetBottle(kvp.Key, kvp.Value);

            //briint it to white
            btc.Disable(Color.white);

            // update stored bottles
            BottleManager.GameSparks.Add(kvp.Key, kvp.Value);

            // Slots stay inactive until the delayed callback below re-enables their easing and
            // object.
            allEasings.Add(easing);
            easing.gameObject.SetActive(false);
        }

        DelayDelegate.Add(0.75f,
            () =>
            {
                if(allEasings != null)
                {
                    foreach(var eas in allEasings)
                    {
                        // Objects destroyed in the meantime compare equal to null in Unity and are
                        // skipped.
                        if (eas == null || eas.gameObject == null)
                            continue;

                        eas.enabled = true;
                        eas.gameObject.SetActive(true);
                    }
                }
            }    
        );

        colorScript.SetColor(ParticleColorScript.GetRarityColor(rarity));

        SoundManager.PlaySound(SoundName.CHEST_OPEN);

        chestRewardDialogIsOpen = true;
    }

    /// <summary>
    /// Each countdown acts only on the frame it crosses zero; after that its value is non-positive
    /// and its block is skipped.
    /// </summary>
    private void Update()
    {
        if (spawnRewards > 0.0f)
        {
            spawnRewards -= Time.deltaTime;
            if (spawnRewards <= 0.0f)
            {
                spawnContainer.SetActive(true);
            }
        }

        if (spawnEndFx > 0.0f)
        {
            spawnEndFx -= Time.deltaTime;
            if (spawnEndFx <= 0.0f)
            {
                // The end effect is parented to the dialog, tinted by rarity and destroyed after 5
                // seconds.
                var particles = Instantiate(Resources.Load<GameObject>("FX/chest_comet_end"));

                particles.transform.parent = this.transform;
                particles.transform.localPosition = StaticDefinition.Vector3Zero;

                var colorScript = particles.GetComponent<ParticleColorScript>();

                colorScript.SetColor(ParticleColorScript.GetRarityColor(rarity));

                Destroy(particles, 5.0f);

                spawnContainer.SetActive(true);
            }
        }

        if (shieldLock > 0.0f)
        {
            shieldLock -= Time.deltaTime;
            if (shieldLock <= 0.0f)
            {
                shield.Enable();
            }
        }
    }

    public void Close()
    {
        // The bottle window may be missing, so its scroll is restored only when it is found.
        var winB = ElementManager.GetIfContains<BottleWindow>("WindowType." + WindowType.BOTTLES);

        if (winB != null)
        {
            winB.EnableScroll(true);
        }

        Destroy(this.gameObject);

        chestRewardDialogIsOpen = false;
    }
}
