/*
 * Moves a sleeve sprite using a progress value from 0 to 1. Input adjusts the value, and Update
 * applies it to the sprite's height and horizontal offset.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class SleeveController : MonoBehaviour
{
    [SerializeField] private SpriteRenderer sr;
    public float sleeveProgress = 1.0f;
    public void MoveSleeveForHint(InputAction.CallbackContext _context)
    {
        float amount = _context.ReadValue<float>();

        sleeveProgress += 0.1f * amount * Time.deltaTime;
        sleeveProgress = Mathf.Clamp(sleeveProgress, 0.0f, 1.0f);
    }

    private void Update()
    {
        if (!gameObject.activeInHierarchy)
            return;
        sr.size = new Vector2(1, 4.333f * sleeveProgress);
        // At progress 0.5, the height is about 2.17 and the x offset about 1.08.
        transform.localPosition = new Vector3((1.0f - sleeveProgress) * 0.5f * 4.33f, 0);
    }
}
