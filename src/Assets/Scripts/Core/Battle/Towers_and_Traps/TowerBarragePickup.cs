/*
 * Fires arrow-barrage projectiles at one unit for a set time, then fades its sprites out and
 * destroys itself. SetUpTowerBarrage must run first, because until then duration is 0 and Update
 * goes straight to fading. It stores the target, the scaled damage, the fire interval and the
 * lifetime, and sets each tile's depth. Update adds a projectile each time the timer passes the
 * interval while lifetime remains. Once lifetime reaches zero, Update calls FadeOut every frame.
 */
using UnityEngine;
using System;

public class TowerBarragePickup : MonoBehaviour
{
    public BuildingTileProperties[] allTiles;
    public GameObject[] spriesPos;
    public SpriteRenderer[] renderers;

    private float timer;
    private float duration;
    private float rateOfFire;
    private Unit target;
    private int Damage;
    public BuildingSoundsPlayer bs;
    public Transform spawnPoint;

    void Update()
    {
        timer += Time.deltaTime;
        duration -= Time.deltaTime;
        if (timer > rateOfFire && duration > 0)
        {
            // Each shot aims at a random point within one unit horizontally and half a unit
            // vertically of the target. The damage callback reads target and Damage when it runs,
            // not when the shot is made.
            ProjectileManager.AddProjectile(
                new Projectile(
                spawnPoint.transform.position,
                (Vector2)target.position + new Vector2(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-0.5f, 0.5f)),
                UnityEngine.Random.value >= 0.5,
                "FxPrefabs/xArrowTowerBarrage",
                XffectManager.XffectType.ARROW_BARRAGE,
                0.6f,
                15f,
                () =>
                {
                    target.CurrentHealth -= Damage;
                }
                ));
            timer = 0f;
        }
        if (duration <= 0)
        {
            FadeOut(Time.deltaTime);
        }
    }

    public void SetUpTowerBarrage(Unit target, int Damage ,float rateOfFire,float duration)
    {
        this.target = target;
		this.Damage = ScalingManager.GetUltraSpellDamageScaling(Damage);
        this.rateOfFire = rateOfFire;
        this.duration = duration;
        for (int i = 0; i < allTiles.Length; i++)
        {
            Vector2 v = Isometric.ScreenToMap(allTiles[i].transform.position.x, allTiles[i].transform.position.y);
            float x = v.x + allTiles[i].PosX;
            float y = Map.MapHeight - (v.y + allTiles[i].PosY);
            float xy = x + y;
            // Depth grows with the tile's summed map coordinates, plus 200. For x 2 and y 3, xy is
            // 5: (7/2*5+3)*0.1+200 gives 202.05.
            float z = (((2f + xy) / 2f * xy + y) * 0.1f) + 200f;
            allTiles[i].gameObject.transform.position = new Vector3(allTiles[i].transform.position.x, allTiles[i].transform.position.y, z);
        }
    }

    private void FadeOut(float deltaTime)
    {
        // toDestroy stays true while any renderer still has alpha above zero. The object goes once
        // every alpha is at or below zero, about one second after a fully opaque fade starts.
        bool toDestroy = false;

        foreach (SpriteRenderer renderer in renderers) {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, renderer.color.a - deltaTime);
            if (renderer.color.a > 0) {
                toDestroy = true;
            }
        }

        if (!toDestroy) {
            Destroy(gameObject);
        }
    }
}
