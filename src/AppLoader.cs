/*
 * On start, passes the serialized scene list and request title to Project.SceneLoader.LoadScenes.
 * AppInitializer enables this component after the splash.
 */
using UnityEngine;

public class AppLoader : MonoBehaviour
{
    [SerializeField] private string[] scenesToPreload;
    [SerializeField] private string requestTitle;

    [SerializeField] private int[][] strs;
	
	void Start ()
	{
        Project.SceneLoader.LoadScenes(scenesToPreload, requestTitle);
    }




}
