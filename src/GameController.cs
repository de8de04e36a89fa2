/*
 * Runs the tapping game. Taps while in bed raise the score towards LevelCompleteScore, and a tier
 * chosen by tap rate from _scoreData sets the multiplier, the idle drain and the animations.
 * Update drains score after a gap in tapping and ticks EnemySystem. Tapping while an enemy stands
 * at the door loses, and reaching the target wins. The class also moves the player into and out of
 * bed, pauses through timeScale, and relays menu buttons to CoreController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameController : MonoBehaviour
{
    public static GameController Instance;

    public UnityEvent OnTapEvent;
    public int LevelCompleteScore = 1000;
    public bool TapButtonAvalable = true;
    public bool MovementAvalable = true;

    [Header("Gameplay")]
    [SerializeField] private bool _gameStart = true;
    [SerializeField] private int _scorePerTap = 10;
    [SerializeField] private int _currentScore;

    [SerializeField] private ScoreArrayMultiplyer[] _scoreData;
    /// <summary>
    /// Index into _scoreData of the current tap rate tier.
    /// </summary>
    [SerializeField] private int _currentScoreData;

    [SerializeField] private GameObject _bedTrigger;
    /// <summary>
    /// Times since level load of recent taps, pruned to the last second to measure the tap rate.
    /// </summary>
    private List<float> taps = new List<float>();

    [Header("Player")]
    [SerializeField] private PlayerController _player;
    [SerializeField] private AnimationController _anim;

    [SerializeField] private bool _inBed;
    [SerializeField] private Vector3 _bedSpecificPosition;
    [SerializeField] private Vector3 _leaveBedSpecificPosition;

    [Header("Sound")]
    [SerializeField] private AudioSource _tapSource;

    [Header("Timer")]
    [SerializeField] private float _gameplayTimer = 240;
    /// <summary>
    /// Seconds between score drains once the idle gap has passed.
    /// </summary>
    [SerializeField] private float _timeDeleteScore = 0.2f;
    /// <summary>
    /// Idle gap after a tap before faces reset and draining starts.
    /// </summary>
    [SerializeField] private float _timerBetweenTaps = 1;
    /// <summary>
    /// Seconds the player cannot move after being placed in bed.
    /// </summary>
    [SerializeField] private float _movementDelay = 0.1f;

    private float tapsTimer;

    private float deleteScoreTimer;

    private bool _pause;

    #region Properties
    public bool InBed
    {
        get { return _inBed; }
        set { _inBed = value; }
    }

    public bool GameStart => _gameStart;
    public int ScorePerTap => _scorePerTap;
    public ScoreArrayMultiplyer[] ScoreData => _scoreData;
    #endregion

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Clears any pause so timeScale is 1, and starts fading the screen in.
        PauseButton(false);
        Fade.Instance.Enable(true);
        tapsTimer = _timerBetweenTaps;
        PlacePlayerOnBed();
        UIController.Instance.SmartPhone.SetProgressFillAmount(_currentScore, LevelCompleteScore);
        UIController.Instance.SmartPhone.UpdateMultiply(_scoreData[_currentScoreData].ScoreMultiplyer, _scorePerTap);
        if(EnemySystem.Instance)
        {
             EnemySystem.Instance.Init();
        }
    }

    private void Update()
    {
        // After a win or loss nothing drains or ticks, because _gameStart stays false.
        if (!_gameStart) return;

        RemoveProgress();
        if (EnemySystem.Instance)
        {
            EnemySystem.Instance.EnemySystemLogic();
        }
    }

    private void LateUpdate()
    {
        UIController.Instance.SmartPhone.SetProgressFillAmount(_currentScore, LevelCompleteScore);
        UIController.Instance.SmartPhone.UpdateMultiply(_scoreData[_currentScoreData].ScoreMultiplyer,_scorePerTap);
    }

    #region MainMenuButtons

    public void Restart()
    {
        if(CoreController.Instance)
        {
            CoreController.Instance.ContinueGame();
        }
    }

    public void Exit()
    {
        if (CoreController.Instance)
        {
            CoreController.Instance.ToMainMenu();
        }
    }

    #endregion

    public void Tap()
    {
        // A tap counts only during play, in bed and while the tap button is allowed.
        if (!_gameStart || !_inBed || !TapButtonAvalable) return;
        _tapSource.Play();

        if (EnemySystem.Instance)
        {
            // A tap while an enemy is in the room does nothing further, though the tap sound has
            // already played.
            if (EnemySystem.Instance.EnemyInRoom())
            {
                return;
            }
            else
            {
                // Tapping while an enemy watches from the door loses, and the tap ends there.
                if (EnemySystem.Instance.EnemyInDoors())
                {
                    if (EnemySystem.Instance.Enemy) EnemySystem.Instance.Enemy.PlayerLose();
                    Lose();
                    return;
                }
            }
        }

        UIController.Instance.SmartPhone.TapEffect(); 
        // The tap time feeds both the tier choice and the rate passed to TapCheat.
        taps.Add(Time.timeSinceLevelLoad);
        TapCalculation();

        // The top tier shows the fire effect.
        if (_currentScoreData >= _scoreData.Length - 1)
        {
            UIController.Instance.SmartPhone.FireEffect();
        }

        UIController.Instance.TapCheat(CalculateTapsPerSecond());

        // Each tap restarts the idle gap before draining begins.
        tapsTimer = _timerBetweenTaps;
        _anim.SetFaceEmotion(_scoreData[_currentScoreData].CurrentEmotion);
        _anim.SetHandAction(_scoreData[_currentScoreData].CurrentHandAction);
        if (EnemySystem.Instance)
        {
            if (!EnemySystem.Instance.EnemyInRoom())
            { 
                // Uses the tier chosen from the rate that includes this tap. Example: _scorePerTap
                // 10 with multiplier 3 adds 30; from 990 of 1000 this clamps to 1000 and wins.
                _currentScore += _scorePerTap * _scoreData[_currentScoreData].ScoreMultiplyer;
                if (_currentScore >= LevelCompleteScore)
                {
                    _currentScore = LevelCompleteScore;
                    UIController.Instance.SmartPhone.SetProgressFillAmount(_currentScore, LevelCompleteScore);
                    Win();
                }
            }
        }
        else
        {
            _currentScore += _scorePerTap * _scoreData[_currentScoreData].ScoreMultiplyer;
            if (_currentScore >= LevelCompleteScore)
            {
                _currentScore = LevelCompleteScore;
                UIController.Instance.SmartPhone.SetProgressFillAmount(_currentScore, LevelCompleteScore);
                Win();
            }
        }

    }

    /// <summary>
    /// Snaps the player onto the bed, enables tapping, hides the bed trigger and disables the
    /// player collider; movement is also blocked for _movementDelay seconds.
    /// </summary>
    public void PlacePlayerOnBed()
    {
        _inBed = true;
        UIController.Instance.TapButton(true);
        _player.transform.position = _bedSpecificPosition;
        _anim.LieToBed(0, 0);
        _bedTrigger.SetActive(false);
        _player.UpdateMovementDelay(_movementDelay);
        _player.Collider.enabled = false;
    }

    /// <summary>
    /// Undoes PlacePlayerOnBed and re-arms the bed trigger.
    /// </summary>
    public void RemovePlayerFromBed()
    {
        _inBed = false;
        UIController.Instance.TapButton(false);
        _player.transform.position = _leaveBedSpecificPosition;
        _bedTrigger.SetActive(true);
        _anim.LeaveBed();
        _player.Collider.enabled = true;
    }

    /// <summary>
    /// Drains score while idle. The tap gap must run out first. Then, every _timeDeleteScore
    /// seconds, the tier's ScoreRemovePerPauseTap is subtracted, clamped at zero, and the tier is
    /// recomputed. Example: a drain of 5 every 0.2 s removes about 25 points per second.
    /// </summary>
    private void RemoveProgress()
    {
        if(tapsTimer > 0)
        {
            tapsTimer -= Time.deltaTime;
            return;
        }

        // While idle in bed, face and hands return to entry zero.
        if(_inBed)
        {
            _anim.SetFaceEmotion(0);
            _anim.SetHandAction(0);
        }

        if (deleteScoreTimer > 0)
        {
            deleteScoreTimer -= Time.deltaTime;
        }
        else
        {
            deleteScoreTimer = _timeDeleteScore;
            if (_currentScore > 0)
            {
                _currentScore -= _scoreData[_currentScoreData].ScoreRemovePerPauseTap;
            }
            if(_currentScore < 0)
            {
                _currentScore = 0;
            }
            TapCalculation();
        }
    }

    private void Win()
    {
        Debug.Log("YOU WIN!");
        UIController.Instance.WinMenu(true);
        SoundController.Instance.Win();
        _gameStart = false;
    }

    public void WinButton()
    {
        if(CoreController.Instance)
        {
            CoreController.Instance.LevelComplete();
        }
        Fade.Instance.Enable(false);
    }

    public void MainMenuButton()
    {
        if(CoreController.Instance)
        {
            CoreController.Instance.ToMainMenu();
        }
    }

    #region Pause
    /// <summary>
    /// Toggle used by the pause input action.
    /// </summary>
    public void Pause()
    {
        _pause = !_pause;
        PauseButton(_pause);
    }

    public void PauseButton(bool pause)
    {
        _pause = pause;
        UIController.Instance.PauseMenu(_pause);
        if (!_pause)
        {
            Time.timeScale = 1;
        }
        else
        {
            // A tiny nonzero timeScale nearly freezes scaled time.
            Time.timeScale = 0.00000001f;
        }
    }
    #endregion

    public void Lose()
    {
        Debug.Log("YOU LOSE!");
        _gameStart = false;
        UIController.Instance.LoseMenu(true);
        if(SoundController.Instance)
        {
            SoundController.Instance.Lose();
        }
    }

    /// <summary>
    /// Drops taps older than one second and returns how many remain. Example: taps at 3.2, 3.9 and
    /// 4.1 at time 4.3 drop 3.2 and return 2.
    /// </summary>
    private float CalculateTapsPerSecond()
    {
        for (int i = 0; i < taps.Count; i++)
        {
            if (taps[i] <= Time.timeSinceLevelLoad - 1)
            {
                taps.RemoveAt(i);
                // Steps back after RemoveAt so the entry that shifted into this slot is not
                // skipped.
                i--;
            }
        }
        Debug.Log("Taps per second: " + taps.Count);
        return taps.Count;
    }

    /// <summary>
    /// Picks the first tier whose MaxTapPerSecond exceeds the rate, so tiers must rise in order; if
    /// none does, the tier is unchanged. Example: limits 3, 6 and 100 with 4 taps give tier 1.
    /// </summary>
    private void TapCalculation()
    {
        float amount = CalculateTapsPerSecond();
        for (int i = 0; i < _scoreData.Length; i++)
        {
            if (amount < _scoreData[i].MaxTapPerSecond)
            {
                _currentScoreData = i;
                return;
            }
        }
    }

    /// <summary>
    /// One tap rate tier as set in the inspector.
    /// </summary>
    [System.Serializable]
    public class ScoreArrayMultiplyer
    {
        [SerializeField] private int _maxTapPerSecond;
        [SerializeField] private int _scoreMultiplyer;
        [SerializeField] private int _scoreRemovePerPauseTap;
        [SerializeField] private int _currentEmotion;
        [SerializeField] private int _currentHandAction;

        public int ScoreMultiplyer => _scoreMultiplyer;
        public int CurrentEmotion => _currentEmotion;
        public int ScoreRemovePerPauseTap => _scoreRemovePerPauseTap;
        public int CurrentHandAction => _currentHandAction;
        public int MaxTapPerSecond => _maxTapPerSecond;
    }
}
