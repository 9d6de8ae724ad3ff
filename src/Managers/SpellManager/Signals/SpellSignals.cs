/*
 * Signal payloads for spell events: created with its level settings, ready, started with a value,
 * and stopped. Each is identified by spell type.
 */
namespace Game.Managers.SpellManager.Signals
{
	public class SpellCreatedSignal
	{
		public SpellLevelSettings Settings;
	}

	public class SpellReadySignal
	{
		public ESpellType SpellType;
	}

	public class SpellStartedSignal
	{
		public ESpellType SpellType;
		public float Value; // Duration/FireRate/Etc.
	}

	public class SpellStopedSignal
	{
		public ESpellType SpellType;
	}
}
