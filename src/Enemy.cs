/*
 * Shows or hides an enemy object and plays its sounds through a required AudioSource. It plays an
 * enter sound on spawn, using the volume from Volume when that singleton exists, and a lose sound
 * on request.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Enemy : MonoBehaviour
{
    #region InInspector
    [SerializeField] private AudioSource _source;

    [SerializeField] private GameObject _enemyObject;

    [SerializeField] private Vector2[] _randomEnemyStayTimer;

    [SerializeField] private AudioClip _stepSound;
    [SerializeField] private AudioClip _enterSound;
    [SerializeField] private AudioClip _playerLoseSound;

    #endregion
    #region Get
    public Vector2[] RandomEnemyStayTimer { get { return _randomEnemyStayTimer; } }
    public AudioClip StepSound { get { return _stepSound; } }

    #endregion
    #region Public
    public void PlayerLose()
    {
        // Plays nothing when no lose clip is set, or until a source is assigned in the inspector
        // or by SpawnEnemy.
        if (_source && _playerLoseSound)
        {
            _source.clip = _playerLoseSound;
            _source.Play();
        }
    }

    /// <summary>
    /// SPAWN
    /// </summary>
    public virtual void SpawnEnemy()
    {
        _enemyObject.SetActive(true);
        // Without a source set in the inspector, the required AudioSource is used.
        if (!_source)
        {
            _source = GetComponent<AudioSource>();
        }
        if (_enterSound)
        {
            if (Volume.Instance)
            {
                Volume.Instance.SetVolume(_source);
            }
            _source.clip = _enterSound;
            _source.Play();
        }
    }

    /// <summary>
    /// DESPAWN
    /// </summary>
    public virtual void DespawnEnemy()
    {
        // Only hides the object; any sound already playing continues.
        _enemyObject.SetActive(false);
    }

    #endregion
}
