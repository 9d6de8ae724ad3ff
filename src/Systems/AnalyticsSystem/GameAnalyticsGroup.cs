/*
 * Fans each analytics call out to every sink in a fixed array, so callers make one call and all
 * backends receive it. Every method walks the array in order and forwards its arguments unchanged;
 * nothing is filtered, reordered, buffered or converted here. The array is the only state, and the
 * constructor sets it once. Because the group itself implements IGameAnalytics, it can be handed
 * anywhere a single sink is expected.
 */
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Managers.CurrencyManager;
using UnityEngine.Analytics;


namespace Game.Systems.AnalyticsSystem
{
    /// <summary>
    /// Implements IGameAnalyticsGroup so handlers can inject it, and IGameAnalytics so its method
    /// set matches each sink's exactly; adding a member to IGameAnalytics means adding one here
    /// too, or the class stops compiling.
    /// </summary>
    public class GameAnalyticsGroup : IGameAnalyticsGroup, IGameAnalytics
    {
        /// <summary>
        /// Sinks in call order. The array reference is kept as given, not copied, so later writes
        /// to the caller's array change which sinks receive events. A null array makes the first
        /// forwarded call throw NullReferenceException, and an empty one makes every call a no-op.
        /// </summary>
        private readonly IGameAnalytics[] _analyticSystems;

        /// <summary>
        /// Nothing is validated here; a null element fails only when a call reaches it, after the
        /// earlier sinks have already received that call.
        /// </summary>
        public GameAnalyticsGroup(IGameAnalytics[] _analyticSystems)
        {
            this._analyticSystems = _analyticSystems;
        }

        /// <summary>
        /// Every sink gets the same dictionary instance, so a sink that modifies it changes what
        /// the sinks after it see.
        /// </summary>
        public void UpdateUserProperties(Dictionary<string, object> properties)
        {
            // If a sink throws, the exception leaves this loop and the sinks after it never
            // receive the call; the same holds for every forwarding loop below.
            foreach (var system in _analyticSystems)
            {
                system.UpdateUserProperties(properties);
            }
        }

        /// <summary>
        /// A sink with no flush behaviour of its own does nothing here, for example a
        /// GenericAnalyticsSystem subclass that does not override Flush.
        /// </summary>
        public void Flush()
        {
            foreach (var system in _analyticSystems)
            {
                system.Flush();
            }
        }
        
        public void SetUserBirthYear(int year)
        {
            foreach (var system in _analyticSystems)
            {
                system.SetUserBirthYear(year);
            }
        }

        public void SetUserId(string userId)
        {
            foreach (var system in _analyticSystems)
            {
                system.SetUserId(userId);
            }
        }

        public void SetUserGender(Gender gender)
        {
            foreach (var system in _analyticSystems)
            {
                system.SetUserGender(gender);
            }
        }

        /// <summary>
        /// Each sink decides which screen types produce events; the group forwards all of them,
        /// including types a sink ignores.
        /// </summary>
        public void ScreenVisit(EScreenType screenType)
        {
            foreach (var system in _analyticSystems)
            {
                system.ScreenVisit(screenType);
            }
        }

        /// <summary>
        /// screenTime is passed through with no conversion or rounding.
        /// </summary>
        public void ScreenSpentTime(EScreenType screenType, int screenTime)
        {
            foreach (var system in _analyticSystems)
            {
                system.ScreenSpentTime(screenType, screenTime);
            }
        }

        public void LevelStart(int levelNumber)
        {
            foreach (var system in _analyticSystems)
            {
                system.LevelStart(levelNumber);
            }
        }

        /// <summary>
        /// All five star and timing values reach every sink unchanged; the group computes none of
        /// them.
        /// </summary>
        public void LevelWon(int levelNumber, int star, int timeLeft, int timeLeftWithReward, int timeToLoseStar)
        {
            foreach (var system in _analyticSystems)
            {
                system.LevelWon(levelNumber, star, timeLeft, timeLeftWithReward, timeToLoseStar);
            }
        }

        public void LevelLosed(int levelNumber, int progress)
        {
            foreach (var system in _analyticSystems)
            {
                system.LevelLosed(levelNumber, progress);
            }
        }

        /// <summary>
        /// The handlers in this system call this for quits during the current level, passing a
        /// reason such as CloseApp or QuitToMenu.
        /// </summary>
        public void LevelQuit(int levelNumber, int progress, ELevelQuitReason quitReason)
        {
            foreach (var system in _analyticSystems)
            {
                system.LevelQuit(levelNumber, progress, quitReason);
            }
        }

        public void PreviousLevelStart(int levelNumber)
        {
            foreach (var system in _analyticSystems)
            {
                system.PreviousLevelStart(levelNumber);
            }
        }

        /// <summary>
        /// Unlike LevelWon, star is a bool here, and it is forwarded as a bool.
        /// </summary>
        public void PreviousLevelWon(int levelNumber, bool star, int timeLeft, int timeLeftWithReward, int timeToLoseStar)
        {
            foreach (var system in _analyticSystems)
            {
                system.PreviousLevelWon(levelNumber, star, timeLeft, timeLeftWithReward, timeToLoseStar);
            }
        }

        public void Rate(int stars)
        {
            foreach (var system in _analyticSystems)
            {
                system.Rate(stars);
            }
        }

        public void PreviousLevelLosed(int levelNumber, int progress)
        {
            foreach (var system in _analyticSystems)
            {
                system.PreviousLevelLosed(levelNumber, progress);
            }
        }

        /// <summary>
        /// The quit handlers call this instead of LevelQuit when the level context reports that a
        /// previous level is playing, so each quit they report reaches sinks through exactly one of
        /// the two methods.
        /// </summary>
        public void PreviousLevelQuit(int levelNumber, int progress, ELevelQuitReason quitReason)
        {
            foreach (var system in _analyticSystems)
            {
                system.PreviousLevelQuit(levelNumber, progress, quitReason);
            }
        }

        /// <summary>
        /// resourceType is forwarded as the enum; converting it to text is left to each sink.
        /// </summary>
        public void LevelDeadlockDetected(int levelNumber, EResourceType resourceType)
        {
            foreach (var system in _analyticSystems)
            {
                system.LevelDeadlockDetected(levelNumber, resourceType);
            }
        }

        public void FirstInteraction()
        {
            foreach (var system in _analyticSystems)
            {
                system.FirstInteraction();
            }
        }

        public void TutorialStart(string tutorialType)
        {
            foreach (var system in _analyticSystems)
            {
                system.TutorialStart(tutorialType);
            }
        }

        public void TutorialStep(string tutorialType, int tutorialStep)
        {
            foreach (var system in _analyticSystems)
            {
                system.TutorialStep(tutorialType, tutorialStep);
            }
        }

        public void TutorialComplete(string tutorialType)
        {
            foreach (var system in _analyticSystems)
            {
                system.TutorialComplete(tutorialType);
            }
        }

        public void PushNotificationEnable()
        {
            foreach (var system in _analyticSystems)
            {
                system.PushNotificationEnable();
            }
        }

        public void PushNotificationClick(string messageId)
        {
            foreach (var system in _analyticSystems)
            {
                system.PushNotificationClick(messageId);
            }
        }

        public void UserSignup(AuthorizationNetwork network)
        {
            foreach (var system in _analyticSystems)
            {
                system.UserSignup(network);
            }
        }

        /// <summary>
        /// Sender and recipient ids are passed through as given, including null.
        /// </summary>
        public void SocialShare(ShareType shareType, SocialNetwork socialNetwork, string senderId, string recipientId)
        {
            foreach (var system in _analyticSystems)
            {
                system.SocialShare(shareType, socialNetwork, senderId, recipientId);
            }
        }

        public void SocialAccept(ShareType shareType, SocialNetwork socialNetwork, string senderId, string recipientId)
        {
            foreach (var system in _analyticSystems)
            {
                system.SocialAccept(shareType, socialNetwork, senderId, recipientId);
            }
        }

        public void CurrencyPurchase(int currencyAdded, string productId)
        {
            foreach (var system in _analyticSystems)
            {
                system.CurrencyPurchase(currencyAdded, productId);
            }
        }

        public void CurrencyForFree(int currencyAdded, EBuyItemReason reason)
        {
            foreach (var system in _analyticSystems)
            {
                system.CurrencyForFree(currencyAdded, reason);
            }
        }

        /// <summary>
        /// price is a float here, while LogRevenue takes a decimal; each value keeps its type
        /// through the group.
        /// </summary>
        public void ItemPurchase(EAnalyticsItemType itemType, int count, float price)
        {
            foreach (var system in _analyticSystems)
            {
                system.ItemPurchase(itemType, count, price);
            }
        }

        public void ItemForFree(EAnalyticsItemType itemType, int count, EBuyItemReason reason)
        {
            foreach (var system in _analyticSystems)
            {
                system.ItemForFree(itemType, count, reason);
            }
        }

        public void ItemSpent(EAnalyticsItemType itemType)
        {
            foreach (var system in _analyticSystems)
            {
                system.ItemSpent(itemType);
            }
        }

        public void PurchaseLife(float timeToRestore, float price)
        {
            foreach (var system in _analyticSystems)
            {
                system.PurchaseLife(timeToRestore, price);
            }
        }

        /// <summary>
        /// The ad methods carry no arguments; each sink decides whether they produce events.
        /// </summary>
        public void AdOffer()
        {
            foreach (var system in _analyticSystems)
            {
                system.AdOffer();
            }
        }

        public void AdStart()
        {
            foreach (var system in _analyticSystems)
            {
                system.AdStart();
            }
        }

        public void AdComplete()
        {
            foreach (var system in _analyticSystems)
            {
                system.AdComplete();
            }
        }

        public void AdSkip()
        {
            foreach (var system in _analyticSystems)
            {
                system.AdSkip();
            }
        }

        public void PostAdAction()
        {
            foreach (var system in _analyticSystems)
            {
                system.PostAdAction();
            }
        }

        public void TaskCancelled(int level)
        {
            foreach (var system in _analyticSystems)
            {
                system.TaskCancelled(level);
            }
        }

        public void SupportButtonClick(int level)
        {
            foreach (var system in _analyticSystems)
            {
                system.SupportButtonClick(level);
            }
        }

        public void PrivacyButtonClick()
        {
            foreach (var system in _analyticSystems)
            {
                system.PrivacyButtonClick();
            }
        }

        /// <summary>
        /// Receipt and signature strings go to every sink; a sink that keeps
        /// GenericAnalyticsSystem's empty default drops them.
        /// </summary>
        public void LogRevenue(CurrencyManager.CurrencyType currencyType, string productId, int quantity, decimal price, string receipt, string receiptSignature)
        {
            foreach (var system in _analyticSystems)
            {
                system.LogRevenue(currencyType, productId, quantity, price, receipt, receiptSignature);
            }
        }
    }
}
