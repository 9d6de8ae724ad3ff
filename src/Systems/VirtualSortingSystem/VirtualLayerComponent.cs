/*
 * Keeps a GameObject's world z fixed to a depth taken from its serialized virtual layer, and
 * checks it again in every LateUpdate.
 */
using UnityEngine;
using System;
using Zenject;

namespace Game.Systems.VirtualSortingSystem
{
    public class VirtualLayerComponent : MonoBehaviour
    {
        [SerializeField]
        private EVirtualLayer _layer = EVirtualLayer.Layer5;

        [Inject]
        public void Construct()
        {
        }
            
        private void LateUpdate()
        {
            var ownPosition = transform.position;
            // Each layer step moves the object 100 units towards the camera: an enum value of 3
            // gives z = -300.
            var fixedZ = (int)_layer * -100.0f;
            // The position is only written when it has drifted, so an unchanged z costs no
            // transform write.
            if (Math.Abs(fixedZ - ownPosition.z) > Mathf.Epsilon)
            {
                ownPosition.z     = fixedZ;
                transform.position = ownPosition;
            }
        }
    }
}
