/*
 * Editor-side player that parses the serialized TextAsset into a FENSALIXAnimation with
 * Newtonsoft.Json in Awake. playAnimationWithName stops everything, then queues the body clip on
 * the legacy Animation component. It then schedules that clip's eye and mouth frames on
 * EmojiControllerEditor, looked up by the same clip name. setFENSALIXAnimation can replace the
 * parsed data afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(EmojiControllerEditor))]
[RequireComponent(typeof(SimplePixelOffsetMapper))]
public class McPetAnimationEditor : MonoBehaviour
{

	[SerializeField]
	private TextAsset characterAnimationData;
	private Animation animation;

	private FENSALIXAnimation mGMPUVAnimation;
	private EmojiControllerEditor emojisController;
	private const float version = 1.0f;

	public Animation Animation
	{
		get
		{
			return animation;
		}
	}
	
	
	void Awake()
	{
		emojisController = GetComponent<EmojiControllerEditor>();
		animation = GetComponent<Animation>();

        mGMPUVAnimation = Newtonsoft.Json.JsonConvert.DeserializeObject<FENSALIXAnimation>(characterAnimationData.ToString());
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
	
	public void playAnimationWithName(string animationName)
	{
		// Stopping first also clears the emoji controller, which frees the keys from the previous
		// play; otherwise addEmoji could drop the new frames as duplicates.
		stopAllAnimation();
		animation.PlayQueued(animationName);
		// A clip with no entry in the data plays only the body animation.
		if(mGMPUVAnimation.Clips.ContainsKey(animationName))
		{
			if(mGMPUVAnimation.Clips[animationName].EyeFrames.Count>0)
			{
				List<FENSALIXPartFrame> frames = mGMPUVAnimation.Clips[animationName].EyeFrames;
				for(int i=0;i<frames.Count;i++)
				{
					// Frames still holding -1 (the FENSALIXPartFrame default) or a start time of
					// zero or less are skipped.
					if(frames[i].FrameIndex!=-1&&frames[i].StartTime>0)
					{
						// The key is "eye:" plus the GameObject name plus the index, so frame 2 on
						// "Pet" becomes "eye:Pet2" and each frame gets its own key.
						emojisController.addEmoji("eye:"+this.name+i,frames[i]);
					}
				}
				//Replace last frame 
				emojisController.addEmoji("eye:default",new FENSALIXPartFrame(animation[animationName].length,0));
			}
			// Mouth frames follow the same filter and key pattern as the eye frames, using the
			// "mouth:" prefix.
			if(mGMPUVAnimation.Clips[animationName].MouthFrames.Count>0)
			{
				List<FENSALIXPartFrame> frames = mGMPUVAnimation.Clips[animationName].MouthFrames;
				for(int i=0;i<frames.Count;i++)
				{
					if(frames[i].FrameIndex!=-1&&frames[i].StartTime>0)
					{
						emojisController.addEmoji("mouth:"+this.name+i,frames[i]);
					}
				}
				//Replace last frame 
				emojisController.addEmoji("mouth:default",new FENSALIXPartFrame(animation[animationName].length,0));
			}
		}
	}

	public void stopAllAnimation()
	{
		animation.Stop();
		emojisController.clear();
	}
}
