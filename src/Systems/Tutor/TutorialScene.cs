/*
 * Stages the tutorial quests in the scene. Awake subscribes to quest Awake and Done signals and to
 * level unload. A quest's awake either fires a Start event message for a crafting step or spawns a
 * prop into _go, and Done for Tutorial01 or Tutorial07 destroys that prop. Dispose runs on unload
 * and removes all three subscriptions.
 */
using LoadLevelManager.Signals;
using Quests.Signals;
using Survival.Components;
using Survival.Signals;
using Survival.Windows;
using Zenject;
using UnityEngine;

namespace DefaultNamespace.Tutorial
{
    public class TutorialScene: MonoBehaviour
    {
        [SerializeField]
        private GameObject _tutorialBox;
        [SerializeField]
        private GameObject _tutorialThachGroup;

        [Inject] private Acme.Analytics.AnalyticsManager _analyticsManager;
        [Inject] private UnloadLevel _unloadLevel;
        [Inject] private QuestSignals _questSignals;
        [Inject] private PlayerLookAt _playerLookAt;
        [Inject] private EventMessage _eventMessage;

        /// <summary>
        /// A single field, so a second spawn replaces the reference and ClearScene destroys only
        /// the latest prop.
        /// </summary>
        private GameObject _go;
        private void Awake()
        {
            _unloadLevel.Listen(Dispose);
            _questSignals.Awake.Listen(OnQuestStart);
            _questSignals.Done.Listen(OnQuestDone);
        }

        private void OnQuestStart(string obj)
        {
            // Ids not listed here, such as Tutorial03, fall through with no effect.
            switch (obj)
            {
                case "Tutorial01":
                    OnTutorial01();
                    break;
                case "Tutorial02":
                    OnTutorial02();
                    break;
                case "Tutorial04":
                    OnTutorial04();
                    break;
                case "Tutorial05":
                    OnTutorial05();
                    break;
                case "Tutorial06":
                    OnTutorial06();
                    break;
                case "Tutorial07":
                    OnTutorial07();
                    break;
            }
        }
        private void OnQuestDone(string obj)
        {
            switch (obj)
            {
                // These are the two ids that spawn a prop, so only they clear one.
                case "Tutorial01":
                case "Tutorial07":
                    ClearScene();
                    break;
            }
        }

        private void OnTutorial02()
        {
            // Crafting steps only raise a Start message keyed by recipe name; nothing in this
            // class hides it later.
            _eventMessage.Fire("CraftFishingrod",EventMessageType.Start);
        }
        private void OnTutorial04()
        {
            _eventMessage.Fire("CraftWoodenSpear",EventMessageType.Start);
        }
        private void OnTutorial01()
        {
            // The OnDestroy handler below only logs, so removal of the prop still waits for the
            // quest's Done signal.
            _go=Instantiate(_tutorialBox);
            var pc = _go.GetComponent<PickableComponent>();
            pc.OnDestroy += () =>
            {
                Debug.Log($"[TutorialScene] Tutorial01 object die");
            };

        }

        private void OnTutorial05()
        {
            _eventMessage.Fire("CraftRainCatcher",EventMessageType.Start);
        }

        private void OnTutorial06()
        {
            _eventMessage.Fire("CraftBonfire",EventMessageType.Start);
        }


        private void OnTutorial07()
        {
             _go = Instantiate(_tutorialThachGroup);
            _go.transform.forward = transform.forward;

            // Collects pickables in the whole group; by default inactive children are left out.
            var pickables = _go.GetComponentsInChildren<PickableComponent>();
            foreach (var  pickableComponent in pickables)
            {
                pickableComponent.OnDestroy += () =>
                {
                    Debug.Log($"[TutorialScene] Tutorial07 object die");
                };
            }

            // Points the player at the first pickable whose line from this object is not blocked
            // by Build-tagged colliders.
            foreach (var  pickableComponent in pickables)
            {
                var direction = pickableComponent.transform.position - transform.position;
                var ray = new Ray(transform.position,direction);
                // The cast stops at the pickable's distance, so colliders behind it are ignored;
                // any Build-tagged hit among the results blocks the pickable.
                var hits =Physics.RaycastAll(ray, direction.magnitude); 

                var isHit = true;
                foreach (var hit in hits)
                {
                    
                    if (hit.transform.CompareTag("Build"))
                    {
                        isHit = false;
                        break;
                    }
                    
                }

                // If every pickable is blocked, the player is not turned at all.
                if (isHit)
                {
                    _playerLookAt.Fire(pickableComponent.transform.position);
                    break;
                }
            }
            
        }


        private void ClearScene()
        {
            Destroy(_go);
        }

        private void Dispose()
        {
            // Removes exactly the handlers Awake added, so the signals stop calling this object
            // after unload.
            _unloadLevel.Unlisten(Dispose);
            _questSignals.Awake.Unlisten(OnQuestStart);
            _questSignals.Done.Unlisten(OnQuestDone);
        }
    }

}
