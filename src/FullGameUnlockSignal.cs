/*
 * Empty class with no members; only its type carries meaning.
 */
using Game.Managers.InputManager;

public class FullGameUnlockSignal
{
}
