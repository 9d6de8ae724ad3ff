/*
 * Reports a tutorial start, step or completion to the analytics group on update, then finishes. It
 * rebuilds the tutorial id from the current level and the second underscore-separated part of
 * TutorialId. Both analytics services are resolved from the container at SetOption argument index
 * 7.
 */
using Game.FSMCustom.Interfaces;
using Game.Systems.AnalyticsSystem;
using HutongGames.PlayMaker;
using Zenject;

namespace Game.FSMCustom
{
    [Tooltip("Custom actions"), UIHint(UIHint.Variable)]
    public class SendTutorialAnalyticsEvent : FsmStateAction, ITutorialProvider
    {
        private IGameAnalyticsGroup _analyticsGroup;
        private AnalyticsGlobalContext _analyticsContext;
        
        public FsmString TutorialId;
        public FsmInt StepIndex;
        [ObjectType(typeof(eEventType))]
        public FsmEnum EventType;

        public override void OnUpdate()
        {
            int gameLevel = _analyticsContext.GetCurrentLevel();
            // For example, "level_3_intro" becomes "3_intro" and splits into "3" and "intro", so
            // tutorId is "intro". A null id becomes "noid", which has one part, so tutorId stays
            // "0".
            string[] tutorPart = (TutorialId.Value?.Replace("level_", "") ?? "noid").Split('_');
            string tutorId = "0";
            if (tutorPart.Length > 1)
            {
                tutorId = tutorPart[1];
            }

            // The level comes from the analytics context, not from TutorialId, so at current level
            // 5 the example above sends "level_5_intro".
            string eventTutorialId = $"level_{gameLevel}_{tutorId}";
            
            // A value outside the three cases sends nothing, but the action still finishes.
            switch ((eEventType) EventType.Value)
            {
                case eEventType.TutorialStart:
                    _analyticsGroup?.TutorialStart(eventTutorialId);
                    break;
                case eEventType.TutorialStep:
                    _analyticsGroup?.TutorialStep(eventTutorialId, StepIndex.Value);
                    break;
                case eEventType.TutorialFinished:
                    _analyticsGroup?.TutorialComplete(eventTutorialId);
                    break;
            }
            Finish();
        }
        public void SetOption(params object[] args)
        {
            _analyticsGroup = ((DiContainer)args[7]).Resolve<IGameAnalyticsGroup>();
            _analyticsContext = ((DiContainer)args[7]).Resolve<AnalyticsGlobalContext>();
        }

        public enum eEventType
        {
            TutorialStart,
            TutorialStep,
            TutorialFinished
        }
    }
}
