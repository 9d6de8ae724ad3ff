/*
 * Editor-created asset holding a level number and a list of recorded objects, each with a name
 * string, a position and a record type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Managers.TutorialRecordManager
{
    [CreateAssetMenu(fileName = "LevelRec", menuName = "TutorialLevelRec/TutorialLevelRec")]
    public class TutorialLevelRec : ScriptableObject
    {
        [SerializeField] public int Level;
        [SerializeField] public List<ObjectRec> _RecsList = new List<ObjectRec>();
    }

    [Serializable]
    public class ObjectRec
    {
        public string Object;
        public Vector3 Position;
        public ERecordType RecordType;
    }
}
