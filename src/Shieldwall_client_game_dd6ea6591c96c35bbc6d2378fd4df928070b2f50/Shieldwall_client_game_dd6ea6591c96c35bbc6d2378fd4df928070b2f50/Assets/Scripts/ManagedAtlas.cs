/*
 * Caches sprite atlases loaded from Resources under "ManagedAtlas/<name>", with each atlas's
 * sprites keyed by sprite name. The cache tracks which SpriteRenderers use each atlas. BindSprite
 * assigns a sprite and records its renderer. UnbindSprite forgets the renderer and, when the last
 * one is gone, unloads the atlas at once or schedules an unload. Update counts pending delays down
 * each frame and unloads atlases whose delay has run out. Calling LoadAtlas again cancels a
 * pending unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ManagedAtlas
{
    #region Global usage
    /// <summary>
    /// DELAY_WinCloseAnim is the unload delay UnbindMultiSprite uses.
    /// </summary>
    public const float DELAY_WinOpenAnim = 0.2f;
    public const float DELAY_WinCloseAnim = 0.15f;
    #endregion


    #region Core system

    #region Static
    /// <summary>
    /// One fragment per loaded atlas; a key's presence means the atlas is loaded.
    /// </summary>
    private static Dictionary<AtlasName, ManagedMemoryFragment> managedMemory = new Dictionary<AtlasName, ManagedMemoryFragment>();

    public static void LoadAtlas(AtlasName atlasName)
    {
        if (managedMemory.ContainsKey(atlasName))
        {
            // Just reset the unload timer, it's already loaded
            managedMemory[atlasName].unloadDelay = null;
        }
        else
        {
            managedMemory.Add(atlasName, new ManagedMemoryFragment(atlasName));
        }
    }

    public static void BindSprite(AtlasName atlasName, string spriteName, SpriteRenderer spriteRenderer, WindowType? requireWindow = null)
    {
        // When a different window is current, the call returns without touching the renderer.
        if (requireWindow.HasValue && WindowManager.CurrentWindow != requireWindow.Value)
        {
            return;
        }

        // A missing atlas or sprite clears the renderer's sprite and logs a warning instead of
        // throwing.
        if (!managedMemory.ContainsKey(atlasName))
        {
            Debug.LogWarning("ManagedAtlas> Requested atlas is not loaded. Atlas: " + atlasName + ", Window: " + WindowManager.CurrentWindow);
            spriteRenderer.sprite = null;
            return;
        }

        if (!managedMemory[atlasName].atlas.ContainsKey(spriteName))
        {
            Debug.LogWarning("ManagedAtlas> Requested sprite does not exist. Atlas: " + atlasName + ", Sprite: " + spriteName + ", Window: " + WindowManager.CurrentWindow);
            spriteRenderer.sprite = null;
            return;
        }

        ManagedMemoryFragment memory = managedMemory[atlasName];
        spriteRenderer.sprite = memory.atlas[spriteName];
        // Each renderer is recorded once, so binding it twice still needs only one unbind to
        // release it.
        if (!memory.boundRenderers.Contains(spriteRenderer))
        {
            memory.boundRenderers.Add(spriteRenderer);
        }
    }

    public static void UnbindSprite(AtlasName atlasName, SpriteRenderer spriteRenderer, bool unloadIfEmpty = true, float possibleUnloadDelay = 0)
    {
        if (!managedMemory.ContainsKey(atlasName))
        {
            return;
        }
        ManagedMemoryFragment memory = managedMemory[atlasName];
        if (memory.boundRenderers.Contains(spriteRenderer))
        {
            memory.boundRenderers.Remove(spriteRenderer);

            // Example: with two renderers bound, unbinding one leaves a count of 1 and nothing
            // unloads; unbinding the second reaches 0 and triggers the unload.
            if (unloadIfEmpty && memory.boundRenderers.Count == 0)
            {
                if (possibleUnloadDelay == 0)
                {
                    UnloadAtlas(atlasName);
                }
                else
                {
                    UnloadAtlas(atlasName, possibleUnloadDelay);
                }
            }
        }
    }

    public static void UnloadAtlas(AtlasName atlasName)
    {
        if (!managedMemory.ContainsKey(atlasName))
        {
            return;
        }

        ManagedMemoryFragment memory = managedMemory[atlasName];

        // The texture is read before the fragment is dropped so that Resources.UnloadAsset can
        // release it afterwards.
        Texture2D texture = memory.atlas.First().Value.texture;

        // Unbind anything from this memory fragment
        for (int i = 0; i < memory.boundRenderers.Count; i++)
        {
            if(memory.boundRenderers[i] != null)
            {
                memory.boundRenderers[i].sprite = null;
            }
        }
        memory.boundRenderers.Clear();

        // Remove references
        managedMemory.Remove(atlasName);

        // Destroys the texture
        Resources.UnloadAsset(texture);
    }

    /// <summary>
    /// Only schedules for loaded atlases. An existing delay keeps the larger value, e.g. pending
    /// 0.1 and new 0.15 gives 0.15. BindSprite does not cancel the delay; only LoadAtlas does.
    /// </summary>
    public static void UnloadAtlas(AtlasName atlasName, float delay)
    {
        if (managedMemory.ContainsKey(atlasName))
        {
            var memoryFragment = managedMemory[atlasName];
            if (memoryFragment.unloadDelay != null)
            {
                memoryFragment.unloadDelay = Mathf.Max(memoryFragment.unloadDelay.Value, delay);
            }
            else
            {
                memoryFragment.unloadDelay = delay;
            }
        }
    }

    public static void UnloadAll()
    {
        // The keys are copied first because UnloadAtlas removes entries from the dictionary being
        // walked.
        var keys = managedMemory.Keys.ToArray();
        foreach (var item in keys)
        {
            UnloadAtlas(item);
        }
    }

    public static void Update()
    {
        // Expired atlases are unloaded after the loop for the same reason; the list is allocated
        // only when something expires.
        List<AtlasName> toBeRemoved = null;
        foreach (var memoryFragment in managedMemory)
        {
            if (memoryFragment.Value.unloadDelay != null)
            {
                memoryFragment.Value.unloadDelay -= CoreScript.DynamicDelta;
                if (memoryFragment.Value.unloadDelay <= 0)
                {
                    if (toBeRemoved == null)
                    {
                        toBeRemoved = new List<AtlasName>();
                    }
                    toBeRemoved.Add(memoryFragment.Key);
                }
            }
        }
        if (toBeRemoved != null)
        {
            for (int i = toBeRemoved.Count - 1; i >= 0; i--)
            {
                UnloadAtlas(toBeRemoved[i]);
            }
        }
    }

    /// <summary>
    /// Returns atlas and bound-renderer totals, e.g. "[A:2, R:5]".
    /// </summary>
    public static string GetMemoryDebug()
    {
        int counterI = 0;
        int counterR = 0;
        foreach (var memoryFragment in managedMemory)
        {
            counterI++;
            counterR += memoryFragment.Value.boundRenderers.Count();
        }
        return "[A:" + counterI + ", R:" + counterR + "]";
    }
    #endregion

    #region Instance
    /// <summary>
    /// Names double as Resources subfolder names and, in LoadAndBindAvatar, as parsed hero type
    /// strings.
    /// </summary>
    public enum AtlasName
    {
        // Atlas considered always active
        HeroIcons,

        // Hero portraits
        Berserker,
        Biggy,
        Brunhild,
        DarkAngel,
        Delling,
        Destroyer,
        Dominator,
        Dragon,
        Druid,
        Executor,
        FireArcher,
        Forseti,
        Freya,
        FrostArcher,
        Hel,
        Ignis,
        Kvasir,
        Loki,
        Magni,
        Mystic,
        Ragnar,
        ShieldMaiden,
        Sorcerer,
        Thief,
        Thor,
        Tyr,
        Undead,
        Urd,
        Valkyrie,
        Viking,
        Witch,
        Odin
    }

    private class ManagedMemoryFragment
    {
        public Dictionary<string, Sprite> atlas;
        public List<SpriteRenderer> boundRenderers;
        public float? unloadDelay;

        public ManagedMemoryFragment(AtlasName atlasName)
        {
            atlas = new Dictionary<string, Sprite>();
            // Sprite names must be unique in the folder, or Dictionary.Add throws
            // ArgumentException.
            var sprites = Resources.LoadAll<Sprite>("ManagedAtlas/" + atlasName);
            foreach (var item in sprites)
            {
                atlas.Add(item.name, item);
            }
            boundRenderers = new List<SpriteRenderer>();
            unloadDelay = null;
        }
    }
    #endregion

    #endregion


    #region Utility
    /// <summary>
    /// The atlas is named by type, and the sprite inside it carries the same name.
    /// </summary>
    public static AtlasName? LoadAndBindAvatar(string type, params SpriteRenderer[] spriteRenderers)
    {
        AtlasName? atlas = type.ToEnum<AtlasName>();
        ManagedAtlas.LoadAtlas(atlas.Value);
        foreach (var sprite in spriteRenderers)
        {
            ManagedAtlas.BindSprite(atlas.Value, type, sprite);
        }
        return atlas;
    }

    /// <summary>
    /// Always uses HeroIcons, with the sprite named by type.
    /// </summary>
    public static AtlasName? LoadAndBindSkill(string type, params SpriteRenderer[] spriteRenderers)
    {
        ManagedAtlas.LoadAtlas(AtlasName.HeroIcons);
        foreach (var sprite in spriteRenderers)
        {
            ManagedAtlas.BindSprite(AtlasName.HeroIcons, type, sprite);
        }
        return AtlasName.HeroIcons;
    }

    /// <summary>
    /// Returns null so the caller can overwrite its stored atlas reference; each unload waits for
    /// the close-animation delay.
    /// </summary>
    public static AtlasName? UnbindMultiSprite(AtlasName? texture, params SpriteRenderer[] spriteRenderers)
    {
        if (texture != null)
        {
            foreach (var r in spriteRenderers)
            {
                ManagedAtlas.UnbindSprite(texture.Value, r, true, DELAY_WinCloseAnim);
            }
        }
        return null;
    }
    #endregion
}
