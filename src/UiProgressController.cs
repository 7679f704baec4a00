/*
 * Drives a loading slider from SceneLoader.CurrentRequest, but only while that request's title
 * matches _requestTitle.
 */
using Project;
using UnityEngine;
using UnityEngine.UI;

public class UiProgressController : MonoBehaviour
{
    [SerializeField] private string _requestTitle;
    [SerializeField] private Slider _slider;

    private void Start()
    {
        _slider.value = 0.1f;
    }

    private void Update()
    {
        if (!string.IsNullOrEmpty(_requestTitle) && SceneLoader.CurrentRequest != null && SceneLoader.CurrentRequest.Title.Equals(_requestTitle))
        {
            float progress = SceneLoader.CurrentRequest.Progress;
            // Progress below 0.1 is raised to 0.1, so the bar never shows less than it started
            // with.
            if (progress < 0.1f)
            {
                progress = 0.1f;
            }
            // The slider moves at most 1 unit per second toward the target, which is about 0.017
            // per frame at 60 fps.
            _slider.value = Mathf.MoveTowards(_slider.value, progress, Time.deltaTime * 1f);
        }
    }
}
