/*
 * Tests the OpenDialogue tutorial action inside a small FSM that starts on ON_GAME_STARTED. The
 * dialogue window shows its nodes in turn while the game is paused, and the action reports
 * FINISHED only after the window has faded. The second test checks that a dialogue closed early
 * does not carry its remaining nodes into the next one.
 */
using Game.FSMCustom;
using Game.Managers.GameManager;
using Game.Tests.Support;
using Game.UI.Windows;
using Game.UI.Windows.DialogueWindow;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Tutorial
{
    public class DialogueTests
    {
        /// <summary>
        /// Reads the text currently shown in the dialogue window's DialogueText/Text child.
        /// </summary>
        private static string Line(LevelHost level) => level.Resolve<WindowManager>().GetWindow<DialogueWindow>().transform.Find("DialogueText/Text").GetComponent<Text>().text;

        [Fact]
        public void ADialogueStep_ShowsItsNodesInTurn_AndTheTutorialGoesOnOnceTheWindowHasFaded()
        {
            using var level = new LevelHost(build: TutorialKit.With(LevelHost.SmallLevel, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Talk");
                fsm.AddState("Talk", new OpenDialogue {DialogueId = "level_1_intro"}).AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            level.Start();
            Assert.True(level.IsShown<DialogueWindow>());
            Assert.True(level.Resolve<GamePauseManager>().IsPaused());
            Assert.Equal("The storm took our wood. Help us!", Line(level));

            level.Click<DialogueWindow>("Next");
            Assert.Equal("I will clear the road.", Line(level));
            // Pressing NextOnText on the last node closes the window.
            level.Click<DialogueWindow>("NextOnText");
            Assert.False(level.IsShown<DialogueWindow>());
            // The step is still Talk right after closing, because FINISHED is sent only once the
            // fade has run; the next wait allows up to 60 frames for that.
            Assert.Equal("Talk", TutorialKit.Step);

            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 60));
            Assert.False(level.Resolve<WindowManager>().GetWindow<DialogueWindow>().gameObject.activeSelf);
        }

        [Fact]
        public void ClosingADialogueEarly_DropsItsLastNodes_SoTheNextDialogueStepStartsWithItsOwnFirstNode()
        {
            using var level = new LevelHost(build: TutorialKit.With(LevelHost.SmallLevel, fsm =>
            {
                fsm.AddState("Wait").AddTransition("ON_GAME_STARTED", "Intro");
                fsm.AddState("Intro", new OpenDialogue {DialogueId = "level_1_intro"}).AddTransition("FINISHED", "Outro");
                fsm.AddState("Outro", new OpenDialogue {DialogueId = "level_1_outro"}).AddTransition("FINISHED", "Done");
                fsm.AddState("Done");
            }));
            level.Start();

            level.Click<DialogueWindow>("Close");
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Outro", 60));

            Assert.True(level.IsShown<DialogueWindow>());
            // This text comes from the first node of level_1_outro, not from the nodes the intro
            // left unread.
            Assert.Equal("The road is clear. Thank you!", Line(level));
            level.Click<DialogueWindow>("Next");
            Assert.True(level.RunUntil(() => TutorialKit.Step == "Done", 60));
        }
    }
}
