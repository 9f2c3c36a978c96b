/*
 * Maps a colour scheme key to its moat colour and materials by searching an inspector-set array,
 * falling back to a default moat colour when no entry matches.
 */
using System;
using UnityEngine;

public class ColorSchemeConfig : MonoBehaviour {
    [Serializable]
    public class SchemeConfig {
        public VillageColorScheme key;
        public Color moatColor;
        public Material buildingsMaterial;
        public Material moatBorderMaterial;
        public Material backgroundMaterial;
    }

    public Color defaultMoatColor;
    public SchemeConfig[] configs;

    public SchemeConfig GetConfig(VillageColorScheme key) {
        // Linear search where the first entry with a matching key wins if keys repeat.
        for (int i = 0; i < configs.Length; ++i) {
            if (configs[i].key == key)
                return configs[i];
        }

        // The fallback carries only the default moat colour; its three materials stay null.
        var result = new SchemeConfig();
        result.moatColor = defaultMoatColor;
        return result;
    }
}
