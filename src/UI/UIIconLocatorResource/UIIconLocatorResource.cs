/*
 * Loads UI sprites from Resources asynchronously. Each getter builds a path from a folder prefix
 * and a name, starts Resources.LoadAsync, and passes the loaded asset to the callback on
 * completion. Dispose sets a flag that suppresses any callback whose load finishes afterwards;
 * loads already started still run.
 */
using System;
using Game.Effects.FXOutline;
using Game.Entities.Enums;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.SpellManager;
using Game.UI.Hint;
using Game.UI.Interfaces;
using UnityEngine;

namespace Game.UI.UIIconLocatorResource
{
	public class UIIconLocatorResource : IUIIconLocator, IDisposable
	{
		/// <summary>
		/// Set once by Dispose and never cleared, so a disposed locator delivers no more sprites
		/// from the loading getters.
		/// </summary>
		bool _isDisposed;

		public void Dispose()
		{
			this._isDisposed = true;
		}
		
		public void GetResourceIconAsync(EResourceType resourceType, Action<Sprite> callback)
		{
			// An enum concatenated into the path uses its name, so a value named X loads
			// "Icons/Resources/X". The callback gets null if no Sprite exists at that path.
			Resources.LoadAsync<Sprite>("Icons/Resources/" + resourceType).completed += x =>
			{
				if (!this._isDisposed)
				{
					// The completed event passes the base AsyncOperation, so it is cast back to
					// ResourceRequest to reach the asset.
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}

		public void GetGamepadIconAsync(string actionType, Action<Sprite> callback)
		{
			Resources.LoadAsync<Sprite>("Icons/GamepadButtonIcons/" + actionType).completed += x => 
			{ 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}
		
		public void GetStandIconAsync(string standIcon, Action<Sprite> callback)
		{
			Resources.LoadAsync<Sprite>("Icons/ResourceStand/" + standIcon).completed += x => { 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}

		public void GetGoalIconAsync(IGoal goal, Action<Sprite> callback)
		{
			// The path comes from the goal's own icon name. The string overload below uses a name
			// directly under the same folder.
			Resources.LoadAsync<Sprite>("Icons/Goals/" + goal.GetGoalIcon()).completed += x =>
			{ 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}

		public void GetGoalIconAsync(string goalIcon, Action<Sprite> callback)
		{
			Resources.LoadAsync<Sprite>("Icons/Goals/" + goalIcon).completed += x =>
			{ 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}
		
		public void GetBoosterIconAsync(IBooster booster, string syffix, Action<Sprite> callback)
		{
			// The suffix is appended straight after the icon name with no separator, so icon "A"
			// with suffix "_b" loads "Icons/Boosters/A_b".
			Resources.LoadAsync<Sprite>("Icons/Boosters/" + booster.GetBoosterIcon() + syffix).completed += x =>
			{ 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}
		
		public void GetBonusIconAsync(IBonus bonus, string syffix, Action<Sprite> callback)
		{
			// Follows the same naming rule as the booster icons, under "Icons/Bonus/".
			Resources.LoadAsync<Sprite>("Icons/Bonus/" + bonus.GetBonusIcon() + syffix).completed += x =>
			{ 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}

		public void GetWorkerIconAsync(EWorkerType worker, Action<Sprite> callback)
		{
			Resources.LoadAsync<Sprite>($"Icons/Worker/{worker}").completed += x =>
			{ 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}

		public void GetIconToStringAsync(string name, Action<Sprite> callback)
		{
			// Takes a full Resources path with no folder prefix.
			Resources.LoadAsync<Sprite>(name).completed += x =>
			{ 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest)x;
					callback(result.asset as Sprite);
				}
			}; 
		}
		
		public void GetHintIconAsync(UIHint.UIHintType hint, Action<Sprite> callback)
		{
			// If the hint value prints as comma-separated names, as a combined flags value does,
			// the names are joined with no separator, so "A, B" loads "Hints/AB".
			Resources.LoadAsync<Sprite>("Hints/" + hint.ToString().Replace(", ", "")).completed += x =>
			{				
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}

		public void GetFlyingResourceIconAsync(EResourceEffectType resourceType, int num, Action<Sprite> callback)
		{
			// The number is appended to the effect name, so type "A" with num 2 loads
			// "Icons/ResourcesFlying/A2".
			Resources.LoadAsync<Sprite>($"Icons/ResourcesFlying/{resourceType.ToString()}{num}").completed += x =>
			{
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}

		public void GetFlyingResourceGoldIconAsync(EResourceEffectType resourceType, int num, Action<Sprite> callback)
		{
		}

		public void GetResourceIconMiniAsync(EResourceType resourceType, Action<Sprite> callback)
		{
		}

		public void GetSpellIconAsync(ESpellType type, string syffix, Action<Sprite> callback)
		{
		}

		public void GetSpellBackIconAsync(ESpellType type, string syffix, Action<Sprite> callback)
		{
		}
		
		public void GetResourceTapIconAsync(EResourceType resourceType, Action<Sprite> callback)
		{
			// Tap icons sit in the root Resources folder "Tap", not under "Icons".
			Resources.LoadAsync<Sprite>("Tap/" + resourceType).completed += x =>
			{ 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}

		public void GetOutlineIconAsync(FXOutline.EOutlineType type, FXOutline.EOutlineThickness thickness, Action<Sprite> callback)
		{
			// Both enum names follow "Outline" with no separator, so names A and B load
			// "Outline/OutlineAB".
			Resources.LoadAsync<Sprite>("Outline/Outline" + type + thickness).completed += x =>
			{ 
				if (!this._isDisposed)
				{
					var result = (ResourceRequest) x;
					callback(result.asset as Sprite);
				}
			}; 
		}
	}
}
