/*
 * Main-menu button whose click only plays the inherited click sound.
 */
using UnityEngine;
using Zenject;
namespace Game.UI.MainMenu.CommunityButton
{
    public class UICommunityButton  : UIButton
    {
        public override void OnButtonClick()
        {
        }
    }
}
