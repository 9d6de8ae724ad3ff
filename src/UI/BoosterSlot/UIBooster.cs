/*
 * Builds one slot per bonus from the booster manager in Initialize and keeps them in a list so
 * callers can look a slot up by booster type. Construct must run first, because Initialize uses
 * the injected factory and manager.
 */
using System.Collections.Generic;
using Game.Managers.BoosterManager;
using Zenject;

namespace Game.UI.BoosterSlot
{
    public class UIBooster : UnityEngine.MonoBehaviour, IInitializable
    {
        protected BoosterManager _boosterManager;

        private List<UIBoosterSlot> _list = new List<UIBoosterSlot>();
        /// <summary>
        /// Typed as the interface shared by both slot factories, so a subclass can store a
        /// different factory here.
        /// </summary>
        protected UIBoosterSlot.IMyFactory _boosterSlotFactory;

        public virtual void Initialize()
        {
            foreach (var booster in _boosterManager.GetBonuses())
            {
                _list.Add(_boosterSlotFactory.Create(booster));
            }
        }

        public UIBoosterSlot GetSlot(Managers.BoosterManager.Interfaces.BoosterType type)
        {
            // Returns the first slot with a matching type, or null when none matches.
            return _list.Find(x => x.GetBoosterType() == type);
        }

        [Inject]
        public void Construct(UIBoosterSlot.Factory boosterSlotFactory, BoosterManager boosterManager)
        {
            _boosterSlotFactory = boosterSlotFactory;
            _boosterManager = boosterManager;
        }
    }
}
