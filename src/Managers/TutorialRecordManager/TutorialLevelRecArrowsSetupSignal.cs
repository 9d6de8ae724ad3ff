/*
 * Signal carrying a list of recorded objects to its subscribers.
 */
using System.Collections.Generic;

namespace Game.Managers.TutorialRecordManager
{
    public class TutorialLevelRecArrowsSetupSignal
    {
        public List<ObjectRec> CurrentLevelRec;
    }
}
