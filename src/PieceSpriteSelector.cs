/*
 * Picks one random sprite from a set for a piece and keeps that choice. The index is chosen on
 * first read and reused afterwards, so the sprite set on enable and PieceSprite always match.
 * Without sprites, PieceSprite falls back to the renderer's current sprite.
 */
using UnityEngine;

public class PieceSpriteSelector : MonoBehaviour
{
    [SerializeField]
    private Sprite[] _sprites;

    [SerializeField]
    private SpriteRenderer _renderer;

    /// <summary>
    /// A value of -1 means no piece has been chosen yet.
    /// </summary>
    private int _pieceIndex = -1;

    public int PieceIndex
    {
        get
        {
            if(_pieceIndex < 0)
            {
                // Random.Range with integer bounds excludes the maximum, so with 4 sprites the
                // index is 0 to 3.
                _pieceIndex = Random.Range(0, _sprites.Length);
            }
            return _pieceIndex;
        }
    }

    public Sprite PieceSprite
    {
        get
        {
            if (_sprites != null && _sprites.Length > 0)
            {
                return _sprites[PieceIndex];
            }
            if (_renderer != null)
            {
                return _renderer.sprite;
            }
            return null;
        }
    }

	private void OnEnable()
	{
        if (_sprites != null && _sprites.Length > 0 && _renderer != null)
        {
            _renderer.sprite = _sprites[PieceIndex];
        }
	}

    private void OnValidate()
	{
        // OnValidate runs in the editor, so every edit of the component resets the reference to
        // this object's own renderer.
        _renderer = GetComponent<SpriteRenderer>();
	}
}
