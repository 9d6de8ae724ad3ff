/*
 * Starts the Facebook SDK when Zenject initializes this object and records an app activation. The
 * activation happens right away if the SDK is already initialized, or otherwise in the init
 * callback.
 */
using Facebook.Unity;
using UnityEngine;
using Zenject;

namespace Game.Systems.AnalyticsSystem
{
    public class FacebookSDK : IInitializable
    {
        public void Initialize()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(OnFacebookInitialized, OnHideUnity);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        private void OnHideUnity(bool isGameShown) 
        {
        }

        private void OnFacebookInitialized()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                // If initialization failed, no activation is sent and only this error is logged.
                Debug.LogError("Failed to initialize facebook sdk.");
            }
        }
    }
}
