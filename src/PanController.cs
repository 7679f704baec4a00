/*
 * Drives the porridge pot. It tints the porridge for the current animal, reacts to the gameplay's
 * phase-finished event, plays steam and water effects on request, and later lets a spoon scoop
 * from it. When the cooking phase succeeds, the porridge appears and a boil animation and sound
 * play. Three seconds later the Show trigger fires and the collider is resized for spoon contact.
 * Spoon contact is reported only after PorridgeReady has been called, and this class does not call
 * it itself.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Core.Gameplay;
using UnityEngine.UI;

/// <summary>
/// Serializable record of a named step that lists an animal and the products tied to it.
/// </summary>
[System.Serializable]
public class OpenStep
{
    public string name;
    public AnimalSettings animal;
    public List<ItemSettings> products;
}

/// <summary>
/// Контроллер каши в кастрюльке
/// </summary>
public class PanController : InteractableObjectController
{
    private static PanController _instance;
    public static PanController Instance
    {
        get
        {
            return _instance;
        }
    }

    [SerializeField]
    private GameObject _porridge;

    [SerializeField]
    private ParticleSystem _steamParticles;

    [SerializeField]
    private ParticleSystem _waterParticles;

    [SerializeField]
    private Vector2 _spoonColliderSize;

    [SerializeField]
    private Vector2 _spoonColliderOffset;

    [SerializeField]
    private string _id;
    private bool _porrideReady;

    /// <summary>
    /// Идентификатор
    /// </summary>
    public override string Id
    {
        get
        {
            return _id;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        // The tint is applied before the porridge is hidden, so the colour is already right when
        // the cooking phase shows it.
        var animal = FeedPlayerProgress.Instance.GetAnimal(FeedGameplayContext.Instance.AnimalId);
        if(animal != null && _porridge != null)
        {
            _porridge.GetComponent<SpriteRenderer>().color = animal.GetPorridgeColor();
        }

        if (_porridge != null)
        {
            _porridge.SetActive(false);
        }
        // Because the subscription happens in Start, GameplayBase.Instance must already exist by
        // then.
        GameplayBase.Instance.OnGameplayPhaseFinished += OnPhaseFinished;
    }

    /// <summary>
    /// Вылить воду
    /// </summary>
    public void EmitSplash()
	{
        if (_waterParticles != null)
        {
            // Each call emits a single burst of 100 particles rather than starting the system.
            _waterParticles.Emit(100);
        }
    }

    /// <summary>
    /// Пускать пар
    /// </summary>
    public void StartSteam()
	{
        if (_steamParticles != null)
        {
            // StartSteam activates the particle object, while StopSteam calls Stop and leaves the
            // object active.
            _steamParticles.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Остановить поток пара
    /// </summary>
    public void StopSteam()
	{
        if (_steamParticles != null)
        {
            _steamParticles.Stop();
        }
    }

    /// <summary>
    /// Отслеживание завершения фазы
    /// </summary>
    /// <param name="id">Идентификатор завершившейся фазы</param>
    /// <param name="success">Флаг успеха</param>
    private void OnPhaseFinished(string id, bool success)
    {
        // Only a successful "cooking" phase has any effect. Other phases and failures are ignored,
        // and nothing happens when there is no porridge object.
        if (id.Equals("cooking") && success)
        {
            if(_porridge != null)
            {
                _porridge.SetActive(true);
                SoundManager.Instance.PlaySound("kasha_boiling");
                GetComponent<Animator>().SetTrigger("Boil");

                // Invoke finds ShowPorridge by its name, so renaming that method stops the delayed
                // reveal.
                Invoke("ShowPorridge", 3);
            }
        }
    }

    /// <summary>
    /// Скрыть кашу
    /// </summary>
    public void Hide()
    {
        // Disabling the collider stops further trigger callbacks from the pot, spoon contact
        // included.
        GetComponent<Collider2D>().enabled = false;
        GetComponent<Animator>().SetTrigger("Hide");
    }

    /// <summary>
    /// Показать кашу
    /// </summary>
    private void ShowPorridge()
    {
        GetComponent<Animator>().SetTrigger("Show");
        // Resizes and moves the box collider to the configured spoon area, so scooping uses a
        // different hit region than the pot had before.
        GetComponent<BoxCollider2D>().size = _spoonColliderSize;
        GetComponent<BoxCollider2D>().offset = _spoonColliderOffset;
    }

    /// <summary>
    /// Каша готова
    /// </summary>
    public void PorridgeReady()
    {
        _porrideReady = true;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Until PorridgeReady is called, this pot never changes the spoon's under-pot state. Any
        // object tagged Spoon is expected to carry a SpoonController.
        if (_porrideReady)
        {
            if (collider.gameObject.CompareTag("Spoon"))
            {
                var spoonController = collider.gameObject.GetComponent<SpoonController>();
                spoonController.SetUnderPot(true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (_porrideReady)
        {
            if (collider.gameObject.CompareTag("Spoon"))
            {
                var spoonController = collider.gameObject.GetComponent<SpoonController>();
                spoonController.SetUnderPot(false);
            }
        }
    }
}
