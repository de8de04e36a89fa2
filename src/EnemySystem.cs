/*
 * Runs one enemy visit at a time. GameController calls Init once from Start and then calls
 * EnemySystemLogic every frame. With no visit in progress, a random pause counts down.
 * EnemySystemGenerator then picks a door or room enemy from a pool with no repeats and starts an
 * approach phase that loops the enemy's step sound. When the approach ends, the enemy spawns and
 * the door opens. A door enemy leaves when its stay timer runs out, while a room enemy stays until
 * RoomEnemyLeave is called.
 */
using UnityEngine;

public class EnemySystem : MonoBehaviour
{
    public static EnemySystem Instance;

    [SerializeField] private Enemy[] _enemiesInDoor;
    [SerializeField] private Enemy[] _enemiesInRoom;

    /// <summary>
    /// Each entry is a min/max pair in seconds; SetRandomTimer picks one pair at random, then a
    /// value between its x and y.
    /// </summary>
    [SerializeField] private Vector2[] _randomEnemyPauseTimer;
    [SerializeField] private Vector2[] _randomEnemySpawnTimer;

    /// <summary>
    /// Percentage chance from 0 to 100 that a visit is a room walker; it is scaled by ten and
    /// compared against a roll of 0 to 999.
    /// </summary>
    [SerializeField] private float _percentOfWalker = 50;

    [SerializeField] private GameObject _openDoorObject;

    [SerializeField] private AudioSource _stepSource;
    [SerializeField] private AudioClip _door;

    private bool _enemyInDoors;
    private bool _enemyInRoom;

    /// <summary>
    /// True while the chosen enemy's footsteps play and before it spawns.
    /// </summary>
    private bool _enemyAwait;

    [Space]
    [Header("Timer")]

    [SerializeField] private float pauseTimer;
    /// <summary>
    /// Stay time for a door enemy; it is redrawn after a door despawn and on RoomEnemyLeave, not
    /// when an enemy arrives.
    /// </summary>
    [SerializeField] private float currentEnemyTimer;

    [SerializeField] private float enemyStepTimer;

    private Enemy enemy;
    public Enemy Enemy => enemy;

    /// <summary>
    /// Enemies not yet picked since the last refill; each pick removes its entry.
    /// </summary>
    System.Collections.Generic.List<Enemy> _avalableEnemiesDoor = new System.Collections.Generic.List<Enemy>();
    System.Collections.Generic.List<Enemy> _avalableEnemiesWalk = new System.Collections.Generic.List<Enemy>();

    private void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        ReconnectEnemyLists();
        pauseTimer = SetRandomTimer(_randomEnemyPauseTimer);
        currentEnemyTimer = SetRandomTimer(_randomEnemySpawnTimer);
    }

    public void EnemySystemLogic()
    {
        // A visit is in progress, either approaching or present.
        if (_enemyInDoors || _enemyInRoom)
        {
            if(_enemyAwait)
            {
                // Approach phase: count down and restart the step clip whenever it stops, so it
                // loops.
                if(enemyStepTimer > 0)
                {
                    enemyStepTimer -= Time.deltaTime;
                    PlayStepSound();
                }
                else
                {
                    // Approach over: spawn, open the door and play the door clip, which replaces
                    // the step clip on the shared source.
                    enemy.SpawnEnemy();
                    _openDoorObject.SetActive(true);
                    _stepSource.clip = _door;
                    _stepSource.Play();
                    _enemyAwait = false;
                }
            }
            else
            {
                // Only door enemies time out here; a room enemy keeps _enemyInRoom set until
                // RoomEnemyLeave.
                if (_enemyInDoors)
                {
                    currentEnemyTimer -= Time.deltaTime;
                    if (currentEnemyTimer <= 0)
                    {
                        enemy.DespawnEnemy();
                        _enemyInDoors = false;
                        _openDoorObject.SetActive(false);
                        _stepSource.clip = _door;
                        _stepSource.Play();
                        currentEnemyTimer = SetRandomTimer(_randomEnemySpawnTimer);
                    }
                }
            }
        }
        else
        {
            // No visit: once the pause expires, start a new visit and draw the next pause.
            if (pauseTimer > 0) pauseTimer -= Time.deltaTime;
            else
            {
                EnemySystemGenerator();
                pauseTimer = SetRandomTimer(_randomEnemyPauseTimer);
            }
        }
    }

    private void EnemySystemGenerator()
    {
        bool enemyIsDoor = true;
        // With _percentOfWalker at 50 the threshold is 500, so rolls 0 to 499, half of all rolls,
        // make a walker.
        if(Random.Range(0,1000) < _percentOfWalker * 10)
        {
            enemyIsDoor = false;
        }

        // With no door enemies configured, every visit becomes a walker.
        if (_enemiesInDoor.Length == 0) enemyIsDoor = false;

        if (enemyIsDoor)
        {
            // An empty pool triggers a refill of both pools, so each enemy of a kind is used once
            // before any repeats, and the other kind's pool is reset too.
            if(_avalableEnemiesDoor.Count <= 0)
            {
                ReconnectEnemyLists();
            }
            enemy = _avalableEnemiesDoor[Random.Range(0, _avalableEnemiesDoor.Count)];
            _avalableEnemiesDoor.Remove(enemy);
            _enemyInDoors = true;
        }
        else
        {
            if (_avalableEnemiesWalk.Count <= 0)
            {
                ReconnectEnemyLists();
            }
            enemy = _avalableEnemiesWalk[Random.Range(0, _avalableEnemiesWalk.Count)];
            _avalableEnemiesWalk.Remove(enemy);
            _enemyInRoom = true;
        }

        // The step clip is set here and started by PlayStepSound on the next tick; the enemy's own
        // ranges set how long the footsteps last.
        _stepSource.clip = enemy.StepSound;
        enemyStepTimer = SetRandomTimer(enemy.RandomEnemyStayTimer);
        _enemyAwait = true;
    }

    /// <summary>
    /// Returns false during the approach, so a visit only counts once the enemy has spawned.
    /// </summary>
    public bool EnemyInDoors()
    {
        if (_enemyAwait) return false;
        else return _enemyInDoors;
    }
    public bool EnemyInRoom()
    {
        if (_enemyAwait) return false;
        else return _enemyInRoom;
    }

    /// <summary>
    /// Example: for pairs (2,4) and (10,12), one pair is picked with equal odds, then a float
    /// inside it such as 3.1. The array must not be empty, because index 0 is read even at length
    /// zero.
    /// </summary>
    private float SetRandomTimer(Vector2[] timeArray)
    {
        int index = Random.Range(0, timeArray.Length);
        return Random.Range(timeArray[index].x, timeArray[index].y);
    }

    /// <summary>
    /// Ends a room visit and closes the door; the next pause continues from the value drawn when
    /// this visit began.
    /// </summary>
    public void RoomEnemyLeave()
    {
        _enemyInRoom = false;
        _openDoorObject.SetActive(false);
        currentEnemyTimer = SetRandomTimer(_randomEnemySpawnTimer);
    }

    private void PlayStepSound()
    {
        if (!_stepSource.isPlaying)
        {
            _stepSource.Play();
        }
    }

    /// <summary>
    /// Clears and refills both pools together from the serialized arrays.
    /// </summary>
    private void ReconnectEnemyLists()
    {
        _avalableEnemiesDoor.Clear();
        _avalableEnemiesWalk.Clear();
        for (int i = 0; i < _enemiesInDoor.Length; i++)
        {
            _avalableEnemiesDoor.Add(_enemiesInDoor[i]);
        }
        for (int i = 0; i < _enemiesInRoom.Length; i++)
        {
            _avalableEnemiesWalk.Add(_enemiesInRoom[i]);
        }
    }
}
