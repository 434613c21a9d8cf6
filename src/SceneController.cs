/*
 * Persists across scene loads and steps through a fixed list of day scenes, opening on the main
 * menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour
{
    private string[] GamePlayScenes;
    private int CurrentDay;
    private void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
    }

    void Start()
    {
        CurrentDay = 0;
        GamePlayScenes = new[] { "Day1", "Day2", "Day3", "Lunge" };
        LoadMenu();
    }

    public void LoadNextDay()
    {
        CurrentDay++;
        // With four entries, the call that moves the index to 4 only logs and returns, but the
        // index stays incremented.
        if(CurrentDay >= GamePlayScenes.Length)
        {
            print("onLastDay");
            return;
        }
        SceneManager.LoadScene(GamePlayScenes[CurrentDay]);
    }

    public void StartDay1()
    {
        CurrentDay = 0;
        SceneManager.LoadScene(GamePlayScenes[CurrentDay]);
    }
    
    public void LoadMenu()
    {
        SceneManager.LoadScene("main menu");    
    }

    public void LoadLunge()
    {
        SceneManager.LoadScene("Lunge");
    }
}
