/*
 * Runs the egg-hatching scene: the player drags across the egg to raise a temperature gauge, and
 * at the top value the egg cracks, a new pet is created and the game moves to the evolution scene.
 * Awake hides the gauge and the crash effect. Start reveals the ground and the gauge after 1.2 s,
 * and HandleTouch drives everything after that. The Temperature property is the one route for
 * changing heat, and it keeps the value clamped and the gauge in step. Data handed in by
 * onSceneLoaded can fix the resulting pet, its cost and its stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class EggCutScene : FENSALIXScene, ITouchHandler
{
    /// <summary>
    /// Temperature stays in 25..100, and each qualifying drag step adds 0.5, so going from the
    /// start value to the top takes 150 steps.
    /// </summary>
    const float maxTempurature = 100f, minTempurature = 25.0f;
    UnityEngine.UI.Image imgTempuature;

    Egg egg;
    Transform sky;
    Transform ground;
    private bool isDetected;
    private ParticleSystem landEff;
    /// <summary>
    /// Setting the property clamps to the range and repaints the gauge, so imgTempuature must
    /// already be found in Awake before the first assignment in Start.
    /// </summary>
    public float Temperature { 
        get 
        {
            return tempurature;
        } 
        
        private set
        {
            tempurature = Mathf.Clamp(value, minTempurature, maxTempurature);
            setTempurature(tempurature);
        } 
    }

    private Dictionary<string, object> datas;
    /// <summary>
    /// Backing field that HandleTouch reads directly; writes go through Temperature so the clamp
    /// and the gauge update are not skipped.
    /// </summary>
    private float tempurature = minTempurature;
    /// <summary>
    /// Screen position of the last drag sample. Steps are measured from here, and it moves only
    /// after a step longer than 10 pixels, so slow drags add up until they pass that distance.
    /// </summary>
    private Vector2 beginPosition = Vector2.zero;
    public override void Awake()
    {
        base.Awake();
        sky = GetComp<Transform>("BG/Sky");
        ground = GetComp<Transform>("Step2");
        egg = FindObjectOfType<Egg>();
        imgTempuature = GetComp<Image>("Temperature/Image");
        CanvasContainer = GetComponent<Canvas>();
        
        // The gauge stays hidden until the landing and the crash effect until the hatch.
        imgTempuature.transform.parent.gameObject.SetActive(false);
        landEff = GameObject.Find("eff_egg_crash").GetComponent<ParticleSystem>();
        landEff.gameObject.SetActive(false);
    }

    public override void Start()
    {
        TouchInputReceiver.Register(this);
        // After 1.2 s the sky is dropped and doLand shows the ground and the gauge; touches are
        // already registered before then and still count.
        DOVirtual.DelayedCall(1.2f, () =>
        {
            sky.gameObject.SetActive(false);
            doLand();
        });

        // Assigning through the property paints the gauge at 25, which gives a fill of 0.25 in the
        // blue band.
        Temperature = minTempurature;
        GameIdleMgr.instance.RegisterIdleHandler(this);
    }

    void Update()
    {   
    }

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
        datas = data;
    }

    public void HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
    {
        // Masking strips any extra flag bits, so the equality tests below see only the basic
        // start, move or end state.
        state &= TouchState.NormalStateMask;
        
        if (state == TouchState.StartTouch)
        {
            beginPosition = screenPoint;
            GameIdleMgr.instance.ResetTime(this);
        }
        else if (state == TouchState.Touching)
        {
            GameIdleMgr.instance.ResetTime(this);
            // Only moves of more than 10 pixels from the last sample count, and each such step
            // advances beginPosition whether or not the egg was hit.
            if (Vector2.Distance(beginPosition, screenPoint) > 10f)
            {
                var ray = RectTransformUtility.ScreenPointToRay(GetComponent<Canvas>().worldCamera, new Vector3(screenPoint.x, screenPoint.y));
                Debug.DrawLine(Vector3.zero, ray.GetPoint(100), Color.cyan, 1.0f);
                var hit = Physics2D.Raycast(Vector2.zero, ray.direction);
                if (hit.collider != null && hit.collider.transform.gameObject.name.Equals("Egg"))
                {
                    McAppController.instance.SEManager.PlaySE("hatch", false);

                    // Each qualifying step adds 0.5, and the egg is then stretched using the new
                    // heat and this step's drag vector.
                    Temperature = Mathf.Min(maxTempurature, tempurature + 0.5f);
                    egg.setScaleDirectionDelta(tempurature, new Vector2(screenPoint.x - beginPosition.x, screenPoint.y - beginPosition.y));
                    // isDetected makes the crack run once; later drags keep meeting the clamped
                    // top value but do not repeat it.
                    if (tempurature >= maxTempurature && !isDetected)
                    {
                        isDetected = true;
                        landEff.gameObject.SetActive(true);
                        landEff.Play();
                        
                        McAppController.instance.SEManager.PlaySE("eggshell", false);
                        GameIdleMgr.instance.UnregisterIdleHandler();
                        // The pet is created 2.2 s later, after the crack effect and sound have
                        // started.
                        DOVirtual.DelayedCall(2.2f, () =>
                        {
                            var petPool = new int[] { 201, 203, 204, 205, 206, 207, 208, 209, 211, 212, 213, 214, 215, 216 };


                            // Reseeds Unity's global random generator from the current Unix time;
                            // Range with int bounds excludes the upper bound, so the index falls
                            // in 0..13 across the 14 entries.
                            UnityEngine.Random.InitState((int)DateTimeHelper.ToUnixTime(DateTime.UtcNow));
                            int randomId = Random.Range(0, petPool.Length);

                            object value;
                            // A supplied evolutedpet value wins over the random pick, and a
                            // missing datas map or key falls back to the pool.
                            var evolutedPet = datas != null && datas.TryGetValue("evolutedpet", out value) ? Convert.ToInt32(value) : petPool[randomId];

                            // A cost entry is paid in kSpecialMoney before the pet exists; a value
                            // Convert cannot turn into a number throws and stops the hatch.
                            if (datas != null && datas.TryGetValue("cost", out value))
                            {
                                PlayerDataManager.Instance.PlayerData.Pay(McDef.ItemType.kSpecialMoney, Convert.ToInt32(value));
                            }
                            var newPet = PlayerDataManager.Instance.PlayerData.createNewPetData(evolutedPet, PlayerDataManager.Instance.PlayerProfile.Height, PlayerDataManager.Instance.PlayerProfile.Weight);
                            // Optional keys xp, c, l, s, k and e overwrite the matching values on
                            // the new pet; any key not given keeps what createNewPetData set.
                            if (datas != null)
                            {
                                if (datas.TryGetValue("xp", out value))
                                {
                                    newPet.XP = Convert.ToInt32(value);
                                }
                                if (datas.TryGetValue("c", out value))
                                {
                                    newPet.Creativity = Convert.ToSingle(value);
                                }
                                if (datas.TryGetValue("l", out value))
                                {
                                    newPet.Leadership = Convert.ToSingle(value);
                                }
                                if (datas.TryGetValue("s", out value))
                                {
                                    newPet.Sociability = Convert.ToSingle(value);
                                }
                                if (datas.TryGetValue("k", out value))
                                {
                                    newPet.Kindness = Convert.ToSingle(value);
                                }
                                if (datas.TryGetValue("e", out value))
                                {
                                    newPet.Endurance = Convert.ToSingle(value);
                                }
                            }

                            
                            newPet.IsInitialized = true;
                            McScheduler.Instance.StartSchedule();

                            // The evolution scene checks whether currentpet contains 101 to decide
                            // on a rename prompt, so passing it here sends a hatched pet through
                            // the naming path before MainGameScene.
                            SceneManager.Instance.replaceScene("Evolution", Utils.dictionaryWithKeyValues(
                                "currentpet", "101",
                                "evolutedpet", evolutedPet.ToString(),
                                "nextscene", "MainGameScene"));
                        });

                    }
                }
                beginPosition = screenPoint;
            }
        }
        else if (state == TouchState.EndTouch)
        {
            // Lifting the finger clears the anchor and restores the egg's shape, but heat already
            // gained is kept.
            beginPosition = Vector2.zero;
            egg.reset();
        } 
    }

    /// <summary>
    /// Fill is the share of the 100 maximum, so 60 gives 0.6. Over 0.3 s the color tweens to red at
    /// 70 or more, to yellow above 45 and below 70, and to blue at 45 or less.
    /// </summary>
    public void setTempurature(float temp)
    {
        imgTempuature.fillAmount = temp / maxTempurature;
        if (temp >= 70)
        {
            imgTempuature.DOColor(new Color(1, 53f / 255f, 53f / 255f), 0.3f);
        }
        else if (temp < 70 && temp > 45)
        {
            imgTempuature.DOColor(new Color(1f, 234f / 255f, 68f / 255f), 0.3f);
        }
        else
        {
            imgTempuature.DOColor(new Color(66f / 255f, 145f / 255f, 1f), 0.3f);
        }
    }

    /// <summary>
    /// Unhooks touch and idle handling so that neither calls into a destroyed scene.
    /// </summary>
    private void OnDestroy()
    {
        TouchInputReceiver.Unregister(this);
        GameIdleMgr.instance.UnregisterIdleHandler();
    }
    

    void doTransitionOut()
    {
        ground.gameObject.SetActive(true);
    }
    
    void doLand()
    {
        ground.gameObject.SetActive(true);
        imgTempuature.transform.parent.gameObject.SetActive(true);
    }
}
