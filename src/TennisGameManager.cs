/*
 * Runs the tennis game: scoring, ball resets and results. HitBall passes a bat hit to TennisBall;
 * on success it scores PVE returns, shakes the camera, reshapes the ball by speed and releases the
 * height body. FullBounce's onBounceOnce calls OnBounced, which scores landings outside the area,
 * ends the game at the limit and resets for the next serve. Setting GameStarted true clears scores
 * and the ball; setting it false saves results. ballXZ carries the court position and ballY the
 * height.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

[System.Serializable]
public class GameStartedEvent : UnityEvent<bool> { };

public class TennisGameManager : MonoBehaviour
{
    public enum GameMode { PVE, PVP }

    public const float BALL_BASE_SCALE = 0.2f;
    public const int PVP_MAX_SCORE = 5;
    #region Member varibals
    public int bestScore;

    private TennisPlayerControl topPlayer;
    private TennisPlayerControl botPlayer;
    [SerializeField]
    private TennisUI ui;
    [SerializeField]
    private Rect area;
    [SerializeField]
    private TennisBall ball;
    private Coroutine ballHittedCoroutine = null;
    [SerializeField]
    private Rigidbody2D ballY;
    [SerializeField]
    private Rigidbody2D ballXZ;
    /// <summary>
    /// Indexed by player id 1 or 2 for serve spots, so this array needs at least three entries.
    /// </summary>
    [SerializeField]
    private Vector2[] ballInitPositions;
    private Vector3 ballYInitPosition = Vector3.zero;
    [SerializeField]
    private float bounceSpeed;
    [SerializeField]
    private float maxBounceSpeed;
    [SerializeField]
    private float hitTheshold;
    [SerializeField]
    private float bounceAngleClamp;
    private FullBounce fullBounce;
    public GameStartedEvent onGameNotStarted;
    private bool gameStarted = false;
    private int lastHittedPlayerId = 0;
    private int lastTouchBallPlayerId = 0;
    private int player1Score = 0;
    private int player2Score = 0;
    private GameMode gameMode;
    [SerializeField]
    private RaycastColliderCamera raycastCamera;
    #endregion

    #region Member property
    public Rect Area
    {
        get
        {
            return area;
        }
    }

    public float BounceSpeed
    {
        get
        {
            return bounceSpeed;
        }
    }

    public float MaxBounceSpeed
    {
        get
        {
            return maxBounceSpeed;
        }
    }

    public float BounceAngleClamp
    {
        get
        {
            return bounceAngleClamp;
        }
    }

    public float HitTheshold
    {
        get
        {
            return hitTheshold;
        }
    }

    public Rigidbody2D Ball
    {
        get
        {
            return ballXZ;
        }
    }

    public Rigidbody2D ShadowBall
    {
        get
        {
            return ballY;
        }
    }

    public bool GameStarted
    {
        get
        {
            return gameStarted;
        }

        set
        {
            // Repeated assignments are ignored, so results are saved once per game end.
            if (gameStarted == value)
                return;

            gameStarted = value;
            if (value)
            {
                player1Score = 0;
                player2Score = 0;

                ResetBouncy();
                RandomBallStartPosition();
                ResetBallParticle();
                ResetBallScale();
                ResetUIScore();
            }
            else
            {
                DonkuDataUpdate();
            }
            // Either way, the height body stays kinematic until the next hit. Listeners receive
            // true when the game is not running.
            ballY.isKinematic = true;
            onGameNotStarted.Invoke(!gameStarted);
        }
    }

    public RaycastColliderCamera RaycastCamera
    {
        get
        {
            return raycastCamera;
        }
    }

    public FullBounce Bounce
    {
        get
        {
            return fullBounce;
        }
    }

    public GameMode CurrentGameMode
    {
        get
        {
            return gameMode;
        }

        set
        {
            gameMode = value;
            // In PVE the top player is the bot. This needs Awake to have found both players.
            if (gameMode == GameMode.PVE)
            {
                topPlayer.isBot = true;
                botPlayer.isBot = false;
            }
            else
            {
                topPlayer.isBot = false;
                botPlayer.isBot = false;
            }
        }
    }

    public string Winner
    {
        get
        {
            if (CurrentGameMode == GameMode.PVP)
            {
                // In PVP the bottom player wins once they reach 5, otherwise the top player wins.
                // PVE returns no winner string.
                if (player2Score >= PVP_MAX_SCORE)
                    return botPlayer.GetSpineSkin();
                else
                    return topPlayer.GetSpineSkin();
            }
            return string.Empty;
        }
    }
    #endregion

    #region Member methods
    public bool HitBall(int player, Collider2D collider, Vector2 position, float speed)
    {
        if (gameStarted == false)
            return false;

        if (ball.HitBall(player, collider, position, speed))
        {
            // In PVE, player 2 scores a point only when the previous touch was not theirs. A
            // second touch in a row adds nothing.
            if (CurrentGameMode == GameMode.PVE && player == 2 && lastTouchBallPlayerId != player)
            {
                AddScoreTo(2);
            }
            McAppController.instance.SEManager.PlaySE("tennis_ball", false);

            lastTouchBallPlayerId = player;

            CamShake();
            ball.SetEmissionBySpeed(speed);
            ChangeBallScale(speed);
            // Resetting the height body and then making it dynamic starts a fresh bounce arc after
            // every hit.
            ResetBouncy();
            ballY.isKinematic = false;

            return true;
        }

        return false;
    }

    private void ChangeBallScale(float speed)
    {
        // Squash grows with the square of speed and caps at 1. Speed 5 gives 25 × 0.2 / 15 ≈ 0.33,
        // a scale of about (0.183, 0.25, 0.2). From about 8.66 upward the scale stays at (0.15,
        // 0.35, 0.2).
        float rate = Mathf.Pow(speed, 2f) * BALL_BASE_SCALE / 15f;

        if (rate > 1f)
        {
            rate = 1f;
        }

        ball.SetBallScale(new Vector3(BALL_BASE_SCALE - (0.05f * rate), BALL_BASE_SCALE + (0.15f * rate), BALL_BASE_SCALE));
    }

    private void CamShake()
    {
        // Each tween lasts 0.1 s, and on completion it snaps the camera back to (0, 0, -10) with
        // zero rotation.
        Camera.main.transform.DOShakePosition(0.1f, TennisGameManager.BALL_BASE_SCALE, 10, 90f, false, true).OnComplete(() =>
        {
            Camera.main.transform.position = new Vector3(0f, 0f, -10f);
        });
        Camera.main.transform.DOShakeRotation(0.1f, new Vector3(0f, 0f, 2f), 10, 90f, true).OnComplete(() =>
        {
            Camera.main.transform.localEulerAngles = Vector3.zero;
        });
    }
    #endregion

    #region Inherit Unity functions
    private void Awake()
    {
        // The subscription is removed in OnDestroy. The bottom player's skin follows the current
        // pet, and the best score comes from saved player data.
        fullBounce = ballY.GetComponent<FullBounce>();
        fullBounce.onBounceOnce += OnBounced;
        ballYInitPosition = ballY.position;
        topPlayer = ShortCut.GetComp<TennisPlayerControl>(transform, "Player 1");
        botPlayer = ShortCut.GetComp<TennisPlayerControl>(transform, "Player 2");

        McPet pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        this.botPlayer.skin = StaticDataManager.Instance.getPetModelTexture(pet.PID).PrefabName;

        this.bestScore = PlayerDataManager.Instance.PlayerData.TennisBestScore;
    }

    private void OnDestroy()
    {
        if (fullBounce)
        {
            fullBounce.onBounceOnce -= OnBounced;
        }
        //사운드가 끝나지 않은 경우 중단한다.
        McAppController.instance.SEManager.StopSE("applause");
    }
    #endregion

    #region Events
    private void OnBounced()
    {
        if (gameStarted == false)
            return;

        // A landing inside the area keeps the rally going. Outside it, a landing in the top half
        // (y > 0) gives player 2 a point in PVP; a landing in the bottom half gives player 1 a
        // point. lastHittedPlayerId then selects the next serve spot.
        if (area.Contains(ballXZ.position, true))
        {
            return;
        }

        if (ballXZ.position.y > 0)
        {
            if (CurrentGameMode == GameMode.PVP)
            {
                AddScoreTo(2);
            }
            lastHittedPlayerId = 2;
        }
        else
        {
            AddScoreTo(1);
            lastHittedPlayerId = 1;
        }

        // In PVE, one point for player 1 ends the game; in PVP the game ends when either side
        // reaches 5. Ending runs the GameStarted save path and skips the reset below.
        if (IsGameOver())
        {
            GameStarted = false;
        }

        if (GameStarted)
        {
            ResetBouncy();
            ResetBallPosition();
            ResetBallScale();
            ResetBallParticle();
        }

        ballY.isKinematic = true;
    }

    private bool IsGameOver()
    {
        if (CurrentGameMode == GameMode.PVE)
            return player1Score >= 1;
        else
            return player2Score >= PVP_MAX_SCORE || player1Score >= PVP_MAX_SCORE;
    }

    private void AddScoreTo(int player)
    {
        if (player == 1)
        {
            player1Score++;
            ui.SetTopPlayerScore(player1Score);
        }
        else
        {
            player2Score++;
            ui.SetBotPlayerScore(player2Score);
        }
    }
    #endregion

    #region Private methods

    private void ResetBallPosition()
    {
        // lastHittedPlayerId is 1 or 2 here, because OnBounced sets it just before calling this.
        ballXZ.transform.position = ballInitPositions[lastHittedPlayerId];
        ballXZ.position = ballInitPositions[lastHittedPlayerId];
        ballXZ.velocity = Vector2.zero;
    }

    private void ResetBouncy()
    {
        ballY.position = ballYInitPosition;
        ballY.velocity = Vector2.zero;
    }

    private void ResetBallScale()
    {
        ball.SetBallScale(new Vector3(BALL_BASE_SCALE, BALL_BASE_SCALE, BALL_BASE_SCALE));
    }

    private void ResetBallParticle()
    {
        ball.SetEmissionBySpeed(0f);
    }

    private void RandomBallStartPosition()
    {
        // Integer Random.Range excludes its maximum, so the serve spot is 1 or 2.
        int ranNum = Random.Range(1, 3);
        ballXZ.transform.position = ballInitPositions[ranNum];
        ballXZ.position = ballInitPositions[ranNum];
        ballXZ.velocity = Vector2.zero;
    }

    private void ResetUIScore()
    {
        // PVE shows player 2's count beside the stored best score; PVP shows both scores.
        ui.SetBotPlayerScore(player2Score);
        if (CurrentGameMode == GameMode.PVE)
        {
            ui.SetPveBestScore(bestScore);
        }
        else
        {
            ui.SetTopPlayerScore(player1Score);
        }
    }

    private void DonkuDataUpdate()
    {
        if (CurrentGameMode == GameMode.PVE)
        {
			// Only PVE saves results. A new best updates both the field and the saved data and
			// plays applause; otherwise another sound plays. Coins are then added, and the
			// facility named by item 10 is used on the current pet if its id is at least 1. The
			// achievement update runs in either mode.
			if (player2Score > bestScore)
			{
				bestScore	= player2Score;
				PlayerDataManager.Instance.PlayerData.TennisBestScore = player2Score;
				McAppController.instance.SEManager.PlaySE ("applause", false);
			}else {McAppController.instance.SEManager.PlaySE ("oh", false);}
				
            PlayerDataManager.Instance.PlayerData.Money += GetMoney();
            int numCat = StaticDataManager.Instance.GetItemData(10).ID;
            if (numCat < 1)
            {
                Debug.LogError("Can't get refId.");
            }
            else
            {
                PlayerDataManager.Instance.PlayerData.CurrentPet.UseFacility(StaticDataManager.Instance.getFacilityData(numCat));
            }

			// Uploads the best score under id 2, not the score of this game.
			APIManager.getInstance().requestMiniGameUploadScore(2,this.bestScore);
        }

        AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagoryFacility, 0, 10, 1f);
    }

    public int GetMoney()
    {
		// Coins equal the configured rate times player 2's score, so a rate of 3 and 4 points give
		// 12.
		return (int)GDSetting.datas ["DONKU_TENNIS_COINS"] * this.player2Score;
    }
    #endregion
}
