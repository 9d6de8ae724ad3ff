/*
 * Marks a point on a piece where the referenced neighbouring piece should sit.
 */
using UnityEngine;

namespace Game.Entities.Puzzle
{
    public class JigsawPartSlot : MonoBehaviour
    {
        public JigsawPart slotObject;
    }
}
