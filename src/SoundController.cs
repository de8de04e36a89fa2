/*
 * Plays the win clip or a random lose clip on one shared source, taking the volume from
 * CoreController's sound value when it exists.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public static SoundController Instance;

    [SerializeField] private AudioSource _coreSource;
    [SerializeField] private AudioClip _winSound;

    [SerializeField] private AudioClip[] _loseSound;

    private void Awake()
    {
        Instance = this;
    }

    public void Win()
    {
        if (CoreController.Instance)
        {
            _coreSource.volume = CoreController.Instance.SoundValue;
        }
        _coreSource.clip = _winSound;
        _coreSource.Play();
    }

    public void Lose()
    {
        if (CoreController.Instance)
        {
            _coreSource.volume = CoreController.Instance.SoundValue;
        }
        // The lose list must hold at least one clip.
        _coreSource.clip = _loseSound[Random.Range(0, _loseSound.Length)];
        _coreSource.Stop();
        _coreSource.Play();
    }
}
