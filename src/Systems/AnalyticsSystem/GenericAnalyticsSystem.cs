/*
 * Turns each IGameAnalytics call into a named event plus an optional parameter dictionary, and
 * hands both to the abstract LogEvent, which a subclass implements to reach an actual backend.
 * Methods that build events are mostly virtual, so a subclass can rename, enrich or drop them.
 * Methods for user properties, flushing, rating, tutorials, ads and revenue are empty by default
 * and do something only if overridden. The class holds no state: every call builds a fresh
 * dictionary and passes it straight through.
 */
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Managers.CurrencyManager;
using UnityEngine.Analytics;

namespace Game.Systems.AnalyticsSystem
{
    /// <summary>
    /// Internal and abstract, so only subclasses in this assembly, such as UnityAnalyticsSystem,
    /// become usable sinks.
    /// </summary>
    internal abstract class GenericAnalyticsSystem : IGameAnalytics
    {
        protected GenericAnalyticsSystem()
        {
        }

        /// <summary>
        /// The single output point for every event built below. parameters is null for events that
        /// carry no data, such as first_interaction, so implementations must accept null.
        /// </summary>
        public abstract void LogEvent(string eventName, Dictionary<string, object> parameters = null);


        /// <summary>
        /// Empty by default, so user properties sent by AnalyticsPropertiesHandler are dropped by
        /// any subclass that does not override this, including UnityAnalyticsSystem.
        /// </summary>
        public virtual void UpdateUserProperties(Dictionary<string, object> properties)
        {
        }

        /// <summary>
        /// Empty by default, so ApplicationQuitHandler's flush on quit or pause has no effect on a
        /// subclass that keeps this.
        /// </summary>
        public virtual void Flush()
        {
        }

        public virtual void Rate(int stars)
        {
        }

        public virtual void SetUserBirthYear(int year)
        {
        }

        public virtual void SetUserId(string userId)
        {
        }

        public virtual void SetUserGender(Gender gender)
        {
        }

        /// <summary>
        /// Only three screen types map to events; for example, EScreenType.PremiumMarket logs
        /// window_shop_visit, while any other value hits default and logs nothing.
        /// </summary>
        public virtual void ScreenVisit(EScreenType screenType)
        {
            switch (screenType)
            {
                case EScreenType.ChestLevel:
                    LogEvent("window_chest_level_visit");
                    break;
                case EScreenType.ChestStar:
                    LogEvent("window_chest_star_visit");
                    break;
                case EScreenType.PremiumMarket:
                    LogEvent("window_shop_visit");
                    break;
                default: return;
            }
        }

        /// <summary>
        /// Uses the same mapping as ScreenVisit with _quit names and adds spent_time; a call with
        /// ChestStar and 30 logs window_chest_star_quit with spent_time 30, and unlisted screens
        /// log nothing.
        /// </summary>
        public virtual void ScreenSpentTime(EScreenType screenType, int screenTime)
        {
            switch (screenType)
            {
                case EScreenType.ChestLevel:
                    LogEvent("window_chest_level_quit", new Dictionary<string, object>
                    {
                        {"spent_time", screenTime}
                    });
                    break;
                case EScreenType.ChestStar:
                    LogEvent("window_chest_star_quit", new Dictionary<string, object>
                    {
                        {"spent_time", screenTime}
                    });
                    break;
                case EScreenType.PremiumMarket:
                    LogEvent("window_shop_quit", new Dictionary<string, object>
                    {
                        {"spent_time", screenTime}
                    });
                    break;
                default: return;
            }
        }

        public virtual void LevelStart(int levelNumber)
        {
            LogEvent("level_start", new Dictionary<string, object>
            {
                {"level_number", levelNumber}
            });
        }

        /// <summary>
        /// All five arguments go in as boxed ints under snake_case keys; a 3-star win on level 12
        /// with 40 left logs level_won with level_number 12, star 3 and time_left 40.
        /// </summary>
        public virtual void LevelWon(int levelNumber, int star, int timeLeft, int timeLeftWithReward,
            int timeToLoseStar)
        {
            LogEvent("level_won", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"star", star},
                {"time_left", timeLeft},
                {"time_left_with_reward", timeLeftWithReward},
                {"time_to_lose_star", timeToLoseStar},
            });
        }

        /// <summary>
        /// The progress argument is logged under the key closeness, here and in every lost or quit
        /// event below.
        /// </summary>
        public virtual void LevelLosed(int levelNumber, int progress)
        {
            LogEvent("level_losed", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"closeness", progress},
            });
        }

        /// <summary>
        /// quitReason is stored as the boxed enum rather than as a string, unlike the ToString()
        /// conversions in other events; how it is rendered depends on LogEvent.
        /// </summary>
        public virtual void LevelQuit(int levelNumber, int progress, ELevelQuitReason quitReason)
        {
            LogEvent("level_quit", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"closeness", progress},
                {"reason", quitReason},
            });
        }
        
        public virtual void PreviousLevelStart(int levelNumber)
        {
            LogEvent("previous_level_start", new Dictionary<string, object>
            {
                {"level_number", levelNumber}
            });
        }

        /// <summary>
        /// Uses the same keys as level_won, but star holds a bool, so consumers of
        /// previous_level_won see true or false where level_won has a number.
        /// </summary>
        public virtual void PreviousLevelWon(int levelNumber, bool star, int timeLeft, int timeLeftWithReward,
            int timeToLoseStar)
        {
            LogEvent("previous_level_won", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"star", star},
                {"time_left", timeLeft},
                {"time_left_with_reward", timeLeftWithReward},
                {"time_to_lose_star", timeToLoseStar},
            });
        }
        
        public virtual void PreviousLevelLosed(int levelNumber, int progress)
        {
            LogEvent("previous_level_losed", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"closeness", progress},
            });
        }

        public virtual void PreviousLevelQuit(int levelNumber, int progress, ELevelQuitReason quitReason)
        {
            LogEvent("previous_level_quit", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"closeness", progress},
                {"reason", quitReason}
            });
        }
        
        /// <summary>
        /// resourceType is converted with ToString(), so the event carries the enum member's name
        /// rather than its numeric value.
        /// </summary>
        public virtual void LevelDeadlockDetected(int levelNumber, EResourceType resourceType)
        {
            LogEvent("deadlock_detected", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"resource_type", resourceType.ToString()}
            });
        }

        public virtual void FirstInteraction()
        {
            LogEvent("first_interaction");
        }

        /// <summary>
        /// The three tutorial methods are empty by default, so tutorial calls produce no event
        /// unless a subclass overrides them.
        /// </summary>
        public virtual void TutorialStart(string tutorialType)
        {
        }

        public virtual void TutorialStep(string tutorialType, int tutorialStep)
        {
        }

        public virtual void TutorialComplete(string tutorialType)
        {
        }

        public virtual void PushNotificationEnable()
        {
            LogEvent("push_notification_enable");
        }

        public virtual void PushNotificationClick(string messageId)
        {
            LogEvent("push_notification_click");
        }

        /// <summary>
        /// The network is sent as its enum name under authentication_network.
        /// </summary>
        public virtual void UserSignup(AuthorizationNetwork network)
        {
            LogEvent("user_signup", new Dictionary<string, object>
            {
                {"authentication_network", network.ToString()}
            });
        }

        /// <summary>
        /// Both enums are sent as names via ToString(); the ids go in as given, so a null id
        /// becomes a null dictionary value.
        /// </summary>
        public virtual void SocialShare(ShareType shareType, SocialNetwork socialNetwork, string senderId,
            string recipientId)
        {
            LogEvent("social_share", new Dictionary<string, object>
            {
                {"share_type", shareType.ToString()},
                {"social_network", socialNetwork.ToString()},
                {"sender_id", senderId},
                {"recipientId", recipientId},
            });
        }

        public virtual void SocialAccept(ShareType shareType, SocialNetwork socialNetwork, string senderId,
            string recipientId)
        {
            LogEvent("social_accept", new Dictionary<string, object>
            {
                {"share_type", shareType.ToString()},
                {"social_network", socialNetwork.ToString()},
                {"sender_id", senderId},
                {"recipientId", recipientId},
            });
        }

        public virtual void CurrencyPurchase(int currencyAdded, string productId)
        {
            LogEvent("currency_purchase", new Dictionary<string, object>
            {
                {"currency_added", currencyAdded},
                {"product_id", productId}
            });
        }

        /// <summary>
        /// Not virtual, so subclasses cannot override it; reason is logged under the key state as a
        /// boxed enum.
        /// </summary>
        public void CurrencyForFree(int currencyAdded, EBuyItemReason reason)
        {
            LogEvent("currency_for_free", new Dictionary<string, object>
            {
                {"currency_added", currencyAdded},
                {"state", reason},
            });
        }

        public virtual void ItemPurchase(EAnalyticsItemType itemType, int count, float price)
        {
            LogEvent("item_purchase", new Dictionary<string, object>
            {
                {"item_type", itemType},
                {"count", count},
                {"price", price}
            });
        }

        /// <summary>
        /// Also not virtual; item_type and reason hold the boxed enums themselves.
        /// </summary>
        public void ItemForFree(EAnalyticsItemType itemType, int count, EBuyItemReason reason)
        {
            LogEvent("item_for_free", new Dictionary<string, object>
            {
                {"item_type", itemType},
                {"count", count},
                {"reason", reason},
            });
        }

        /// <summary>
        /// Converts itemType to its name, unlike item_purchase and item_for_free, which store the
        /// enum itself.
        /// </summary>
        public virtual void ItemSpent(EAnalyticsItemType itemType)
        {
            LogEvent("spent_item", new Dictionary<string, object>
            {
                {"item_type", itemType.ToString()}
            });
        }

        /// <summary>
        /// Both floats are boxed as floats; price here is not the decimal used by LogRevenue.
        /// </summary>
        public virtual void PurchaseLife(float timeToRestore, float price)
        {
            LogEvent("purchase_lifes", new Dictionary<string, object>
            {
                {"time_to_restore", timeToRestore},
                {"price", price}
            });
        }

        /// <summary>
        /// The five ad methods are empty by default and log nothing unless a subclass overrides
        /// them.
        /// </summary>
        public virtual void AdOffer()
        {
        }

        public virtual void AdStart()
        {
        }

        public virtual void AdComplete()
        {
        }

        public virtual void AdSkip()
        {
        }

        public virtual void PostAdAction()
        {
        }

        /// <summary>
        /// Logs only level_number, under the same key the level events use.
        /// </summary>
        public virtual void TaskCancelled(int levelNumber)
        {
            LogEvent("task_canceled", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
            });
        }

        public virtual void SupportButtonClick(int level)
        {
            LogEvent("support_button", new Dictionary<string, object>
            {
                {"level_number", level},
            });
        }

        public virtual void PrivacyButtonClick()
        {
            LogEvent("privacy_button");
        }

        /// <summary>
        /// Empty by default, so revenue, including the receipt and signature, reaches a backend
        /// only through a subclass override.
        /// </summary>
        public virtual void LogRevenue(CurrencyManager.CurrencyType currencyType, string productId, int quantity,
            decimal price,
            string receipt,
            string receiptSignature)
        {
        }
    }
}
