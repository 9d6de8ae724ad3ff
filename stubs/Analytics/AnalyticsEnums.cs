// Stand-in for the UnityEngine.Analytics enums (Unity Analytics) that the game's analytics interface names.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    // No caller names a value of the four enums below; only the types appear in signatures.
    public enum Gender
    {
    }

    public enum ShareType
    {
    }

    public enum SocialNetwork
    {
    }

    public enum AuthorizationNetwork
    {
    }
}
