/*
 * Trigger area of the faucet that washes the current plate. Its collider starts off and is
 * switched by EnableCollision and DisableCollision. While it is on, water bubbles that enter are
 * shown and counted down. Lingering shown soap or water bubbles that can be removed are hidden and
 * counted toward the finish, and either count reaching zero ends the faucet animation.
 */
using UnityEngine;

public class FaucetCollider : MonoBehaviour
{
    private Collider2D _collider;

    [SerializeField]
    private FaucetController _faucet;

    void Start ()
    {
        _collider = GetComponent<Collider2D>();

        _collider.enabled = false;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.CompareTag("WaterBubble"))
        {
            var soap = collider.GetComponent<SoapBubbleController>();

            // A bubble is counted only the first time it is shown, so entering twice does not
            // count twice.
            if(!soap.IsShowed)
            {
                soap.Show();

                if (WashableController.Current.AddWaterBubble() <= 0)
                {
                    _faucet.FinishAnimation();
                }
            }
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        if (collider.CompareTag("Bubble") || collider.CompareTag("WaterBubble"))
        {
            var soap = collider.GetComponent<SoapBubbleController>();

            // Stay fires on every physics step while the colliders overlap, so a shown bubble is
            // removed as soon as its CanBeRemoved turns true; one never shown has nothing to rinse.
            if(soap.IsShowed && soap.CanBeRemoved)
            {
                soap.Hide();

                if (WashableController.Current.AddFinishBubble() <= 0)
                {
                    _faucet.FinishAnimation();
                }
            }
        }
    }

    public void EnableCollision()
    {
        _collider.enabled = true;
    }

    public void DisableCollision()
    {
        _collider.enabled = false;
    }
}
