/*
 * Gathers pet-related constants and enums: voice kinds, texture name suffixes, actions, growth
 * stages with matching lowercase names, status values, a bit-flag set of changed properties, and
 * emoji faces.
 */
using System;
using Core.System;
using UnityEngine;

/// <summary>
/// pet에 대한 정의를 모음
/// 상수나 enum값들은 이 곳에 정의
/// </summary>
public class McPetDef
{
    /// <summary>
    /// TOTAL comes after the four voices, so its value 4 equals the number of voices.
    /// </summary>
    public enum DonkuVoice : int
    {
        ANGRY, 
        CASUAL, 
        JOYFUL,
        SAD, 

        // sum
        TOTAL, 
    }


    #region Constants
    public const string SUFFIX_TEXTURE_DIRTY = "_dirty";
    public const string SUFFIX_TEXTURE_Emoji = "_emoji";

    #endregion










    #region Enums
    public enum McPetAction
    {
        Feed,
        Pet,
        Bath,
        Call,
        Slap,
        Eat,
        Game,
        Vaccine,
    }

    public enum McPetGrowthState
    {
        unknown = 0,
        /// <summary>
        /// unknown and Egg share 0, so an unset state reads as Egg and maps to GROWTHSTATE[0].
        /// </summary>
        Egg = 0,
        Baby,
        Teen,
        Adult,
    }

    /// <summary>
    /// Indexed by McPetGrowthState value: Egg 0 gives "egg", Baby 1, Teen 2, Adult 3 gives "adult".
    /// </summary>
    public static readonly string[] GROWTHSTATE = {
        "egg",
        "baby",
        "teen",
        "adult",
    };

    public enum McPetStatus
    {
        NONE,
        HAPPY,
        SICK,
    }

    /// <summary>
    /// Each member is one bit so several combine, e.g. Hungry | Fun is 2 | 4 = 6, and can be tested
    /// with a mask.
    /// </summary>
    [Flags]
    public enum UpdatedProperty
    {
        None            = 0,
        
        Alias           = 1 << 0,
        Hungry          = 1 << 1,
        Fun             = 1 << 2,
        Energy          = 1 << 3,

        Dirty           = 1 << 4,
        Hygiene         = 1 << 5,
        Sickness        = 1 << 6,

        Obesity         = 1 << 7,
        XP              = 1 << 8,
        ExerciseTime    = 1 << 9,

        Death           = 1 << 10,

        Temperature     = 1 << 11,

        Creativity      = 1 << 12,
        Leadership      = 1 << 13,
        Sociability     = 1 << 14, // outgoingness. can be named so.
        Kindness        = 1 << 15, // niceness. can be named so.
        Endurance       = 1 << 16,

        // for all
        CLSKE = Creativity | Leadership | Sociability | Kindness | Endurance,
        /// <summary>
        /// Sets the low 27 bits, covering every defined flag (bits 0 to 16) and more.
        /// </summary>
        All             = 0x7FFFFFF,
    }


    #region Donku egg characteristics
    public enum DonkuEmojiFlag
    {
        kEmoji_normal = 0,
        kEmoji_closeEye,
        kEmoji_annoy,
        kEmoji_Blink,
        kEmoji_sad,
        kEmoji_boring,
        kEmoji_DrinkMilk,
    };


    #endregion

    #endregion

}
