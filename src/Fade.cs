/*
 * Fades a full-screen image each frame. With _enable set, alpha falls to zero and the image is
 * then hidden; otherwise alpha rises to opaque. Enable picks the direction, and FadeComplete lets
 * callers poll for the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fade : MonoBehaviour
{
    public static Fade Instance;

    [SerializeField] private Image _fadeImage;
    [SerializeField] private float _fadeSpeed;
    [SerializeField] private bool _enable;

    private void Awake()
    {
        Instance = this;
        if (_enable) _fadeImage.enabled = true;
    }

    public void Enable(bool fade)
    {
        _fadeImage.enabled = true;
        _enable = fade;
    }

    void Update()
    {
        if(_enable)
        {
            if(_fadeImage.color.a > 0)
            {
                // Uses fixedDeltaTime, so each rendered frame changes alpha by the same step
                // whatever the frame's length.
                _fadeImage.color -= new Color(0, 0, 0, _fadeSpeed) * Time.fixedDeltaTime;

            }
            else
            {
                _fadeImage.enabled = false;
            }
        }
        else
        {
            if (_fadeImage.color.a < 1)
            {
                _fadeImage.color += new Color(0, 0, 0, _fadeSpeed) * Time.fixedDeltaTime;
            }
        }
    }

    public bool FadeComplete(bool enable)
    {
        if(enable)
        {
            if (_fadeImage.color.a >= 1)
                return true;
        }
        else
        {
            if (_fadeImage.color.a <= 0)
                return true;
        }
        return false;
    }

}
