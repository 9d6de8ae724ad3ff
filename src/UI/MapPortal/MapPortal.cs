/*
 * Shows a map portal in one of three visual states held in StateList (indices 0, 1, 2), chosen
 * from per-profile flags kept by LevelCompletedManager. Construct caches the active profile's
 * display name. Initialize, called by Zenject after injection, hides every state and then picks
 * one of three paths. If the level is completed but its effect has not been shown, it plays the
 * animated move from state 0 to 2 and records that. If the effect was shown before, it jumps to
 * state 2. Otherwise it shows state 0. StateList therefore needs at least three entries.
 */
namespace Game.UI.MapPortal
{
    using DG.Tweening;
    using Managers.LevelCompletedManager;
    using Managers.SaveManager.Interfaces;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class MapPortal : MonoBehaviour, IInitializable
    {
        /// <summary>
        /// Index 0 is the closed state, 1 the transition and 2 the open state, as used by RunState
        /// and HideState.
        /// </summary>
        public GameObject[] StateList = new GameObject[0];
        
        /// <summary>
        /// Level number whose completion, for the cached profile, opens this portal.
        /// </summary>
        public int ActivePortalLevel;

        public Image Fade;
        public Image FirstPortal;
        public Image SecondPortal;
        public GameObject Glow;

        public MapPortalParticle MapPortalParticle;
        public UIHolePortal HolePortal;
        
        private ISaveManager _saveManager;
        private LevelCompletedManager _levelCompletedManager;
        
        private string _profileName;
        private int _chapter;

        [Inject]
        public void Construct(ISaveManager saveManager, LevelCompletedManager levelCompletedManager)
        {
            _saveManager = saveManager;
            _levelCompletedManager = levelCompletedManager;

            _profileName = _saveManager.GetActiveStorageReference().DisplayName;
            
        }
        
        public void Initialize()
        {
            HideAllState();
            InitState();
        }

        private void InitState()
        {
            // The first Initialize after the level is completed takes this animated path.
            if (_levelCompletedManager.CheckCompliteLevel(_profileName, ActivePortalLevel) && !_levelCompletedManager.GetLevelInfoFXMapActivity(_profileName, ActivePortalLevel))
            {
                // A zero-duration fade hides the second portal at once so it can fade in later.
                SecondPortal?.DOFade(0, 0);

                RunState(0);
                // Timeline: after 0.5 s the portals cross-fade over 1 s, the particle and hole
                // effects start and state 0 changes to 1; 1.167 s later state 1 changes to 2. The
                // callbacks run after InitState has returned.
                DOTween.Sequence()
                    .AppendInterval(0.5f)
                    .AppendCallback(() =>
                    {
                        MapPortalParticle?.EffectStart();
                        FirstPortal?.DOFade(0, 1f);
                        SecondPortal?.DOFade(1, 1f);
                        HolePortal?.EffectStart();
                        
                        
                        HideState(0);
                        RunState(1);
                    })
                    .AppendInterval(1.167f)
                    .AppendCallback(() =>
                    {
                        HideState(1);
                        RunState(2);
                    
                    });

                // The glow is destroyed immediately, without waiting for the sequence.
                Destroy(Glow);
                Glow = null;
                
                // The flag is saved right away, so a later Initialize takes the static open path
                // even if the animation did not finish.
                _levelCompletedManager.SetLevelInfoFXMapActivity(_profileName, ActivePortalLevel, true);
            }
            else if (_levelCompletedManager.GetLevelInfoFXMapActivity(_profileName, ActivePortalLevel))
            {
                // The effect was shown before: the open portal is shown statically, with no
                // animation.
                Glow.SetActive(false);
                
                Fade.gameObject.SetActive(false);
                FirstPortal.gameObject.SetActive(false);
                SecondPortal.gameObject.SetActive(true);
                
                RunState(2);
            }
            else
            {
                FirstPortal.gameObject.SetActive(true);
                SecondPortal.gameObject.SetActive(false);
                
                RunState(0);
            }
        }
        
        /// <summary>
        /// Deactivates only states that are currently active.
        /// </summary>
        private void HideAllState()
        {
            foreach (var state in StateList)
                if (state.activeSelf)
                    state.SetActive(false);
        }
        
        /// <summary>
        /// The index must be within StateList.
        /// </summary>
        private void RunState(int state)
        {
            StateList[state].SetActive(true);
        }
        
        private void HideState(int state)
        {
            StateList[state].SetActive(false);
        } 
    }
}
