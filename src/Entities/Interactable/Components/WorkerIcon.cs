/*
 * A worker icon made of two child objects, one for the enabled look and one for the disabled look,
 * whose sprites come from an IconStack. Enable and Disable show one of the two and record the
 * choice in State, which WorkerIconController sorts by. Unvisible hides both and leaves State
 * unchanged.
 */
using UnityEngine;

namespace Game.Entities.Interactable.Components
{
    [System.Serializable]
    public class IconStack
    {
        public Sprite Enable;
        public Sprite Disable;
    }

    public class WorkerIcon : MonoBehaviour
    {
        [SerializeField] private GameObject _enable;
        [SerializeField] private GameObject _disable;
        /// <summary>
        /// Defaults to Disable, the zero value, until Enable is called.
        /// </summary>
        public EState State;

        public void SetParametrs(Vector3 position, IconStack iconStack)
        {
            transform.position = position;

            // SetParametrs does the work of SetPosition followed by SetIcon; both children need a
            // SpriteRenderer.
            _enable.GetComponent<SpriteRenderer>().sprite = iconStack.Enable;
            _disable.GetComponent<SpriteRenderer>().sprite = iconStack.Disable;
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        public void SetIcon(IconStack iconStack)
        {
            _enable.GetComponent<SpriteRenderer>().sprite = iconStack.Enable;
            _disable.GetComponent<SpriteRenderer>().sprite = iconStack.Disable;
            
        }

        public void Enable()
        {
            _enable.SetActive(true);
            _disable.SetActive(false);
            State = EState.Enable;
        }

        public void Disable()
        {
            _enable.SetActive(false);
            _disable.SetActive(true);
            State = EState.Disable;
        }

        public void Unvisible()
        {
            _enable.SetActive(false);
            _disable.SetActive(false);
        }
        
        public enum EState : int
        {
            Disable = 0,
            Enable = 1,
        }
    }
}
