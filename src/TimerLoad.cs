/*
 * Counts _time down each fixed step; from zero on, each step drives the fade and loads build index
 * _levelLoad once FadeComplete(true) returns true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TimerLoad : MonoBehaviour
{
    [SerializeField]
    private float _time = 8f;
    [SerializeField]
    private int _levelLoad;
    [SerializeField]
    private Fade _fade;

    void FixedUpdate()
    {
        _time -=Time.fixedDeltaTime;

        if (_time <= 0)
        {
            _fade.Enable(false);
            if (_fade.FadeComplete(true))
            {
                SceneManager.LoadScene(_levelLoad);
            }
        }
    }
}
