/*
 * Exit window variant that keeps the base header but swaps the body label for the simple-exit text
 * key.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ExitWindow
{
    public class ExitSimpleWindow : ExitWindow
    {
        protected override void Localize()
        {
            base.Localize();
            _label.text = _localizationSystem._(_localKitPreffix + "label_simple");
        }
    }
}
