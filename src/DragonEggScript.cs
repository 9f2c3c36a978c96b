/*
 * Drives an egg that counts down after Activate and fills its timer bar. When the countdown ends
 * it detaches and shows an effect, then after a short delay spawns a Dragon from the stored
 * parameters and destroys itself. Update does nothing until Activate has been called.
 */
using UnityEngine;

public class DragonEggScript : MonoBehaviour
{
    public const float EGG_DURATION = 3f;
    private const float EGG_FX_DELAY = 0.4f;

    public GameObject fx;
    public ProgressBarScript timerBar;

    private bool wasActivated;
    private bool isFriendly;
    private int posX, posY;
    private int[] levels;
    private float scale;
    private float timeLeft;
    private float totalTime;
    private int barrackLevel;
    private BuildingHoldingUnits myHome;
    private int dragonEggIndex;

    public void Activate(bool isFriendly, int posX, int posY, int[] levels,float scale, int barrackLevel, BuildingHoldingUnits myHome, int dragonEggIndex)
    {
        fx.SetActive(false);
        this.isFriendly = isFriendly;
        this.posX = posX;
        this.posY = posY;
        this.levels = levels;
        this.scale = scale;
        this.barrackLevel = barrackLevel;
        this.myHome = myHome;
        this.dragonEggIndex = dragonEggIndex;

        // The countdown leaves out the effect delay, so Activate to spawn takes EGG_DURATION in
        // total: 2.6 s of countdown plus 0.4 s of delay is 3 s.
        totalTime = EGG_DURATION - EGG_FX_DELAY;
        timeLeft = totalTime;
        wasActivated = true;
        timerBar.Percent = 0f;

        // The existing x and y are multiplied rather than replaced, so a second Activate call
        // would compound the scale.
        Vector3 newScale = gameObject.transform.localScale;
        newScale.x *= scale;
        newScale.y *= scale;
        gameObject.transform.localScale = newScale;
    }

    void Update()
    {
        if (wasActivated && timeLeft > 0f)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0f)
            {
                timeLeft = 0f;

                // The effect is unparented so it survives the egg's Destroy in ExecuteDragonSpawn.
                // It then removes itself after 5 seconds.
                fx.transform.parent = null;
                fx.SetActive(true);
                Destroy(fx, 5f);

                DelayDelegate.Add(EGG_FX_DELAY, ExecuteDragonSpawn);
                timerBar.gameObject.SetActive(false);
            }
            // Progress runs from 0 to 1. It runs after the zero clamp, so the last frame shows a
            // full bar. For example, 1.3 s left of 2.6 s gives 0.5.
            timerBar.Percent = (totalTime - timeLeft) / totalTime;
        }
    }

    void ExecuteDragonSpawn()
    {
        // Without a UnitManager instance no dragon is spawned, but the egg is still destroyed.
        if (UnitManager.Instance != null)
        {
            Dragon newDragon = new Dragon(posX, posY, isFriendly, levels, scale, dragonEggIndex);
            newDragon.SetHome(myHome);
            newDragon.SetBarrackLevel(barrackLevel);

            UnitManager.Instance.Add(newDragon);
        }
        Destroy(gameObject);
    }
}
