/*
 * Lists two cabinet-component variants, Old (0) and New (1).
 */
using UnityEngine;

public enum ECabinetComponent
{
    Old,
    New
}
