/*
 * Main menu buttons that forward to CoreController; Continue is enabled only when CoreController
 * reports save data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private Button _continue;

    private void Start()
    {
        _continue.interactable = CoreController.Instance.SaveDataExist();
    }
    public void Exit()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }

    public void Continue()
    {
        CoreController.Instance.ContinueGame();
    }

    public void NewGame()
    {
        CoreController.Instance.StartNewGame();
    }
}
