/*
 * Animates an egg that cracks as its temperature rises. The caller feeds temperature and drag
 * deltas into setScaleDirectionDelta, which moves a bone within a fixed box and reveals four shell
 * pieces at rising thresholds, playing a sound for each. reset tweens the bone back to its rest
 * point, and Update scrolls the pattern texture.
 */
using UnityEngine;
using DG.Tweening;

public class Egg : MonoBehaviour {

    [SerializeField]
    Transform bone;
    [SerializeField]
    SkinnedMeshRenderer patternRenderer;
    [SerializeField]
    SkinnedMeshRenderer eggshell, eggshell1, eggshell2, eggshell3;

    // Use this for initialization
    void Awake ()
    {
        // All shell pieces start hidden, so the temperature checks below are what reveal them.
        eggshell.gameObject.SetActive(false);
        eggshell1.gameObject.SetActive(false);
        eggshell2.gameObject.SetActive(false);
        eggshell3.gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {
        // The offset grows with Time.time, so the detail map keeps scrolling diagonally; material
        // gives this renderer its own material instance.
        patternRenderer.material.SetTextureOffset("_DetailAlbedoMap", new Vector2(Time.time, -Time.time));
    }

    public void setScaleDirectionDelta(float tempurature, Vector2 changeDist)
    {
        // Swaps the axes and scales by frame time and temperature/100: at temperature 50,
        // changeDist (0, 10) and deltaTime 0.02, x grows by 0.1.
        bone.transform.localPosition += new Vector3(changeDist.y * Time.deltaTime * tempurature / 100.0f, -changeDist.x * Time.deltaTime * tempurature / 100.0f, 0.0f);

        // Thresholds are >35, >65, >=85 and >=100. Nothing here hides a piece again, so each
        // piece's sound plays once while it stays visible, and reset does not restore them.
        if (tempurature > 35f && !eggshell.gameObject.activeInHierarchy)
        {
            McAppController.instance.SEManager.PlaySE("eggshell");

            eggshell.gameObject.SetActive(true);
        }

        if (tempurature > 65f && !eggshell1.gameObject.activeInHierarchy)
        {
            McAppController.instance.SEManager.PlaySE("eggshell");
            
            eggshell1.gameObject.SetActive(true);
        }

        if (tempurature >= 85f && !eggshell2.gameObject.activeInHierarchy)
        {
            eggshell2.gameObject.SetActive(true);

            McAppController.instance.SEManager.PlaySE("eggshell");
        }

        if (tempurature >= 100f && !eggshell3.gameObject.activeInHierarchy)
        {
            eggshell3.gameObject.SetActive(true);

            McAppController.instance.SEManager.PlaySE("eggshell");
        }

        // Keeps the bone between these two corners after the move; the rest point used by reset
        // lies inside them.
        Vector3 clamp = Helper.Clamp(bone.transform.localPosition , new Vector3(1.547f, -0.87f, 0) , new Vector3(2.873f, 1.0f, 0));
        bone.transform.localPosition = clamp;
    }

    public void reset()
    {
        bone.DOLocalMove(new Vector3(2.21f, -0.07f, 0), 0.3f).SetEase(Ease.OutBounce);
    }
}
