/*
 * Boss version of ESRUnit. The constructor sets health, scale, aura and damage, applies boss
 * scaling and gives the hero a BossPrivilege talent; Create then runs the hero's spawn skill. In
 * ultra boss mode the boss keeps normal size. For Nidhogg, incoming damage is not subtracted but
 * added to a shared ultra damage counter shown in the health text box, and taking damage may spawn
 * a pickup. Each Nidhogg attack raises a damage buff that OnTickDispel wears down, and Update
 * eases the displayed strength toward it.
 */
using UnityEngine;
using CatlikeCoding.TextBox;




public class BossUnit : ESRUnit
{
    public TextBox healthValueTextbox;
    public TextBox damageValueTextbox;
    
    private int prevHP = -1;
    private bool disableHealthUpdate;
    private Vector3 spawnOffset = new Vector3(0,0,-0.5f);
    private int ultraBossDamageBuff = 0;
    private float tickDispelCooldown = 0f;
    private GameObject PickUpPrefab;
    private GameObject pickUpGO;
    private float pickUpTimer;
    private float easeBossBuff;



    // #############################################################################
    // constructors:

    private BossUnit( int dataPosX, int dataPosY, bool friendly, Hero heroArg, int hp = -1 )
        : base( dataPosX, dataPosY, friendly, heroArg, 2.0f )
	{
		PickUpPrefab = (GameObject) Resources.Load("Prefabs/PickUp") as GameObject;
		
        // While isConstructorDone is false, the CurrentHealth setter takes the plain path, so the
        // assignments below set health directly even for Nidhogg.
        isConstructorDone = false;
        unitCreated = false;

        // Boss heroes bring their own health; others get five times the base value, so 400 becomes
        // 2000.
        MaxHealth = heroArg.IsBoss ? heroArg.CustomHealth : MaxHealth * 5;

        if( DungeonHelper.IsUltraBossMode )
        {
            gameObject.transform.localScale = new Vector3( 1f, 1f, 1 );
            CurrentHealth = MaxHealth;

            disableHealthUpdate = true;
        }
        else
        {
            gameObject.transform.localScale = new Vector3( 2f, 2f, 1 );
            CurrentHealth = hp == -1 ? MaxHealth : hp;
            GameObject effect = ResourceManager.GetResource("FxPrefabs/xBossAura");
            GameObject auraEffect = (GameObject) Object.Instantiate( effect );
            auraEffect.transform.parent = EffectSafeRoot.transform;
            auraEffect.transform.localPosition = StaticDefinition.Vector3Zero;
        }

        if ( heroArg.IsBoss )
        {
            // Per-hit damage is DPS divided by attack speed, rounded up: 100 DPS at 1.5 gives
            // 66.67, so 67.
            Damage = Mathf.CeilToInt( heroArg.CustomDPS / Hero.AttackSpeed );
        }

        MaxHealth = ScalingManager.GetScaledBossLife( MaxHealth, isFriendly );
        CurrentHealth = ScalingManager.GetScaledBossLife( CurrentHealth, isFriendly );
        Damage = ScalingManager.GetScaledBossDamage( Damage, isFriendly );

		Hero.Talent = new Talents.BossPrivilege();
		Hero.Talent.OnSpawn(this);

        unitCreated = true;
        isConstructorDone = true;
    }



    // #############################################################################
    // public static funcs:

    public static BossUnit Create( int dataPosX, int dataPosY, bool friendly, Hero heroArg, int hp = -1 )
    {
        // The spawn skill runs only after the constructor has finished, so it sees the scaled
        // stats.
        BossUnit result = new BossUnit( dataPosX, dataPosY, friendly, heroArg, hp );
        result.Hero.Skill.OnHeroSpawn( result );
        return result;
    }


    public override void Update()
    {
        if( healthValueTextbox != null && prevHP != CurrentHealth && !disableHealthUpdate )
        {
            healthValueTextbox.SetText( SpecialMath.BossHealthNotation( CurrentHealth ) );
            healthValueTextbox.RenderText();

			prevHP = CurrentHealth;
        }
        base.Update();
		
		// The pickup cooldown only runs while no pickup object exists.
		if(pickUpGO == null) 
		{
			pickUpTimer += Time.deltaTime;
		}
        
        if (damageValueTextbox != null)
        {
            easeBossBuff = SpecialMath.EasingLerp(0.1f, easeBossBuff, ultraBossDamageBuff - easeBossBuff, 1f);

            // The eased buff is rounded and shown as a percent: 35 becomes 0.35 and reads 35%.
            damageValueTextbox.SetTextWithRender( Translate.WithParams( "UltraBoss.Strength", new object[] { ( Mathf.RoundToInt(easeBossBuff) * 0.01f ).ToString( "0%" ) } ) );
        }
    }



    // #############################################################################
    // overriden funcs:

    public override int CurrentHealth {
        get {
            return base.CurrentHealth;
        }
        set {
            // Nidhogg: take damage, creeping further into UltraMode
            if ( HeroType == HeroType.NIDHOGG && isConstructorDone ) {
                int lastHealth = base.CurrentHealth;
                int newHealth = value;
                int diff = lastHealth - newHealth;
                // Healing (a negative diff) changes nothing here; only losses are counted, and
                // health itself never drops on this path.
                if (diff >0 ) {
					
					if (pickUpGO == null) 
                    {
						// A new pickup appears at most once per five seconds spent without one.
						if(pickUpTimer > 5f)
						{
							pickUpGO = (GameObject)Object.Instantiate(PickUpPrefab, transform.position + spawnOffset, Quaternion.identity);
                        	PickUp pickUp = pickUpGO.GetComponent<PickUp>();
                        	pickUp.GoRight(Random.Range(0f,1f) > 0.5 ? true : false);
							
							pickUpTimer = 0f;
						}
						
                    }

                    DungeonHelper.UltraDamageCounter += diff;
                    healthValueTextbox.SetTextWithRender(SpecialMath.ShortenedNumberNotation(DungeonHelper.UltraDamageCounter));
                }

                LastDamageTakenValue = diff;
            }
            // regular boss - take damage normally
            else {
                base.CurrentHealth = value;
            }
        }
    }

    protected override void CommonAttackCode( int dmgMod ) {
        // Nidhogg
        if (HeroType == HeroType.NIDHOGG) {
            // The multiplier is the buff as a percent. After the first attack the buff is 5, so a
            // dmgMod of 100 becomes 5. After twenty attacks it is 100 and dmgMod is unchanged.
            ultraBossDamageBuff += 5;
            float mod = ultraBossDamageBuff * 0.01f;
            base.CommonAttackCode(Mathf.CeilToInt(dmgMod * mod));
        } else {
            base.CommonAttackCode(dmgMod);
        }
    }

    /// <summary>
    /// Each call counts the cooldown down by the frame time. When it runs out, the buff drops by
    /// one, never below zero, so a caller running every frame removes about ten points a second.
    /// </summary>
    public void OnTickDispel() {
        tickDispelCooldown -= Time.deltaTime;
        if (tickDispelCooldown <= 0f) {
            if (ultraBossDamageBuff > 0) ultraBossDamageBuff--;
            tickDispelCooldown = 0.1f;
        }
    }
}
