/*
 * Turns the parent's RawImage into a flat grey silhouette while this object is enabled and
 * restores the original texture when it is disabled. Awake stores the original texture and the
 * Outline. OnEnable builds a new texture pixel by pixel and turns the outline on, and OnDisable
 * destroys that texture and switches both back.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateShadow : MonoBehaviour
{
    private RawImage _animalImage;
    private Texture2D _animalTexture2D;
    private Outline _outline;
    private Transform _animal;

    private void Awake()
    {
        _animal = transform.parent;
        _animalImage = _animal.GetComponent<RawImage>();
        _outline = _animal.GetComponent<Outline>();

        _animalTexture2D = _animalImage.mainTexture as Texture2D;
    }

    public void OnEnable()
    {
        _outline.enabled = true;
        int height = _animalImage.mainTexture.height;
        int width = _animalImage.mainTexture.width;

        // The source texture must be readable for GetPixel to work, and a new texture is built on
        // every enable.
        Texture2D sourceTexture = _animalImage.texture as Texture2D;
        
        Texture2D newTexture = new Texture2D(width, height);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Only fully opaque pixels become grey; any partly transparent pixel, such as an
                // anti-aliased edge, becomes fully transparent.
                if (sourceTexture.GetPixel(x, y).a == 1)
                {
                    newTexture.SetPixel(x, y, Color.gray);
                }
                else
                {
                    newTexture.SetPixel(x, y, new Color(1.0f, 1.0f, 1.0f, 0.0f));
                }
            }
        }

        // Apply uploads the pixels; until it is called, the new texture would not show the
        // changes.
        newTexture.Apply();

        _animalImage.texture = newTexture;
    }

    public void OnDisable()
    {
        _outline.enabled = false;
        Destroy(_animalImage.texture);
        _animalImage.texture = _animalTexture2D;
    }
}
