/*
 * Base for objects with hit points. Hit points never go below zero, and every assignment reports
 * the signed change to OnHpChanged. Per-frame work runs in OnUpdate only while ShootMgr reports
 * the game as running. Subclasses hook OnAwake because Awake itself is private here.
 */
using UnityEngine;

namespace TALNEZO {
    [RequireComponent (typeof (Collider))]
    public class ShootBaseObj : MonoBehaviour {
        [SerializeField] Collider colBody;
        public Collider ColliderBody { get { return colBody; } }
        float _currentHp;
        public float CurrentHp {
            get { return _currentHp; }
            set {
                if (value < 0) {
                    value = 0;
                }
                // The change is measured after clamping: hp 10 set to -5 becomes 0 and reports
                // -10.
                float tmp = _currentHp;
                _currentHp = value;
                OnHpChanged (_currentHp - tmp);
            }
        }

        void Awake () {
            if (colBody == null) {
                colBody = GetComponent<Collider> ();
            }
            OnAwake ();
        }

        public virtual void OnAwake () {

        }

        public virtual void OnHpChanged (float point) {

        }
        // Update is called once per frame
        void Update () {
            if (ShootMgr.instance.GameRunning) {
                OnUpdate ();
            }
        }
        public virtual void OnUpdate () {

        }
        public virtual void OnDeath () {
            // Default death destroys the object; subclasses can override it to return the object
            // to a pool instead.
            Destroy (gameObject);
        }
    }
}
