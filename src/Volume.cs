/*
 * Scales AudioSources by one stored sound level held on CoreController. Start and SetVolumeValue
 * both register any sources not yet in _listeners, recording each one's base volume, then set
 * every listed source to that base scaled by the level. SetVolume applies the same rule to a
 * single source on demand. Nothing is changed while no CoreController instance exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Volume : MonoBehaviour
{
    public static Volume Instance;

    [SerializeField]
    private Slider _volume;
    /// <summary>
    /// Pairs a source with its base volume, the loudness it has at full sound level.
    /// </summary>
    [System.Serializable]
    class SoundVolume
    {
        [SerializeField]
        private AudioSource _listener;
        [SerializeField]
        private float _defaultVolume;
        public float DefaultVolume { get => _defaultVolume; set => _defaultVolume = value; }
        public AudioSource Listener { get => _listener; set => _listener = value; }
    }

    [SerializeField] 
    private List<SoundVolume> _listeners;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GetVolumeValue();
    }

    private void SetAllSourcesToValue()
    {
        if (CoreController.Instance)
        {
            // Sources already listed are skipped, so a base volume is captured once and is not
            // overwritten by an already scaled volume on later scans.
            AudioSource[] allSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];

            for (int i = 0; i < allSources.Length; i++)
            {
                bool alreadyListed = false;
                for (int f = 0; f < _listeners.Count; f++)
                {
                    if(_listeners[f].Listener == allSources[i])
                    {
                        alreadyListed = true;
                    }
                }

                if (!alreadyListed)
                {
                    SoundVolume sound = new SoundVolume();
                    sound.Listener = allSources[i];
                    sound.DefaultVolume = allSources[i].volume;

                    // A DefaultVolume component on the same object overrides the source's current
                    // volume as the base.
                    if (allSources[i].gameObject.GetComponent<DefaultVolume>())
                    {
                        sound.DefaultVolume = allSources[i].gameObject.GetComponent<DefaultVolume>().Volume;
                    }

                    _listeners.Add(sound);
                }
            }
        }

    }

    public void SetVolume(AudioSource sorce)
    {
        if (CoreController.Instance)
        {
            for (int i = 0; i < _listeners.Count; i++)
            {
                if(_listeners[i].Listener == sorce)
                {
                    // Lerp clamps the level to 0..1: a base of 0.8 at level 0.5 gives 0.4.
                    float newVolume = Mathf.Lerp(0, _listeners[i].DefaultVolume, CoreController.Instance.SoundValue);
                    _listeners[i].Listener.volume = newVolume;                  
                    return;
                }
            }

            // An unlisted source gets the raw level as its volume, with no base applied.
            sorce.volume = CoreController.Instance.SoundValue;
        }

    }

    private void GetVolumeValue()
    {
        if (CoreController.Instance)
        {
            _volume.value = CoreController.Instance.SoundValue;
            SetAllSourcesToValue();
            SetListeners();
        }

    }

    public void SetVolumeValue(float value)
    {
        if (CoreController.Instance)
        {
            CoreController.Instance.SoundValue = value;
            CoreController.Instance.SaveSound();
            SetAllSourcesToValue();
            SetListeners();
        }
    }

    /// <summary>
    /// Has no CoreController check of its own; both callers check before calling it.
    /// </summary>
    private void SetListeners()
    {
        for (int i = 0; i < _listeners.Count; i++)
        {
            float newVolume = Mathf.Lerp(0, _listeners[i].DefaultVolume, CoreController.Instance.SoundValue);
            _listeners[i].Listener.volume = newVolume;

        }

    }

}
