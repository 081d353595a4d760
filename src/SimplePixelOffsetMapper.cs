/*
 * Selects cells of a sliceX by sliceY texture atlas for the materials in emotionData by setting
 * their main texture offsets. It remembers the last cell set per slot, so the indexer can report
 * it, or -1 if none was set. The string overload reads comma-separated cells, one per slot in
 * order, and skips entries that fail to parse or fall outside the range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimplePixelOffsetMapper : MonoBehaviour
{
    [Serializable]
    public class EmotionData
    {
        public Renderer mesh;
        public int materialIdx;

        public Material GetMaterial()
        {
            return mesh.materials[materialIdx];
        }
    }

    [SerializeField]
    private EmotionData[] emotionData;

    [SerializeField]
    private int sliceX;

    [SerializeField]
    private int sliceY;

    private readonly Dictionary<int, int> previousMapping = new Dictionary<int, int>();


    public void SetPixelOffset(string map)
    {
        string[] parse = map.Split(',');

        // Slots beyond the shorter of the two lists are left unchanged.
        for (int i = 0, length = Mathf.Min(emotionData.Length, parse.Length); i < length; ++i)
        {
            int offsetIdx;
            if (int.TryParse(parse[i], out offsetIdx) && Compare.InBetweenMin(offsetIdx, 0, sliceX * sliceY))
            {
                emotionData[i].GetMaterial().mainTextureOffset = CalculateOffset(offsetIdx);
                previousMapping[i] = offsetIdx;
            }
        }
    }

    public void SetPixelOffset(int index, int map)
    {
        if (!Helper.ContainsIndex(emotionData, index))
        {
            return;
        }

        if (!Compare.InBetweenMin(map, 0, sliceX * sliceY))
        {
            return;
        }

        if (emotionData[index] == null)
        {
            return;
        }

        emotionData[index].GetMaterial().mainTextureOffset = CalculateOffset(map);
        previousMapping[index] = map;
    }

    public int this[int index]
    {
        get
        {
            int map;
            if (previousMapping.TryGetValue(index, out map))
            {
                return map;
            }

            return -1;
        }
    }

    public EmotionData GetMaterial(int idx)
    {
        // Returns null when idx is past the end.
        if (emotionData.Length > idx)
        {
            return emotionData[idx];
        }

        return null;
    }

    private Vector2 CalculateOffset(int index)
    {
        if (!Compare.InBetweenMin(index, 0, sliceX * sliceY))
        {
            throw new ArgumentOutOfRangeException("index", index, string.Format("Index must be between 0 - {0}", sliceX * sliceY));
        }

        if (sliceX <= 0 || sliceY <= 0)
        {
            throw new InvalidOperationException("sliceX and sliceY must be greater than zero.");
        }

        // Row-major cell: column = index % sliceX, row = index / sliceX. With sliceX 4, sliceY 2
        // and index 5: column 1, row 1, offset (0.25, -0.5); rows step downward as negative y.
        return new Vector2(index % sliceX / (float)sliceX, -(index / sliceX) / (float)sliceY);
    }
}
