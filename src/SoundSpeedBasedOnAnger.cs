using UnityEngine;

public class SoundSpeedBasedOnAnger : MonoBehaviour
{
    private AudioSource _backgroundMusic;
    // Start is called before the first frame update
    void Start()
    {
        _backgroundMusic = GetComponent<AudioSource>();
    }

    public void PitchIncrease(float mood)
    {
        // Mood 1 gives normal pitch 1; mood 0 gives double pitch 2.
        _backgroundMusic.pitch = 1 + (1 - mood);
    }

    public void StopPlaying()
    {
        _backgroundMusic.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
