/*
 * Tracks a mood value that starts at 1 and drains on every physics step, faster the longer it has
 * been since the last joke and faster again while lookingAtHand is set. HeardJoke raises or lowers
 * it based on score against total. Each change resizes bar to Mood times BarHolder's width, and
 * the value also sets the background pitch and the animator's MoodMeter float. When mood first
 * reaches zero, the death sequence runs once. A coroutine stops each reaction clip 2.5 seconds
 * after HeardJoke starts one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoodMeter : MonoBehaviour
{
    public float Mood;
    public float BaseMoodLoss;
    private bool _notPlayed = true;
    [SerializeField]
    private SoundSpeedBasedOnAnger Background;
    public float TimeSinceLastJoke;
    public float TimeSinceLastJokeScaler;
    public Animator Animator;
    public bool lookingAtHand;
    public GameObject BarHolder;
    public GameObject bar;
    public Animator CameraAni;
    private bool _playingMusic;
    private AudioSource _playingSound;
    public List<AudioSource> clips;

    
    // Start is called before the first frame update
    void Start()
    {
        Mood = 1;
        Animator = GetComponent<Animator>();
        UpdateBar();
        StartCoroutine(Stopmusic());
    }

    void FixedUpdate()
    {
        TimeSinceLastJoke += Time.deltaTime;
        DecreaseMood();
        Background.PitchIncrease(Mood);
        Animator.SetFloat("MoodMeter",Mood);
    }

    public void DecreaseMood()
    {
        // The second term is applied per step and is not scaled by deltaTime, so the drain grows
        // steadily between jokes; with a scaler of 1000, five seconds after a joke adds 0.005 per
        // step.
        Mood -= BaseMoodLoss * Time.deltaTime + TimeSinceLastJoke / TimeSinceLastJokeScaler;
        if (lookingAtHand) Mood -= BaseMoodLoss * Time.deltaTime;
        UpdateBar();

        // _notPlayed keeps the death sound and camera flag to a single firing, since Mood is never
        // clamped here and keeps falling below zero.
        if (Mood <= 0 && _notPlayed)
        {
            Background.StopPlaying();
            GetComponent<AudioSource>().Play();
            _notPlayed = false;
            CameraAni.SetBool("Death",true);
        }
    }

    public void UpdateBar()
    { 
        var size = BarHolder.GetComponent<RectTransform>().sizeDelta;
        // For example, a 400-wide holder at Mood 0.25 gives a 100-wide bar, with the height kept.
        bar.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x * Mood,size.y);
    }
    
    IEnumerator Stopmusic()
    {
        while (true)
        {
            // Waits for the flag set by HeardJoke, then stops whichever clip _playingSound refers
            // to when the 2.5-second wait ends.
            yield return new WaitUntil(()=>_playingMusic);
            yield return new WaitForSeconds(2.5f);
            _playingSound.Stop();
            _playingMusic = false;
        }
    }
    
    public void HeardJoke(int score,int total)
    {
        // This is checked first, so a score of 0 out of 0 counts as a full hit; clip 1 is chosen
        // only if the 0.4 boost pushes Mood above 0.98, and the clamp to 1 comes after that
        // choice.
        if (score == total)
        {
            Animator.SetTrigger("FunnyJoke");
            Mood += 0.4f;
            if (Mood > 0.98)
            {
                clips[1].Play();
                _playingSound = clips[1];
            }
            else
            {
                clips[3].Play();
                _playingSound = clips[3];
            }
            _playingMusic = true;
            if (Mood > 1) Mood = 1;
        }
        else if (score > 0)
        {
            Mood += 0.2f;
            clips[2].Play();
            _playingSound = clips[2];
            _playingMusic = true;
        }
        else
        {
            Animator.SetTrigger("NotFunnyJoke");
            clips[0].Play();
            _playingSound = clips[0];
            _playingMusic = true;
            Mood -= 0.2f;
        }

        UpdateBar();
        // Resetting this drops the growing drain term in DecreaseMood back to zero.
        TimeSinceLastJoke = 0;
    }
}
