/*
 * Represents a dirty plate in the washing scene, moved between stack, washer, soap and finish
 * positions and cleaned through soap and water bubbles. Start gathers the bubble sprites from the
 * layer objects and sets the counters. Activate makes this plate the static Current one that the
 * faucet collider reports to, and each move runs the action set by AddEndMoveAction when it
 * arrives. SetAnimal tints the dirt splashes in the previous porridge colour, and PrepareBubbles
 * readies every bubble and fades the dirt. AddFinishBubble and AddWaterBubble count down, and the
 * faucet finishes when a count reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WashableController : MonoBehaviour
{
    [SerializeField]
    private GameObject _soapSmallLayers = null;
    [SerializeField]
    private GameObject _soapBigLayers = null;
    [SerializeField]
    private GameObject _waterLayers = null;

    [SerializeField]
    private SpriteRenderer _dirtRenderer = null;
    [SerializeField]
    private Sprite _dirtSprite = null;
    [SerializeField]
    private GameObject _dirtPieces = null;

    [SerializeField]
    private Sprite[] _shapeSprite = null;
    [SerializeField]
    private SpriteRenderer _animalSpriteRenderer = null;

    private Texture2D _newTex;
    /// <summary>
    /// Holds the small and big soap bubble renderers, collected once in Start; water renderers are
    /// kept separately in _waterSprites.
    /// </summary>
    private List<SpriteRenderer> _bubblesSprites = new List<SpriteRenderer>();
    private List<SpriteRenderer> _waterSprites = new List<SpriteRenderer>();
    private bool _isMoving = false;
    /// <summary>
    /// Only one plate is current at a time; Activate overwrites this, so the last activated plate
    /// receives the faucet's counts.
    /// </summary>
    private static WashableController _current = null;
    private int _smallCount = 0;
    private int _bigCount = 0;
    private int _totalBubbles = 0;
    private int _waterBubbles = 0;
    /// <summary>
    /// Stays true until the first move completes, so the new-plate sound plays only on the first
    /// arrival.
    /// </summary>
    private bool _toWasher = true;

    [SerializeField]
    private Vector3 _stackPosition;
    [SerializeField]
    private Vector3 _washerPosition;
    [SerializeField]
    private Vector3 _soapPosition;
    [SerializeField]
    private Vector3 _finishPosition;

    /// <summary>
    /// Holds a single action: each AddEndMoveAction call replaces the previous one rather than
    /// adding to it.
    /// </summary>
    private System.Action _endMoveAction;

    public static WashableController Current
    {
        get
        {
            return _current;
        }
    }

    public int SmallBubbles
    {
        set
        {
            _smallCount = value;
        }

        get
        {
            return _smallCount;
        }
    }

    public int BigBubbles
    {
        set
        {
            _bigCount = value;
        }

        get
        {
            return _bigCount;
        }
    }

    void Start()
    {
        SpriteRenderer[] smallBubblesSpriteRenderers = _soapSmallLayers.GetComponentsInChildren<SpriteRenderer>();
        SpriteRenderer[] bigBubblesSpriteRenderers = _soapBigLayers.GetComponentsInChildren<SpriteRenderer>();
        SpriteRenderer[] waterBubblesSpriteRenderers = _waterLayers.GetComponentsInChildren<SpriteRenderer>();

        _waterSprites.AddRange(waterBubblesSpriteRenderers);

        _bubblesSprites.AddRange(smallBubblesSpriteRenderers);
        _bubblesSprites.AddRange(bigBubblesSpriteRenderers);

        SmallBubbles = smallBubblesSpriteRenderers.Length;
        BigBubbles = bigBubblesSpriteRenderers.Length;
        _waterBubbles = waterBubblesSpriteRenderers.Length;
        // The finish countdown covers small soap bubbles plus water bubbles; big bubbles are not
        // included. For 12 small and 8 water bubbles, the plate finishes after 20 AddFinishBubble
        // calls.
        _totalBubbles = SmallBubbles + _waterBubbles;

        transform.position = _stackPosition;
    }

    public void AddEndMoveAction(System.Action action)
    {
        _endMoveAction = action;
    }

    public int AddFinishBubble()
    {
        // There is no floor at zero: extra calls keep going negative, which is why callers compare
        // with <= 0.
        _totalBubbles--;
        return _totalBubbles;
    }

    public int AddWaterBubble()
    {
        _waterBubbles--;
        return _waterBubbles;
    }

    public void Activate()
    {
        _current = this;
        
        MoveToWasher();
    }

    private IEnumerator MoveTo(Vector3 position)
    {
        // A move requested while another is running is dropped, not queued; calling MoveToSoap
        // during a move has no effect.
        if (_isMoving) yield break;
        _isMoving = true;

        while (transform.position != position)
        {
            // Moves at a fixed 10 units per second, whatever the distance.
            transform.position = Vector3.MoveTowards(transform.position, position, Time.deltaTime * 10f);
            yield return null;
        }

        if (_toWasher)
        {
            SoundManager.Instance.PlaySound("new_plate", false, false, false, 1.0f);
            _toWasher = false;
        }

        if (_endMoveAction != null)
        {
            // The end action runs after every completed move, not only the first, until it is
            // replaced.
            _endMoveAction();
        }

        _isMoving = false;
    }

    public void HideDirt()
    {
        StartCoroutine(HideDirtAnimation());
    }

    IEnumerator HideDirtAnimation()
    {
        // Nothing happens when no dirt pieces are assigned; the main dirt renderer is then left as
        // it is.
        if (_dirtPieces != null)
        {
            var piecesSprite = _dirtPieces.GetComponentsInChildren<SpriteRenderer>();

            float alpha = 1;

            while(alpha > 0)
            {
                // Alpha falls by 0.5 per second, so the fade from 1 to 0 takes about two seconds.
                alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime * 0.5f);
                var color = new Color(1, 1, 1, alpha);
                _dirtRenderer.color = color;

                foreach(SpriteRenderer piece in piecesSprite)
                {
                    piece.color = color;
                }

                yield return null;
            }

            _dirtPieces.SetActive(false);
            _dirtRenderer.gameObject.SetActive(false);
        }
    }

    public void PrepareBubbles()
    {
        foreach (SpriteRenderer rend in _bubblesSprites)
        {
            // Each bubble and water renderer must carry a SoapBubbleController. Prepare is called
            // on all of them before the dirt starts fading.
            rend.gameObject.GetComponent<SoapBubbleController>().Prepare();
        }

        foreach(SpriteRenderer rend in _waterSprites)
        {
            rend.gameObject.GetComponent<SoapBubbleController>().Prepare();
        }

        HideDirt();
    }

    public void MoveToWasher()
    {
        StartCoroutine(MoveTo(_washerPosition));
    }

    public void MoveToSoap()
    {
        StartCoroutine(MoveTo(_soapPosition));
    }

    public void MoveToFinish()
    {
        StartCoroutine(MoveTo(_finishPosition));
    }

    public void SetAnimal(AnimalSettings animal)
    {
        _animalSpriteRenderer.sprite = animal.PlateSprite;

        SpriteRenderer[] splashes = _dirtPieces.GetComponentsInChildren<SpriteRenderer>();
        if(splashes != null)
        {
            foreach(SpriteRenderer sr in splashes)
            {
                // Every splash gets the colour of the porridge the animal ate before, looked up
                // again for each splash.
                sr.color = FeedPlayerProgress.Instance.GetAnimal(animal.AnimalId).GetPreviousPorridgeColor();
            }
        }
    }

    public void ActivateSmallBubbles()
    {
        _soapSmallLayers.SetActive(true);
    }

    public void ActivateBigBubbles()
    {
        _soapBigLayers.SetActive(true);
    }

    public void FinishSoapBubbles()
    {
        // Only the main dirt becomes transparent; the splash pieces keep their colour.
        _dirtRenderer.color = new Color(1, 1, 1, 0f);
    }
}
