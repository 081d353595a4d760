/*
 * EmojiAnimation drives eye and mouth frames through EmojiDisplayMgr according to the current
 * emoji flag. playEmojiWithName clears all scheduled frames and looks up the clip by name. For
 * clips whose names start with "idle", it rewrites the eye frames through OverrideDisplayFrame. It
 * forces each scheduled mouth frame to the flag's mouth index. SetEmojiState stores a new flag and
 * shows the default eye and mouth frames at once. BlinkEyeSetting returns a fixed time array and
 * no sprites.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class FENSALIXAnimationFrame
{
	public abstract float[] GetTimeSequence();
	public abstract Sprite[] GetSpriteSequence();
}

public class BlinkEyeSetting:FENSALIXAnimationFrame
{
	/// <summary>
	/// The array is returned by reference, so a caller that changes it changes this instance's
	/// values.
	/// </summary>
	float[] timeSequence = new float[]{0.001f,1.0f,1.3f,1.5f,1.7f};
	
	
	public override float[] GetTimeSequence()
	{
		return timeSequence;
	}
	
	public override Sprite[] GetSpriteSequence()
	{
		return null;
	}
}

[RequireComponent(typeof(SimplePixelOffsetMapper))]
[RequireComponent(typeof(EmojiDisplayMgr))]
public class EmojiAnimation : MonoBehaviour
{

	private FENSALIXAnimation mGMPUVAnimation;
	private EmojiDisplayMgr emojisController;
	private McPetDef.DonkuEmojiFlag currentEmojiFlag;
	public bool CanOverrideBlink = true;
	// Use this for initialization
	void Awake()
	{
		emojisController = GetComponent<EmojiDisplayMgr>();
	}
	
	
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	public void setFENSALIXAnimation(FENSALIXAnimation animation)
	{
		mGMPUVAnimation = animation;
	}

	public string getAnimationEmojiName(AnimatorClipInfo info)
	{
		// The result is the clip key equal to the clip's name, or empty when nothing matches or no
		// animation data is set.
		if(mGMPUVAnimation != null) {
			foreach(string name in mGMPUVAnimation.Clips.Keys) {
				if(info.clip.name.Equals(name)) {
					return name;
				}
			}
		}
		return string.Empty;
	}
	
	public void playEmojiWithName(string animationName,float duration)
	{
		// Clearing first frees the keys from the previous play, so the new frames are not dropped
		// as duplicates.
		stopAllAnimation();
		if(mGMPUVAnimation.Clips.ContainsKey (animationName)) {
			if(mGMPUVAnimation.Clips [animationName].EyeFrames.Count > 0) {
				List<FENSALIXPartFrame> frames = mGMPUVAnimation.Clips [animationName].EyeFrames;
				// Only clips whose names start with "idle" have their eye frames replaced
				// according to the current flag.
				if(animationName.StartsWith ("idle")) {
					frames = OverrideDisplayFrame (frames);
				}
				for(int i = 0; i < frames.Count; i ++) {
					if(frames[i].FrameIndex != -1&&frames[i].StartTime > 0) {
						emojisController.addEmoji("eye:" + this.name + i,frames[i]);
					}
				}
			}
			// This is the clip's stored list, not a copy: a fallback frame added here stays in the
			// clip, and the FrameIndex writes below also change the stored frames.
			List<FENSALIXPartFrame> mouthframse = mGMPUVAnimation.Clips [animationName].MouthFrames ;
			if (mouthframse.Count == 0) {
				// The start time 0.001 is above zero, so the fallback passes the filter below.
				mouthframse.Add(new FENSALIXPartFrame(0.001f,GetEmojiMouthFrame(currentEmojiFlag)));
			}
			for(int i = 0; i < mouthframse.Count; i ++) {
				if(mouthframse[i].FrameIndex != -1&&mouthframse[i].StartTime > 0) {
					// Every scheduled mouth frame shows the flag's mouth index; for example, sad
					// gives 4.
					mouthframse [i].FrameIndex = GetEmojiMouthFrame(currentEmojiFlag);
					emojisController.addEmoji("mouth:" + this.name + i,mouthframse [i]);
				}
			}
		}
	}

	public void SetEmojiState(McPetDef.DonkuEmojiFlag flag)
	{
		currentEmojiFlag = flag ;
		SetDefaultEye ();
		setDefaultMouth ();
	}

	List<FENSALIXPartFrame> OverrideDisplayFrame(List<FENSALIXPartFrame> list)
	{
		// The copy is a new list that holds the same frame objects, so FrameIndex writes below
		// also change the frames stored in the clip, while Clear and Add affect only the copy.
		List<FENSALIXPartFrame> overrideframes = new List<FENSALIXPartFrame>(list);
		
		
		// With the DrinkMilk flag the frames are left as they are.
		if(currentEmojiFlag != McPetDef.DonkuEmojiFlag.kEmoji_DrinkMilk  ) {
			// With CanOverrideBlink, r is 0 to 9, so under Blink the first branch runs for 0, 1
			// and 2, which is 3 times in 10; otherwise r is 0 and the first branch always runs.
			var r = CanOverrideBlink == true ? Random.Range (0, 10) : 0;
			if(r < 3 || currentEmojiFlag != McPetDef.DonkuEmojiFlag.kEmoji_Blink) {
				int frameIdx = GetEmojiFrame(currentEmojiFlag);
				for(int i = 0;i < overrideframes.Count;i ++)
				{
					
					var frame = overrideframes[i];
					
					// Even positions get the flag's eye frame and odd positions get 6 for sad or 1
					// otherwise, so sad with four frames gives 4, 6, 4, 6; under Blink every
					// position gets 7.
					if(i % 2 == 0 || currentEmojiFlag == McPetDef.DonkuEmojiFlag.kEmoji_Blink)
					{
						frame.FrameIndex = frameIdx;
					}else if(currentEmojiFlag == McPetDef.DonkuEmojiFlag.kEmoji_sad )
					{
						frame.FrameIndex = 6;
					}else
					{
						frame.FrameIndex = 1;
					}
				}
			}else{
				overrideframes.Clear ();
				// This loop builds 40 frames that alternate 8 and 9 every 0.1: for i=0 it adds
				// 0.1→8 and 0.2→9, and for i=38 it adds 3.9→8 and 4.0→9.
				for (int i =0 ; i<40; i+=2) {
					for(int j = 1; j<=2;j++)
					{
						FENSALIXPartFrame newframe = new FENSALIXPartFrame(i*0.1f+j*0.1f,j==1?8:9);
						overrideframes.Add(newframe);
					}
					
				}
			}
		}

		// An empty result gets one frame at 0.001 with the flag's eye index, so the eyes still
		// change.
		if (overrideframes.Count == 0) {
			overrideframes.Add(new FENSALIXPartFrame(0.001f,GetEmojiFrame(currentEmojiFlag)));
		}
		
		return overrideframes;
	}
	
	int GetEmojiFrame( McPetDef.DonkuEmojiFlag flag)
	{
		var frame_idx = 0;
		// The switch reads currentEmojiFlag rather than the parameter; every caller in this class
		// passes that same field. Flags not listed give 0.
		switch (currentEmojiFlag) {
		case McPetDef.DonkuEmojiFlag.kEmoji_normal:
			frame_idx = 0;
			break;
		case McPetDef.DonkuEmojiFlag.kEmoji_sad:
			frame_idx = 4;
			break;
		case McPetDef.DonkuEmojiFlag.kEmoji_Blink:
		case McPetDef.DonkuEmojiFlag.kEmoji_DrinkMilk:
			frame_idx = 7;
			break;
		case McPetDef.DonkuEmojiFlag.kEmoji_annoy:
			frame_idx = 2;
			break;
		}
		return frame_idx;
	}
	
	int GetEmojiMouthFrame(McPetDef.DonkuEmojiFlag flag)
	{
		var frame_idx = 1;
		// Flags not listed keep the default of 1.
		switch (currentEmojiFlag) {
		case McPetDef.DonkuEmojiFlag.kEmoji_normal:
		case McPetDef.DonkuEmojiFlag.kEmoji_DrinkMilk:
			frame_idx = 0;
			break;
		case McPetDef.DonkuEmojiFlag.kEmoji_sad:
			frame_idx = 4;
			break;
		case McPetDef.DonkuEmojiFlag.kEmoji_Blink:
			frame_idx = 1;
			break;
		case McPetDef.DonkuEmojiFlag.kEmoji_annoy:
			frame_idx = 2;
			break;
		}
		return frame_idx;
	}

	public void SetDefaultEye()
	{
		// Passing 0 selects the eye slots in EmojiDisplayMgr.setDisplayFrame, and 1 below selects
		// the mouth slot.
		emojisController.setDisplayFrame(0, GetEmojiFrame(currentEmojiFlag ));
	}

	public void setDefaultMouth()
	{
		emojisController.setDisplayFrame(1, GetEmojiMouthFrame (currentEmojiFlag));
	}

	public void stopAllAnimation()
	{
		emojisController.clear();
	}
}
