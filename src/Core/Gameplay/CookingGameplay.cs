/*
 * A gameplay subclass whose hooks do nothing. ProcessTutorial and ProcessShake have empty bodies,
 * and FinishObject, CheckObject and CheckObjectAndProcess all return false. GameplayBase's idle
 * timer therefore still runs, but its shake and tutorial steps have no effect here. Awake stores
 * the component in a non-static field that Instance reads, and GameContext is an empty class.
 */
using UnityEngine;

namespace Core.Gameplay
{
    public class CookingGameplay : GameplayBase
    {
        private CookingGameplay _instance;

        public CookingGameplay Instance { get { return _instance; } }

        private void Awake()
        {
            _instance = this;
        }

        protected override void ProcessTutorial()
        {
            

        }

        public override bool FinishObject(InteractableObjectController interactableObjectController)
        {
            return false;
        }

        public override bool CheckObject(InteractableObjectController interactableObjectController) {
            return false;
        }

        public override bool CheckObjectAndProcess(InteractableObjectController interactableObjectController)
        {
            return false;
        }


        protected override void ProcessShake()
        {
            

        }        
    }



    public class GameContext
    {
    }
}
