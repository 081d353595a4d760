/*
 * Defines the AI_GameMode values, where GameMode_TotalGameMode equals 3, one past the last mode.
 */
using UnityEngine;

public class DonkuAI : MonoBehaviour {
    public enum AI_GameMode
    {
        GameMode_Unknown = 0,
        GameMode_Normal,
        GameMode_Selfie,
        GameMode_TotalGameMode
    }

    McPetDef.McPetGrowthState currentGrowthState;

    public void initAI(DonkuCommonBehavior behavior)
    {
    }
}
