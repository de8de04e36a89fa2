/*
 * Simulates the boss tapping its phone at intervals drawn from inspector arrays, pushing its score
 * towards the level target. TapLogic runs once in Start, then every physics step once the game has
 * started and a 0.3 second delay has passed. Each tap is timestamped, and TapCalculation turns the
 * count from the last second into an index into GameController's ScoreData, whose multiplier
 * scales the points added. When the score reaches LevelCompleteScore, it is capped and
 * GameController.Instance.Lose is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossFightController : MonoBehaviour
{
    [SerializeField] private SmartPhone _bossSmartPhone;
    [SerializeField] private AnimationController _anim;
    [SerializeField] private float[] _timeArray;
    [SerializeField] private int[] _arraySwitchTimer;

    private int _tapCount = 0;
    private float tapTimer = 0f;
    private float _startTimer = 0.3f;
    private int _tapCountToSwitch = 0;

    private float bossTap_timer;
    private int _currentScoreData;
    private float _currentScore = 0;

    private EffectsPool _pool;
    private Animator _animator;
    // Start is called before the first frame update
    void Start()
    {
        _pool = _bossSmartPhone.GetComponentInChildren<EffectsPool>();
        _animator = _bossSmartPhone.GetComponentInChildren<Animator>();

        // Because tapTimer starts at 0, this first call taps at once. With bossTap_timer still 0,
        // the next call taps again and picks the first interval and threshold.
        TapLogic();
    }

    void FixedUpdate()
    {
        if (!GameController.Instance.GameStart)
            return;

        if(_startTimer > 0)
        {
            _startTimer -= Time.fixedDeltaTime;
            return;
        }

        TapLogic();
    }

    private void AnimationLogic()
    {

    }

    private List<float> taps = new List<float>();
    private void TapLogic()
    {
        // Counts down in physics steps. For example, an interval of 0.2 with a fixedDeltaTime of
        // 0.02 taps about every tenth step.
        tapTimer -= Time.fixedDeltaTime;

        if(tapTimer <= 0)
        {
            taps.Add(Time.timeSinceLevelLoad);
            TapCalculation();
            _pool.SpawnElement(0);
            _animator.Play("Pressed");
            // For example, a ScorePerTap of 10 with a multiplier of 2 adds 20.
            _currentScore += GameController.Instance.ScorePerTap * GameController.Instance.ScoreData[_currentScoreData].ScoreMultiplyer;
            _bossSmartPhone.TapEffect();
            _bossSmartPhone.UpdateMultiply(GameController.Instance.ScoreData[_currentScoreData].ScoreMultiplyer, GameController.Instance.ScorePerTap);
            _bossSmartPhone.SetProgressFillAmount(_currentScore, GameController.Instance.LevelCompleteScore);

            // After more than _tapCountToSwitch taps, a new threshold and interval are picked from
            // the inspector arrays, and the taps are counted again from that switch.
            if (_tapCount > _tapCountToSwitch)
            {
                // With a threshold of 3, four taps raise the count from 0 to 4, and the fifth tap
                // triggers the next switch.
                _tapCount = 0;
                _tapCountToSwitch = GetRandomFromArray(_arraySwitchTimer);
                bossTap_timer = GetRandomFromArray(_timeArray);
                tapTimer = bossTap_timer;
            }
            else
            {
                _tapCount++;
                tapTimer = bossTap_timer;
            }

            if(_currentScore >= GameController.Instance.LevelCompleteScore)
            {
                _currentScore = GameController.Instance.LevelCompleteScore;
                _bossSmartPhone.SetProgressFillAmount(_currentScore, GameController.Instance.LevelCompleteScore);
                GameController.Instance.Lose();
            }
        }
    }

    private int GetRandomFromArray(int[] array)
    {
        // With int arguments, Random.Range excludes the upper bound, so any element can be chosen.
        // The arrays must not be empty, because Random.Range(0, 0) returns 0 and the indexing then
        // throws.
        int randomValue = Random.Range(0, array.Length);
        return array[randomValue];
    }
    private float GetRandomFromArray(float[] array)
    {
        int randomValue = Random.Range(0, array.Length);
        return array[randomValue];
    }


    private float CalculateTapsPerSecond()
    {
        for(int i = 0; i < taps.Count; i++)
        {
            // Drops timestamps at least one second old. The index steps back after RemoveAt so
            // that the element shifted into that slot is still checked.
            if(taps[i] <= Time.timeSinceLevelLoad - 1)
            {
                taps.RemoveAt(i);
                i--;
            }
        }
        return taps.Count;
    }

    private void TapCalculation()
    {
        float amount = CalculateTapsPerSecond();

        // Picks the first entry whose MaxTapPerSecond exceeds the count, which includes the tap
        // just added. If none does, the previous index stays.
        for (int i = 0; i < GameController.Instance.ScoreData.Length; i++)
        {
            if (amount < GameController.Instance.ScoreData[i].MaxTapPerSecond)
            {
                _currentScoreData = i;
                break;
            }
        }
    }
}
