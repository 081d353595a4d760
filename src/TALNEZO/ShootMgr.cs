using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TALNEZO
{
    /// <summary>
    /// Runs a KeepAttack round: after StartGame, enemy units come at the player every few seconds
    /// until the time runs out (cleared) or the player's HP reaches zero (lost).
    /// </summary>
    public class ShootMgr : MonoBehaviour
    {
        public static ShootMgr instance;
        const float gameTime = 120;
        const float spawnInterval = 3;
        const float spawnDistance = 40;
        const float playerHp = 100;
        const float supporterHp = 100;
        /// <summary>
        /// Indexed by ShootDef.ArmyType. Only Bat, Fighter and Thrower have prefabs and pool keys.
        /// </summary>
        static readonly string[] defenderPaths = { ShootDef.DEFENDER_BAT_PATH, ShootDef.DEFENDER_FIGHTER_PATH, ShootDef.DEFENDER_THROWER_PATH };
        [SerializeField] ShootObjStaticData[] defenderData =
        {
            // A bat attacks once: it drops its bomb and flies away.
            new ShootObjStaticData { HP = 20, Attack = 15, AttackRange = 1, AttackSpeed = 0, MoveSpeed = 12 },
            new ShootObjStaticData { HP = 60, Attack = 10, AttackRange = 2, AttackSpeed = 1.5f, MoveSpeed = 4 },
            new ShootObjStaticData { HP = 40, Attack = 5, AttackRange = 25, AttackSpeed = 2, MoveSpeed = 3 },
        };
        ShootPlayer _player;
        ShootUiMain _ui;
        ShootObjStaticData _supporterData;
        ShootCharacterBaseObj _supporter;
        readonly Dictionary<int, ShootDefender> _defenders = new Dictionary<int, ShootDefender>();
        int _nextId;
        int _kills;
        float _timeLeft;
        float _spawnTimer;
        bool _over;

        public bool GameRunning { get; private set; }
        public bool GamePause { get; private set; }
        public bool Gyrometer { get; set; }
        public ShootPlayer Player { get { return _player; } }

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            _player = FindObjectOfType<ShootPlayer>();
            _ui = FindObjectOfType<ShootUiMain>();
            _timeLeft = gameTime;
            _player.CurrentHp = playerHp;
            _ui.ChangeTime(TimeSpan.FromSeconds(_timeLeft));
        }

        public ShootObjStaticData GetDefenderData(ShootDef.ArmyType type)
        {
            return defenderData[(int)type];
        }

        public void SetSupporterData(float atk, float atkSpd, float range, float move)
        {
            _supporterData = new ShootObjStaticData { HP = supporterHp, Attack = atk, AttackSpeed = atkSpd, AttackRange = range, MoveSpeed = move };
        }

        public void CreateSupporter()
        {
            _supporter = ShootObjectPool.instance.PopPoolObject(ShootDef.SUPPORTER_PATH).GetComponent<ShootCharacterBaseObj>();
            _supporter.transform.position = _player.transform.position + _player.transform.forward * 3;
            _supporter.Init(_supporterData);
        }

        public void StartGame()
        {
            GameRunning = true;
            _spawnTimer = 0;
        }

        public void PauseResumeGame()
        {
            if (_over)
            {
                return;
            }
            GamePause = !GamePause;
            GameRunning = !GamePause;
            // The clock stops too: the units' Animators run on it, and an attack that ended unseen during the pause
            // would leave its unit attacking for good.
            Time.timeScale = GamePause ? 0 : 1;
        }

        /// <summary>
        /// Called when a unit's HP reaches zero and when a bat has flown off; only the first call
        /// for an id counts, and only units with no HP left count as kills.
        /// </summary>
        public void OnDefenderGotKill(int id)
        {
            ShootDefender defender;
            if (!_defenders.TryGetValue(id, out defender))
            {
                return;
            }
            _defenders.Remove(id);
            if (defender.CurrentHp <= 0)
            {
                _kills++;
            }
            defender.OnDeath();
        }

        public void OnPlayerHpChanged(float hp)
        {
            _ui.ChangePlayerHP(hp, playerHp);
            if (hp <= 0 && GameRunning)
            {
                EndGame(false);
            }
        }

        void Update()
        {
            if (!GameRunning)
            {
                return;
            }
            _timeLeft -= Time.deltaTime;
            _ui.ChangeTime(TimeSpan.FromSeconds(Mathf.Max(_timeLeft, 0)));
            if (_timeLeft <= 0)
            {
                EndGame(true);
                return;
            }
            _spawnTimer -= Time.deltaTime;
            if (_spawnTimer <= 0)
            {
                _spawnTimer = spawnInterval;
                SpawnDefender((ShootDef.ArmyType)Random.Range(0, defenderPaths.Length));
            }
            if (_supporter != null && (_supporter.Target == null || !_supporter.Target.gameObject.activeSelf))
            {
                _supporter.Target = NearestDefender(_supporter.transform.position);
                _supporter.TargetInRange = false;
            }
        }

        void SpawnDefender(ShootDef.ArmyType type)
        {
            var defender = ShootObjectPool.instance.PopPoolObject(defenderPaths[(int)type]).GetComponent<ShootDefender>();
            // Somewhere ahead of the player within 60 degrees either side, on the ground; bats fly
            // in 10 higher.
            var pos = _player.transform.position + Quaternion.Euler(0, Random.Range(-60f, 60f), 0) * Vector3.forward * spawnDistance;
            pos.y = type == ShootDef.ArmyType.Bat ? _player.transform.position.y + 10 : 0;
            defender.transform.position = pos;
            int id = _nextId++;
            _defenders[id] = defender;
            defender.Init(id, type);
        }

        ShootDefender NearestDefender(Vector3 from)
        {
            ShootDefender nearest = null;
            foreach (var defender in _defenders.Values)
            {
                if (nearest == null || Vector3.Distance(from, defender.transform.position) < Vector3.Distance(from, nearest.transform.position))
                {
                    nearest = defender;
                }
            }
            return nearest;
        }

        void EndGame(bool cleared)
        {
            GameRunning = false;
            _over = true;
            _ui.PrintSummary(string.Format("{0}\nKill: {1}", cleared ? "Clear" : "Game Over", _kills));
        }
    }
}
