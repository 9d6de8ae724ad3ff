/*
 * Holds the fullscreen and custom-cursor settings: each property setter stores the value, writes
 * it to the active save storage when there is one, and applies it to Unity at once. Initialize
 * reads both values from storage, defaulting to true, and assigns them through the setters, so
 * loading also writes them back and applies them. Turning the custom cursor on loads its texture
 * asynchronously, so the cursor changes only when that load completes.
 */
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.ScreenSettings
{
    public class ScreenSettings : IInitializable
    {
        private readonly ISaveManager  _saveManager;
        private          bool          _customCursor;
        private          bool          _fullscreen;

        public ScreenSettings(ISaveManager saveManager)
        {
            _saveManager = saveManager;
        }

        public void Initialize()
        {
            // GetActiveStorage is called again on each line and in each setter, so a null storage
            // just means the default true is used and nothing is saved.
            Fullscreen = _saveManager.GetActiveStorage()?.GetFullscreen() ?? true;
            CustomCursor = _saveManager.GetActiveStorage()?.GetCustomCursor() ?? true; 
        }

        public bool Fullscreen
        {
            get => _fullscreen;
            set
            {
                _fullscreen        = value;
                _saveManager.GetActiveStorage()?.SetFullscreen(_fullscreen);
                Screen.fullScreen = _fullscreen;
            }
        }

        public bool CustomCursor
        {
            get => _customCursor;
            set
            {
                // The value is saved before the cursor is applied; when it is true, the texture is
                // loaded afterwards and the cursor is set in the completion callback.
                _saveManager.GetActiveStorage()?.SetCustomCursor(value);
                _customCursor = value;
                if (value)
                {
                    var resourceRequest = Resources.LoadAsync<Texture2D>("Cursor/MouseCursor");
                    resourceRequest.completed += operation =>
                    {
                        if (operation is ResourceRequest request)
                        {
                            Cursor.SetCursor(request.asset as Texture2D, new Vector2(0.2f, 0.93f), CursorMode.ForceSoftware);
                        }
                    };
                }
                else
                {
                    // A null texture with CursorMode.Auto puts back the system default cursor.
                    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                }
            }
        }
    }
}
