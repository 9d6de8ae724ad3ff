/*
 * Pairs a guide state with the button shown while that state is current.
 */
using System;
using UnityEngine.UI;

[Serializable]
public class GuideButton
{
	public GuideButtonState State;

	public Button Button;
}
