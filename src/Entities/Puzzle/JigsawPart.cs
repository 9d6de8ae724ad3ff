/*
 * Lets the player drag jigsaw pieces, snap them to neighbours and keep the layout per profile and
 * level. On injection each piece subscribes to input signals, parses its chapter and puzzle number
 * from its name, and hides itself unless that level's piece was collected. A drag lifts the piece
 * above the others and follows the pointer. On release it clamps the piece on screen, snaps
 * matching slots, saves every piece and checks for a win. Snapped pieces share a group that moves
 * as one and is stored by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game.Helpers.DevModeManager;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.PuzzleManager;
using Game.Managers.SaveManager;
using Game.Managers.SaveManager.Interfaces;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

namespace Game.Entities.Puzzle
{
    public class JigsawPart : MonoBehaviour
    {
        /// <summary>
        /// Pieces joined to this one. Check rebuilds it so each member holds every other member but
        /// not itself.
        /// </summary>
        public JigsawPart[] Group = new JigsawPart[] { };

        /// <summary>
        /// Solved position, applied when a completed puzzle loads and at the win.
        /// </summary>
        public Vector3 DefaultPosition;

        public JigsawPart[] Links;


        private Camera _camera;
        private int _chapter;
        private DevModeManager _devModeManager;
        private GameManager _gameManager;
        private IInputManager _inputManager;

        private bool _isDragging;
        private int _level;
        private string _profileName;
        private PuzzleManager _puzzleManager;
        private int _puzzleNumber;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        private MainCamera _maincamera;

        /**
         * зависимости
         */
        [Inject]
        public void Construct(GameManager gameManager, DevModeManager devModeManager,
            ISaveManager saveManager, SignalBus signalBus, IInputManager inputManager, MainCamera mainCamera,
            PuzzleManager puzzleManager)
        {
            _inputManager = inputManager;
            _devModeManager = devModeManager;
            _gameManager = gameManager;
            _saveManager = saveManager;
            _signalBus = signalBus;
            _puzzleManager = puzzleManager;
            _maincamera = mainCamera;
            _camera = _maincamera.GetView();
            _signalBus.Subscribe<InputPreDownSignal>(OnInputDown);
            _signalBus.Subscribe<InputPreUpSignal>(OnInputUp);
            Initialization();
        }

        public void Initialization()
        {
            // The name must read chapter_puzzle, for example 2_7 for chapter 2, puzzle 7. A name
            // without an underscore or with non-numeric parts throws here.
            int _puzzle = int.Parse(name.Split('_')[1]);
            _chapter = int.Parse(name.Split('_')[0]);
            _profileName = _saveManager.GetActiveStorageReference().DisplayName;
            // Gives 15 levels per chapter, so 2_7 maps to level 2*15+7 = 37.
            _level = _chapter * 15 + _puzzle;
            if (_chapter == 4)
            {
                // Chapter 4 is shifted past the bonus levels. With first bonus 10 and last 12, the
                // three bonus slots turn piece 4_1 into level 61+3 = 64.
                _level = _chapter * 15 + _puzzle + (_gameManager.GetGameSettings().LastBonusLevel -
                                                    _gameManager.GetGameSettings().FirstBonusLevel + 1);
            }

            if (!_puzzleManager.CheckPuzzleCollectedOnLevel(_profileName, _level))
            {
                // An uncollected piece is disabled but still loads its saved layout below.
                gameObject.SetActive(false);
            }

            Load();
        }

        public void OnInputDown(InputPreDownSignal signal)
        {
            // Only the pressed piece starts a drag, while OnInputUp stops a drag whichever piece
            // was pressed.
            if (signal.GameObject == gameObject)
            {
                _isDragging = true;
                StartCoroutine(_Drag());
            }
        }

        public void OnInputUp(InputPreUpSignal signal)
        {
            _isDragging = false;
        }

        private IEnumerator _Drag()
        {
            _isDragging = true;
            MoveUp();
            // With cursor mode off, the grab offset keeps the piece from jumping its pivot onto
            // the pointer.
            var offset = Vector3.zero;
            if (!_puzzleManager.IsCursorEnabled)
            {
                offset = _inputManager.GetPointerPosition() - transform.position;
            }

            while (_isDragging)
            {
                // While the puzzle manager's cursor mode is on, the piece stays still and the loop
                // only waits a frame at a time until release.
                if (_puzzleManager.IsCursorEnabled)
                {
                    yield return null;
                    continue;
                }

                UpdatePosition(_inputManager.GetPointerPosition() - offset);
                yield return null;
            }

            // Clamping comes first, so the snap test and the saved layout use the on-screen
            // position.
            AlignToScreen();
            CheckGroup();
            SaveAll();
            Check();
            _isDragging = false;
        }

        private void SetDefaultPosition()
        {
            transform.position = DefaultPosition;
        }


        private void SaveAll()
        {
            // Every piece saves itself, because one snap can change the groups of several pieces
            // at once.
            FindObjectsOfType<JigsawPart>().ToList().ForEach(x => { x.Save(); });
        }

        private void Load()
        {
            // In a completed chapter each piece sits at its default position with collider and
            // sprite turned off, and no saved layout is read.
            if (_puzzleManager.IsPuzzleCompleted(_profileName, _chapter))
            {
                GetComponent<Collider2D>().enabled = false;
                transform.position = DefaultPosition;
                gameObject.GetComponent<SpriteRenderer>().enabled = false;
                return;
            }

            if (_puzzleManager.isPartPositionContainsKey(_profileName, _level))
            {
                var table = _puzzleManager.GetPositionTable(_profileName, _level);
                transform.position =
                    new Vector3((float) table["x"], (float) table["y"], (float) table["z"]);
                // Members are resolved with GameObject.Find on saved names, so names must be
                // unique and the pieces active when this runs.
                Group = (table["group"] as string[]).Select(x => GameObject.Find(x).GetComponent<JigsawPart>()).ToArray();
            }
        }

        private void Save()
        {
            // Stores the group names, the position and the z rotation under fixed keys; Load reads
            // back group, x, y and z.
            var table = new Hashtable();

            table.Add("group", Group.Select(x => x.name).ToArray());
            table.Add("x", transform.position.x);
            table.Add("y", transform.position.y);
            table.Add("z", transform.position.z);
            table.Add("zrot", transform.eulerAngles.z);
            _puzzleManager.SavePuzzlePartPosition(table, _profileName, _level);
        }

        #region Updating

        public void MoveUp()
        {
            // Places this piece 0.1 below the lowest z of all pieces, then renumbers every piece's
            // z from -10 in steps of 0.1 in ascending z order. The lifted piece ends at -10 and
            // the others keep their relative order behind it.
            var min = FindObjectsOfType<JigsawPart>().Select(x => x.transform.position.z).Min();
            UpdatePosition(new Vector3(transform.position.x, transform.position.y, min - 0.1f));
            var parts = FindObjectsOfType<JigsawPart>().OrderBy(x => x.transform.position.z).ToArray();
            for (var i = 0; i < parts.Length; i++)
            {
                parts[i].transform.position = new Vector3(parts[i].transform.position.x,
                    parts[i].transform.position.y, -10 + i * 0.1f);
            }
        }

        public void CheckGroup()
        {
            Check();
            foreach (var part in Group)
            {
                if (part.gameObject.activeSelf)
                    part.Check();
            }

            CheckWin();
        }

        public void CheckWin()
        {
            // A win needs this piece plus 14 grouped pieces, a group of 15.
            if (15 == Group.Length + 1)
            {
                StartCoroutine(WinCoroutine());
            }
        }

        public IEnumerator WinCoroutine()
        {
            // Marks the chapter complete, moves every piece to its default position and hides it,
            // then shows the full image and saves the final layout.
            _puzzleManager.SetPuzzleCompleted(_profileName, _chapter);
            var parts = FindObjectsOfType<JigsawPart>();
            foreach (var part in parts)
            {
                part.SetDefaultPosition();
                part.GetComponent<Collider2D>().enabled = false;
                part.GetComponent<SpriteRenderer>().enabled = false;
            }

            FindObjectOfType<JigsawFullImage>().Complete();
            SaveAll();

            yield return null;
        }

        public void Check()
        {
            // Each child slot names the neighbour that belongs there. Slots whose neighbour is
            // already in this group are skipped.
            foreach (var slot in GetComponentsInChildren<JigsawPartSlot>()
                .Where(x => !Group.Contains(x.slotObject)).ToArray())
            {
                // A neighbour matches when its centre lies within 1 unit of the slot in x and y,
                // the z parts of the rotation quaternions are approximately equal, and it is
                // active.
                if (((Vector2) slot.transform.position - (Vector2) slot.slotObject.transform.position).magnitude < 1f &&
                    Mathf.Approximately(slot.transform.rotation.z, slot.slotObject.transform.rotation.z) &&
                    slot.slotObject.gameObject.activeSelf)
                {
                    var delta = slot.transform.position - slot.slotObject.transform.position;
                    // Shifts this piece and its group by the slot's offset so the slot lands
                    // exactly on the neighbour.
                    UpdatePosition(transform.position - delta);

                    // Merges this group with the neighbour, its group and its members' groups,
                    // removes duplicates, then gives each member the merged set without itself.
                    var list = new List<JigsawPart>();
                    list.Add(this);
                    list.AddRange(Group);
                    list.Add(slot.slotObject);
                    foreach (var part in slot.slotObject.Group)
                    {
                        list.Add(part);
                        list.AddRange(part.Group);
                    }

                    list = list.Distinct().ToList();

                    foreach (var part in list)
                    {
                        part.Group = list.Where(x => x != part).ToArray();
                    }
                }
            }
        }


        public void UpdatePosition(Vector3 position)
        {
            // Moves members by the same delta so the group stays rigid: moving this piece from
            // (1,0) to (3,0) shifts each member by +2 in x.
            var delta = transform.position - position;
            transform.position = position;
            foreach (var part in Group)
            {
                part.transform.position -= delta;
            }
        }

        #endregion


        public void AlignToScreen()
        {
            // Clamps the piece's screen point to the screen width and to the lower 80% of the
            // screen height, then moves the whole group by the same correction.
            var screenPosition = _camera.WorldToScreenPoint(transform.position);
            if (screenPosition.x < 0)
            {
                screenPosition.x = 0;
            }

            if (screenPosition.x > Screen.width)
            {
                screenPosition.x = Screen.width;
            }

            if (screenPosition.y < 0)
            {
                screenPosition.y = 0;
            }

            if (screenPosition.y > Screen.height * 0.8f)
            {
                screenPosition.y = Screen.height * 0.8f;
            }

            UpdatePosition(_camera.ScreenToWorldPoint(screenPosition));
        }

        public void Dispose()
        {
            // Removes the two input subscriptions made in Construct.
            _signalBus.Unsubscribe<InputPreDownSignal>(OnInputDown);
            _signalBus.Unsubscribe<InputPreUpSignal>(OnInputUp);
        }
    }
}
