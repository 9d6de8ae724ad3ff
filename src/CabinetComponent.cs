/*
 * Holds a component state enum value and a Vector3 hint position, both set in the inspector.
 */
using UnityEngine;

public class CabinetComponent : MonoBehaviour
{
    public ECabinetComponent ComponentState;
    public Vector3 HintPosition;
}
