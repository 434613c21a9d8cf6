using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;


public class JokeDisplay : MonoBehaviour
{
    public Joke[] jokes;
    int jokeNumber = 0;

    [HideInInspector]
    public Joke joke; // joke maths 
    [SerializeField] GameObject textBoxPrefab; // should contain a text box
    [SerializeField] GameObject answerPrefab; // should contain a text box and some other stuff to make clicking it possible
    [HideInInspector]
    public List<string> chosenAnswers = new List<string>();
    [HideInInspector]
    public List<GameObject> displayedAnswers = new List<GameObject>();


    List<(JokeFormat.FormatMarkers, object)> currentLine = new List<(JokeFormat.FormatMarkers, object)>(); // stores a list with the current line being played out
    List<List<(JokeFormat.FormatMarkers, object)>> lines = new List<List<(JokeFormat.FormatMarkers, object)>>();// stores a list containing all lines generated from the gained joke
    [HideInInspector]
    public List<GameObject> dialogueBoxes = new List<GameObject>(); //hold a list of all lines being said. 
    public int lineIndex = 0;

    [HideInInspector]
    public static bool busy;
    bool _playingMusic;
    AudioSource _playingSound;
    bool finish = false;
    //generates a textbox to display a line.
    private GameObject RenderJokeLine(List<(JokeFormat.FormatMarkers, object)> fragments)
    {
        GameObject textbox = null;
        StringBuilder curr = new StringBuilder();
        foreach (var fragment in fragments)
        {
            switch (fragment.Item1)
            {
                case JokeFormat.FormatMarkers.Text:
                    curr.Append(fragment.Item2);
                    break;
                case JokeFormat.FormatMarkers.Slot:
                    curr.Append("______");
                    break;
                case JokeFormat.FormatMarkers.Reference:
                    // References index chosenAnswers, so a digit in the skeleton must not exceed
                    // the number of answers already picked.
                    curr.Append(chosenAnswers[(int)fragment.Item2]);
                    break;
            }
            
        }
        textbox = Instantiate(textBoxPrefab); // instantiate a prefab
        textbox.GetComponent<TalkBox>().display = this;
        // Odd line indices go to the second speaker, which TalkBox shows in the king's font.
        textbox.GetComponent<TalkBox>().SetDisplay(curr.ToString(), lineIndex % 2 == 1);
        dialogueBoxes.Add(textbox);

        return textbox;
    }


    // this is where we group all move the fragments to groups that have their owns speaker. 
    private List<List<(JokeFormat.FormatMarkers, object)>> GroupJokeLine()
    {
        //get instructions from joke. 
        var decoded = joke.format.SplitJokePieces();
        var curr = new List<(JokeFormat.FormatMarkers, object)>();
        var lines = new List<List<(JokeFormat.FormatMarkers, object)>>();

        foreach (var d in decoded)
        {
            /// this should group things acording to speaker. 
            if (d.Item1 == JokeFormat.FormatMarkers.NewSpeaker)
            {
                // add fragments to dialogue line and reset curr is currrent line is greater that 0. resest incase of multiple line breaks. 
                if (curr.Count > 0)
                {
                    // A copy is stored because curr is cleared and reused; consecutive line breaks
                    // yield no empty lines.
                    lines.Add(new List<(JokeFormat.FormatMarkers, object)>(curr));
                    curr.Clear();
                }

            }
            // if not a newline then add contents. 
            else
            {
                curr.Add(d);
            }

        }


        // Text after the final line break is never added, so every spoken line must end with a
        // line break.
        return lines;
    }
    //progresses the dialogue by one line
    public void ShowNextLine()
    {
        // Stops a pending DisplayConversation so two lines cannot be advanced from one step.
        StopAllCoroutines(); 
        if (finish)
            return;
        if (lineIndex >= lines.Count) // check 
        {
            finish = true;
            // show total score
            EndJoke();
            return;
        }
        currentLine = lines[lineIndex];
        var textBox = RenderJokeLine(currentLine); // generates a text bo with the required infomation
        // Lines alternate sides: index 0 sits at x 8, index 1 at x -8, and so on.
        textBox.transform.position = new Vector2(8 - 16 * (lineIndex % 2), -2);
        lineIndex++;
        // Moving the display upward carries the parented earlier boxes up, where TalkBox fades
        // them by height.
        transform.position += new Vector3(0, 2);
        StartCoroutine(DisplayConversation());



    }

    IEnumerator Stopmusic()
    {
        while (true)
        {
            yield return new WaitUntil(() => _playingMusic == true);
            yield return new WaitForSeconds(2.5f);
            _playingSound.Stop();
            _playingMusic = false;
        }
    }

    private void EndJoke()
    {
      
        MoodMeter KingMood = GameObject.FindWithTag("King").GetComponent<MoodMeter>();
        int correctAnswers = 0;
        for(int i = 0; i < chosenAnswers.Count; i++)
        {
            // Answer i is scored against the correct answer for slot i, so correctAnswersInOrder
            // needs one entry per slot.
            if (string.Equals(chosenAnswers[i], joke.answers[joke.correctAnswersInOrder[i]]))
                correctAnswers++;
        }
        // Only a perfect last joke in the scene at index sceneCount - 1 loads the scene at index
        // sceneCount.
        if (SceneManager.GetActiveScene().buildIndex == SceneManager.sceneCount - 1 &&
            jokes.Length == jokeNumber &&
            correctAnswers == chosenAnswers.Count)
        {
            SceneManager.LoadScene(SceneManager.sceneCount);
            return;
        }
        KingMood.HeardJoke(correctAnswers, chosenAnswers.Count);
        StartCoroutine(NextJoke(2));

    }

    IEnumerator NextJoke(int t)
    {
        yield return new WaitForSeconds(t);
        LoadJoke();
    }

    bool IsPrompted()
    {
        foreach (var line in currentLine) //if there is a dialogue spot, return 
        {
            if (line.Item1 == JokeFormat.FormatMarkers.Slot)
                return true;
        }
        return false;
    }

     public IEnumerator DisplayConversation()
    {
        busy = true;
        yield return new WaitForSeconds(1);
        // Lines without a slot advance on their own after a second; a slot line waits for
        // Answer.Clicked.
        if (lineIndex <= lines.Count && !IsPrompted() )
        {
            ShowNextLine();
            yield return null;
        }
        busy = false;

    }

    //get a new joke, get it's lines, show first line. 
    private void LoadJoke()
    {
        // Once every joke has been told the scene controller moves to the next day.
        if(jokeNumber >= jokes.Length)
        {
            // next day
            GameObject.FindWithTag("SceneController").GetComponent<SceneController>().LoadNextDay();
            return;
        }
        ResetJoke();
        joke = jokes[jokeNumber];
        jokeNumber++;
        lines = GroupJokeLine();
        currentLine = lines[lineIndex];
        ShowNextLine();

        //make answers appear
        int index = 0;
        foreach(var answer in joke.answers)
        {
            GameObject curr =  Instantiate(answerPrefab);
            // Answers lay out three per row, five units apart, rows 1.5 units lower; index 4 sits
            // at (0, -5.5).
            curr.transform.position = new Vector3(-5 + 5*(index%3), -4 - 1.5f*(index/3));
            curr.GetComponent<Answer>().display = this;
            curr.GetComponent<Answer>().SetDisplay(answer, false);
           
            curr.transform.parent = GameObject.Find("Answers").transform;
            displayedAnswers.Add(curr);
            index++;
        }

    }
    private void ResetJoke()
    {
        // lineIndex must be zero before LoadJoke reads lines[lineIndex].
        lineIndex = 0;
        foreach(var box in dialogueBoxes)
        {
            Destroy(box);
        }
        dialogueBoxes.Clear();
        lines.Clear();
        currentLine.Clear();
        chosenAnswers.Clear();
        GameObject.Find("Answers").transform.position = new Vector3(0, -3, 0);
        foreach (var box in displayedAnswers)
        {
            Destroy(box);
        }
        displayedAnswers.Clear();
        finish = false;
    }



    void Start()
    {
        LoadJoke();
        StartCoroutine(Stopmusic());
    }
}
