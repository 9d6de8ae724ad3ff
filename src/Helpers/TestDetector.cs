/*
 * Reports test mode when the active scene's name starts with InitTest and its path does not
 * contain Zenject.
 */
using UnityEngine.SceneManagement;

namespace Game.Helpers
{
    public static class TestDetector
    {
        public static bool CheckTestMode()
        {
            if (SceneManager.GetActiveScene().name.StartsWith("InitTest"))
            {
                if (!SceneManager.GetActiveScene().path.Contains("Zenject"))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
