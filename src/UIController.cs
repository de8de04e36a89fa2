/*
 * Scene-wide UI hub reached through a static Instance set in Awake. It toggles the win, lose and
 * pause menus, forwards tap-button availability to GameController, and shows a cheat warning for a
 * fixed time when a reported tap rate is too high.
 */
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine;

public class UIController : MonoBehaviour
{
    public static UIController Instance;

    [SerializeField]
    private GameObject _winMenu, _loseMenu, _pauseMenu;
    public SmartPhone SmartPhone
    {
        get
        {
            return _smartPhone;
        }
    }
    [SerializeField]
    private SmartPhone _smartPhone;

    [Header("Cheating")]
    [SerializeField]
    private int _cheatTapCountPerSecond=50;

    [SerializeField]
    private GameObject _cheatMenu;
    bool _wasCought;
    [SerializeField]
    private float _cheatPauseTimer = 2f;
    [SerializeField]
    private float _cheatTime;
    private float _pauseTime;

    private void Awake()
    {
        Instance = this;
        _pauseTime = _cheatPauseTimer;
    }

    /// <summary>
    /// While flagged, the cheat menu stays on until _pauseTime counts down to zero; then it hides,
    /// and the countdown and flag reset for the next detection.
    /// </summary>
    private void FixedUpdate()
    {
        if (_wasCought)
        {
            _pauseTime -= Time.fixedDeltaTime;

            if(_pauseTime >0)
            {
                _cheatMenu.SetActive(true);
            }
            else
            {
                _cheatMenu.SetActive(false);
                _pauseTime = _cheatPauseTimer;
                _wasCought = false;
            }
        }
    }

    public void TapCheat(float tapsPerSecond)
    {
        // Only strictly greater rates trigger, so 50 taps per second passes with the default
        // threshold. Flagging again while already flagged does not restart the countdown.
        if(tapsPerSecond> _cheatTapCountPerSecond)
        {
            _wasCought = true;
        }
    }

    public void TapButton(bool activate)
    {
        GameController.Instance.TapButtonAvalable = activate;
    }

    public void LoseMenu(bool enable)
    {
        _loseMenu.SetActive(enable);
    }

    public void WinMenu(bool enable)
    {
        _winMenu.SetActive(enable);
    }

    public void PauseMenu(bool enable)
    {
        _pauseMenu.SetActive(enable);
    }
}
