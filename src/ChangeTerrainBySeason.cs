/*
 * Retextures a terrain whenever SeasonController reports a new season, using per-season entries
 * set in the inspector. Start subscribes to the season event and applies the current season at
 * once, and OnDestroy unsubscribes. For a season with an entry, the optional TerrainData is
 * swapped in first. Each detail then puts its texture into the given splat layer of whatever
 * TerrainData the terrain holds at that point. A season with no entry leaves the terrain
 * unchanged.
 */
using UnityEngine;

[System.Serializable]
public class SeasonTerrainData {
    public Seasons seasons;
    [System.Serializable]
    public struct detail {
        /// <summary>
        /// Index of the splat layer whose texture tex replaces.
        /// </summary>
        public int targetIdx;
        public Texture2D tex;
    };
    public detail[] data;
    /// <summary>
    /// Left null, the terrain keeps its current TerrainData and only layer textures change.
    /// </summary>
    public TerrainData terrainData;
}

public class ChangeTerrainBySeason : MonoBehaviour
{
    [SerializeField] Terrain currentTerrain;
    [SerializeField] SeasonTerrainData[] data;

    void Start()
    {
        SeasonController.Instance.OnSeasonChanged += OnSeasonChange;
        OnSeasonChange(SeasonController.Instance.season);
    }

    /// <summary>
    /// Linear search that returns the first entry for the season, or -1 when there is none; a
    /// second entry for the same season is never reached.
    /// </summary>
    int GetSeasonsIdx(Seasons s) {
        for(int i=0;i<data.Length;++i) {
            if(data[i].seasons == s) {
                return i;
            }
        }

        return -1;
    }

    void OnSeasonChange(Seasons s) {
        int idx = GetSeasonsIdx(s);
        if(idx >= 0) {
            ChangeTerrainTextureAll(data[idx]);
        }
    }

    void ChangeTerrainTextureAll(SeasonTerrainData texData) {
        // With no terrain assigned, the season change is ignored.
        if(currentTerrain == null) {
            return;
        }

        if(texData.terrainData != null) {
            currentTerrain.terrainData = texData.terrainData;
            currentTerrain.terrainData.RefreshPrototypes();
        }

        for(int i=0; i<texData.data.Length;++i) {
            ChangeTerrainTexture(currentTerrain, texData.data[i].tex, texData.data[i].targetIdx);
        }
    }

    void ChangeTerrainTexture(Terrain targetTerrain, Texture2D tex, int toIdx) {

        var terrainData = targetTerrain.terrainData;

        var terrainLayers = terrainData.splatPrototypes.Length;
        // An index past the last layer is logged and skipped, while the other details in the entry
        // still apply.
        if(toIdx >= terrainLayers) {
            Debug.LogError("Target Index out of Range");
            return;
        }

        // Builds a fresh array that copies each layer's texture, tile size and offset, then
        // overrides one slot; with 4 layers and toIdx 2, layers 0, 1 and 3 keep their textures and
        // layer 2 gets tex.
        var splatPrototypes = new SplatPrototype[terrainLayers];

        for (int i = 0; i < splatPrototypes.Length; i++) {
            splatPrototypes[i] = new SplatPrototype();
            splatPrototypes[i].texture = terrainData.splatPrototypes[i].texture;

            splatPrototypes[i].tileSize = new Vector2(terrainData.splatPrototypes[i].tileSize.x, terrainData.splatPrototypes[i].tileSize.y);
            splatPrototypes[i].tileOffset = new Vector2(terrainData.splatPrototypes[i].tileOffset.x, terrainData.splatPrototypes[i].tileOffset.y);
        }
        splatPrototypes[toIdx].texture = tex;
        // The rebuilt array is written back as a whole and the prototypes are refreshed so the
        // terrain shows the new layer.
        terrainData.splatPrototypes = splatPrototypes;
        terrainData.RefreshPrototypes();
    }

    void Update()
    {
        
    }

    void OnDestroy() {
        // Removes the handler so the controller stops calling into this destroyed component.
        SeasonController.Instance.OnSeasonChanged -= OnSeasonChange;
    }
}
