/*
 * Reveals hidden map areas. When the game enters pre-gameplay, it moves each hidden zone and each
 * non-worker hidden object 50 units down and deactivates all hidden objects. Entering this state
 * lifts them back in a staggered animation. Zones rise first; after ZoneShowTime, the objects are
 * raised and reactivated one by one with a start effect. Cloud workers are held back until the
 * path-changed and goal signals have been fired. The game-state subscription made in Init lasts
 * until the object is destroyed.
 */
using System.Collections;
using DG.Tweening;
using Game.Effects.FXPlayer;
using Game.Entities.Enums;
using Game.Helpers;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.GoalManager.Signals;
using Game.Managers.PathFinding.Signals;
using UnityEngine;

namespace Game.Entities.Interactable.States
{
    public class MapTriggerState : BaseState
    {
        public MapEntity[] HiddenZones;
        public GameObject[] ObjectsInHiddenZone;
        /// <summary>
        /// Seconds each zone takes to rise, and also the wait before the objects are revealed.
        /// </summary>
        public float ZoneShowTime = 2;

        public override void Init()
        {
            base.Init();
            
            // Subscribed in Init rather than Enter, so the hide can run before this state is
            // entered.
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public override void Enter()
        {
            // Only starts the reveal coroutine; base.Enter is not called.
            StartCoroutine(ShowHiddenZones());
        }

        private void HideHiddenZones()
        {
            foreach (var hiddenZone in HiddenZones)
            {
                hiddenZone.transform.position = new Vector3(hiddenZone.transform.position.x,
                    hiddenZone.transform.position.y - 50f, hiddenZone.transform.position.z);
            }

            foreach (var objectInHiddenZone in ObjectsInHiddenZone)
            {
                // Workers are deactivated but keep their height.
                if (objectInHiddenZone.GetComponent<Worker.WorkerFacade>() == null)
                {
                    objectInHiddenZone.transform.position = new Vector3(objectInHiddenZone.transform.position.x,
                        objectInHiddenZone.transform.position.y - 50f, objectInHiddenZone.transform.position.z);
                }

                objectInHiddenZone.transform.gameObject.SetActive(false);

                (objectInHiddenZone.GetComponent<StateController>()?.CurrentState as BaseState)?.ReinitPosition();
            }

            _signalBus.Fire(new GoalBehindMapSignal());
        }

        private IEnumerator ShowHiddenZones()
        {
            foreach (var hiddenZone in HiddenZones)
            {
                // Each zone waits up to 0.2 s before its tween starts. With three zones, the last
                // one can start as late as 0.6 s.
                float randomTime = Random.Range(0f, 0.2f);

                yield return new WaitForSeconds(randomTime);

                hiddenZone.transform.DOMove(new Vector3(hiddenZone.transform.position.x,
                        hiddenZone.transform.position.y + 50f, hiddenZone.transform.position.z),
                    ZoneShowTime);
            }

            // Waiting ZoneShowTime after the last tween starts lets that tween finish before any
            // object appears.
            yield return new WaitForSeconds(ZoneShowTime);

            foreach (var objectInZone in ObjectsInHiddenZone)
            {
                // Cloud workers are skipped here and activated only after the signals below.
                if (objectInZone.GetComponent<Worker.WorkerFacade>()?.WorkerType == EWorkerType.Cloud)
                {
                    continue;
                }

                float randomTime = Random.Range(0f, 0.2f);

                yield return new WaitForSeconds(randomTime);

                // Workers were not moved down on hide, so they are not raised here.
                if (objectInZone.GetComponent<Worker.WorkerFacade>() == null)
                {
                    objectInZone.transform.position = new Vector3(objectInZone.transform.position.x,
                        objectInZone.transform.position.y + 50f, objectInZone.transform.position.z);
                }
                objectInZone.transform.gameObject.SetActive(true);

                (objectInZone.GetComponent<StateController>()?.CurrentState as BaseState)?.ReinitPosition();

                // The effect plays one frame after the object is reactivated and repositioned.
                yield return new WaitForEndOfFrame();
                _fxPlayer.Play(FXSettings.OnStarted, new VectorPositionProvider(objectInZone.transform.position), -1);
                
            }
            
            yield return new WaitForEndOfFrame();

            // Fired once all non-cloud objects are back in place.
            _signalBus.Fire(new PathChangedSignal());
            _signalBus.Fire(new GoalBehindMapSignal());
            
            ObjectsInHiddenZone.ForEach(x => {
                if (x.GetComponent<Worker.WorkerFacade>()?.WorkerType == EWorkerType.Cloud)
                {
                    x.SetActive(true);
                    _fxPlayer.Play(FXSettings.OnStarted, new VectorPositionProvider(x.transform.position), -1);
                }
            });
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            if (signal.NewGameState == GameState.PreGameplay)
            {
                HideHiddenZones();
            }
        }

        /// <summary>
        /// Pairs with the subscription made in Init.
        /// </summary>
        private void OnDestroy()
        {
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }
    }
}
