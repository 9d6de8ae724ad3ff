/*
 * Main-menu rewards button; clicking it only plays the inherited click sound.
 */
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.MainMenu.RewardsButton
{
    public class UIRewardsButton : UIButton
    {
        public override void OnButtonClick()
        {
        }
    }
}
