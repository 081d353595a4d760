/*
 * A pooled note key for a piano-style screen. setNoteData sets colour, size, hold time, play mode
 * and the press callback. AudioNoteSource then derives the gap between sound steps from the mode,
 * and TriggerState chooses tap or long-press handling. In OnTouching, a tap finishes the note at
 * once; a long press must start near the note, drains hold time while touched, shrinks its effect
 * node, and scores on release or pointer exit. Set the mode before AudioNoteSource and the hold
 * time before TriggerState, since both setters read them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// 음표 개체
/// </summary>
public class PianoKeyView : FensalixUIBaseObject, IPointerExitHandler
{
	private const float HOLD_TIME_MULTIPILER = .8f;							//롱프레스 음표는 이펙트가 낙하하는 속도가 있도록 홀드 시간을 줄인다.
	private const float DARK_COLOR_MULTI = .3f;									//종료된 음표 농도					
	public delegate void OnPress(float duration, float beatIdx, int melodyIdx);

	public float BeatIdx = -1;																		//틱타이밍 재생을 위한 정보

	private int row, column;																	//화면 위치
	private RawImage render;                          //텍스처		
	private NoteDef.NoteState state = NoteDef.NoteState.ready;			//상태

	private NoteDef.PitchTiggerType triggerState = NoteDef.PitchTiggerType.kTriggerTab;					//입력받는 방식

	private float effectNodeHeight;  																	//롱프레스 음표 이펙트 노드
	private float eachAudioDuration;            											//음표 발음 하나당 길이
	private Vector2 textureoffset = Vector2.zero;													//롱프레스 음표가 내려오도록 하기위한 텍스처 오프셋
	private float holdTime = .5f;           															//음표 유효시간
	private float orignalHoldTime = .5f;            											//원래 유효시간
	private AudioSource[] audioResource;																			//음원								
	private int currentIdx = 0;                     													//틱타이밍당 재생이 들어가야할 음열
	private System.Collections.Generic.List<string> audioNoteSource = new System.Collections.Generic.List<string>();	//이 음표에 벨 음열
	private UnityEngine.UI.Image effectNode;																					//이펙트 노드
	private ParticleSystem longPressParticle;																									//롱프레스 파티클
	private float curTimePass;																																//롱프레스 음표 통과시간(타임라인상 통과해야할 시간 -> 노드에 도달했는가 체크하기)
	private Image pattern;																																		//이펙트 패턴
	bool touchedBot = false;																																	//롱프레스 음표는 이펙트 시작영역을 터치해야함.
	private float totalScore = 1;

	private NoteDef.BeatPlayMode beatMode = NoteDef.BeatPlayMode.single;   //연결된 음표타입

	OnPress onPressed;

	public int melodyIdx = 0; //이 음표의 곡순서				
	Color originColor = Color.white;   //원래 컬러
	int audioSourceIdx = 0;     //이 곡에 할당된 사운드 소스 - 동음은 번갈아 가면서 한다.
	/// <summary>
	/// 곡 음표 기본정보 세팅
	/// </summary>
	public void setNoteData(Color col, UnityEngine.Vector2 size, float duration, NoteDef.BeatPlayMode mode, OnPress callback)
	{
		// Needs Awake to have run, because setColor and setSize write to components found there.
		// holdTime and orignalHoldTime start equal, so the long-press ratio begins at 1.
		setColor(col);
		setSize(size);
		holdTime = duration;
		orignalHoldTime = duration;
		beatMode = mode;
		onPressed = callback;
	}

	private void Awake()
	{
		// The particle starts stopped and hidden, so it shows only during a hold.
		pattern = GetComp<Image>("Mask/EffectNote/pattern");
		render = GetComp<RawImage>("Mask/Core");
		effectNode = GetComp<Image>("Mask/EffectNote");
		longPressParticle = GetComp<ParticleSystem>("Mask/EffectNote/eff_music_dust");
		longPressParticle.Stop();
		longPressParticle.gameObject.SetActive(false);
		base.Awake();
	}

	private void Start()
	{
	}

	/// <summary>
	/// 리셋
	/// 음표는 풀링 방식으로 재사용된다.
	/// </summary>
	public void reset()
	{
		// Assigning through State rather than the field also restores the original colour via
		// updateState.
		State = NoteDef.NoteState.ready;
		audioNoteSource.Clear();
		currentIdx = 0;
		longPressParticle.Stop();
		longPressParticle.gameObject.SetActive(false);
		touchedBot = false;
		totalScore = 0f;
		beatMode = NoteDef.BeatPlayMode.single;

	}

	public NoteDef.BeatPlayMode BeatMode
	{
		get { return beatMode; }
	}

	public float Score
	{
		set
		{
			// Values under 1 are raised to 1, so 0.3 becomes 1. This weight is later passed to
			// AddScoreByHold.
			if (value < 1)
				value = 1;

			totalScore = value;
		}
	}

	/// <summary>
	/// 사운드 소스 연결
	/// </summary>
	public AudioSource[] AudioResource
	{
		set { audioResource = value; }
		get { return audioResource; }
	}


	/// <summary>
	/// 음표에 할당된 음열 
	/// </summary>
	public System.Collections.Generic.List<string> AudioNoteSource
	{
		set
		{
			audioNoteSource = value;
			// The gap between entries depends on the mode. asap waits a fixed 0.07 s, average
			// splits holdTime evenly (1.2 s over 3 entries gives 0.4 s), sametime waits 0 so all
			// entries start together, and any other mode waits the whole holdTime.
			if (beatMode == NoteDef.BeatPlayMode.asap)
			{
				eachAudioDuration = 0.07f;
			}
			else if (beatMode == NoteDef.BeatPlayMode.average)
			{
				eachAudioDuration = holdTime / audioNoteSource.Count;
			}
			else if (beatMode == NoteDef.BeatPlayMode.sametime)
			{
				eachAudioDuration = 0.0f;
			}
			else
			{
				eachAudioDuration = holdTime;
			}
		}

		get { return audioNoteSource; }
	}

	public void setSprite(int col)
	{
	}

	private void Update()
	{
		// Moves the vertical UV offset down by the elapsed seconds each frame, scrolling the core
		// texture at one UV unit per second.
		textureoffset -= new Vector2(0, Time.deltaTime);
		render.uvRect = new Rect(render.uvRect.position.x, textureoffset.y, render.uvRect.size.x, render.uvRect.size.y);
	}

	/// <summary>
	/// 화면 크기 셋팅
	/// </summary>
	public void setSize(Vector2 size)
	{
		rectTransform.sizeDelta = size;
		// The effect height is a whole multiple of 269 after subtracting 30. For a height of 600:
		// 570 / 269 ≈ 2.12, floored to 2, so the node is 538 tall and the pattern inside it 508.
		// The node sits at the note's top edge, and its height is cached for the shrink ratio.
		float thickness = size.y - 30;
		float cnt = 1;

		float pixelRate = 1f;
		pixelRate = thickness / 269;
		cnt = pixelRate;

		thickness = 269 * Mathf.Floor(cnt);     //최소 이미지 단위

		pattern.rectTransform.sizeDelta = new Vector2(effectNode.rectTransform.rect.size.x, thickness - 30);
		pattern.rectTransform.anchoredPosition = new Vector2(0, 0);
		effectNode.rectTransform.sizeDelta = new Vector2(effectNode.rectTransform.rect.size.x, thickness);
		effectNode.rectTransform.anchoredPosition = new Vector2(effectNode.rectTransform.anchoredPosition.x, size.y);
		effectNodeHeight = effectNode.rectTransform.rect.height;
	}
	

	/// <summary>
	/// 음표 컬러 셋팅
	/// </summary>
	public void setColor(Color color)
	{
		originColor = color;
		render.color = color;
	}

	/// <summary>
	/// 행
	/// </summary>
	public int Row
	{
		set { row = value; }
		get { return row; }
	}

	/// <summary>
	/// 열
	/// </summary>
	public int Column
	{
		set { column = value; }
		get { return column; }
	}

	/// <summary>
	/// 상태
	/// </summary>
	public NoteDef.NoteState State
	{
		set
		{
			state = value;
			updateState();
		}
		get { return state; }
	}

	/// <summary>
	/// 상태에 따른 업데이트
	/// </summary>
	void updateState()
	{
		if (state == NoteDef.NoteState.finish)
		{
			// A finished note keeps 30% of each colour channel. The three-argument Color keeps
			// alpha at 1.
			render.color = new Color(originColor.r * DARK_COLOR_MULTI, originColor.g * DARK_COLOR_MULTI, originColor.b * DARK_COLOR_MULTI);
		}
		else
		{
			render.color = originColor;
		}
	}


	/// <summary>
	/// 입력받는 방식 설정
	/// </summary>
	public NoteDef.PitchTiggerType TriggerState
	{
		set
		{
			triggerState = value;
			// Tap notes hide the effect node. A long press multiplies holdTime by 0.8 and resets
			// the original to match, so 1.0 s becomes 0.8 s for both.
			effectNode.gameObject.SetActive(triggerState == NoteDef.PitchTiggerType.kTriggerTab ? false : true);

			if (triggerState == NoteDef.PitchTiggerType.kTriggerLongPress)
			{
				holdTime *= HOLD_TIME_MULTIPILER;
				orignalHoldTime = holdTime;
			}
		}
		get { return triggerState; }
	}

	/// <summary>
	/// 홀드타임 셋팅
	/// </summary>
	public float HoldTime
	{
		set { holdTime = value; }
		get { return holdTime; }
	}


	/// <summary>
	/// 사운드 재생
	/// </summary>
	public void playNoteSound()
	{
		StartCoroutine(PlayAudioOneByOne());
	}

	IEnumerator PlayAudioOneByOne()
	{
		// Plays the entry at currentIdx; an entry with dots, such as a.b, plays every part at
		// once. After waiting eachAudioDuration, it starts a new coroutine for the next entry
		// until the list ends. currentIdx returns to 0 only in reset.
		string sources = AudioNoteSource[currentIdx];
		if (sources.Contains("."))
		{
			string[] split = sources.Split('.');
			for (var i = 0; i < split.Length; i++)
				AudioPlay(split[i]);
		}
		else
		{
			AudioPlay(sources);
		}

        Debug.Log("Song Play:" + sources + "/" + BeatIdx);
		currentIdx++;

		yield return new WaitForSeconds(eachAudioDuration);

		if (currentIdx < audioNoteSource.Count)
			StartCoroutine(PlayAudioOneByOne());

	}

	void AudioPlay(string path)
	{
		// In sametime mode the source index rotates after each clip, so with 3 sources index 2
		// wraps to 0 and simultaneous clips land on separate sources. Other modes reuse a single
		// source.
		audioResource[audioSourceIdx].PlayOneShot(MusicGameLogicMgr.Instance.GetAudioClip(path));

		if (beatMode == NoteDef.BeatPlayMode.sametime)
		{
			audioSourceIdx++;
			if (audioSourceIdx >= audioResource.Length)
				audioSourceIdx = 0;
		}
	}

	/// <summary>
	/// 홀드에 따른 텍스처 변화
	/// </summary>
	public void updateLongPressDisplay()
	{
		if (holdTime > 0 && State != NoteDef.NoteState.finish)
		{
			// The ratio of remaining to original hold time scales the node and the brightness. For
			// example, 0.4 of 0.8 s gives 0.5: a half-height node and colour channels at 0.8. Once
			// time runs out or the note is finished, the node is hidden instead.
			float ratio = holdTime / orignalHoldTime;
			effectNode.rectTransform.sizeDelta = new Vector2(effectNode.rectTransform.rect.size.x, effectNodeHeight * ratio);
			render.color = new Color(originColor.r * (ratio + DARK_COLOR_MULTI), originColor.g * (ratio + DARK_COLOR_MULTI), originColor.b * (ratio + DARK_COLOR_MULTI));
		}
		else
		{
			effectNode.gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// 터치 처리
	/// </summary>
	public bool OnTouching(TouchState phase, Vector3 touchPt)
	{
		switch (TriggerState)
		{
			case NoteDef.PitchTiggerType.kTriggerLongPress:

				// The start band is decided on the first StartTouch: the touch must lie between a
				// quarter note height below and two note heights above the note. Once set, the
				// flag stays on until reset.
				if (phase == TouchState.StartTouch && touchedBot == false)
				{
					touchedBot = (touchPt.y > transform.position.y - PianoScene.oneNoteH * 0.25f
						& touchPt.y < transform.position.y + PianoScene.oneNoteH * 2f);
				}

				if (touchedBot)
				{
					// This runs once per frame while touched, so Time.deltaTime is the time held
					// this frame. HoldTime may drop below zero.
					float elapsedTime = Time.deltaTime;
					HoldTime -= elapsedTime;
					curTimePass -= elapsedTime;

					if (phase == TouchState.StartTouch)
					{
					    Debug.Log("OnTouchKey:" + BeatIdx);
						State = NoteDef.NoteState.startHold;
						playNoteSound();
						longPressParticle.gameObject.SetActive(true);
						longPressParticle.Play(true);
						curTimePass = eachAudioDuration;
						float playTime = 0;
						playTime = transform.position.y - touchPt.y;
						if (onPressed != null)
							onPressed(orignalHoldTime, BeatIdx, melodyIdx);

					}
					else if (phase == TouchState.EndTouch)
					{
						TouchEnd();
					}

					updateLongPressDisplay ();
					return true;
				}

				break;
			case NoteDef.PitchTiggerType.kTriggerTab:
               Debug.Log("OnTouchKey:" + BeatIdx);
				State = NoteDef.NoteState.finish;
				playNoteSound();
				MusicGameLogicMgr.Instance.AddScoreByTab();
				if (onPressed != null)
					onPressed(orignalHoldTime, BeatIdx, melodyIdx);
				return true;
		}

		// Reached when a long press began outside the band, or when the trigger is neither type.
		// False tells the caller the touch was not taken.
		return false;
	}

	void TouchEnd()
	{
		// Scoring receives the remaining hold time, the original hold time and the score weight.
		State = NoteDef.NoteState.finish;
		longPressParticle.gameObject.SetActive(false);
		longPressParticle.Play(false);
		MusicGameLogicMgr.Instance.AddScoreByHold(HoldTime, orignalHoldTime, totalScore);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// A pointer leaving during an active hold counts as a release. The finish check stops a
		// hold already scored by EndTouch from scoring twice.
		if (TriggerState == NoteDef.PitchTiggerType.kTriggerLongPress && touchedBot && State != NoteDef.NoteState.finish)
		{
			TouchEnd();
			updateLongPressDisplay();
		}
	}
}
