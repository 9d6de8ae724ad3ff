/*
 * Scene object marking a circle of vision. Once injected it shows and scales its sprite. It
 * registers its position and Radius with LightSystem whenever it becomes active, and plays a
 * grow-and-fade-in tween on each enable.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Game.Systems.LightSystem
{
    public class VisionComponent : MonoBehaviour
    {
        public bool ActiveOnStart;
        public float Radius;
        public float ScaleFactor = 1f;
        private LightSystem _lightSystem;

        [Inject]
        public void Construct(LightSystem lightSystem)
        {
            var renderComponent = GetComponent<SpriteRenderer>();
            if(renderComponent != null)
                renderComponent.enabled = true;
            
            AdjustScale();
            _lightSystem = lightSystem;
            // Because _lightSystem is already set, enabling a hidden object later registers its
            // light in OnEnable.
            if (!ActiveOnStart)
            {
                gameObject.SetActive(false);
            }
        }

        public void Start()
        {
            // If OnEnable ran before injection, it skipped registration, and this call covers that
            // case.
            if (_lightSystem != null && ActiveOnStart)
            {
                _lightSystem.RegisterLight(transform.position, Radius, gameObject.scene);
            }

        }

        private void AdjustScale()
        {
            if (GetComponent<SpriteRenderer>() != null)
            {
                // Radius 3 with ScaleFactor 0.5 gives a scale of 1.5 on every axis.
                transform.localScale = Radius * Vector3.one * ScaleFactor;
            }
        }
        
        public void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, Radius);
        }

        public void OnEnable()
        {
            Debug.Log("Register light"+name);
            if(_lightSystem != null)
                _lightSystem.RegisterLight(transform.position, Radius, gameObject.scene);
            
            Animate();
        }
        
        private void Animate()
        {
            var renderComponent = GetComponent<SpriteRenderer>();
            if (renderComponent != null)
            {
                var scale = transform.localScale;
                // The current scale becomes the tween target. The sprite grows from zero over 0.5
                // s while its color, reset to white, fades from alpha 0 to 1 over 1.5 s.
                transform.localScale = Vector3.zero;
                transform.DOScale(scale, 0.5f);
                renderComponent.color = new Color(1,1,1,0);
                renderComponent.DOFade(1f, 1.5f);
            }
        }
    }
}
