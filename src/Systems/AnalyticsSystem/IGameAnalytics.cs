/*
 * Analytics sink grouped by topic: user properties and identity, screen visits and time, level and
 * previous-level outcomes, deadlocks, tutorial steps, push notifications, social events, purchases
 * and free grants, spent items, ads and revenue logging. Flush is a separate call from the event
 * methods.
 */
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Managers.CurrencyManager;
using UnityEngine.Analytics;

namespace Game.Systems.AnalyticsSystem
{
    public interface IGameAnalytics
    {
        void UpdateUserProperties(Dictionary<string, object> properties);
        void Flush();

        void SetUserBirthYear(int year);
        void SetUserId(string userId);
        void SetUserGender(Gender gender);

        // screen view
        void ScreenVisit(EScreenType screenType);
        void ScreenSpentTime(EScreenType screenType, int screenTime);
        
        // levels
        void LevelStart(int levelNumber);
        /// <summary>
        /// LevelWon reports stars as an int count, while PreviousLevelWon reports a star only as a
        /// bool.
        /// </summary>
        void LevelWon(int levelNumber, int star, int timeLeft, int timeLeftWithReward, int timeToLoseStar);
        /// <summary>
        /// Losses and quits carry an int progress alongside the level number.
        /// </summary>
        void LevelLosed(int levelNumber, int progress);
        void LevelQuit(int levelNumber, int progress, ELevelQuitReason quitReason);
        
        // previous level
        void PreviousLevelStart(int levelNumber);
        void PreviousLevelWon(int levelNumber, bool star, int timeLeft, int timeLeftWithReward, int timeToLoseStar);
        void Rate(int stars);
        void PreviousLevelLosed(int levelNumber, int progress);
        void PreviousLevelQuit(int levelNumber, int progress, ELevelQuitReason quitReason);
                
        /// <summary>
        /// Takes the level number and the resource type involved.
        /// </summary>
        void LevelDeadlockDetected(int levelNumber, EResourceType resourceType);

        // touch
        void FirstInteraction();

        // tutorial
        void TutorialStart(string tutorialType);
        void TutorialStep(string tutorialType, int tutorialStep);
        void TutorialComplete(string tutorialType);

        // push notifications
        void PushNotificationEnable();
        void PushNotificationClick(string messageId);

        // business events
        void UserSignup(AuthorizationNetwork network);
        void SocialShare(ShareType shareType, SocialNetwork socialNetwork, string senderId, string recipientId);
        void SocialAccept(ShareType shareType, SocialNetwork socialNetwork, string senderId, string recipientId);
        
        // iap
        void CurrencyPurchase(int currencyAdded, string productId);
        /// <summary>
        /// Free grants carry an EBuyItemReason in place of a product id or price.
        /// </summary>
        void CurrencyForFree(int currencyAdded, EBuyItemReason reason);
        void ItemPurchase(EAnalyticsItemType itemType, int count, float price);
        void ItemForFree(EAnalyticsItemType itemType, int count, EBuyItemReason reason);
        void ItemSpent(EAnalyticsItemType itemType);
        /// <summary>
        /// timeToRestore and price are floats here, while LogRevenue takes its price as a decimal.
        /// </summary>
        void PurchaseLife(float timeToRestore, float price);

        // advertisement
        void AdOffer();
        void AdStart();
        void AdComplete();
        void AdSkip();
        void PostAdAction();

        // custom business events
        void TaskCancelled(int level);

        void SupportButtonClick(int level);
        void PrivacyButtonClick();

        /// <summary>
        /// Carries the store receipt and its signature with currency, product, quantity and decimal
        /// price. These match the fields of BuyResultArgs.
        /// </summary>
        void LogRevenue(CurrencyManager.CurrencyType currencyType, string productId,
            int quantity, decimal price, string receipt, string receiptSignature);
    }
}
