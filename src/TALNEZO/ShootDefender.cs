/*
 * Defender unit aimed at the player. Init(id, type) loads the type's data from ShootMgr, resets
 * the character, targets the player and labels the HP bar, then calls DidInit for subclasses. A
 * loss of hit points refreshes the bar and reports the kill to ShootMgr once hit points reach
 * zero. On death, Bat, Fighter and Thrower units are pushed back to the pool under their prefab
 * paths.
 */
using UnityEngine;
namespace TALNEZO
{
    public class ShootDefender : ShootCharacterBaseObj
    {
        ShootDef.ArmyType _type;
        [SerializeField] ShootUiHpBar hpUi;
        public ShootDef.ArmyType Type { get { return _type; } }

        public void Init(int id, ShootDef.ArmyType type)
        {
            Id = id;
            _type = type;
            // Base Init sets StaticData and refills hit points. This must come before
            // UpdateHpDisplay, which divides by StaticData.HP. The refill is a rise, so it does
            // not count as being hurt.
            Init(ShootMgr.instance.GetDefenderData(type));
            Target = ShootMgr.instance.Player;
            UpdateHpDisplay();
            hpUi.SetName(type.ToString() + id.ToString());
            DidInit();
        }

        public virtual void DidInit()
        {

        }
        public override void OnHpChanged(float point)
        {
            base.OnHpChanged(point);
            // Only decreases count as being hurt; heals and refills just pass through.
            if (point < 0)
            {
                GetHurt(Mathf.Abs(point));
            }
        }

        public virtual void GetHurt(float damage)
        {
            UpdateHpDisplay();
            if (CurrentHp <= 0)
            {
                ShootMgr.instance.OnDefenderGotKill(Id);
            }

        }

        void UpdateHpDisplay()
        {
            // The fill is the fraction of maximum: 30 of 120 hit points gives 0.25.
            float fill = CurrentHp / StaticData.HP;
            hpUi.SetHp(fill);
        }

        public override void OnDeath()
        {
            if (_type == ShootDef.ArmyType.Bat)
            {
                ShootObjectPool.instance.PushObject("Prefab/TALNEZO/KeepAttack/SoldierBat", gameObject);
            }
            else if (_type == ShootDef.ArmyType.Fighter)
            {
                ShootObjectPool.instance.PushObject("Prefab/TALNEZO/KeepAttack/SoldierFighter", gameObject);
            } 
            else if (_type == ShootDef.ArmyType.Thrower)
            {
                ShootObjectPool.instance.PushObject("Prefab/TALNEZO/KeepAttack/SoldierThrower", gameObject);
            }
        }
    }


}
