/*
 * Slides scroll content horizontally toward a target position with a tween.
 */
using Game.Managers.GameManager;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using DG.Tweening;
using Zenject;

namespace Game.UI.MainMenu
{
    public class UIScrollContent : MonoBehaviour
    {
        public ScrollRect ScrollRect;
        public RectTransform Content;
        
        private float       _width;

        [Inject]
        public void Construct()
        {
        }

        public void SetAlignment(Vector3 position)
        {
            // Only x is used, clamped to half the content width on either side: with a width of
            // 800, an x of 500 becomes 400. DOComplete first finishes any running tween, so the
            // new 0.5-second move starts from its end.
            float x = position.x;
            Content.DOComplete();
            if (x > Content.sizeDelta.x / 2)
            {
                x = Content.sizeDelta.x / 2;
            }
            else if (x < -Content.sizeDelta.x / 2)
            {
                x = -Content.sizeDelta.x / 2;
            }

            Vector3 direction = x * Vector3.right;

            Content.DOAnchorPos3D(direction, 0.5f);
        }
    }
}
