/*
 * A clickable answer box. Clicking it records its text as the chosen answer and writes that text
 * into the blank of the latest dialogue line. After one second it asks the JokeDisplay to show the
 * next line.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Answer : TalkBox
{
    JokeDisplay jd;

    // gets called when the player clicks on this thing - add it to the jokedisplay
    public void Clicked()
    {
        // Clicks are ignored while a line is being shown.
        if (JokeDisplay.busy)
            return; 
        jd = display.gameObject.GetComponent<JokeDisplay>();
        jd.chosenAnswers.Add(text);

        //process text and replace the slots with the current text. 
        TalkBox lastBox = display.dialogueBoxes[display.lineIndex - 1].GetComponent<TalkBox>();
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < lastBox.text.Length;i++)
        {
            if (lastBox.text[i] == '_')
            {
                sb.Append(text);
                // JokeDisplay draws each slot as six underscores, so the first one is replaced by
                // the answer and the other five are skipped; for example, "Why ______?" with
                // "ducks" becomes "Why ducks?".
                i += 5;

            }
            else
            {
                sb.Append(lastBox.text[i]);
                
            }
        }

        lastBox.SetDisplay(sb.ToString(), false);


        StartCoroutine(DisplayConversation());

    }
    public override void SetDisplay(string text, bool king)
    {
        textBoxText.text = text;
        this.text = text;
        Display();
    }

    /// <summary>
    /// Left empty so answer boxes keep full opacity instead of fading with height the way TalkBox
    /// boxes do.
    /// </summary>
    protected override void FixedUpdate()
    {
    }


    public IEnumerator DisplayConversation()
    {
        // The flag is set before the wait so clicks made during the one-second pause are rejected.
        JokeDisplay.busy = true;
        yield return new WaitForSeconds(1);
        jd.ShowNextLine();
        StopAllCoroutines();

    }

}
