/*
 * Death screen actions: showing the death box with its sound, quitting the application, or
 * returning to the menu through the tagged SceneController.
 */
using UnityEngine;

public class LungeDeath : MonoBehaviour
{
    public GameObject deathBox;
    public GameObject SceneController;
    void Start()
    {
        SceneController = GameObject.FindWithTag("SceneController");
    }
    public void Deatth()
    {
        // The box is activated before its audio is played.
        deathBox.SetActive(true);
        deathBox.GetComponent<AudioSource>().Play();
    }

    public void quit()
    {
        Application.Quit();
    }

    public void BacktoMenu()
    {
        SceneController.GetComponent<SceneController>().LoadMenu();
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
