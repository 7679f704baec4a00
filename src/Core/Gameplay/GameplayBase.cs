/*
 * Abstract base for a gameplay component that keeps a play-time counter, a state whose setter
 * raises OnGameplayStateChanged, and an idle timer that drives two hooks supplied by subclasses.
 * Each frame, Update adds elapsed time to the play counter while the state is InProgress. Then,
 * unless TutorialController's static lock is set, it advances the idle timer and fires
 * ProcessShake and later ProcessTutorial. LockTutorialTimer and UnlockTutorialTimer toggle that
 * shared static flag, so locking through one instance pauses idle timing in every GameplayBase.
 * Subclasses also decide object handling through the three abstract object checks.
 */
using System;
using UnityEngine;


namespace Core.Gameplay
{
    public abstract class GameplayBase : MonoBehaviour
    {
        //Как долго нет взаимодействий
        [SerializeField]
        protected float _tutorialTreshold = 5;
        //Как долго нет взаимодействий которые связаны с тряской планшета
        [SerializeField]
        protected float _shakeTreshold = 3;
        /// <summary>
        /// Seconds Update waits after firing either hook before it tests the thresholds again; it
        /// is restarted on each shake and each tutorial.
        /// </summary>
        [SerializeField]
        protected float _tutorialCooldown = 2;

        protected static GameplayBase _baseInstance;

        protected GameplayState _state;

        protected float _tutorialTimer;

        protected bool _tutorialLocked;

        protected float _tutorialDefaultTreshold;

        private float _gamePlayTimer;

        private float _currentTutorialCooldown = 0;

        public static GameplayBase Instance { get { return _baseInstance; } }

        public float GameplayTime { get { return _gamePlayTimer; } }

        #region States
        protected bool shaked;
        public GameplayState State
        {
            get
            {
                return _state;
            }
            set
            {
                // The event is raised on every assignment, including one that repeats the current
                // state.
                _state = value;
                if (OnGameplayStateChanged != null)
                {
                    OnGameplayStateChanged(_state);
                }
            }
        }
        #endregion
        #region Events
        public event Action<GameplayState> OnGameplayStateChanged;

        public event Action<string, bool> OnGameplayPhaseFinished;

        public event Action<bool> OnGameplayFinished;

        protected void InvokeGameplayFinished(bool succeed)
        {
            if (OnGameplayFinished != null)
            {
                OnGameplayFinished(succeed);
            }
        }

        protected void InvokeGameplayPhaseFinished(string phaseId, bool succeed)
        {
            if (OnGameplayPhaseFinished != null)
            {
                OnGameplayPhaseFinished(phaseId, succeed);
            }
        }

        public event Action<string> OnGameplayPhaseStarted;
        #endregion

        public void Update()
        {
            if (_state == GameplayState.InProgress)
                _gamePlayTimer += Time.deltaTime;

            // The play counter above keeps running while locked; only idle timing stops.
            if (TutorialController.tutorialLocked)
                return;

            _tutorialTimer += Time.deltaTime;
            // The idle timer grows even during cooldown, so time spent cooling down counts toward
            // the next threshold.
            _currentTutorialCooldown -= Time.deltaTime;

            if (_currentTutorialCooldown > 0)
                return;

            // Worked cycle with the defaults (shake 3, tutorial 5, cooldown 2): at 3 s idle
            // ProcessShake fires and starts a 2 s cooldown. The timer keeps running, so at 5 s
            // this branch fires, resets the timer to 0 and clears shaked. The next shake then
            // comes 3 s later.
            if (_tutorialTimer >= _tutorialTreshold && shaked)
            {
                _currentTutorialCooldown = _tutorialCooldown;
                ProcessTutorial();
                _tutorialTimer = 0;
                shaked = false;
                return;
            }

            // The shake comes first because shaked starts false; the idle timer is not reset here,
            // so the tutorial follows once the same timer reaches the tutorial threshold.
            if (_tutorialTimer >= _shakeTreshold && !shaked)
            {
                _currentTutorialCooldown = _tutorialCooldown;

                ProcessShake();
                shaked = true;
                return;
            }
        }

        /// <summary>
        /// Clearing shaked as well makes the next cycle after unlocking begin with a shake rather
        /// than a tutorial.
        /// </summary>
        public void LockTutorialTimer()
        {
            TutorialController.tutorialLocked = true;
            _tutorialTimer = 0;
            shaked = false;
        }

        /// <summary>
        /// The idle timer is not reset here; after LockTutorialTimer it resumes from zero, since
        /// Update does not advance it while locked.
        /// </summary>
        public void UnlockTutorialTimer()
        {
            TutorialController.tutorialLocked = false;
            HideTutorial();
        }

        #region template methods
        protected abstract void ProcessTutorial();
        protected abstract void ProcessShake();

        public abstract bool FinishObject(InteractableObjectController interactableObjectController);

        public abstract bool CheckObject(InteractableObjectController interactableObjectController);

        public abstract bool CheckObjectAndProcess(InteractableObjectController interactableObjectController);

        public virtual void HideTutorial()
        {
        }

        public virtual void Finish()
        {
        }
        #endregion
    }
}
