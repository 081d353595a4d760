/*
 * Spawns a pet from its prefab and returns the RuntimeDonku component set at local origin; both
 * createDonku overloads are static, so neither touches the lazily built Instance.
 */
using UnityEngine;
public class DonkuFactory : ScriptableObject {
	static DonkuFactory mDonkuFactory;
	
	public static DonkuFactory Instance{
		get{
			if(mDonkuFactory == null){
				mDonkuFactory = new DonkuFactory();
			}
			return mDonkuFactory;
		}

	}
	public static RuntimeDonku createDonku(int pid){
        McPetData data = StaticDataManager.Instance.getPetModelTexture(pid);
        GameObject donku = GameObject.Instantiate(data.Prefab);
        RuntimeDonku ret = donku.GetComponent<RuntimeDonku>();
		ret.transform.localPosition = Vector3.zero;
        return ret;
	}
    /// <summary>
    /// requireAI is assigned before setPet runs; the pid overload never calls setPet at all.
    /// </summary>
    public static RuntimeDonku createDonku(McPet pet, bool requireAi = false)
    {
        var donku = GameObject.Instantiate(pet.McPetStaticData.Prefab);
        var ret = donku.GetComponent<RuntimeDonku>();
        ret.requireAI = requireAi;
        ret.transform.localPosition = Vector3.zero;
        ret.setPet(pet);
        return ret;
    }
}
