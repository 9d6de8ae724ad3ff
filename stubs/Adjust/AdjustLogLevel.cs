// Stand-in for com.adjust.sdk.AdjustLogLevel (Adjust attribution SDK): the log level the game sets.
namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Verbose
    }
}
