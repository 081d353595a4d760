/*
 * Keeps the season's facility texture map in static state shared with every FacilityAppearance. On
 * each season change from SeasonController, it loads the FacilityTextureMap asset named after the
 * season from the "images" bundle, marks it ready and raises OnTextureMapReady. Awake and Start
 * both push the current season.
 */
using System;
using UnityEngine;

public class FacilityAppearanceManager : MonoBehaviour
{
    public static event Action OnTextureMapReady;
    static FacilityTextureMap textureMap;
    public static FacilityTextureMap CurrentTextureMap { get => textureMap; }
    static bool textureMapReady = false;
    public static bool TextureMapReady { get => textureMapReady; }

    static Seasons currentSeason;

    void Awake()
    {
        var seasonController = SeasonController.Instance;
        SeasonChanged(seasonController.season);
        seasonController.OnSeasonChanged += SeasonChanged;
    }

    void Start()
    {
        SeasonChanged(SeasonController.Instance.season);
    }

    void OnDestroy()
    {
        SeasonController.Instance.OnSeasonChanged -= SeasonChanged;
    }

    void SeasonChanged(Seasons season)
    {
        // A season equal to the last one is ignored, so Start's call after Awake does nothing
        // unless the season changed in between.
        if (currentSeason == season)
            return;
        currentSeason = season;
        textureMap = AAssetBundleController.Instance.GetBundleAsset<FacilityTextureMap>("images", season.ToString());
        textureMapReady = true;
        if(OnTextureMapReady != null)
            OnTextureMapReady.Invoke();
    }
}
