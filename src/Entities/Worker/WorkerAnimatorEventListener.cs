/*
 * Gathers Unity animation events from a worker's Animator hierarchy and raises them as one
 * AnimationEvent. On Start, the root listener adds a relay listener to each child Animator's
 * GameObject and subscribes to it. A relayed event passes on only if the relay's GameObject is
 * active and each listener on the way has an enabled renderer. Unity animation events call the
 * named handlers by name; each of these reports "hit", while OnAnimatorEvent passes on its own
 * string.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Game.Entities.Worker
{
    public class WorkerAnimatorEventListener : MonoBehaviour
    {
        public EventHandler<string> AnimationEvent;

        private Renderer[] _renderer;

        private bool _isRelay;

        public void Start()
        {
            var subAnimators = GetComponentsInChildren<Animator>();
            _renderer = GetComponentsInChildren<Renderer>();
            // Renderers are collected before the relay check, because relays need them for their
            // own renderer test.
            if (_isRelay) return;

            foreach (var child in subAnimators)
            {
                // Skips the Animator on this same GameObject, whose events reach this component
                // directly.
                if(child.gameObject == gameObject) continue;
                // The added child listeners run their own Start, but as relays they add no
                // listeners of their own, so nesting stops at one level.
                var relay = child.gameObject.AddComponent<WorkerAnimatorEventListener>();
                relay._isRelay = true;
                relay.AnimationEvent += OnChildAnimationEvent;
            }
        }

        private void OnChildAnimationEvent(object sender, string e)
        {
            if ((sender as WorkerAnimatorEventListener).gameObject.activeSelf)
            {
                OnAnimationEvent(e);
            }
        }

        private void OnAnimationEvent(string ev)
        {
            // The event is dropped unless at least one renderer under this object is enabled; with
            // no renderers at all, nothing is raised.
            if (_renderer.Any(x => x.enabled))
            {
                AnimationEvent?.Invoke(this, ev);
            }
        }

        private void OnAnimatorEvent(string ev)
        {
            OnAnimationEvent(ev);
        }

        private void hit()
        {
            OnAnimationEvent("hit");
        }

        private void interact()
        {
            OnAnimationEvent("hit");
        }

        private void interakt()
        {
            OnAnimationEvent("hit");
        }

        private void molotok()
        {
            OnAnimationEvent("hit");
        }

        private void molot()
        {
            OnAnimationEvent("hit");
        }

        private void kirka()
        {
            OnAnimationEvent("hit");
        }

        private void lopata()
        {
            OnAnimationEvent("hit");
        }

        private void topor()
        {
            OnAnimationEvent("hit");
        }

        private void hit_4()
        {
            OnAnimationEvent("hit");
        }

        private void hit_5()
        {
            OnAnimationEvent("hit");
        }

        private void hit_6()
        {
            OnAnimationEvent("hit");
        }

        private void gath()
        {
            OnAnimationEvent("hit");
        }
    }
}
