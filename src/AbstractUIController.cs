/*
 * Abstract scene base that holds sub-layer scenes by name and a queue of layers; subclasses must
 * handle the begin and end events of a UI change.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public abstract class AbstractUIController : FENSALIXScene
{
    private Dictionary<string, FENSALIXScene> loadedSubLayer = new Dictionary<string, FENSALIXScene>();

    private Queue<FENSALIXScene> currentLayer = new Queue<FENSALIXScene>();


    public override void onSceneLoaded(Dictionary<string, object> data)
    {
    }

    /// <summary>
    /// Returns null when no sub-layer is stored under the name.
    /// </summary>
    private FENSALIXScene getLayer (string scenename)
    {
        FENSALIXScene g = null;
        loadedSubLayer.TryGetValue(scenename, out g);
        return g;
    }

    private void addLayer(string scenename)
    {

    }

    public abstract void OnUIBeginChangedEvent(string name);

    public abstract void OnUIDidChangedEvent(string name);
}
