// The start: plays Unity's part for the game's scripts: boots the project context, runs frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Set once in Main after boot and used by Frame, Showing and Command, so neither Settle
        /// nor Frame may run before these assignments.
        /// </summary>
        private static GameManager s_Game;
        private static WindowManager s_Windows;
        private static ISaveManager s_Saves;
        /// <summary>
        /// Type names of the windows showing after the last Frame. It starts empty, so the first
        /// frame reports every visible window as shown.
        /// </summary>
        private static List<string> s_Shown = new List<string>();
        /// <summary>
        /// Bumped by state signals and by frames whose window list changed. Settle only compares it
        /// before and after each frame.
        /// </summary>
        private static int s_Changes;

        public static void Main()
        {
            Console.WriteLine("persistentDataPath: " + Application.persistentDataPath);
            PackServer.Start(PackServer.Port);
            PackServer.StartNtp(PackServer.NtpPort);
            DiContainer project = GameScenes.Boot().Container;
            // Each state change is printed and bumps s_Changes, which resets Settle's quiet count.
            project.Resolve<SignalBus>().Subscribe<GameStateChangedSignal>(s =>
            {
                s_Changes++;
                Console.WriteLine("[state] " + s.OldGameState + " -> " + s.NewGameState);
            });
            s_Game = project.Resolve<GameManager>();
            s_Windows = project.Resolve<WindowManager>();
            s_Saves = project.Resolve<ISaveManager>();
            Settle();
            string line;
            // Stops at end of input (ReadLine gives null) or on quit. Every other line is followed
            // by a Settle.
            while ((line = Console.ReadLine()) != null && Command(line.Trim()))
            {
                Settle();
            }
            EngineLoop.Quit();
            EngineLoop.Reset();
        }

        // Runs frames until nothing has changed for 5 s of game time (60 s at most).
        private static void Settle()
        {
            // Example: a change during frame 100 sets quiet to 0; frames 101 to 400 are then quiet
            // and the loop stops there. After 3600 frames it ends even if changes never stop.
            for (int frame = 0, quiet = 0; frame < 3600 && quiet < 300; frame++)
            {
                int before = s_Changes;
                Frame();
                quiet = s_Changes == before ? quiet + 1 : 0;
            }
        }

        private static void Frame()
        {
            EngineLoop.Frame();
            // Names, not instances, are compared, and duplicates are dropped. SequenceEqual also
            // counts a mere reordering as a change, though neither Except then prints anything.
            List<string> shown = Showing().Select(w => w.GetType().Name).Distinct().ToList();
            foreach (string name in shown.Except(s_Shown)) Console.WriteLine("[window] shown " + name);
            foreach (string name in s_Shown.Except(shown)) Console.WriteLine("[window] hidden " + name);
            if (!shown.SequenceEqual(s_Shown)) s_Changes++;
            s_Shown = shown;
        }

        // The windows on screen: those the window manager holds that are showing, open or not (the loading window stays up after it leaves OpenedWindows).
        private static IEnumerable<MonoBehaviour> Showing() => ((List<IWindow>) typeof(WindowManager).GetField("_windowList", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(s_Windows)).Where(w => w.IsShowing()).OfType<MonoBehaviour>().Distinct();

        // One typed command; false ends the session.
        private static bool Command(string line)
        {
            // Splits into at most three pieces, and the third keeps the rest of the line, so 'type
            // Form/Name Ann Lee' sets the text 'Ann Lee'.
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // An unknown path makes click and type fail their when-guards below, so they fall
            // through to the help text with a note.
            GameObject target = words.Length > 1 ? Find(words[1]) : null;
            switch (words.Length > 0 ? words[0] : "")
            {
                case "quit":
                    return false;
                case "state":
                    Console.WriteLine("state: " + s_Game.GetCurrentState() + ", profile: " + s_Saves.GetActiveStorageReference()?.DisplayName);
                    break;
                case "windows":
                    foreach (MonoBehaviour window in Showing())
                    {
                        // Paths are relative to the window's parent, so each starts with the
                        // window's own name and can be passed to click or type.
                        Console.WriteLine(Path(window.transform, window.transform.parent));
                        foreach (Selectable part in window.GetComponentsInChildren<Selectable>().Where(s => s is Button || s is InputField))
                            Console.WriteLine("  " + part.GetType().Name + " " + Path(part.transform, window.transform.parent));
                    }
                    break;
                case "frames" when words.Length > 1:
                    // Runs frames only, without Settle's quiet check; a count of 0 or less runs
                    // none.
                    for (int i = int.Parse(words[1]); i > 0; i--) Frame();
                    break;
                case "click" when target != null:
                    Click(target);
                    break;
                case "type" when target != null && target.GetComponent<InputField>() != null:
                    target.GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                    break;
                default:
                    Console.WriteLine("commands: click <path> | type <path> <text> | frames <n> | state | windows | quit"
                        + (words.Length > 1 && target == null ? " (no active object at " + words[1] + ")" : ""));
                    break;
            }
            return true;
        }

        /// <summary>A button is pressed as Unity presses it (active, enabled and interactable); any other object gets a pointer click, or a mouse click at its place on the screen.</summary>
        public static void Click(GameObject target)
        {
            Button button = target.GetComponent<Button>();
            IPointerClickHandler[] handlers = target.GetComponents<IPointerClickHandler>();
            if (button != null)
            {
                // Reports whether the button is inactive or disabled, or active but not
                // interactable.
                if (button.IsActive() && button.IsInteractable()) button.onClick.Invoke();
                else Console.WriteLine((button.IsActive() ? "not interactable: " : "not active and enabled: ") + target.name);
            }
            else if (handlers.Length > 0)
            {
                foreach (IPointerClickHandler handler in handlers) handler.OnPointerClick(new PointerEventData(EventSystem.current));
            }
            else
            {
                // Fallback: the mouse is placed at the object's position as Camera.main projects
                // it, and one Frame runs between press and release, so that frame sees the button
                // down.
                Input.SetMousePosition(Camera.main.WorldToScreenPoint(target.transform.position));
                Input.PressMouse(0);
                Frame();
                Input.ReleaseMouse(0);
            }
        }

        // An active object whose path (names without "(Clone)") is the given one or ends with it; "path#n" takes the n-th such object.
        private static GameObject Find(string path)
        {
            // 'Dialog/Ok#2' picks the second match (index 1). A missing or non-numeric suffix
            // picks the first, and '#0' asks for index -1, which gives null.
            string[] parts = path.Split('#');
            // The added slashes make 'Ok' match '.../Ok' but not '.../BigOk'; trimming lets
            // '/Dialog/Ok/' act as 'Dialog/Ok'.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .Where(go => ("/" + Path(go.transform, null)).EndsWith("/" + parts[0].Trim('/')))
                .ElementAtOrDefault(parts.Length > 1 && int.TryParse(parts[1], out int n) ? n - 1 : 0);
        }

        private static string Path(Transform t, Transform above)
        {
            string name = t.name.Replace("(Clone)", "");
            // Climbs to just below 'above', or to the root when 'above' is null or not an
            // ancestor; 'Canvas/Panel(Clone)/Ok' gives 'Canvas/Panel/Ok'.
            return t.parent == above || t.parent == null ? name : Path(t.parent, above) + "/" + name;
        }
    }
}
