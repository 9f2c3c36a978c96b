/*
 * Base for timed effects on units. It tracks duration, time left and stacks, calls OnActivate on
 * the first Update, and counts time down on each Update. Multiplier and damage hooks default to
 * neutral values for subclasses to override. Helpers attach and remove one Xffect and one pooled
 * effect object per condition.
 */
using UnityEngine;

public abstract class Condition
{
    #region constructors
    public Condition( ConditionType conditionType, float duration, int maxStacks = 1, int initialStacks = 1 )
    {
        ConditionType = conditionType;
        Duration = duration;
        TimeLeft = Duration;
        // MaxStacks must be set before Stacks, since the Stacks setter clamps against it; in the
        // other order, initial stacks would clamp to zero.
        MaxStacks = maxStacks;
        Stacks = initialStacks;
        activated = false;
    }
    #endregion

    #region members
    public float Duration { get; private set; }
    public float TimeLeft { get; protected set; }
    public virtual	bool Expired { get { return TimeLeft <= 0f; } }
    public int Stacks
    {
        get { return stacks; }
        // Clamped to 0 through MaxStacks: with a maximum of 3, setting 5 gives 3.
        protected set { stacks = Mathf.Clamp( value, 0, MaxStacks ); }
    }
    public int MaxStacks { get; protected set; }
    public ConditionType ConditionType { get; private set; }
    public bool IsPositive { get; protected set; }
    public bool CannotBeDispelled { get; protected set; }
    #endregion

    #region functions to override
    
    public virtual void Update( Unit affected )
    {
        // Activation waits for the first Update because the constructor has no affected unit.
        if( !activated )
        {
            OnActivate( affected );
            activated = true;
        }

        TimeLeft -= Time.deltaTime;
    }

    /// <summary>
    /// Keeps the longer duration, restarts the timer and adds one stack up to the cap. Durations 3
    /// and 5 give 5, with TimeLeft reset to 5; at a cap of 2 the stack count stays 2.
    /// </summary>
    public virtual void MergeWith( Condition similarCondition )
    {
        Duration = Mathf.Max( Duration, similarCondition.Duration );
        TimeLeft = Duration;
        MaxStacks = Mathf.Max( MaxStacks, similarCondition.MaxStacks );
        ++Stacks;
    }

    // what doesn't belong in the constructor (i.e. referencing the owning character):
    public virtual	void OnActivate( Unit affected ) { }

    public virtual	void OnExpire( Unit affected ) { }
    public virtual	void OnDeath( Unit affected ) { }

    // I made the design decision to move multipliers to the condition class:
    public virtual	float GetDamageDealtMultiplier() { return 1f; }
    public virtual	float GetAttackSpeedMultiplier() { return 1f; }
    public virtual	float GetMovementSpeedMultiplier() { return 1f; }
    public virtual	float GetHealingTakenMultiplier() { return 1f; }
    public virtual	float GetEnergyGenerationMultiplier() { return 1f; }

    public virtual	void ModifyDamageDealtFlag( ref Unit.DAMAGE_SOURCE_FLAG flag ) { }

    // hooks for modifiying game state
    public virtual	int BeforeDamageIsDealt( int damage, Unit affected ) { return damage; }
    public virtual	void AfterDamageIsDealt( Unit affected, Unit target ) { }
    public virtual	void AfterDamageIsDealt( Unit affected, Building target ) { }
    public virtual	float GetSlowResistance() { return 0.0f; }

    public virtual int BeforeDamageIsTaken( int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag ) { return damage; }

    /// <summary>
    /// Succeeds when chance is at least the random draw, so larger chances succeed more often.
    /// </summary>
    protected bool Roll( float chance ) { return chance >= SafeRandom(); }
    protected double SafeRandom() { return HeroManager.Rand.NextDouble(); }

    protected void SpawnEffect( string path, XffectManager.XffectType type, Unit affected, float zet = 0f ) {
        // Any earlier effect from this condition is cleared first, so each condition holds at most
        // one.
        ClearEffect();

        Transform effectParent = null;
        // ESRUnit targets parent the effect under their EffectSafeRoot; other units parent it
        // under their own game object. zet sets the local depth.
        if (affected is ESRUnit) {
            effectParent = (affected as ESRUnit).EffectSafeRoot.transform;
        } else {
            effectParent = affected.gameObject.transform;
        }
        effect = XffectManager.GetXffect(path, type, effectParent);

        effect.transform.localPosition = new Vector3(0,0, zet);
        affected.AssignXffect( effect );
    }
    protected void ClearEffect() {
        if( effect != null )
        {
            Xft.XffectComponent xffectComponent = effect.GetComponent<Xft.XffectComponent>();
            // Effects without an XffectComponent are unregistered from the manager or destroyed
            // outright; those with one stop smoothly over half a second.
            if( xffectComponent == null )
            {
                if( effect.useManager ) XffectManager.Unregister( effect );
                else GameObject.Destroy( effect.gameObject );
            }
            else
            {
                xffectComponent.StopSmoothly( 0.5f );
            }
            
            effect = null;
        }
    }

    protected void SpawnShurikenFx(string path, Transform parent, float zPos = 0f)
    {
        ClearShurikenFx();

        shurikenFXkey = path;
        // Reuses a pooled object when one is available, otherwise instantiates the resource. The
        // path is kept as the key for returning the object to the pool.
        shurikenFX = ObjectPool.GetFromPool(path, true);
        if (shurikenFX == null)
        {
            shurikenFX = GameObject.Instantiate(ResourceManager.GetResource(path)) as GameObject;
        }
        else
        {
            shurikenFX.SetActive(true);
        }
        shurikenFX.transform.parent = parent;
        shurikenFX.transform.localPosition = new Vector3(0, 0, zPos);
    }

    protected void ClearShurikenFx()
    {
        if (shurikenFX != null)
        {
            shurikenFX.SetActive(false);
            ObjectPool.AddToPool(shurikenFXkey, shurikenFX, true);
            shurikenFXkey = null;
            shurikenFX = null;
        }
    }
    #endregion

    /// <summary>
    /// Scales both values: Duration 4 and TimeLeft 3 with a multiplier of 0.5 become 2 and 1.5.
    /// </summary>
    public virtual void ModifyDuration( float multiplier )
    {
        Duration = Duration * multiplier;
        TimeLeft = TimeLeft * multiplier;
    }
    
    private int stacks;
    private bool activated;
    protected XffectElementScript effect;
    private GameObject shurikenFX;
    private string shurikenFXkey;
}
