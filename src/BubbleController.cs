/*
 * Displays a product sprite in a bubble that starts hidden and is toggled by ShowBubble and
 * HideBubble.
 */
using UnityEngine;
public class BubbleController : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer productSpriteRenderer;
    private void Awake()
    {
        gameObject.SetActive(false);
    }
    public void ShowBubble(Sprite sprite)
    {
        // The scale resets first so the bounds give the unscaled size, and the smaller ratio fits
        // the sprite in 1.6 by 1.4 units. For example, a 3.2 by 1 sprite gives min(0.5, 1.4) =
        // 0.5.
        productSpriteRenderer.transform.localScale = Vector3.one;
        productSpriteRenderer.sprite = sprite;
        float spriteWidth = productSpriteRenderer.bounds.size.x;
        float spriteHeight = productSpriteRenderer.bounds.size.y;
        float widthScale = 1.6f / spriteWidth;
        float heightScale = 1.4f / spriteHeight;
        var scale = Mathf.Min(widthScale, heightScale);
        productSpriteRenderer.gameObject.transform.localScale = new Vector3(scale, scale, scale);
        gameObject.SetActive(true);
    }
    public void HideBubble()
    {
        gameObject.SetActive(false);
    }
}
