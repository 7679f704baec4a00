/*
 * Removes this object unless its configured animal is the one chosen in the feeding context.
 */
using UnityEngine;

public class AnimalSelector : MonoBehaviour
{
    [SerializeField]
    private AnimalSettings _animal;

    private void Start()
    {
        if(!FeedGameplayContext.Instance.AnimalId.Equals(_animal.AnimalId))
        {
            gameObject.SetActive(false);
            Destroy(gameObject,0);
        }
    }
}
