/*
 * Hands the end of the day to the object tagged SceneController.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadNextDay : MonoBehaviour
{
    public GameObject SceneController;
    public int NextDay;
    void Start()
    {
        // The controller is looked up at start, so DayOver needs it to exist then.
        SceneController = GameObject.FindWithTag("SceneController");

        print(SceneController);
    }

    public void DayOver()
    {
        SceneController.GetComponent<SceneController>().LoadNextDay();
    }
}
