/*
 * A speech box whose background, text rect and collider are sized from its text. It is parented
 * under the JokeDisplay, and it fades as its height moves away from zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TalkBox : MonoBehaviour
{
    //talkbox displays 
    [SerializeField] protected TextMeshProUGUI textBoxText;
    [SerializeField] protected RectTransform textBox;
    [SerializeField] protected SpriteRenderer background;
    public JokeDisplay display;
    public string text;
    public TMP_FontAsset kingFont;


    protected void Display()
    { 
        // There is one extra row per 15 characters; for example, 40 characters gives 2 extra rows,
        // a rect height of 30 and a background height of 3.
        int extraRows = text.Length / 15;

        float width = Mathf.Clamp(textBoxText.preferredWidth, 0, 70f);
        textBox.sizeDelta = new Vector2(width, 10 * (1 + extraRows));
        background.size = new Vector2(0.3f + width/10, 1 + extraRows);
        // The collider keeps a height of one row regardless of extra rows.
        GetComponent<BoxCollider2D>().size = new Vector2(0.3f + width/10, 1f);

    }


    public virtual void SetDisplay(string text, bool king)
    {
        if (king)
        {
            textBoxText.font = kingFont;
        }
        // When ShowNextLine moves the display up by 2, the boxes move with it and fade.
        transform.parent = display.transform;
        this.textBoxText.text = text;
        this.text = text;
        Display();
    }


    // maekses the baclorud and text dissapear
    protected virtual void FixedUpdate()
    {
       // Alpha is 1 minus |y|/8: 1 at y=0, 0.5 at y=4 and 0 at y=8.
       background.color = new Color(1, 1, 1, 1-Mathf.Abs(this.gameObject.transform.position.y/8));
       textBoxText.color = new Color(0, 0, 0, 1-Mathf.Abs(this.gameObject.transform.position.y / 8));
    }
}
