using System;

/// <summary>
/// A scene that shows a banner, and the ad placement it shows it for.
/// </summary>
[Serializable]
public class BannerSceneInfo
{
    public string SceneName;
    public string Placement;
}
