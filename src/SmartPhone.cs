/*
 * Phone UI panel that shows the score, score per tap and multiplier text, fills a progress bar,
 * and triggers effects from the child EffectsPool found in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class SmartPhone : MonoBehaviour
{
    [SerializeField]
    private GameObject _tapButton;

    [SerializeField]
    private TextMeshProUGUI _scoreText;
    [SerializeField]
    private TextMeshProUGUI _scorePerTapText;
    [SerializeField]
    private TextMeshProUGUI _multiplyText;
    [SerializeField]
    private Image _progressBar;

    private EffectsPool _pool;

    void Start()
    {
        _pool = GetComponentInChildren<EffectsPool>();
    }

    public void TapEffect()
    {
        
    }

    public void FireEffect()
    {
        _pool.SpawnElement(1);
    }

    public void SetProgressFillAmount(float currentScore, float maxScore)
    {
        string score = currentScore.ToString();

        // Values above 10000 show as thousands: 12400 becomes 12.4, formatted as "00" to give
        // "12K"; 10000 itself stays in full.
        if(currentScore > 10000)
        {
            score = (currentScore / 1000).ToString("00")+ "K";
        }

            _scoreText.text = score;
        _progressBar.fillAmount = currentScore / maxScore;
    }

    public void UpdateMultiply(int currentMultiply, int scorePerTap)
    {
        // The shown value is the per-tap score already multiplied, e.g. 5 per tap at X3 shows 15.
        _scorePerTapText.text = (scorePerTap * currentMultiply).ToString();
        _multiplyText.text = "X" + currentMultiply.ToString();
    }


}
