/*
 * Animates chapter covers as the player switches chapters and keeps the two chapter buttons
 * disabled while a switch animation runs. Construct sorts the injected covers by GameObject name,
 * and that order becomes the chapter index. Initialize subscribes to ChapterUpdatedSignal and
 * plays the entry animation for the saved chapter. Each later signal starts two coroutines at
 * once, one for the chapter being left and one for the chapter named in the signal. When they
 * finish, FloatChapter plays on the cover held in _chapterAnimOb.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Buttons;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.ChapterContainer
{
    public class ChapterContainer : MonoBehaviour, IInitializable
    {
        public Button [] ChapterButtons;
        private Animation _chapterAnimOb;
        private Animation _chapterCurrentAnimOb;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        private List<ChapterCover> ChapterCoversContainer { get; set; }
        
        public void Initialize()
        {
            _signalBus.Subscribe<ChapterUpdatedSignal>(OnChapterUpdated);
            LoadSaveChapter();
        }

        [Inject]
        public void Construct(SignalBus signalBus, ISaveManager saveManager, [NotNull] ChapterCover[] chapteCovers)
        {
            if (chapteCovers == null)
            {
                throw new ArgumentNullException(nameof(chapteCovers));
            }
            
            _signalBus = signalBus;
            _saveManager = saveManager;
            // OrderBy compares names as strings, so a cover named Chapter10 sorts before Chapter2;
            // names whose numbers have equal length keep numeric order.
            ChapterCoversContainer = chapteCovers
                .OrderBy(go => go.name)
                .ToList();
        }

        private void LoadSaveChapter()
        {
            var currentChapter = GetCurrentChapter();
            var chapterGo = GetChapterToIndex(currentChapter).gameObject;
            _chapterAnimOb = chapterGo.GetComponent<Animation>();
            // The enum member's name is used as the animation state name, so each cover's
            // Animation needs clips named like EChAnim's members.
            StartCoroutine(BackwardChapter(EChAnim.LeftUploadChapters.ToString(),_chapterAnimOb));
        }
        
        private void OnChapterUpdated(ChapterUpdatedSignal signal)
        {
            // The saved current chapter gives the cover being left, and the signal's chapter gives
            // the cover being shown. _chapterAnimOb is overwritten here, so the FloatChapter call
            // at the end of any coroutine still running targets the newly shown cover.
            _chapterCurrentAnimOb = GetChapterToIndex(GetCurrentChapter()).gameObject.GetComponent<Animation>();
            _chapterAnimOb = GetChapterToIndex(signal.Chapter).gameObject.gameObject.GetComponent<Animation>();
            switch (signal.EMode)
            {
                case UISwitchChapterButton.eMode.Forward:
                    StartCoroutine(ForwardChapter(EChAnim.RightDownloadChapters.ToString(),_chapterAnimOb));
                    StartCoroutine(ForwardChapter(EChAnim.LeftUploadChapters.ToString(),_chapterCurrentAnimOb));
                    break;
                case UISwitchChapterButton.eMode.Backward:
                    StartCoroutine(BackwardChapter(EChAnim.RightDownloadChapters.ToString(),_chapterCurrentAnimOb));
                    StartCoroutine(BackwardChapter(EChAnim.LeftUploadChapters.ToString(), _chapterAnimOb));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private IEnumerator BackwardChapter(string animationName, [NotNull] Animation animOb)
        {
            if (animOb == null)
            {
                throw new ArgumentNullException(nameof(animOb));
            }
            
            // ChapterButtons must hold at least two entries. With two coroutines running, the
            // first to finish re-enables the buttons even if the other is still animating.
            ChapterButtons[0].interactable = false;
            ChapterButtons[1].interactable = false;
            _chapterCurrentAnimOb?.Stop("FloatChapter");
            animOb[animationName].speed = 1;
            animOb.Play(animationName);
            yield return new WaitForSeconds(animOb[animationName].length);
            ChapterButtons[0].interactable = true;
            ChapterButtons[1].interactable = true;
            _chapterAnimOb.Play("FloatChapter");
        
            yield return null;
        }
        private IEnumerator ForwardChapter(string animationName, [NotNull] Animation animOb)
        {
            if (animOb == null)
            {
                throw new ArgumentNullException(nameof(animOb));
            }
            
            ChapterButtons[0].interactable = false;
            ChapterButtons[1].interactable = false;
            // Negative speed plays the clip backward, so time is set to the clip's end first and
            // playback starts from there.
            animOb[animationName].speed = -1;
            animOb[animationName].time = animOb[animationName].length;
            animOb.Play(animationName);
            _chapterCurrentAnimOb?.Stop("FloatChapter");
            yield return new WaitForSeconds(animOb[animationName].length);
            ChapterButtons[0].interactable = true;
            ChapterButtons[1].interactable = true;
            _chapterAnimOb.Play("FloatChapter");
        
            yield return null;
        }
        private int GetCurrentChapter()
        {
            return _saveManager.GetActiveStorage().GetCurrentChapter();
        }

        private ChapterCover GetChapterToIndex(int chapterIndex)
        {
            // There is no bounds check: a chapter index outside 0 to the cover count minus one
            // throws from the list indexer.
            return ChapterCoversContainer[chapterIndex];
        }
        
        private void OnDestroy()
        {
            _signalBus.Unsubscribe<ChapterUpdatedSignal>(OnChapterUpdated);
        }
    }
}
