/*
 * Schedules face frame changes on a SimplePixelOffsetMapper. Each named frame is stored in a
 * dictionary, and a coroutine waits the frame's StartTime before it sets the offset. Names that
 * start with "eye:" drive mapper slots 0 and 1, and names that start with "mouth:" drive slot 2.
 * clear stops every coroutine and empties the dictionary, so the same names can be scheduled
 * again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SimplePixelOffsetMapper))]
public class EmojiDisplayMgr : MonoBehaviour 
{

	private SimplePixelOffsetMapper pixelMapper;
	private Dictionary<string,FENSALIXPartFrame> uvswapQueue = new Dictionary<string, FENSALIXPartFrame>();

	// Use this for initialization
	void Awake () 
	{
		pixelMapper = GetComponent<SimplePixelOffsetMapper>();
	}
    
	// Use this for initialization
	void Start () 
	{  
	}

	void OnEnable()
	{
	}

	void assignShader(Material[] mats)
	{
	}
	// Update is called once per frame
	void Update () 
	{
	}
    
	public void addEmoji(string name,FENSALIXPartFrame emojiFrame)
	{
		
		// A name already in the dictionary is ignored, so a key schedules only once until
		// removeEmoji or clear frees it.
		if(!uvswapQueue.ContainsKey(name) )
		{
			uvswapQueue.Add(name,emojiFrame);
			StartCoroutine(StartSwapEmoji(name, emojiFrame));
		}
	}

	public void removeEmoji(string name)
	{
		if(uvswapQueue.ContainsKey(name) )
		{
			// This only frees the name; a coroutine already started for it still runs and applies
			// its frame.
			uvswapQueue.Remove(name);
		}
	}
	
	IEnumerator StartSwapEmoji(string name,FENSALIXPartFrame emojiFrame)
	{
		yield return new WaitForSeconds(emojiFrame.StartTime);
		// After the wait, the name's prefix picks the slots; a name with neither prefix changes
		// nothing.
		if(name.StartsWith("eye:"))
		{
			pixelMapper.SetPixelOffset(0,emojiFrame.FrameIndex);
			pixelMapper.SetPixelOffset(1,emojiFrame.FrameIndex);
		}
		else if(name.StartsWith("mouth:"))
		{
			pixelMapper.SetPixelOffset(2,emojiFrame.FrameIndex);
		}
	}

	public void setDisplayFrame(int eyeOrMouth, int idx)
	{
		// 0 sets both eye slots, 1 sets the mouth slot, and any other value is ignored.
		if (eyeOrMouth == 0) 
		{
			pixelMapper.SetPixelOffset (0, idx);
			pixelMapper.SetPixelOffset (1, idx);
		} else if (eyeOrMouth == 1) 
		{
			pixelMapper.SetPixelOffset (2, idx);
		}
	}

	public void clear()
	{
		this.StopAllCoroutines();
		uvswapQueue.Clear();
	}
}
