using System;
using System.Collections.Generic;
using System.Text; 
using UnityEngine;
/// <summary>
/// objects created form this class contain the written form of the text. They are converted into jokes that can be read for the game
/// 
/// </summary>
[Serializable]
public class JokeFormat
{
    /// <summary>
    /// Each skeleton character maps to one marker, so the marker list stays the same length as
    /// skeletonText.
    /// </summary>
    public enum FormatMarkers
    {
        Text,       // normal text
        NewSpeaker, 
        Slot,       // fill in answers
        Reference   // repeat text
    };
    [TextArea(5,10)]
    public string skeletonText; //for some reason I think it makes sense to do it this way
    

    private List<FormatMarkers> DecodedJokeFormat()
    {
        List<FormatMarkers> instructions = new List<FormatMarkers>();
        char[] c = skeletonText.ToCharArray();

        for (int i = 0; i <c.Length; i++)
        {
            switch (c[i])
            {
                case '\n':
                    instructions.Add(FormatMarkers.NewSpeaker);
                    break;
                case '_':
                    instructions.Add(FormatMarkers.Slot);
                    break;
                // Only the digits 0 to 2 become references; any other digit stays plain text.
                case '0':
                case '1':
                case '2':
                    instructions.Add(FormatMarkers.Reference);
                    break;
                default:
                    instructions.Add(FormatMarkers.Text);
                    break;

            }
        }
        return instructions;
    }

    // take fragments from decoded format and convert to a printable string
    // possible return value is 
    //<list> 
    //(modifier, fragment)
    public List<(FormatMarkers, object)> SplitJokePieces() 
    {
        var decodedFormat = DecodedJokeFormat();
        // The speaker flag flips at each line break but GroupJokeLine drops it; speaker order
        // comes from lineIndex parity.
        bool speaker = true;
        List<(FormatMarkers, object)> fragmentedTextDisplay = new List<(FormatMarkers,object)>();
        StringBuilder currentFragment = new StringBuilder();
        int cnt = 0;
        for (int i = 0; i < skeletonText.Length; i++)
        {
            //append to current string and move on if it's just basic text
            
            if (decodedFormat[i] == FormatMarkers.Text)
            {
                // Runs of plain characters collect into one Text fragment, flushed when a marker
                // character appears.
                currentFragment.Append(skeletonText[i]);
                continue;
            }

            // if a speical character, dump the current fragments, along with the modifier marker to the list
            if (currentFragment.Length > 0)
            {
                fragmentedTextDisplay.Add((FormatMarkers.Text, currentFragment.ToString()));
                currentFragment = new StringBuilder();
            }

            switch (decodedFormat[i])
            {
                case FormatMarkers.NewSpeaker:
                    fragmentedTextDisplay.Add((FormatMarkers.NewSpeaker, speaker));
                    speaker = !speaker;
                    break;
                case FormatMarkers.Slot:
                    // Slots are numbered in order of appearance, starting at zero for each call.
                    fragmentedTextDisplay.Add((FormatMarkers.Slot, cnt));
                    cnt++;
                    break;
                case FormatMarkers.Reference:
                    // Subtracting '0' turns the digit character into the answer index, so '2'
                    // gives 2.
                    fragmentedTextDisplay.Add((FormatMarkers.Reference, skeletonText[i] - '0'));
                    break;
                default:
                    break;
            }
        }
        if (currentFragment.Length > 0)
        {
            fragmentedTextDisplay.Add((FormatMarkers.Text, currentFragment.ToString()));
        }

        return fragmentedTextDisplay;
    }


    // constructor (empty)
    public JokeFormat()
    {
    }
}
