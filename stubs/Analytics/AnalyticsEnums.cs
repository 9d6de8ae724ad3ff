// Stand-in for the UnityEngine.Analytics enums (Unity Analytics) that the game's analytics interface names.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public enum Gender
    {
        Male,
        Female,
        Unknown
    }

    // No caller names a value of the three enums below; only the types appear in signatures.
    public enum ShareType
    {
        None
    }

    public enum SocialNetwork
    {
        None
    }

    public enum AuthorizationNetwork
    {
        None
    }
}
