using System.Collections.Generic;

[System.Serializable]
public class FENSALIXPartFrame
{
	/// <summary>
	/// The start time.
	/// </summary>
	float startTime;
	/// <summary>
	/// The frame index define position in texture2d
	/// </summary>
	int frameIndex;
	
	/// <summary>
	/// -1 marks an unset frame. The players skip any frame with index -1 or start time 0 or less.
	/// </summary>
	public FENSALIXPartFrame()
	{
		startTime = -1;
		frameIndex = -1;
	}
	
	/// <summary>
	/// t is a delay in seconds. fsIdx is passed to SetPixelOffset as the texture cell.
	/// </summary>
	public FENSALIXPartFrame(float t,int fsIdx)
	{
		startTime = t;
		frameIndex = fsIdx;
	}
	
	public float StartTime
	{
		set
		{
			startTime = value;
		}
		get
		{
			return startTime;
		}
	}
	
	public int FrameIndex
	{
		set
		{
			frameIndex = value;
		}
		get
		{
			return frameIndex;
		}
	}
}

/// <summary>
/// One clip's expression timing. Its key in FENSALIXAnimation.Clips must equal the body animation's
/// name.
/// </summary>
[System.Serializable]
public class FENSALIXAnimationClip
{
	string name;
	/// <summary>
	/// The eye frames list
	/// </summary>
	List<FENSALIXPartFrame> eyeframes = new List<FENSALIXPartFrame>();

	/// <summary>
	/// Neither player shown here reads this list.
	/// </summary>
	List<FENSALIXPartFrame> rightEyeframes = new List<FENSALIXPartFrame>();
	/// <summary>
	/// The mouth frames list
	/// </summary>
	List<FENSALIXPartFrame> mouthframes = new List<FENSALIXPartFrame>();

	/// <summary>
	/// Gets or sets the name.
	/// </summary>
	/// <value>
	/// The name.
	/// </value>
	public string Name
	{
		set
		{
			name = value;
		}
		get
		{
			return name;
		}
	}

	/// <summary>
	/// Newtonsoft.Json reads and writes the public properties, so renaming one changes the JSON
	/// field it maps to.
	/// </summary>
	public List<FENSALIXPartFrame> EyeFrames
	{
		set
		{
			eyeframes = value;
		}
		get
		{
			return eyeframes;
		}
	}

	public List<FENSALIXPartFrame> MouthFrames
	{
		set
		{
			mouthframes = value;
		}
		get
		{
			return mouthframes;
		}
	}

	public List<FENSALIXPartFrame> rightEyeFrames
	{
		set
		{
			rightEyeframes = value;
		}
		get
		{
			return rightEyeframes;
		}
	}

	public void addMouthFrame(FENSALIXPartFrame f)
	{
		mouthframes.Add(f);
	}
	
	public void addLeftEyeFrame(FENSALIXPartFrame f)
	{
		eyeframes.Add(f);
	}
	
	public void addRightEyeFrame(FENSALIXPartFrame f)
	{
		rightEyeframes.Add(f);
	}
}

[System.Serializable]
public class FENSALIXAnimation
{
	/// <summary>
	/// The uvmap path.
	/// </summary>
	private string uvmapPath = string.Empty;
	/// <summary>
	/// The model path.
	/// </summary>
	private string modelPath = string.Empty;
	/// <summary>
	/// Name of the reference.
	/// </summary>
	private string refName = string.Empty;

	/// <summary>
	/// The clips.
	/// </summary>
	private Dictionary<string,FENSALIXAnimationClip> clips = new Dictionary<string, FENSALIXAnimationClip>();

	public FENSALIXAnimation()
	{
		
	}
	
	/// <summary>
	/// The model path comes first, then the UV map path, the reverse of the field order. The
	/// dictionary is stored by reference, not copied.
	/// </summary>
	public FENSALIXAnimation(string mpath,string uvpath,Dictionary<string,FENSALIXAnimationClip> c)
	{
		uvmapPath = uvpath;
		modelPath = mpath;
		clips = c;
	}

	/// <summary>
	/// Gets or sets the name.
	/// </summary>
	/// <value>
	/// The name.
	/// </value>
	public string Name
	{
		get
		{
			return refName;
		}
		set
		{
			refName = value;
		}
	}

	/// <summary>
	/// Gets or sets the UV map path.
	/// </summary>
	/// <value>
	/// The UV map path.
	/// </value>
	public string UVMapPath
	{
		get
		{
			return uvmapPath;
		}
		set
		{
			uvmapPath = value;
		}
	}

	/// <summary>
	/// Gets or sets the model path.
	/// </summary>
	/// <value>
	/// The model path.
	/// </value>
	public string ModelPath
	{
		get
		{
			return modelPath;
		}
		set
		{
			modelPath = value;
		}
	}

	/// <summary>
	/// Gets or sets the clips.
	/// </summary>
	/// <value>
	/// The clips.
	/// </value>
	public Dictionary<string,FENSALIXAnimationClip> Clips
	{
		get
		{
			return clips;
		}
		set
		{
			clips = value;
		}
	}
}
