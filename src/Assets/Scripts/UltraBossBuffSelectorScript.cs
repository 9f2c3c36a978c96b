/*
 * Runs a timed buff pick during a battle. Awake sets Time.timeScale to 0, ticks every buff's saved
 * cooldown down by one and deals a different buff to each card. Because the game is paused, Update
 * counts in unscaled time: it enables the card buttons after a one-second intro and then runs a
 * ten-second countdown. Clicking a card calls OnSelectBuff, which applies that buff and destroys
 * the window, while a finished countdown destroys it with no buff. OnDestroy restores the saved
 * time scale on either path.
 */
using System.Collections.Generic;
using UnityEngine;

public class UltraBossBuffSelectorScript : MonoBehaviour
{
    /// <summary>
    /// Seconds the player has to choose once the intro ends, and the first value shown on the timer
    /// label.
    /// </summary>
    private const float TOTAL_TIMER = 10f;
    public Transform[] TowerSpawnPoints;
    public Sprite damage;
    public Sprite speed;
    public CatlikeCoding.TextBox.TextStyleCollection font;
    public Vector3 onSpawnPosition;
    public CardData[] cardsData;
    public CatlikeCoding.TextBox.TextBox topLabel;
    public CatlikeCoding.TextBox.TextBox bottomLabel;
    public CatlikeCoding.TextBox.TextBox timerLabel;
    public EasingComponent timerAnimation1;
    public EasingComponent timerAnimation2;
    /// <summary>
    /// World position that each TowerSpawnPoints local offset is added to when placing barrage
    /// towers.
    /// </summary>
    private Vector3 BaseTowerSpawnPoint = new Vector3(25f, 5f, 0f);
    /// <summary>
    /// Time scale in force before Awake paused the game, put back in OnDestroy.
    /// </summary>
    private float storedTimeMultiplier;
    private float animTimer;
    private float timer;
    private bool runTimer;
    private float buffDuration = 7f;
    private float freezeDuration = 3f;
    private int addedTime = 5;
    /// <summary>
    /// Shared by all instances and built on the first Awake only.
    /// </summary>
    private static BuffDefinition[] buffDefinitions = null;

    public delegate void DelegateWithBuff(BuffDefinition buff);

    /// <summary>
    /// One offerable buff. Its key drives the PlayerPrefs entry, the translation keys and the
    /// effect switch, and it also carries an icon, a draw weight and a cooldown counted in selector
    /// openings.
    /// </summary>
    public class BuffDefinition : SpecialMath.WeightedElement
    {
        private float probability;
        
        private int cooldown;

        public BuffDefinition(string uniqueKey, ReferenceDictionary.REFERENCE_KEY image, float probability, int cooldown)
        {
            UniqueKey = uniqueKey;
            Image = image;
            this.probability = probability;
            this.cooldown = cooldown;
        }
        
        public string UniqueKey { get; private set; }

        public ReferenceDictionary.REFERENCE_KEY Image { get; private set; }

        /// <summary>
        /// Weight for the random draw, forced to 0 while the saved cooldown is above zero.
        /// </summary>
        public float GetProbability()
        {
            if (GetCooldown() == 0)
            {
                return probability;
            }
            return 0f;
        }

        /// <summary>
        /// Reads the cooldown stored under UltraBossBuffSelector. plus the key, or 0 if nothing was
        /// ever saved.
        /// </summary>
        public int GetCooldown()
        {
            return PlayerPrefs.GetInt("UltraBossBuffSelector." + UniqueKey, 0);
        }

        /// <summary>
        /// Called once per opening for every buff, and stops at zero rather than going negative.
        /// </summary>
        public void ReduceCooldown()
        {
            int cooldown = GetCooldown();
            if (cooldown > 0)
            {
                cooldown--;
                PlayerPrefs.SetInt("UltraBossBuffSelector." + UniqueKey, cooldown);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Runs when the buff is dealt to a card, not when it is chosen. For example MORE_TIME,
        /// with 3, is saved as 3, falls to 2 and then 1 over the next two openings (weight 0 both
        /// times) and is back to 0, and offerable, at the third.
        /// </summary>
        public void ApplyCooldown()
        {
            PlayerPrefs.SetInt("UltraBossBuffSelector." + UniqueKey, cooldown);
            PlayerPrefs.Save();
        }
    }

    [System.Serializable]
    public struct CardData
    {
        public SpriteRenderer icon;
        public CatlikeCoding.TextBox.TextBox topLabel;
        public CatlikeCoding.TextBox.TextBox bottomLabel;
        public ButtonScript button;

        /// <summary>
        /// Fills one card from a buff: the icon comes from ReferenceDictionary, the top and bottom
        /// labels from translation keys built from the buff's key, and the click handler passes
        /// this very buff to onClick.
        /// </summary>
        public void SetData(BuffDefinition buff, DelegateWithBuff onClick)
        {
            icon.sprite = ReferenceDictionary.GetSprite(buff.Image);
            topLabel.SetTextWithRender(Translate.Simple("UltraBossBuffSelector." + buff.UniqueKey + ".TopLabel"));
            bottomLabel.SetTextWithRender(Translate.Simple("UltraBossBuffSelector." + buff.UniqueKey + ".BotLabel"));
            button.OnClickMethod = () => onClick(buff);
        }
    }

    private void Awake()
    {
        // Stop time when the buff window is open
        storedTimeMultiplier = Time.timeScale;
        // With timeScale at 0, deltaTime-driven updates halt, but this script's own timers use
        // unscaledDeltaTime and keep running.
        Time.timeScale = 0f;

        // Setting up the timer and the animation
        timer = TOTAL_TIMER;
        // One second of intro before AfterAnimation enables the buttons and starts the countdown.
        animTimer = 1f;
        transform.position = onSpawnPosition;
        transform.localScale = Vector3.one;

        // Initialises the buff data first time
        if (buffDefinitions == null)
        {
            InitialiseBuffDefinitions();
        }

        // Initialises labels
        topLabel.SetTextWithRender(Translate.Simple("UltraBossBuffSelector.Main.TopLabel"));
        bottomLabel.SetTextWithRender(Translate.Simple("UltraBossBuffSelector.Main.BotLabel"));
        timerLabel.SetTextWithRender(Translate.WithParams("UltraBossBuffSelector.Main.TimerLabel", TOTAL_TIMER));

        // Reducing the cooldown
        foreach (var buff in buffDefinitions)
        {
            // Cooldowns are reduced before the new cards are dealt, since the reverse order would
            // knock one off the cooldowns just applied below.
            buff.ReduceCooldown();
        }

        // Setting up the buffs
        List<BuffDefinition> randomList = new List<BuffDefinition>(buffDefinitions);
        // Each card draws from a list that loses its pick, so no buff is dealt twice in one
        // opening.
        for (int i = 0; i < cardsData.Length; i++)
        {
            var buff = SpecialMath.GetRandomElement(randomList);
            randomList.Remove(buff);
            cardsData[i].SetData(buff, OnSelectBuff);
            // The cooldown starts as soon as a buff is shown, whether or not it is picked.
            buff.ApplyCooldown();
        }
    }

    private void AfterAnimation()
    {
        for (int i = 0; i < cardsData.Length; i++)
        {
            cardsData[i].button.enabled = true;
        }

        runTimer = true;
        timerAnimation1.enabled = true;
        timerAnimation2.enabled = true;
    }

    private void Update()
    {
        if (animTimer > 0)
        {
            animTimer -= Time.unscaledDeltaTime;
            if (animTimer <= 0)
            {
                AfterAnimation();
            }
        }
        if (runTimer)
        {
            timer -= Time.unscaledDeltaTime;
            // While time remains, the label is refreshed every frame; once timer drops below zero,
            // the window closes without a buff.
            if (timer >= 0)
            {
                // The shown value is the remaining time minus 0.3, rounded up and never below 0.
                // At timer 9.35 it reads ceil(9.05) = 10, at 9.25 it reads 9, and during the last
                // 0.3 seconds it reads 0.
                float renderTime = timer - 0.3f;
                if (renderTime < 0f) renderTime = 0f;
                string times = Translate.WithParams("UltraBossBuffSelector.Main.TimerLabel", Mathf.CeilToInt(renderTime));
                timerLabel.SetTextWithRender(times);
            }
            else
            {
                runTimer = false;
                Destroy(gameObject);
            }
        }
    }

    private void OnDestroy()
    {
        // Runs however the window closes, by pick or by timeout, so the game resumes at the speed
        // it had before Awake.
        Time.timeScale = storedTimeMultiplier;
    }

    private void InitialiseBuffDefinitions()
    {
        // Keys here must match the cases in OnSelectBuff. Weights are 1 except 0.5 for
        // NUCLEAR_BALLISTA and TOWER_BARRAGE, and the last number is the cooldown written when the
        // buff is dealt.
        buffDefinitions = new BuffDefinition[]
        {
            new BuffDefinition("MORE_TIME", ReferenceDictionary.REFERENCE_KEY.STAT_HEALSPD, 1, 3),
            new BuffDefinition("MORE_DAMAGE", ReferenceDictionary.REFERENCE_KEY.STAT_ATK, 1, 0),
            new BuffDefinition("MORE_SPEED", ReferenceDictionary.REFERENCE_KEY.STAT_ATKSPD, 1, 0),
            new BuffDefinition("NUCLEAR_BALLISTA", ReferenceDictionary.REFERENCE_KEY.SPELL_BALLISTA, 0.5f, 1),
            new BuffDefinition("TOWER_BARRAGE", ReferenceDictionary.REFERENCE_KEY.STAT_RANGE, 0.5f, 1),
            new BuffDefinition("FULL_ENERGY", ReferenceDictionary.REFERENCE_KEY.STAT_FURY, 1, 0),
            new BuffDefinition("HEALING", ReferenceDictionary.REFERENCE_KEY.SPELL_HEALING, 1, 0),
            new BuffDefinition("FREEZE", ReferenceDictionary.REFERENCE_KEY.SPELL_FREEZE, 1, 0),
        };
    }

    private void OnSelectBuff(BuffDefinition buff)
    {
        AttackConditionalScript inst = AttackConditionalScript.Instance;
        // A key with no case only logs an error, and the window still closes.
        switch (buff.UniqueKey)
        {
            case "MORE_TIME":
                GameObject bonus = Instantiate(Resources.Load("Prefabs/PopOutBonus")) as GameObject;
                bonus.GetComponent<PopOutBonus>().SetPopUPBonus(5f, new Vector3(6f, 4.7f, -15.41f), 1, 1, 1, 1);
                // Adds addedTime (5) seconds to the battle clock, with a PopOutBonus prefab
                // spawned alongside at a fixed position.
                inst.AddTimeInBattle(addedTime);
                break;
            case "MORE_DAMAGE":
                // Works on a copy of the friendly team, so the loop does not enumerate the live
                // collection while conditions are applied.
                var teamDamage = new List<Unit>(UnitManager.Instance.GetTeamFriendly);
                foreach (var unit in teamDamage)
                {
                    // Reuses the unit's existing PickUpBuffMarker or adds one, so this code adds
                    // at most one per unit.
                    var marker = unit.gameObject.GetComponent<PickUpBuffMarker>();
                    if (marker == null)
                    {
                        marker = unit.gameObject.AddComponent<PickUpBuffMarker>();
                    }

                    marker.AddBuff(damage, buffDuration, font);
                    unit.ApplyCondition(new Conditions.PickUPDamageBoost(buffDuration, 1.3f, 10));
                }
                
                break;
            case "MORE_SPEED":
                var teamSpeed = new List<Unit>(UnitManager.Instance.GetTeamFriendly);
                foreach (var unit in teamSpeed)
                {
                    var marker = unit.gameObject.GetComponent<PickUpBuffMarker>();
                    if (marker == null)
                    {
                        marker = unit.gameObject.AddComponent<PickUpBuffMarker>();
                    }

                    marker.AddBuff(speed, buffDuration, font);
                    unit.ApplyCondition(new Conditions.PickUpAttackSpeedBoost(1.2f, buffDuration, 10));
                }
                break;
            case "NUCLEAR_BALLISTA":
                var roomTeamBallista = new List<Unit>(UnitManager.Instance.GetTeamNotFriendly);
                foreach (var unit in roomTeamBallista)
                {
                    unit.ApplyCondition(new Conditions.DelayedNuke(2f, 1.5f, 0f, Resources.Load("FX/SpellsFX/Nuke") as GameObject));
                }
                break;
            case "TOWER_BARRAGE":
                foreach (Transform towerSpawnPoint in TowerSpawnPoints)
                {
                    GameObject go = Instantiate(Resources.Load("Prefabs/TowerBarrageTower")) as GameObject;
                    TowerBarragePickup tower = go.GetComponent<TowerBarragePickup>();
                    // Example: a spawn point at local (2, 0, 0) places its tower at (27, 5, 0).
                    tower.gameObject.transform.position = BaseTowerSpawnPoint + towerSpawnPoint.localPosition;
                    // Each tower is given the first enemy and that enemy's MaxHealth / 80,
                    // rounded, so 4000 becomes 50.
                    tower.SetUpTowerBarrage(UnitManager.Instance.GetTeamNotFriendly[0], Mathf.RoundToInt(UnitManager.Instance.GetTeamNotFriendly[0].MaxHealth / 80f), 0.1f, 4);
                }
                break;
            case "FULL_ENERGY":
                foreach (var teamMate in UnitManager.Instance.GetTeamFriendly)
                {
                    // The cast to HeroUnit is made only for units typed HERO, and other teammates
                    // are left unchanged.
                    if (teamMate.Type == Unit.UnitType.HERO)
                    {
                        GameObject cloned = Instantiate(Resources.Load("Prefabs/ManaBarParticlesSystem"), teamMate.position, Quaternion.identity) as GameObject;
                        Destroy(cloned, 2);
                        ((HeroUnit)teamMate).CurrentEnergy = ((HeroUnit)teamMate).MaxEnergy;
                    }
                }
                break;
            case "HEALING":
                foreach (var teamMate in UnitManager.Instance.GetTeamFriendly)
                {
                    GameObject cloned = Instantiate(Resources.Load("Prefabs/HealthBarParticlesSystem"), teamMate.position, Quaternion.identity) as GameObject;
                    Destroy(cloned, 2);
                    teamMate.Heal(teamMate.MaxHealth, 1f, true);
                }
                break;
            case "FREEZE":
                var enemies = new List<Unit>(UnitManager.Instance.GetTeamNotFriendly);
                foreach (var enemy in enemies)
                {
                    GameObject cloned = Instantiate(Resources.Load("Prefabs/Frozen"), enemy.position, Quaternion.identity) as GameObject;
                    Frozen frozen = cloned.GetComponent<Frozen>();
                    // The Frozen visual and the Freeze condition share freezeDuration (3 seconds).
                    frozen.SetFreezeDuration(freezeDuration);
                    enemy.ApplyCondition(new Conditions.Freeze(freezeDuration));
                }

                break;
            default:
                Debug.LogError("New buff is defined, but not implemented. " + buff.UniqueKey);
                break;
        }
        // Closing here also triggers OnDestroy, which unpauses the game.
        Destroy(gameObject);
    }
}
