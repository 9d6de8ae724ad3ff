/*
 * Keeps a list of light circles and draws a night overlay that shows through wherever lit objects
 * render. The first registration made while its scene is loaded builds, inside that scene, a
 * camera that renders only the light layer into a quarter-size temporary texture. It also builds a
 * screen-sized sprite whose material uses that texture as a mask over the night texture. LateTick
 * rebuilds the texture when the screen size changes. IsPointLighted checks only the stored
 * circles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Game.Managers.CameraManager;

namespace Game.Systems.LightSystem
{
    public class LightSystemUpdated
    {
        
    }
    public class LightSystem : IDisposable, ILateTickable
    {
        /// <summary>
        /// Texture size divisor: a 1920x1080 screen gives a 480x270 texture, and integer division
        /// drops any remainder.
        /// </summary>
        private const int DownsamplingFactor = 4;
        private readonly LayerMask _layerMask;
        private readonly Texture2D _nightTexture;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Each entry holds a light's x and y, with its squared radius in z. Entries are only ever
        /// added.
        /// </summary>
        private readonly List<Vector3> _currentLights = new List<Vector3>();
        private readonly MainCamera _mainCamera;
        private RenderTexture _currentRenderTexture;
        private bool _isInitialized;
        private Material _overlayMaterial;
        private SpriteRenderer _overlaySprite;
        private Camera _renderCamera;
        private int _screenHeight;
        private int _screenWidth;

        public LightSystem(MainCamera mainCamera, LayerMask layerMask, Texture2D nightTexture, SignalBus signalBus)
        {
            _layerMask = layerMask;
            _nightTexture = nightTexture;
            _signalBus = signalBus;
            _mainCamera = mainCamera;
        }

        public void Dispose()
        {
            if(_isInitialized)
                RenderTexture.ReleaseTemporary(_currentRenderTexture);
        }

        public void LateTick()
        {
            if (_isInitialized)
            {
                // Both cached sizes start at 0 and Initialize does not set them, so the first
                // LateTick after initialization also takes this branch once.
                if (Screen.width != _screenWidth || Screen.height != _screenHeight)
                {
                    _screenWidth = Screen.width;
                    _screenHeight = Screen.height;

                    OnScreenSizeChanged();
                }
            }
        }

        public void RegisterLight(Vector2 position, float radius, Scene parentScene)
        {
            // The light is stored even when the scene is not loaded yet, and a later registration
            // retries the initialization.
            RequestInitialization(parentScene);
            // The radius is squared once here so IsPointLighted can compare squared distances.
            // Registering the same light again adds a second entry.
            _currentLights.Add(new Vector3(position.x, position.y, radius * radius));

            _signalBus.Fire<LightSystemUpdated>();
        }

        public bool IsPointLighted(Vector2 position)
        {
            // With no lights registered, every point counts as lit.
            if (_currentLights.Count == 0)
                return true;
            foreach (var lightPos in _currentLights)
                if (Vector2.SqrMagnitude(position - (Vector2) lightPos) < lightPos.z)
                    return true;

            return false;
        }

        public void RequestInitialization(Scene parentScene)
        {
            if (!_isInitialized)
            {
                Initialize(parentScene);
            }
        }

        private void Initialize(Scene parentScene)
        {
            if (!_isInitialized)
            {
                var oldScene = SceneManager.GetActiveScene();
                if (parentScene.isLoaded)
                {
                    // New GameObjects go into the active scene, so switching to parentScene places
                    // the camera and overlay there. The previous active scene is restored at the
                    // end.
                    SceneManager.SetActiveScene(parentScene);
                    _isInitialized = true;
                    _currentRenderTexture = RenderTexture.GetTemporary(Screen.width / DownsamplingFactor,
                        Screen.height / DownsamplingFactor);

                    _renderCamera = new GameObject("RenderLightCamera").AddComponent<Camera>();
                    // The camera copies the main camera's settings. Its target texture and culling
                    // mask are then overridden so it draws only the light layer into the texture.
                    _renderCamera.CopyFrom(_mainCamera.GetView());
                    _renderCamera.targetTexture = _currentRenderTexture;
                    _renderCamera.cullingMask = _layerMask;

                    _overlayMaterial = new Material(Shader.Find("Sprites/LightShader"));
                    _overlayMaterial.SetTexture("_MainTex", _nightTexture); // set Fill Texture
                    _overlayMaterial.SetTexture("_MaskTex", _currentRenderTexture); // set Visible Field Texture


                    _overlaySprite = new GameObject("RenderOverlayLightSprite").AddComponent<SpriteRenderer>();
                    _overlaySprite.sprite = Sprite.Create(_nightTexture,
                        new Rect(0, 0, _nightTexture.width, _nightTexture.height), Vector2.one * 0.5f, 100);
                    // set Overlay Material to sprite
                    _overlaySprite.drawMode = SpriteDrawMode.Simple;
                    _overlaySprite.material = _overlayMaterial;
                    _overlaySprite.transform.position = _mainCamera.GetView().transform.position + Vector3.forward;
                    ResizeSpriteToScreen(_overlaySprite);
                    
                    SceneManager.SetActiveScene(oldScene);
                }
            }
        }

        private void OnScreenSizeChanged()
        {
            // Dispose RenderTexture
            RenderTexture.ReleaseTemporary(_currentRenderTexture);
            _currentRenderTexture = RenderTexture.GetTemporary(Screen.width / DownsamplingFactor,
                Screen.height / DownsamplingFactor);
            // CopyFrom also overwrites targetTexture and cullingMask, so both have to be set again
            // after it.
            _renderCamera.CopyFrom(_mainCamera.GetView());
            _renderCamera.targetTexture = _currentRenderTexture;
            _renderCamera.cullingMask = _layerMask;

            // Until this call, the material still references the released texture.
            _overlayMaterial.SetTexture("_MaskTex", _currentRenderTexture); // set Visible Field Texture

            ResizeSpriteToScreen(_overlaySprite);
        }

        private void ResizeSpriteToScreen(SpriteRenderer sprite)
        {
            var width = sprite.sprite.bounds.size.x;
            var height = sprite.sprite.bounds.size.y;

            // Treats the view as orthographic, with orthographicSize as half the visible height.
            // With size 5 on 1920x1080 the view is 10 by about 17.78 units, so a 1024x1024 sprite
            // at 100 pixels per unit (10.24 units) is scaled to about 1.74 by 0.98.
            var worldScreenHeight = _mainCamera.GetView().orthographicSize * 2;
            var worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

            // Resize to the size of the camera
            sprite.transform.localScale = new Vector3(worldScreenWidth / width, worldScreenHeight / height, 1);
        }
    }
}
