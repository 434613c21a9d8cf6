using UnityEngine;

public class StartGame : MonoBehaviour
{
    public GameObject SceneController;
    // Start is called before the first frame update
    void Start()
    {
        // Looks the controller up by tag because it carries over from an earlier scene.
        SceneController = GameObject.FindWithTag("SceneController");
    }

    public void Play()
    {
        SceneController.GetComponent<SceneController>().StartDay1();
    }
}
