/*
 * Controls a draggable faucet in a washing step. Touching it while unlocked starts the water
 * particles and enables the faucet collider, and dragging or holding slides it horizontally within
 * 4 units of its start. Releasing stops the water and frees the reservation. FinishAnimation
 * deactivates the faucet and, for step water_1 or water_2, returns it to the start and sends the
 * current washable item to the soap or to the finish. It then reports the object finished to the
 * gameplay.
 */
using Core.Gameplay;
using System.Collections.Generic;
using UnityEngine;
public class FaucetController : InteractableObjectController
{
    public override string Id
    {
        get
        {
            return _id;
        }
    }
    private bool _isTouched = false;
    private bool _isDone = false;
    [SerializeField]
    private GameObject _rootObject;
    [SerializeField]
    private FaucetCollider _faucetCollider;
    [SerializeField]
    private string _goodSoundId;
    [SerializeField]
    private string _badSoundId;
    [SerializeField]
    string _id;
    /// <summary>
    /// Lookup built in Init from _particleSystems; a duplicate id would make Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, ParticleSystem> _particles = new Dictionary<string, ParticleSystem>();
    [SerializeField]
    private List<ParticleSystemContainer> _particleSystems = new List<ParticleSystemContainer>();
    protected override void Init()
    {
        base.Init();
        // Drag movement and the return target use the root object rather than this component's
        // transform.
        transformCached = _rootObject.transform;
        startPosition = _rootObject.transform.position;
        foreach (var container in _particleSystems)
        {
            _particles.Add(container.id, container.system);
        }
    }
    public override void Activate(string stepId)
    {
        base.Activate(stepId);
    }
    public override void Deactivate()
    {
        base.Deactivate();
        _isDone = false;
        _isTouched = false;
    }
    public override void OnTouchStarted(Vector2 position)
    {
        // A touch on a reserved faucet is ignored. Otherwise the touch reserves the faucet and
        // plays the bad sound if it is locked or the good sound if not. A locked touch then
        // returns while the faucet is still reserved.
        if (IsReserved)
        {
            return;
        }
        IsReserved = true;
        SoundManager.Instance.PlaySound(IsLocked ? _badSoundId : _goodSoundId);
        if (IsLocked)
        {
            return;
        }
        _isTouched = true;
        // _isTouched was just set, so this reduces to !_isDone; the water starts only while the
        // faucet is not done.
        if (_isTouched && !_isDone)
        {
            SoundManager.Instance.PlaySound("water_leak");
            StartAnimation();
            AnalyticsManager.Instance.LogEvent("washing", "select_object_successfully", Id);
        }
    }
    public override void OnTouchFinished()
    {
        if (_isTouched)
        {
            StopAnimation();
            _isTouched = false;
        }
    }
    private void StartAnimation()
    {
        _faucetCollider.EnableCollision();
        AnimationEvent par = new AnimationEvent();
        par.stringParameter = "water";
        StartParticles(par);
    }
    private void StopAnimation()
    {
        _faucetCollider.DisableCollision();
        AnimationEvent par = new AnimationEvent();
        par.stringParameter = "water";
        StopParticles(par);
        IsReserved = false;
    }
    public void FinishAnimation()
    {
        Deactivate();
        // Any other step id only deactivates the faucet and reports it finished, without stopping
        // the water or moving anything.
        switch (_stepId)
        {
            case "water_1":
                StopAnimation();
                StartCoroutine(MoveToPosition(startPosition));
                WashableController.Current.MoveToSoap();
                break;
            case "water_2":
                StopAnimation();
                StartCoroutine(MoveToPosition(startPosition));
                WashableController.Current.MoveToFinish();
                break;
        }
        if (GameplayBase.Instance.FinishObject(this))
        {
        }
        IsLocked = false;
    }
    public override void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
    {
        if (IsLocked || !_isTouched)
        {
            return;
        }
        // The touch y is replaced with the start y, so the faucet only slides horizontally. The
        // offset is clamped to 4 units: for example, a touch 6 units right of the start targets 4
        // units right, approached at _dragSpeed per second.
        Vector2 limit = currentPosition;
        limit.y = startPosition.y;
        Vector2 start2D = new Vector2(startPosition.x, startPosition.y);
        Vector2 offset = limit - start2D;
        float len = offset.magnitude;
        if (len > 4f)
        {
            limit = start2D + offset.normalized * 4f;
        }
        transformCached.position = Vector3.MoveTowards(transformCached.position, limit, _dragSpeed * Time.deltaTime);
    }
    public override void OnHold(Vector2 position)
    {
        if (IsLocked || !_isTouched)
        {
            return;
        }
        // Same horizontal clamp as OnDrag, so holding still keeps the faucet moving toward the
        // touch.
        Vector2 limit = position;
        limit.y = startPosition.y;
        Vector2 start2D = new Vector2(startPosition.x, startPosition.y);
        Vector2 offset = limit - start2D;
        float len = offset.magnitude;
        if (len > 4f)
        {
            limit = start2D + offset.normalized * 4f;
        }
        transformCached.position = Vector3.MoveTowards(transformCached.position, limit, _dragSpeed * Time.deltaTime);
    }
    public void StartParticles(AnimationEvent parameters)
    {
        // Animation events name the effect in stringParameter; unknown ids are ignored.
        string id = parameters.stringParameter;
        if (_particles.ContainsKey(id))
        {
            _particles[id].Play();
        }
    }
    public void StopParticles(AnimationEvent parameters)
    {
        string id = parameters.stringParameter;
        if (_particles.ContainsKey(id))
        {
            _particles[id].Stop();
        }
    }
}
