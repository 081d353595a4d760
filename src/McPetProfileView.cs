/*
 * Displays pet models in a preview. createDragon loads the prefab named by the pet's model data
 * and places it at the origin of the "3DModel" container. It disables the prefab's
 * AnimatorController, moves the prefab and all of its children to layer 9, and tracks it in a
 * list. Update spins every tracked model about y each frame. setDragonSize and setCameraPos adjust
 * the models' scale and the preview camera.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class McPetProfileView : FensalixUIBaseObject
{
    Text txtName;
    Text txtDesc;

    Image imgPropertyGraph;

    Transform dragonContainner;

    Camera camera;

    private List<Transform> dragons = new List<Transform>();

    void Awake()
    {
        dragonContainner = GetComp<Transform>("3DModel");
        camera = GetComp<Camera>("3DModel/Camera");

        base.Awake();
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnDestroy()
    {
        // Clearing the list drops only the references; the model objects themselves are not
        // destroyed here.
        dragons.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < dragons.Count; i++)
        {
            Transform dragon = dragons[i];
            if (dragon != null)
                dragon.localEulerAngles -= new Vector3(0, 1, 0);
        }

    }

    public void createDragon(int petid)
    {
        McModelData modelData = StaticDataManager.Instance.getPetModelTexture(petid);
        Debug.Log(modelData.PrefabName);
        Transform dragon = FensalixFactory.createFENSALIXFromPath<Transform>("Prefab/" + modelData.PrefabName, true);
        dragon.localScale = new Vector3(1f, 1f, 1f);
        // Passing false keeps the local values, so the unit scale set above stays the local scale
        // under the container.
        dragon.SetParent(dragonContainner.gameObject.transform, false);
        dragon.GetComponent<AnimatorController>().enabled = false;

        // GetComponentsInChildren includes the root transform, so the model itself also moves to
        // the layer.
        Transform[] go = dragon.GetComponentsInChildren<Transform>();
        for (int i = 0; i < go.Length; ++i)
        {
            go[i].gameObject.layer = 9;
        }

        dragon.localPosition = new Vector3(0, -0, 0);

        dragons.Add(dragon);
    }

    public void setDragonSize(Vector3 size)
    {
        for (int i = 0; i < dragons.Count; i++)
        {
            Transform dragon = dragons[i];
            // The size replaces the local scale of every model tracked so far. A model created
            // later starts back at scale 1.
            dragon.localScale = size;
        }
    }

    public void setCameraPos(Vector3 pos)
    {
        camera.transform.localPosition = pos;
    }
}
