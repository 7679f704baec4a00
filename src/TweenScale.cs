/*
 * Makes the object's local scale pulse back and forth between from and to, taking time seconds in
 * each direction.
 */
using UnityEngine;

public class TweenScale : MonoBehaviour
{

    [SerializeField] private Vector3 from;
    [SerializeField] private Vector3 to;

    private float progres;
    [SerializeField] private float time =1.0f;
    private bool isUpScaling = true;

    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        // progres bounces between 0 and time. Vector3.Lerp clamps progres/time to 0..1, so a
        // one-frame overshoot cannot scale past either end; with time 2, progres 0.5 is a quarter
        // of the way.
        if(progres >= time)
        {
            isUpScaling = false;
        }

        if (progres <= 0)
        {
            isUpScaling = true;
        }

        if(isUpScaling)
        {
            progres += Time.deltaTime;
        }
        else
        {
            progres -= Time.deltaTime;
        }
        transform.localScale = Vector3.Lerp(from, to, progres/time);


    }
}
