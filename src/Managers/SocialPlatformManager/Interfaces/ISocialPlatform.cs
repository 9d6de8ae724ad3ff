/*
 * Byte storage by save name on a social platform. Load returns its data through an out parameter,
 * and IsAuthenticated reports the sign-in state.
 */
namespace Game.Managers.SocialPlatformManager.Interfaces
{
    public interface ISocialPlatform
    {
	    bool IsAuthenticated { get; }
	    void Load(string saveName, out byte[] output);
	    void Save(string saveName, byte[] info);
	    bool HasKey(string s);
    }
};
