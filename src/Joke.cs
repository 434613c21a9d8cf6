using UnityEngine;


[CreateAssetMenu(fileName = "Data", menuName = "Joke", order = 1)]
public class Joke :  ScriptableObject
{
    public JokeFormat format;
    public string[] answers; 
    /// <summary>
    /// Indices into answers, one per slot in the order the slots appear.
    /// </summary>
    public int[] correctAnswersInOrder;// a list def correspondnig to their possible ensers in correct order...
}
