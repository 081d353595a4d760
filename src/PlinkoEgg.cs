/*
 * Scrolls the star texture each frame and plays a hit sound whose level grows with impact speed.
 */
using UnityEngine;

public class PlinkoEgg : MonoBehaviour
{
    [SerializeField] Material matStar;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (matStar)
        {
            matStar.mainTextureOffset += new Vector2(1, 1) * Time.deltaTime;
        }
    }
    void OnCollisionEnter(Collision collision)
    {
        // The square root softens the speed: a relative speed of 4 gives 2 and a volume of 1,
        // while speeds of 1 or less stay silent.
        float vol = Mathf.Sqrt(collision.relativeVelocity.magnitude);
        if (vol > 1)
        {
            McAppController.instance.SEManager.PlaySEOneShot("dig_mineral_01", vol - 1);
        }
    }
}
