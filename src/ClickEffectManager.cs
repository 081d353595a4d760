/*
 * Spawns a click effect where the first touch begins. Start caches the camera tagged MainCamera,
 * and Update watches touch 0 for the Began phase. onClick then loads and instantiates the prefab,
 * places it EFFECT_Z units in front of the camera at the touch point, restarts its particle
 * systems and destroys it after LIFETIME plus 0.1 s.
 */
using UnityEngine;

public class ClickEffectManager : MonoBehaviour
{
    public int maxGameObject = 10;

    private const string PREFAB_CLICK = "Effect/prefab/eff_click";
    private const float EFFECT_Z = 3.7f;

    public const float LIFETIME = 2f;

    Camera _mainCam;

    // Use this for initialization
    void Start()
    {
        _mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 rawEffectPos;
        // Only touch 0 is checked, so other fingers and mouse clicks spawn nothing.
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            rawEffectPos = touch.position;
            if (touch.phase == TouchPhase.Began)
            {
                onClick(rawEffectPos);
            }
        }
    }

    void onClick(Vector2 pos)
    {
        GameObject effect = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB_CLICK, typeof(GameObject)));
        // The z value is the distance from the camera, in world units.
        effect.transform.position = _mainCam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, EFFECT_Z));

        ParticleSystem[] pss = effect.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in pss)
        {
            ps.Clear();
            ps.Play();
        }

        // With LIFETIME at 2 the effect lives 2.1 s.
        Destroy(effect, LIFETIME + 0.1f);
    }
}
