/*
 * Colours and emission rates of a set of particle systems follow the current pet's growth. The
 * pet's growth is divided by a stage-dependent maximum, and the ratio chooses one of four
 * configured bands. RefreshGrowth runs once at Start and can be called again to update.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiParticleGrowth : MonoBehaviour {

    [SerializeField]
    private ParticleChild[] changeParticles;

    [SerializeField]
    private float currentPercentage;

    void Start()
    {
        RefreshGrowth();
    }

    public void RefreshGrowth()
    {
        float growth = PlayerDataManager.Instance.PlayerData.CurrentPet.Growth;
        // Baby pets use the baby maximum, and every other stage uses the teen maximum.
        float maxGrowth = PlayerDataManager.Instance.PlayerData.CurrentPet.growthState == McPetDef.McPetGrowthState.Baby ? GDSetting.datas["DONKU_INITIAL_BABY_GROWTH"] : GDSetting.datas["DONKU_INITIAL_TEEN_GROWTH"];
        // For example, a growth of 45 with a maximum of 60 gives 0.75, which falls in the 0.6-0.9
        // band.
        currentPercentage = growth / maxGrowth;

        ChangeParticleByGrowth();
    }


    private void ChangeParticleByGrowth()
    {
        for (int i = 0; i < changeParticles.Length; i++)
        {
            changeParticles[i].ps.startColor = changeParticles[i].GetColor(currentPercentage);
            // Only systems with a constant emission rate get their rate changed; the others keep
            // their rate and still get the new colour.
            if (changeParticles[i].ps.emission.rate.mode == ParticleSystemCurveMode.Constant)
            {
                // The module and the curve are structs, so the curve is changed on a copy and
                // assigned back to apply it.
                ParticleSystem.EmissionModule emiss = changeParticles[i].ps.emission;
                ParticleSystem.MinMaxCurve emissRate = emiss.rate;
                emissRate.constantMax = changeParticles[i].GetEmis(currentPercentage);
                emiss.rate = emissRate;
            }
        }
    }

    void Update()
    {

    }

    [System.Serializable]
    class ParticleChild
    {
        [SerializeField]
        private Color col30 = new Color(1, 1, 1, 1);
        [SerializeField]
        private Color col60 = new Color(1, 1, 1, 1);
        [SerializeField]
        private Color col90 = new Color(1, 1, 1, 1);
        [SerializeField]
        private Color col100 = new Color(1, 1, 1, 1);

        [SerializeField]
        private float emis30 ;
        [SerializeField]
        private float emis60;
        [SerializeField]
        private float emis90;
        [SerializeField]
        private float emis100;

        public ParticleSystem ps;

        public Color GetColor(float percent)
        {
            // Bands are below 0.6, 0.6 up to 0.9, 0.9 up to 1, and 1 or more; for example, 0.95
            // gives col90 and 1.2 gives col100.
            if (percent < 0.6f)
            {
                return col30;
            }
            if (percent >= 0.6f && percent < 0.9f)
            {
                return col60;
            }
            if (percent >= 0.9f && percent < 1f)
            {
                return col90;
            }

            return col100;
        }

        public float GetEmis(float percent)
        {
            // Uses the same band limits as GetColor, so the colour and the emission always change
            // at the same percentages.
            if (percent < 0.6f)
            {
                return emis30;
            }
            if (percent >= 0.6f && percent < 0.9f)
            {
                return emis60;
            }
            if (percent >= 0.9f && percent < 1f)
            {
                return emis90;
            }

            return emis100;
        }
    }
}
