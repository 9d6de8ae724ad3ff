/*
 * Serializable drop setup: resource prefab, start and end drop positions, and an icon sprite to
 * use instead.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class ResourceDropSettings
    {
        public GameObject ResourcePrefab;
        public Vector3    StartDropPosition;
        public Vector3    EndDropPosition;
        public Sprite     OverrideIcon;
    }
}
