using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSwitcher : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }


    /// <summary>
    /// sceneID is a build index, not a scene name.
    /// </summary>
    public void Play(int sceneID){
        SceneManager.LoadScene(sceneID);
    }


    public void Quit(){
        Application.Quit();
    }
    
    
    // Update is called once per frame
    void Update()
    {
        
    }

}
