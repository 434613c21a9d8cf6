/*
 * Makes a hand sprite follow the mouse and, on input, either picks the answer under the cursor or
 * swaps to the other hand. Two instances point at each other through _otherHand. A swap toggles
 * the answers panel, this hand and the king's lookingAtHand, and it marks the other hand so that
 * hand's next flip callback is ignored. A coroutine stops the laugh sound three seconds after each
 * pick.
 */
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class HandMovement : MonoBehaviour
{
    [SerializeField] GameObject answers;
    [SerializeField] MoodMeter _kingsMood;
    [SerializeField] GameObject _otherHand;

    public bool recentlySwapped = false;
    private bool _playingMusic = false;
    void OnEnable()
    {
        // The system cursor is confined and hidden because this sprite stands in for it.
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
        StartCoroutine(Stopmusic());
    }
    private void Hand_Controller()
    {
        Vector3 pos = Mouse.current.position.ReadValue(); //mousepos
        // ScreenToWorldPoint needs a depth, and the near clip plane puts the hand just in front of
        // the camera.
        pos.z = Camera.main.nearClipPlane;//clip<- to front of screen
        pos = Camera.main.ScreenToWorldPoint(pos); // worldpos of mouse
        this.gameObject.transform.position = pos; //set position

    }
    public void OnSelectJoke(InputAction.CallbackContext _context)
    {
        // Input callbacks also arrive for the started and canceled phases; only the performed
        // phase picks.
        if (_context.phase != InputActionPhase.Performed)
            return;
        if (JokeDisplay.busy)
            return; 
        // A tiny radius works as a point test at the hand, and only the first collider tagged
        // Answer is clicked.
        foreach(Collider2D col in Physics2D.OverlapCircleAll(transform.position, 0.01f)) {
            if (col.gameObject.CompareTag("Answer")) {
                AudioSource audiolaugh = GetComponent<AudioSource>();
                audiolaugh.pitch = Random.Range(3.0f, 1.0f);
                audiolaugh.Play();
                _playingMusic = true;
                col.GetComponent<Answer>().Clicked();
                return;
            }
        }

    }
    IEnumerator Stopmusic()
    {
        while (true)
        {
            // The coroutine waits for a pick to set the flag, then stops the sound after three
            // seconds.
            yield return new WaitUntil(() => _playingMusic == true);
            yield return new WaitForSeconds(3f);
            GetComponent<AudioSource>().Stop();
            _playingMusic = false;
        }
    }
        
    
    public void OnFlipHand(InputAction.CallbackContext context)
    {
        // This check comes before the phase filter, so the first callback of any phase clears the
        // flag left by the other hand's swap.
        if (recentlySwapped || JokeDisplay.busy)
        {
            recentlySwapped = false;
            return;
        }
        if (context.phase != InputActionPhase.Performed)
            return;
        GameObject sleeve = GameObject.FindWithTag("Sleeve");
        if(sleeve != null)
        {
            sleeve.GetComponent<SleeveController>().sleeveProgress = 1;
        }
        answers.SetActive(!answers.activeSelf);
        // Once this object is inactive its Update stops, so only the other hand follows the mouse.
        gameObject.SetActive(!gameObject.activeInHierarchy);
        _otherHand.SetActive(true);
        _otherHand.GetComponent<HandMovement>().recentlySwapped = true;
        _kingsMood.lookingAtHand = !_kingsMood.lookingAtHand;
    }
    void Update()
    {
        Hand_Controller();
    }
}
