/*
 * Component whose SendAchievementSignal fires an AchievementProgressedSignal carrying its
 * inspector-set Event and Count, which defaults to 1.
 */
using Game.Managers.SocialPlatformManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.AchievementManager
{
	public class AchievementSignalSender : MonoBehaviour
	{
		public string Event;
		
		public int Count = 1;
		
		private SignalBus _signalBus;
		
		[Inject]
		public void Construct(SignalBus signalBus)
		{
			_signalBus = signalBus;
		}

		public void SendAchievementSignal()
		{
			_signalBus.Fire(new AchievementProgressedSignal() {Event = Event, Count = Count});
		}
	}
}
