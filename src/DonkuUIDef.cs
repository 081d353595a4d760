    /// <summary>
    /// Shared UI constants: resource paths for the main game layer prefabs, and two enums. The path
    /// entries line up with UI_MODE values by index, so index 6 (kFishing) is the FishLayer path
    /// and index 7 (kGrowFarm) is GrowFarmLayer. ShowingState lists four display states.
    /// </summary>
    public class DonkuUIDef {

        public static string[] UILayerResourcesPath = {
            "Prefab/Layer/MainGame/unknown"
            , "Prefab/Layer/MainGame/HomeLayer"
            , "Prefab/Layer/MainGame/FeedPetLayer"
            , "Prefab/Layer/MainGame/FarmLayer"
            , "Prefab/Layer/MainGame/BathLayer"
            , "Prefab/Layer/MainGame/MilkLayer"
            , "Prefab/Layer/MainGame/FishLayer"
			, "Prefab/Layer/MainGame/GrowFarmLayer"
        };

        public enum ShowingState
        {
            none = 0,
            show = 1,
            showing = 2,
            hidden = 3,
        };

        public enum UI_MODE
        {
            kUnknown = 0,
            kNormal = 1,
            kFeedPet = 2,
            kFarming = 3,
            kBathing = 4,
            kShakeMilk = 5,
            kFishing = 6,
			kGrowFarm = 7,
        };
    }
