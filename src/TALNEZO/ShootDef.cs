/*
 * Shared definitions. AnimatorState holds the states derived from the Animator, ArmyType lists the
 * defender kinds, and the path constants are the resource keys passed to ShootObjectPool.
 */
using UnityEngine;

namespace TALNEZO
{
    public class ShootDef
    {
        /// <summary>
        /// Each running state is followed by its End variant, used while the Animator is
        /// transitioning out of it.
        /// </summary>
        public enum AnimatorState
        {
            Idle = 0,
            IdleEnd,
            Moving,
            MovingEnd,
            Attacking,
            AttackEnd,
        }
        public enum ArmyType
        {
            Bat = 0,
            Fighter,
            Thrower,
            Troll,
            Zombie,
            Bomber,
            Necromancer,
            Witch,
            Spirit,
            Hellhound,
            Knight,
            /// <summary>
            /// Total comes after the 11 real types, so its value equals their count.
            /// </summary>
            Total,
        }

        /// <summary>
        /// Other classes pass these same strings as literals, so changing a path here needs the
        /// literals changed too.
        /// </summary>
        public const string DEFENDER_BAT_PATH = "Prefab/TALNEZO/KeepAttack/SoldierBat";
        public const string DEFENDER_FIGHTER_PATH = "Prefab/TALNEZO/KeepAttack/SoldierFighter";
        public const string DEFENDER_THROWER_PATH = "Prefab/TALNEZO/KeepAttack/SoldierThrower";
        public const string SUPPORTER_PATH = "Prefab/TALNEZO/KeepAttack/Supporter";
        public const string PLAYER_BULLET_PATH = "Prefab/TALNEZO/KeepAttack/Bullet";
        public const string BAT_BOMB_PATH = "Prefab/TALNEZO/KeepAttack/Bomb";
        public const string BLOOD_HIT = "Prefab/TALNEZO/KeepAttack/BloodHit";
        public const string GROUND_HIT = "Prefab/TALNEZO/KeepAttack/GroundHit";
        public const string TOWER_PATH = "Prefab/TALNEZO/KeepAttack/Tower";

    }
}
