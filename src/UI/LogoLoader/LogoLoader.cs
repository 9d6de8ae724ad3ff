/*
 * Static helpers that read PNG bytes from streaming assets through BetterStreamingAssets and turn
 * them into a texture or a sprite. A missing file yields null from both the texture and the sprite
 * methods.
 */
using System.IO;
using UnityEngine;

namespace Game.UI.LogoLoader
{
    public class LogoLoader : MonoBehaviour
    {
        public static Sprite GetSprite(string filename)
        {
            var t = LoadTexturePNG(filename, TextureFormat.ARGB32, true);
            // Covers the whole texture, with the pivot at the bottom-left corner and 100 pixels
            // per unit.
            return t == null ? null : Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0, 0), 100);
        }
        
        public static byte[] LoadBytes(string path)
        {
            return BetterStreamingAssets.ReadAllBytes(path);
        }
        
        public static Texture2D LoadTexturePNG(string path, TextureFormat format = TextureFormat.ARGB32, bool isRepeat = true, bool isMipMap = false, bool compressed = false, int maxsize = -1)
        {
            if (BetterStreamingAssets.FileExists(path))
            {
                var pngBytes = LoadBytes(path);
                // A 1x1 placeholder; LoadImage resizes it to the PNG's actual dimensions.
                var texture = new Texture2D(1, 1, format, isMipMap);
                texture.wrapMode = isRepeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
                texture.LoadImage(pngBytes);
                return texture;
            }
            
            return null;
        }
    }
}
