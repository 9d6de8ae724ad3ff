/*
 * Adjust SDK environment: Sandbox, which is 0 and the default, or Production.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}
