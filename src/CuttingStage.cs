/*
 * Checks that a drag follows a path of points, starting from either end. Init copies the world
 * positions of the point transforms, and Reset points the ascending tracker at the first point and
 * the descending one at the last. After that, each Check call advances whichever tracker has its
 * next point within 1.5 units of the given position. The route counts as done once either tracker
 * has passed all points, and CheckForInitRoute tells whether a drag is starting near either end.
 */
using UnityEngine;

public class CuttingStage : MonoBehaviour
{
    [SerializeField]
    private CutStageType _stageType;

    /// <summary>
    /// Distance in world units within which a point counts as touched.
    /// </summary>
    float _activateThreshold = 1.5f;
    
    [SerializeField]
    private Transform[] _pointsObjects;

    float _resetThreshold = 0f;

    int _currentIndexAsc = 0;
    int _currentIndexDesc = 0;

    /// <summary>
    /// Holds a snapshot of point positions taken in Init, so later moves of the transforms do not
    /// change it. GetFirstPoint and GetLastPoint, by contrast, read the live transforms.
    /// </summary>
    Vector2[] _points;

    public CutStageType StageType
    {
        get
        {
            return _stageType;
        }
    }

    public void Init()
    {
        _points = new Vector2[_pointsObjects.Length];

        for (int i = 0; i < _pointsObjects.Length; ++i)
        {
            var pointObject = _pointsObjects[i];

            _points[i] = new Vector2(pointObject.position.x, pointObject.position.y);
        }

        Reset();
    }

    public bool Check(Vector2 position)
    {
        // Because || short-circuits, CheckDesc runs only when CheckAsc returns false, so the
        // descending tracker does not advance once the ascending one is done.
        return CheckAsc(position) || CheckDesc(position);
    }

    bool CheckAsc(Vector2 position)
    {
        if (_currentIndexAsc > _points.Length - 1)
        {
            return true;
        }

        // At most one point is taken per call, so a position that is near two neighbouring points
        // advances the index by only one.
        if ((_points[_currentIndexAsc] - position).magnitude <= _activateThreshold)
        {
            _currentIndexAsc += 1;
        }

        // With three points, Check must see positions near points 0, 1 and 2 in that order; the
        // third hit makes the index 3 and completes the route.
        if (_currentIndexAsc >= _points.Length)
        {
            return true;
        }

        return false;
    }

    bool CheckDesc(Vector2 position)
    {
        if (_currentIndexDesc < 0)
        {
            return true;
        }

        if ((_points[_currentIndexDesc] - position).magnitude <= _activateThreshold)
        {
            _currentIndexDesc -= 1;
        }

        if (_currentIndexDesc < 0)
        {
            return true;
        }

        return false;
    }

    public bool CheckForInitRoute(Vector2 position)
    {
        return CheckForInitRouteAsc(position) || CheckForInitRouteDesc(position);
    }

    bool CheckForInitRouteAsc(Vector2 position)
    {
        // A finished ascending route also counts as a valid start.
        if (_currentIndexAsc > _points.Length - 1)
        {
            return true;
        }

        if ((_points[0] - position).magnitude <= _activateThreshold)
        {
            return true;
        }

        return false;
    }

    bool CheckForInitRouteDesc(Vector2 position)
    {
        if (_currentIndexDesc < 0)
        {
            return true;
        }

        if ((_points[_points.Length - 1] - position).magnitude <= _activateThreshold)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Must run after Init because it reads _points.Length. With no points, the descending index
    /// starts at -1 and the route counts as already done.
    /// </summary>
    public void Reset()
    {
        _currentIndexAsc = 0;
        _currentIndexDesc = _points.Length - 1;
    }

    public Vector3 GetFirstPoint()
    {
        return _pointsObjects[0].position;
    }

    public Vector3 GetLastPoint()
    {
        return _pointsObjects[_pointsObjects.Length - 1].position;
    }
}
