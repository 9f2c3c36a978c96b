/*
 * Turns sprites into quad meshes that draw the same texture region. The Replace methods take the
 * sprite from a SpriteRenderer, remove that renderer, and pass the sprite and its object to
 * BuildFromSprite. BuildFromSprite adds a MeshFilter and a MeshRenderer, with a mesh from
 * CreateQuadMesh sized and mapped from the sprite's rect and pivot.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Rendering;
using System.Collections.Generic;

public class QuadBuilder
{
    public static void ReplaceSpriteRenderers(IEnumerable<GameObject> gameObjects, Material material = null)
    {
        foreach(GameObject gameObject in gameObjects)
        {
            ReplaceSpriteRenderer(gameObject, material);
        }
    }

    public static GameObject ReplaceSpriteRenderer(GameObject gameObject, Material material = null)
    {
        // The object must have a SpriteRenderer; otherwise reading its sprite fails.
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        Sprite sprite = spriteRenderer.sprite;

        // Destroyed immediately rather than at frame end, because Unity allows only one renderer
        // per object and a MeshRenderer is added next. The sprite is read before this line for
        // that reason.
        Object.DestroyImmediate(spriteRenderer);

        GameObject meshGameObject = BuildFromSprite(sprite, gameObject, material);

        return meshGameObject;
    }

    public static void ReplaceSpriteRenderers(IEnumerable<SpriteRenderer> spriteRenderers, Material material = null)
    {
        foreach (SpriteRenderer spriteRenderer in spriteRenderers)
        {
            ReplaceSpriteRenderer(spriteRenderer, material);
        }
    }

    public static GameObject ReplaceSpriteRenderer(SpriteRenderer spriteRenderer, Material material = null)
    {
        Sprite sprite = spriteRenderer.sprite;
        GameObject gameObject = spriteRenderer.gameObject;

        Object.DestroyImmediate(spriteRenderer);

        GameObject meshGameObject = BuildFromSprite(sprite, gameObject, material);

        return meshGameObject;
    }

    public static GameObject BuildFromSprite(Sprite sprite, GameObject gameObject = null, Material material = null)
    {
        if (gameObject == null)
        {
            gameObject = new GameObject("Quad");
        }

        Vector4 spriteNormalizedRect;

        spriteNormalizedRect = new Vector4();

        // Sprite rect as texture fractions. For example, a 128 by 64 rect at (256, 0) in a 512 by
        // 256 texture gives (0.5, 0, 0.25, 0.25).
        spriteNormalizedRect.x = sprite.rect.x / sprite.texture.width;
        spriteNormalizedRect.y = sprite.rect.y / sprite.texture.height;
        spriteNormalizedRect.z = sprite.rect.width / sprite.texture.width;
        spriteNormalizedRect.w = sprite.rect.height / sprite.texture.height;

        // Fraction of the quad lying right of and below the origin, worked out from the bounds. A
        // centered pivot gives (0.5, 0.5). A bottom-left pivot puts the center at the extents,
        // giving (1, 0).
        Vector2 spritePivotNormalized = new Vector2(
            sprite.bounds.center.x / sprite.bounds.extents.x / 2f + 0.5f,
            - sprite.bounds.center.y / sprite.bounds.extents.y / 2f + 0.5f);

        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        // Uses 100 pixels per world unit, so a 256 px wide sprite becomes 2.56 units.
        meshFilter.sharedMesh = CreateQuadMesh(
            sprite.rect.width / 100f,
            sprite.rect.height / 100f,
            spriteNormalizedRect,
            spritePivotNormalized);

        // The texture goes in a property block so each object can show its own texture without a
        // per-object copy of the shared material.
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
        materialPropertyBlock.SetTexture("_MainTex", sprite.texture);

        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;
        meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
        if (material == null)
        {
            meshRenderer.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
        else
        {
            meshRenderer.sharedMaterial = material;
        }
        
        meshRenderer.useLightProbes = false;
        meshRenderer.SetPropertyBlock(materialPropertyBlock);

        return gameObject;
    }

    public static Mesh CreateQuadMesh(float width, float height, Vector4 spriteSize, Vector2 spritePivot)
    {
        Mesh mesh = new Mesh();
        mesh.name = "Quad Mesh";

        // With pivot (1, 0), width 2 and height 1, xRight is 2, xLeft 0, yTop 1 and yBottom 0. The
        // quad then lies right of and above the origin.
        float xRight = spritePivot.x * width;
        float xLeft = -(1f - spritePivot.x) * width;
        float yTop = (1f - spritePivot.y) * height;
        float yBottom = -spritePivot.y * height;

        Vector3[] vertices = new Vector3[] {
            new Vector3(xRight, yTop, 0),
            new Vector3(xRight, yBottom, 0),
            new Vector3(xLeft, yTop, 0),
            new Vector3(xLeft, yBottom, 0)
        };
        mesh.vertices = vertices;

        Vector2[] uv = new Vector2[] {
            new Vector2(1, 1),
            new Vector2(1, 0),
            new Vector2(0, 1),
            new Vector2(0, 0)
        };

        // Maps the 0 to 1 corner UVs into the sprite's rect. With rect x 0.5 and width 0.25, u 1
        // becomes 0.75 and u 0 becomes 0.5.
        for (int i = 0; i < uv.Length; i++)
        {
            uv[i].x = spriteSize.z * uv[i].x + spriteSize.x;
            uv[i].y = spriteSize.w * uv[i].y + spriteSize.y;
        }

        mesh.uv = uv;

        // Both triangles wind clockwise when seen from negative z, so the front faces a camera
        // looking along positive z.
        int[] triangles = new int[] { 0, 1, 2, 2, 1, 3 };
        mesh.triangles = triangles;

        mesh.RecalculateNormals();

        return mesh;
    }
}
