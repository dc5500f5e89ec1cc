/*
 * Entry point for the game-scene UI: it holds a lazily found instance, starts background music on
 * Start, shows the game-over panel and returns to the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneUi : MonoBehaviour
{
    public static GameSceneUi _instance;

    public static GameSceneUi instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed instance as missing, so after
            // a scene reload the new object is found.
            if (!_instance)
            {
                return _instance = FindObjectOfType<GameSceneUi>();
            }
            return _instance;
        }
    }

    [SerializeField] GameOver GameOverPanel;
    public PanelScript ClosePopup;


    void Start()
    {
        BackgroundMusic.instance.Play(-1);
    }

    public void GoToMainMenu()
    {
        // The scene name must match a scene included in the build.
        SceneManager.LoadScene("MainMenu");
    }

    public void GameOver(int winner)
    {
        GameOverPanel.GetComponent<PanelScript>().SetActive(true);
        GameOverPanel.init(winner);
    }
}
