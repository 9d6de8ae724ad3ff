/*
 * Tests of the main and interface cameras. The first test sets the screen resolution before and
 * during the host's run and checks both orthographic sizes after a frame. The second test zooms
 * the main camera and fires shake signals, then checks the camera's size and position frame by
 * frame.
 */
using Game.Managers.CameraManager;
using Game.Managers.CameraManager.Signals;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Meta
{
    public class CameraTests
    {
        [Fact]
        public void CameraSizes_FollowTheAspectRatio_AlsoWhenTheWindowChanges()
        {
            // The resolution is set before the host starts, so the first frame already sees 16:9,
            // where both sizes are 7.7.
            Screen.SetResolution(1920, 1080, false);
            using var game = new GameHost();
            EngineLoop.Frame();
            Camera main = game.Resolve<MainCamera>().GetView();
            Camera hud = game.Resolve<InterfaceCamera>().GetView().GetUnityView();
            Assert.Equal((7.7f, 7.7f), (main.orthographicSize, hud.orthographicSize));

            Screen.SetResolution(1024, 768, false);
            EngineLoop.Frame();

            // At 4:3 both sizes grow to between 8.8 and 9, with a sum of 17.8.
            Assert.Equal(17.8f, main.orthographicSize + hud.orthographicSize, 3);
            Assert.InRange(main.orthographicSize, 8.8f, 9f);
            Assert.InRange(hud.orthographicSize, 8.8f, 9f);
            // At 2560x1080, wider than 16:9, both sizes fall back to 7.7 rather than shrinking
            // further.
            Screen.SetResolution(2560, 1080, false);
            EngineLoop.Frame();
            Assert.Equal((7.7f, 7.7f), (main.orthographicSize, hud.orthographicSize));
        }

        [Fact]
        public void TheMainCamera_ZoomsFromItsBaseSize_AndShakesOnceAtATime()
        {
            using var game = new GameHost();
            EngineLoop.Frame();
            var camera = game.Resolve<MainCamera>();
            // Zoom(2, 0.5) takes the size from 5 toward 10 over frames, and after ten frames it
            // lies strictly between them.
            camera.Zoom(2, 0.5f);
            EngineLoop.Frames(10);
            Assert.InRange(camera.GetView().orthographicSize, 5.01f, 9.99f);
            Assert.True(game.RunUntil(() => camera.GetView().orthographicSize == 10, 40));
            // Zoom(1, 0) sets 5 at once, so the factor applies to the base size and a zero
            // duration needs no frame.
            camera.Zoom(1, 0);
            Assert.Equal(5, camera.GetView().orthographicSize);

            Transform view = camera.GetView().transform;
            Vector3 rest = view.position;
            var bus = game.Resolve<SignalBus>();
            // The first shake must move the view within 10 frames.
            bus.Fire(new CameraShakedSignal { Time = 1, Force = 2 });
            Assert.True(game.RunUntil(() => view.position != rest, 10));
            EngineLoop.Frames(30);
            // The second shake is fired while the first is still running. The view returns to rest
            // within 40 frames and stays there for 30 more, so the second shake did not start.
            bus.Fire(new CameraShakedSignal { Time = 3, Force = 2 });
            Assert.True(game.RunUntil(() => view.position == rest, 40));
            EngineLoop.Frames(30);
            Assert.Equal(rest, view.position);
        }
    }
}
