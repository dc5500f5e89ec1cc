/*
 * Keeps one GameManager alive across scene loads to hold the skin data, and StartGame loads the
 * scene named GameScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public GameArts.Skins skins;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void StartGame()
    {
        SceneManager.LoadScene("GameScene");
    }
}
