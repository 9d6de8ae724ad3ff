/*
 * Declares an empty class, TutorialRecArrowManagerInstaller, with no members.
 */
using Zenject;

namespace Game.UI.RecArrows
{
    public class TutorialRecArrowManagerInstaller
    {
    }
}
