/*
 * Destroys its GameObject during Zenject installation when the running platform's flag is set in
 * DestroyOnPlatforms, stripping platform-specific objects from a scene.
 */
using Zenject;
using UnityEngine;

namespace Game.Helpers
{
    public class ObjectDestroyerOnPlatform : MonoInstaller
    {
        public PlatformFlags DestroyOnPlatforms;

        public override void InstallBindings()
        {
            if (DestroyOnPlatforms.HasFlag(ParsePlatform(Application.platform)))
            {
                Destroy(gameObject);
            }
        }

        private PlatformFlags ParsePlatform(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return PlatformFlags.Android;
                case RuntimePlatform.IPhonePlayer:
                    return PlatformFlags.IOS;
                case RuntimePlatform.WindowsPlayer:
                // Linux players and editors count as Windows, and so does any platform not listed
                // here, through the default branch.
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    return PlatformFlags.Windows;
                case RuntimePlatform.Switch:
                    return PlatformFlags.Switch;
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return PlatformFlags.OSX;
                default:
                    return PlatformFlags.Windows;
            }
        }
    }
}
