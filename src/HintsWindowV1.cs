/*
 * Guide button Off/On states, and button types NotDefined, Previous and Next.
 */
using UnityEngine;

public enum GuideButtonState
{
    Off,
    On
}

public enum ButtonTypes
{
    NotDefined,
    Previous,
    Next
}
