/*
 * Holds a pet model's per-prefab tuning from asset bundles: movement, eating and mouth offsets, a
 * headshot camera position, per-facility placement offsets, liked and disliked item IDs, and a
 * face animation. The constructor runs initData, which reads the "<PrefabName>_ani" and
 * "<PrefabName>_emoji" text assets. It then fills the two item lists from JSON strings that the
 * caller passes in. Apart from initData, the public members only read this data, through getters
 * and the lookups facilityOffsetByID, isFavouriteItem and isBadItem.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class McPetData : McModelData
{
    private float musicCamOffsetY;

    private float maxMoveDistance;

    private float moveSpeed;

    private float eatOffset;

    private float mouthOffset;

    /// <summary>
    /// Keyed by facility ID from the "offsets" array. Each ID may appear only once, because
    /// Dictionary.Add throws on a repeated key.
    /// </summary>
    private Dictionary<int, UnityEngine.Vector3> facilityOffset = new Dictionary<int, UnityEngine.Vector3>();

    private List<int> favouriteList = new List<int>();

    private List<int> badList = new List<int>();

    private McDef.PetWalkType walktype;

    private UnityEngine.Vector3 headshotPosition;

    /// <summary>
    /// Starts as an empty animation, so it stays non-null when the "_emoji" asset is missing or
    /// empty.
    /// </summary>
    private FENSALIXAnimation baseEmojiAnimation = new FENSALIXAnimation();

    /// <summary>
    /// 构造
    /// </summary>
    public McPetData(int _id, string _uid, string _name, string whiteListStr, string badListStr)
        : base(_id, _uid, _name)
    {
        // These start at zero and keep that value if the "_ani" asset is not found.
        moveSpeed = 0f;
        eatOffset = 0f;
        mouthOffset = 0f;
        initData();
        // Both lists are filled after initData, from caller-supplied strings rather than from
        // bundle assets.
        setFavoriteList(favouriteList, whiteListStr);
        setFavoriteList(badList, badListStr);
    }

    /// <summary>
    /// Expects a JSON array of integers, so "[3,7]" appends 3 and 7. An empty string adds nothing,
    /// repeated IDs are kept, and the list is appended to rather than cleared.
    /// </summary>
    private static void setFavoriteList(List<int> ls, string json)
    {
        if (json.Length > 0)
        {
            SimpleJSON.JSONNode jn = SimpleJSON.JSONNode.Parse(json);
            for (int i = 0; i < jn.Count; i++)
            {
                ls.Add(jn[i].AsInt);
            }
        }
    }

    public float MusicCamOffsetY
    {
        get { return musicCamOffsetY; }
    }

    public float MoveSpeed
    {
        get { return moveSpeed; }
    }

    public McDef.PetWalkType Walktype
    {
        get { return walktype; }
    }

    public float EatOffset
    {
        get { return eatOffset; }
    }

    public float MouthOffset
    {
        get { return mouthOffset; }
    }

    public UnityEngine.Vector3 HeadshotPosition
    {
        get { return headshotPosition; }
    }

    public FENSALIXAnimation BaseEmojiAnimation
    {
        get { return baseEmojiAnimation; }
    }


    /// <summary>
    /// 初始化自身数据
    /// </summary>
    public override void initData()
    {
        // The tuning asset is looked up in the bundle named after the prefab, under the prefab
        // name with an "_ani" suffix.
        UnityEngine.TextAsset ta = AAssetBundleController.Instance.GetBundleAsset<UnityEngine.TextAsset>(PrefabName,
            PrefabName + "_ani");
        if (ta != null)
        {
            SimpleJSON.JSONNode jn = SimpleJSON.JSONNode.Parse(ta.ToString());
            // Numbers are stored as strings and parsed with the invariant culture. This way "1.5"
            // reads the same on devices whose locale uses a comma decimal separator, which would
            // also clash with the comma-separated vectors below.
            eatOffset = System.Convert.ToSingle((string)jn["eatOffset"], System.Globalization.CultureInfo.InvariantCulture);
            mouthOffset = System.Convert.ToSingle((string)jn["mouthOffset"], System.Globalization.CultureInfo.InvariantCulture);
            moveSpeed = System.Convert.ToSingle((string)jn["moveSpeed"], System.Globalization.CultureInfo.InvariantCulture);
            maxMoveDistance = System.Convert.ToSingle((string)jn["moveArea"], System.Globalization.CultureInfo.InvariantCulture);
            // Stored as "x,y,z", so "0,1.2,0.5" becomes (0, 1.2, 0.5). A value with fewer than
            // three parts throws IndexOutOfRangeException.
            string[] position = ((string)jn["headShotPosition"]).Split(',');

            headshotPosition = new UnityEngine.Vector3(
                System.Convert.ToSingle(position[0], System.Globalization.CultureInfo.InvariantCulture),
                System.Convert.ToSingle(position[1], System.Globalization.CultureInfo.InvariantCulture),
                System.Convert.ToSingle(position[2], System.Globalization.CultureInfo.InvariantCulture));

            musicCamOffsetY = System.Convert.ToSingle((string)jn["musicCamOffsetY"], System.Globalization.CultureInfo.InvariantCulture);
            // The offsets array is optional. Without it, every facility lookup falls back to
            // Vector3.zero.
            SimpleJSON.JSONArray ja = jn["offsets"] as SimpleJSON.JSONArray;
            if (ja != null)
            {
                for (int i = 0; i < ja.Count; i++)
                {
                    SimpleJSON.JSONNode t = ja[i];
                    string[] offset = ((string)t["offset"]).Split(',');
                    UnityEngine.Vector3 v3 = new UnityEngine.Vector3(
                        System.Convert.ToSingle(offset[0], System.Globalization.CultureInfo.InvariantCulture),
                        System.Convert.ToSingle(offset[1], System.Globalization.CultureInfo.InvariantCulture),
                        System.Convert.ToSingle(offset[2], System.Globalization.CultureInfo.InvariantCulture));
                    int facilityID = System.Convert.ToInt32((string)t["facilityID"]);
                    UnityEngine.Debug.Log("facilityId" + facilityID + "offset" + ja);
                    facilityOffset.Add(facilityID, v3);
                }

            }
        }

        // Face animation data lives in a second asset with an "_emoji" suffix. An empty file is
        // skipped in the same way as a missing one.
        UnityEngine.TextAsset ta2 = AAssetBundleController.Instance.GetBundleAsset<UnityEngine.TextAsset>(PrefabName, PrefabName + "_emoji");
        if (ta2 != null && ta2.ToString().Length > 0)
        {
            SimpleJSON.JSONNode jn = SimpleJSON.JSONNode.Parse(ta2.ToString());
            SimpleJSON.JSONNode json_clips = jn["Clips"];
            // Built as a new object and assigned to baseEmojiAnimation only after every clip has
            // been read.
            FENSALIXAnimation ani = new FENSALIXAnimation();
            for (int i = 0; i < json_clips.Count; i++)
            {
                FENSALIXAnimationClip clip = new FENSALIXAnimationClip();
                SimpleJSON.JSONNode json_clip = json_clips[i];
                clip.Name = (string)json_clip["Name"];
                // Eye frames are stored as left-eye frames; no right-eye frames are read here.
                SimpleJSON.JSONNode json_leftEyeFrames = json_clip["EyeFrames"];
                SimpleJSON.JSONNode json_mouthFrames = json_clip["MouthFrames"];
                // Each frame pairs a StartTime with a FrameIndex. Mouth frames are added before
                // eye frames.
                for (int j = 0; j < json_mouthFrames.Count; j++)
                {
                    SimpleJSON.JSONNode json_frame = json_mouthFrames[j];
                    clip.addMouthFrame(new FENSALIXPartFrame(json_frame["StartTime"].AsFloat, json_frame["FrameIndex"].AsInt));
                }
                for (int j = 0; j < json_leftEyeFrames.Count; j++)
                {
                    SimpleJSON.JSONNode json_frame = json_leftEyeFrames[j];
                    clip.addLeftEyeFrame(new FENSALIXPartFrame(json_frame["StartTime"].AsFloat, json_frame["FrameIndex"].AsInt));
                }
                // Clips are keyed by their Name, so later lookups go by that string.
                ani.Clips.Add(clip.Name, clip);
            }
            baseEmojiAnimation = ani;
        }
    }

    /// <summary>
    /// Returns the placement offset for a facility, or Vector3.zero when the ID has no entry.
    /// </summary>
    public UnityEngine.Vector3 facilityOffsetByID(int id)
    {
        if (facilityOffset.ContainsKey(id))
        {
            return facilityOffset[id];
        }
        return UnityEngine.Vector3.zero;
    }

    public bool isFavouriteItem(int itemid)
    {
        // Linear search of the list built from the whitelist string passed to the constructor.
        return favouriteList.Contains(itemid);
    }

    public bool isBadItem(int itemid)
    {
        return badList.Contains(itemid);
    }
}
