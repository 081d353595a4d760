/*
 * Runs the falling-note play screen. On each fixed step of a running game, updateTargetKey
 * dequeues beats and places note views above the view, the container scrolls down, notes that
 * leave the screen are pooled and counted as misses if never touched, and the backing track
 * advances. Touches are hit-tested against live notes, and pressed notes call OnPressedNote to
 * play the matching beat. The scene and MusicGameLogicMgr call each other: the manager holds
 * score, HP and the running flag, while this scene displays them and ends the game when no notes
 * remain or HP reaches zero. setSong must run before ShowFirstKey reads the melodies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

using LC.Util;
public class PianoScene : FENSALIXScene, ITouchHandler
{   
    /// <summary>
    /// Width comes from this object's RectTransform and height is fixed at 1136. Both are used for
    /// column layout and the off-screen test.
    /// </summary>
    Vector2 worldsize;
    private List<PianoKeyView> currentList = new List<PianoKeyView>();
    public RectTransform container;
    public AudioSource[] _se;
    private float beatTime;
    private float difficulty;
    public float BeatTime
    {
        get
        {
            return beatTime;
        }
        set
        {
            beatTime = value;
        }
    }
    private PianoSimulator bgmController;
    private List<Melody> selectedSongMelody = new List<Melody>();
    private Song _selectedSong;
    private float _baseBeat = 0.5f;
    /// <summary>
    /// One cell of a 4x4 grid: a quarter of the width left after xoffset by a quarter of the
    /// height. A note's height is this cell height times its beat scale.
    /// </summary>
    private Vector2 gRectSize = new Vector2(0, 0);

    /// <summary>
    /// Views that scroll off screen are deactivated and kept here, and updateTargetKey reuses them
    /// before creating new ones.
    /// </summary>
    public List<PianoKeyView> pianoKeyViewPool = new List<PianoKeyView>();
    public override void onSceneLoaded(Dictionary<string, object> data)
    {

    }
    [SerializeField]
    Text txtHighScore;
    Image[] imgStars = new Image[3];
    [SerializeField]
    Text txtCoins;
    RuntimeDonku objDonku;
    [SerializeField]
    Image imgHpBar;
    [SerializeField]
    Button btnStart;
    [SerializeField]
    Button btnGG;
	[SerializeField]
	ParticleSystem lightEff;
    UIMusicFinish objFinish;

    Text txtScore;
    Text txtHighestScore;
    int bgmMelodyIdx;
    Color randColor;
    [SerializeField]
    Text txtTotal;
    float totalScoreeee;
    [SerializeField]
    UICustomButtonBase btnBack;
    [SerializeField]
    UICustomButtonBase btnBack2;
    [SerializeField]
    UICustomButtonBase btnRestart;
    void Awake()
    {
        base.Awake();
        // The game runs from FixedUpdate, so a 1 ms step runs it about a thousand times per second
        // of game time. OnDestroy restores 0.02.
        Time.fixedDeltaTime = 0.001f;
        worldsize = new Vector2(GetComponent<RectTransform>().sizeDelta.x, 1136);
        // Example: a width of 680 gives columns of (680 - 40) / 4 = 160 and rows of 1136 / 4 =
        // 284. oneNoteH is set to the row height.
        gRectSize = new Vector2((worldsize.x - xoffset) / 4, worldsize.y / 4);
		oneNoteH = gRectSize.y;
        // Copied once here, before Start calls setSelectedSong, which updates the manager's value
        // but not this copy.
        difficulty = MusicGameLogicMgr.Instance.difficulty;
        bgmController = GetComponent<PianoSimulator>();
        // Registering in Awake lets setSelectedSong in Start reach this scene.
        MusicGameLogicMgr.Instance.setGameScene(this);
        objFinish = ShortCut.GetComp<UIMusicFinish>(transform, "objFinish");
        txtScore = ShortCut.GetComp<Text>(transform, "Topbar/Score/Text");
        txtHighestScore = ShortCut.GetComp<Text>(transform, "Topbar/HighScore/Text");
        imgStars[0] = ShortCut.GetComp<Image>(transform, "Topbar/Score/Stars/Image");
        imgStars[1] = ShortCut.GetComp<Image>(transform, "Topbar/Score/Stars/Image (1)");
        imgStars[2] = ShortCut.GetComp<Image>(transform, "Topbar/Score/Stars/Image (2)");
        txtTotal.gameObject.SetActive(false);
    }

    void Start()
    {
        Input.multiTouchEnabled = true;
        TouchInputReceiver.Register(this);
        // The clone re-parses the song's JSON, so the beat queues that updateTargetKey empties are
        // not shared with the selected song.
        MusicGameLogicMgr.Instance.setSelectedSong((Song)MiniGameDataMgr.Instance.GetSelectedSong().Clone());
        btnStart.onClick.AddListener(() =>
        {
            onCLick(btnStart);
        });
        btnGG.onClick.AddListener(() =>
        {
            McAppController.instance.SEManager.PlaySE("button_click");
            SceneManager.Instance.backScene();
        });
        btnBack.SetOnClickCallback(() =>
        {
            OnClickBack();
        });
        btnBack2.SetOnClickCallback(() =>
        {
            OnClickBack();
        });
        btnRestart.SetOnClickCallback(() =>
        {
            RestartGame();
        });
        btnRestart.gameObject.SetActive(false);
        btnBack2.gameObject.SetActive(false);
        objFinish.gameObject.SetActive(false);
        btnGG.interactable = false;
        RandomColor();
        InitScore();
        InitLang();
    }

    private void RestartGame(){
        // The melody index goes back first: setSong reads the beat time of the melody it names.
        currentidx = 0;
        // A fresh clone refills the emptied beat queues, and setSelectedSong also resets score and
        // HP through the manager.
        MusicGameLogicMgr.Instance.setSelectedSong((Song)MiniGameDataMgr.Instance.GetSelectedSong().Clone());
        btnBack2.gameObject.SetActive(false);
        btnRestart.gameObject.SetActive(false);
        btnBack.gameObject.SetActive(true);
        objFinish.gameObject.SetActive(false);
        Input.multiTouchEnabled = true;
        InitScore();
        // GameStart fires one second later, while the reset below and ShowFirstKey run now, so the
        // first notes are in place before scrolling starts.
        DOVirtual.DelayedCall(1, MusicGameLogicMgr.Instance.GameStart);
        container.anchoredPosition = new Vector2(container.anchoredPosition.x, 0);
        // Live notes are destroyed, while views already in the pool stay there for reuse.
        for (int i = 0; i < currentList.Count; i++){
            Destroy(currentList[i].gameObject);
        }
        currentList.Clear();
        // A waitTime of 0 lets the next updateTargetKey place a beat at once, and a height of 0
        // restarts placement at the container origin.
        waitTime = 0f;
        currentBeatIdx = 0f;
        lastCol = 0;
        height = 0;
        ShowFirstKey();
    }

    /// <summary>
    /// With no game running it leaves the scene. During play it ends the game instead, which shows
    /// the finish screen and records the score.
    /// </summary>
    private void OnClickBack()
    {
        if (!MusicGameLogicMgr.Instance.isProcessing())
        {
            SceneManager.Instance.backScene();
            return;
        }
        MusicGameLogicMgr.Instance.GameOver();
    }

    void RandomColor()
    {
        // Integer Random.Range excludes its upper bound, so the result is 1 to 4 and every value
        // has its own case. The chosen color tints each note placed this session.
        switch (UnityEngine.Random.Range(1, 5))
        {
            case 1:
                randColor = new Color(1f, 0.30980393f, 0.69411767f, 1f);
                break;
            case 2:
                randColor = new Color(0.46666667f, 1f, 0.21176471f, 1f);
                break;
            case 3:
                randColor = new Color(0.21176471f, 0.96862745f, 1f, 1f);
                break;
            case 4:
                randColor = new Color(0.9607843f, 0.9137255f, 0.28627452f, 1f);
                break;
            default:
                randColor = new Color(1f, 0.30980393f, 0.69411767f, 1f);
                break;
        }
    }

    void InitLang()
    {
        Text txt = ShortCut.GetComp<Text>(btnStart.transform, "Text");
        txt.text = LanguageMgr.getText("common/music/start");
    }

    void InitDonkuCam()
    {
    }
    /// <summary>
    /// Looks up the high score by _selectedSong.Id, so setSong must have run. A song with no saved
    /// record shows 0.
    /// </summary>
    void InitScore()
    {
        txtScore.text = MusicGameLogicMgr.Instance.Score.ToString();
        SetStar(0);
        MusicGameData d = PlayerDataManager.Instance.PlayerData.GetMusicGameData(_selectedSong.Id);
        if (d != null)
        {
            SetHighScore(d.BestScore);
        }
        else
        {
            SetHighScore(0);
        }
    }
    /// <summary>
    ///0到3
    /// </summary>
    void SetStar(int count)
    {
        // Stars with an index below count turn white and the rest black, so a count above 3 lights
        // all three and 0 or less lights none.
        for (int i = 0; i < imgStars.Length; i++)
        {
            if (i < count)
            {
                imgStars[i].color = Color.white;
            }
            else
            {
                imgStars[i].color = Color.black;
            }
        }
    }
    public void SetHighScore(int highestScore)
    {
        txtHighScore.text = highestScore.ToString();
    }
    /// <summary>
    /// Called from the manager's Score setter. The stars use the manager's score and
    /// SelectedSongIdx + 1, not sc.
    /// </summary>
    public void SetScore(int sc)
    {
        txtScore.text = sc.ToString();
        SetStar(MusicGameLogicMgr.CalculateStar(MiniGameDataMgr.Instance.SelectedSongIdx + 1, MusicGameLogicMgr.Instance.Score));
    }
    void CreateDonku()
    {
    }

    /// <summary>
    /// GameStart fires after one second, but ShowFirstKey places the first notes at once. The
    /// button shrinks vertically over 0.2 s and is then hidden.
    /// </summary>
    void onCLick(Button btn)
    {
        if (btn == btnStart)
        {
            McAppController.instance.SEManager.PlaySE("button_click");
            DOVirtual.DelayedCall(1f, MusicGameLogicMgr.Instance.GameStart);
            btnStart.transform.DOScaleY(0, 0.2f).OnComplete(()=>{
                btnStart.gameObject.SetActive(false);
            });
            ShowFirstKey();
            
        }
    }

    /// <summary>
    /// dur uses Peek before updateTargetKey dequeues that same beat, with the same formula as the
    /// beat's runtime, so waitTime ends at 0 and the second beat is placed on the first update.
    /// Example: Duration 1, BeatTime 0.3, difficulty 1 and dt 0.02 give 0.28 for both. The
    /// container then starts one row down. Peek throws if the current melody has no beats.
    /// </summary>
    void ShowFirstKey()
    {
        float deltatime = Time.deltaTime;
        float dur = selectedSongMelody[currentidx].Beats.Peek().Duration * BeatTime / difficulty - deltatime;
        updateTargetKey(deltatime);
        waitTime -= dur;
        container.anchoredPosition3D = new Vector3(container.anchoredPosition3D.x, -(oneNoteH), container.anchoredPosition3D.z);
    }
    /// <summary>
    /// Copies the list, but the Melody objects stay shared with the song. BeatTime is refreshed
    /// before CalculateTouchScale, which reads it.
    /// </summary>
    public void setSong(Song song)
    {

        _selectedSong = song;
        selectedSongMelody = new List<Melody>(song.MainMelody);
        RefreshBeatTime();
        CalculateTouchScale();
        bgmController.setSong(song);

    }
    /// <summary>
    /// Runs only while currentidx is a valid melody index; past the last melody the previous values
    /// stay. Bpm needs an entry for each melody index. Example: Bpm 120 gives BeatTime 36 / 120 =
    /// 0.3.
    /// </summary>
    private void RefreshBeatTime()
    {
        
        if (currentidx < selectedSongMelody.Count)
        {
            _baseBeat = selectedSongMelody[currentidx].Basebeat;
            BeatTime = 36 / (float)_selectedSong.Bpm[currentidx];
            Debug.Log("Bpm" + _selectedSong.Bpm[currentidx]);
        }
    }




    void FixedUpdate()
    {
        if (MusicGameLogicMgr.Instance.isProcessing())
        {
            // Time.deltaTime read inside FixedUpdate returns the fixed step, so dt is 0.001 here.
            float deltaTime = Time.deltaTime;
            update(deltaTime);
        }
    }
    public void update(float dt)
    {
        // New notes are placed before the scroll, and CheckFinish runs last, so a list that
        // checkInScreen empties ends the game in the same step.
        updateTargetKey( dt);
        // Moves one row per CalculateBeatTime(1, ...) seconds. The manager's difficulty divides
        // that time and this scene's copy multiplies again. Example: row 284, BeatTime 0.3, base
        // beat 0.5, both difficulties 1 and dt 0.001 move about 0.95 units.
        container.anchoredPosition3D -= new Vector3(0, oneNoteH / MusicGameLogicMgr.Instance.CalculateBeatTime(1, BeatTime, _baseBeat)*dt*difficulty, 0);
        checkInScreen();
        bgmController.update((dt));
        CheckFinish();
    }

    public void reset()
    {
    }
    public void HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
    {
        // Only touch ids 0 and 1 pass, matching the two entries of isPressed. The state is masked
        // to its normal bits before hit-testing.
        if (touchId > 1)
        {
            return;
        }
        Vector3 worldPoint = Camera.main.ScreenToWorldPoint(screenPoint);
        checkTouching(worldPoint,touchId,state & TouchState.NormalStateMask);
    }
    void CheckFinish(){
        // GameOver clears the running flag, so FixedUpdate stops calling this after the first time
        // it fires.
        if (currentList.Count == 0 || MusicGameLogicMgr.Instance.HP <= 0)
        {
            Input.multiTouchEnabled = false;
            MusicGameLogicMgr.Instance.GameOver();
        }
    }

    public void ShowFinish()
    {
        // Runs before DonkuDataUpdate records the run, so this is the earlier best. Beating it, or
        // having no record, plays applause.
        var data = PlayerDataManager.Instance.PlayerData.GetMusicGameData(MiniGameDataMgr.Instance.SelectedSongIdx + 1);
        if (data == null || data.BestScore < MusicGameLogicMgr.Instance.Score)
        {
            McAppController.instance.SEManager.PlaySE("applause");
        }
        else
        {
            McAppController.instance.SEManager.PlaySE("oh");
        }
        objFinish.SetSongName(_selectedSong.Name);
        objFinish.SetStar(MusicGameLogicMgr.CalculateStar(MiniGameDataMgr.Instance.SelectedSongIdx + 1, MusicGameLogicMgr.Instance.Score));
        txtCoins.text = string.Format("+{0}", MusicGameLogicMgr.Instance.GetMoney());
        objFinish.gameObject.SetActive(true);
        btnBack.gameObject.SetActive(false);
        // The restart button and the second back button appear 0.5 s after the finish screen.
        StartCoroutine(ActiveGGButton());
    }

    IEnumerator ActiveGGButton(){
        yield return new WaitForSeconds(0.5f);
        btnBack2.gameObject.SetActive(true);
        btnRestart.gameObject.SetActive(true);
    }

    void touch()
    {
        int cou = Input.touchCount;
        for (int i = 0; i < cou; i++)
        {


            Touch t = Input.GetTouch(i);
            Camera.main.ScreenToWorldPoint(t.position);
        }

    }
    /// <summary>
    /// Counts down waitTime. Once it goes negative, one beat is dequeued and one note is placed per
    /// AudioNote entry, and waitTime becomes that beat's scaled duration. When a melody's queue
    /// empties, currentidx advances and timing is refreshed; past the last melody nothing more is
    /// placed.
    /// </summary>
    void updateTargetKey(float dt)
    {
        waitTime -= dt;
        if (waitTime < 0)
        {
            if (currentidx < selectedSongMelody.Count)
            {              
                // refresh baseBeat
                _baseBeat = selectedSongMelody [currentidx].Basebeat;
                if (selectedSongMelody[currentidx].Beats.Count > 0)
                {
                    var b = selectedSongMelody[currentidx].Beats.Dequeue();
                    // Note height in rows. Duration 1 with a base beat of 0.5 gives 1 row.
                    // Duration 2 gives 2 rows and, with scale above 1, a long-press note.
                    float scale = b.Duration*0.5f/_baseBeat;
                    if (b != null)
                    {
                        for (int i = 0; i < b.AudioNote.Count; i++)
                        {
                            // A random column from 0 to 3. If it matches the previous column it
                            // shifts right, wrapping 3 to 0, so consecutive notes never share a
                            // column.
                            int col = UnityEngine.Random.Range(0, 4);
                            if (col == lastCol)
                            {
                                col++;
                                if (col >= 4)
                                {
                                    col = 0;
                                }
                            }

                            // x centers the note in its column, and y is the running height, so
                            // beats stack upward in order. Example: width 680 and column 2 give
                            // -320 + 80 + 320 = 80.
                            Vector2 noteposition = new Vector2(-(worldsize.x - xoffset) / 2 + gRectSize.x / 2 + col * gRectSize.x, height);
                            PianoKeyView v;
                            // A reused view is added to currentList here, while addNote adds a new
                            // view itself. setNoteData below resizes both kinds.
                            if (pianoKeyViewPool.Count > 0)
                            {
                                v = pianoKeyViewPool[0];
                                v.gameObject.SetActive(true);
                                pianoKeyViewPool.RemoveAt(0);
                                currentList.Add(v);
                            }
                            else
                            {
                                v = addNote(b, new Vector2(gRectSize.x, gRectSize.y * scale), noteposition, Color.white);
                            }
                            float runtime = b.Duration*BeatTime/difficulty - dt;


                            v.reset();
                            v.AudioResource = _se;
							v.setNoteData(randColor, new Vector2(gRectSize.x, gRectSize.y* scale), runtime, b.BeatMode, OnPressedNote);
                            v.rectTransform.anchoredPosition = noteposition;
                            v.TriggerState = scale > 1f ? NoteDef.PitchTiggerType.kTriggerLongPress : NoteDef.PitchTiggerType.kTriggerTab;
                            v.State = NoteDef.NoteState.ready;
                            // Example: a y of 568 with a row height of 284 gives row 2.
                            v.Row = Mathf.Abs((int)v.rectTransform.anchoredPosition.y / (int)(worldsize.y / 4));
                            v.AudioNoteSource = b.AudioNote[i];
                            v.Column = col;
                            // Duration expressed against the base beat: Duration 2 with a base
                            // beat of 0.25 gives 4.
                            v.Score = b.Duration * (0.5f / _baseBeat);
                            // The running sum of durations from NextBeatIdx, which restarts at 0
                            // with each new melody.
                            v.BeatIdx = currentBeatIdx;
                            v.melodyIdx = currentidx;
                            waitTime = runtime;
                            lastCol = col;
                            NextBeatIdx(b.Duration);
                        }

                        // All notes of one beat share a height, which rises once after the loop.
                        height += (int)(gRectSize.y * scale);
                    }
                    if (selectedSongMelody[currentidx].Beats.Count == 0)
                    {
                        currentidx += 1;
                        currentBeatIdx = 0;
                        RefreshBeatTime();
                    }

                }
            }
        
        }
    }
    /// <summary>
    /// Called once per placed note, inside the AudioNote loop.
    /// </summary>
    private void NextBeatIdx(float beatDuration){
        currentBeatIdx += beatDuration;
    }
    float waitTime = 0f;
    float chargeTime = 0;
    int height = 0;
    int lastCol = 0;
    int currentidx = 0;
    float currentBeatIdx = 0;
    private PianoKeyView createnote()
    {
        PianoKeyView v = (PianoKeyView)Instantiate(Resources.Load("Prefab/note", typeof(PianoKeyView)));
        return v;
    }

    float xoffset = 40;
    float xspace = 13;
    /// <summary>
    /// Row height set in Awake. Being static, it is shared by all instances.
    /// </summary>
    public static float oneNoteH = 0;

    public PianoKeyView addNote(Beat p, Vector3 size, Vector3 pos, Color c)
    {


        var r = createnote();

        // Passing false keeps the prefab's local layout values under the container.
        r.transform.SetParent(container.transform, false);

        r.GetComponent<RectTransform>().anchoredPosition = pos;
        r.setSize(size);
        currentList.Add(r);
        return r;
    }
    /// <summary>
    /// One flag per handled touch id. It is set when a StartTouch lands on any note.
    /// </summary>
    bool[] isPressed = new bool[2];
    /// <summary>
    /// The hit box covers 96% of the note's width, centered, and runs from 10% of its height below
    /// the pivot to touchAreaScale times its height above. A StartTouch that hits no note costs HP.
    /// </summary>
    public void checkTouching(Vector3 pt, int touchId, TouchState phase = TouchState.StartTouch)
    {
        if (phase == TouchState.NotTouching || !MusicGameLogicMgr.Instance.isProcessing())
            return;
        if (phase == TouchState.StartTouch)
        {
            isPressed[touchId] = false;
        }
        foreach (PianoKeyView r in currentList)
        {
            Vector3 position = r.transform.position;
            Vector2 size = r.rectTransform.rect.size;
            if (pt.x < position.x + size.x * 0.48f && pt.x > position.x - size.x * 0.48f && pt.y > position.y - size.y * 0.1f && pt.y < position.y + size.y * touchAreaScale)
            {
                // A finished note gets no touch but still sets isPressed, so tapping it costs
                // nothing.
                if (r.State != NoteDef.NoteState.finish)
                    r.OnTouching(phase,pt);

                if (phase == TouchState.StartTouch)
                    isPressed[touchId] = true;
            }
        }
        if (phase == TouchState.StartTouch && isPressed[touchId] == false){
            MusicGameLogicMgr.Instance.MissNote();
        }
    }

    int tempIdx = -1;
    /// <summary>
    /// A note is removed once its scrolled y falls more than world height plus its own height below
    /// 0. A note still ready, never touched, costs HP. Removal uses a second list because
    /// currentList cannot change during foreach.
    /// </summary>
    public void checkInScreen(){
        List<PianoKeyView> removeList = new List<PianoKeyView>();
        foreach (PianoKeyView r in currentList)
        {
            float scrollY = container.anchoredPosition.y + r.rectTransform.anchoredPosition.y;
            if (scrollY <-(worldsize.y+r.rectTransform.rect.size.y))
            {
                removeList.Add(r);
                if (r.State == NoteDef.NoteState.ready)
                {
                    MusicGameLogicMgr.Instance.MissNote();
                }

            }
        }
        foreach (PianoKeyView r in removeList)
        {
            r.gameObject.SetActive(false);
            pianoKeyViewPool.Add(r);
            currentList.Remove(r);
        }
        removeList.Clear();
    }
    /// <summary>
    /// When a pressed note comes from a later melody than the track is on, the track advances one
    /// melody per call. playBeatTime converts back into beats: BeatTime 0.3, base beat 0.5,
    /// difficulty 1 and noteDuration 0.6 give 2.
    /// </summary>
    void OnPressedNote(float noteDuration,float beatIdx,int currentMelodyIdx){
        if (currentMelodyIdx > bgmMelodyIdx)
        {
            bgmController.NextMelody();
            bgmMelodyIdx += 1;
        }
		float playBeatTime = noteDuration / (BeatTime * (0.5f / _baseBeat) / difficulty);
		bgmController.PlayBeat(beatIdx, playBeatTime);

    }
    public void SetHp(float currentHp){
        // Image.fillAmount clamps to 0..1, so negative HP shows an empty bar.
        imgHpBar.fillAmount = currentHp;
    }

    void OnDestroy()
    {
        // Restores Unity's default fixed step, since Awake set it to 1 ms.
        Time.fixedDeltaTime = 0.02f;
        TouchInputReceiver.Unregister(this);
        McAppController.instance.BGMManager.ResumeBGM();
    }

    float touchAreaScale; //設定多大範圍認爲是有點到note
    void CalculateTouchScale(){
        float p = MusicGameLogicMgr.Instance.CalculateBeatTime(1, BeatTime, _baseBeat);
        // Lerp clamps t to 0..1. One-beat times of 1 s or more give 1, and shorter ones widen the
        // area toward 1.8; p = 0.3 gives 1 + 0.8 * 0.7 = 1.56.
        touchAreaScale = Mathf.Lerp(1f, 1.8f, 1f - p);
        Debug.Log("CalculateTouchScale " + touchAreaScale);
    }
}
