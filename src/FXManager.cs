/*
 * Plays particle bursts by string ID. The inspector array of ID and particle system pairs is
 * copied into a dictionary. Emit moves the matching system to a position and emits the requested
 * count; IDs that are not in the dictionary are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FXContainer
{
    public string id;
    public ParticleSystem particleSystem;
}

public class FXManager : MonoBehaviour
{
    private static FXManager _instance;
    [SerializeField] private FXContainer[] _fxItems;
    private Dictionary<string, ParticleSystem> _particles = new Dictionary<string, ParticleSystem>();
    public static FXManager Instance
    {
        get
        {
            // When no scene instance exists, one is created with no configured items. Its Awake
            // runs during AddComponent and registers it, so every Emit call on it does nothing.
            if (_instance == null)
            {
                _instance = new GameObject("FXManager").AddComponent<FXManager>();
                _instance.Init();
            }

            return _instance;
        }
    }

    public void Emit(Vector3 position, string systemId, int count)
    {
        if (_particles.ContainsKey(systemId))
        {
            ParticleSystem system = _particles[systemId];
            system.transform.position = position;
            system.Emit(count);
        }
    }
    private void Awake()
    {
        _instance = this;
        Init();
    }

    private void Init()
    {
        _particles = new Dictionary<string, ParticleSystem>();
        if (_fxItems != null)
        {
            foreach (FXContainer container in _fxItems)
            {
                // Dictionary.Add throws on a duplicate key, so each ID must appear only once in
                // _fxItems.
                _particles.Add(container.id, container.particleSystem);
            }
        }
    }
}
