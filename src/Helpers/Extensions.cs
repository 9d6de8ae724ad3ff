/*
 * Drives a sweeping highlight effect through custom shader properties, for world sprites and for
 * UI images. The starters collect the materials of every child SpriteRenderer or Image and start a
 * coroutine on the caller, which moves highlight coordinates and fades visibility up then down as
 * a timer runs out. UIShaderHighlightInitialize has to run before the UI animation: it gives each
 * Image its own material copy and sets its sprite bounds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Helpers
{
    public static class Extensions
    {
        public static void AnimateShaderHighlight(this MonoBehaviour self, float multiplier = 1)
        {
            var spriteRenderers = self?.gameObject?.GetComponentsInChildren<SpriteRenderer>();
            var materials = new Material[spriteRenderers.Length];
            
            for (var i = 0; i < materials.Length; i++)
            {
                // Reading .material gives each SpriteRenderer its own material instance, so the
                // animation touches only this object's sprites, not others sharing the asset.
                materials[i] = spriteRenderers[i].material;
            }
            
            self.StartCoroutine(_AnimateShaderHighlight(spriteRenderers, materials, multiplier));
        }

        public static void UIShaderHighlightInitialize(this MonoBehaviour self)
        {
            var images = self.gameObject.GetComponentsInChildren<Image>();
            for (int i = 0; i < images.Length; i++)
            {
                // Each Image gets its own material copy, so later per-frame property writes leave
                // other Images using the original material unchanged.
                images[i].material = Object.Instantiate(images[i].material);
                if (images[i].sprite != null)
                {
                    var rect = images[i].sprite.textureRect;
                    var textureWidth = images[i].sprite.texture.width;
                    var textureHeight = images[i].sprite.texture.height;

                    // Sprite rect in texture UV space, e.g. a 64x32 sprite at (128,0) on a 256x256
                    // texture gives (0.5, 0, 0.25, 0.125).
                    images[i].material.SetVector("_SpriteBounds", new Vector4(rect.xMin / textureWidth,
                        rect.yMin / textureHeight,
                        rect.width / textureWidth, rect.height / textureHeight));
                }

                images[i].material.SetFloat("_HighlightVisibility", 0f);
                images[i].material.SetFloat("_HighlightU", 0f);
            }
        }

        public static void AnimateUIShaderHighlight(this MonoBehaviour self)
        {
            var images = self.gameObject.GetComponentsInChildren<Image>();

            var materials = new Material[images.Length];

            for (var i = 0; i < materials.Length; i++)
            {
                // Image.material returns the material currently assigned, so without the copies
                // made by UIShaderHighlightInitialize these writes land on a shared material.
                materials[i] = images[i].material;
            }

            self.StartCoroutine(_AnimateUIShaderHighlight(materials));
        }

        public static System.Collections.IEnumerator _AnimateUIShaderHighlight(Material[] materials)
        {
            // The first frame passes before any property is written.
            yield return null;
            
            var timeout = 1f;
            var maxTimeout = 1f;

            while (timeout > 0)
            {
                // Progress runs 0 to 1 as timeout falls; timeout drops by 0.6 per second, so the
                // UI sweep lasts about 1.67 seconds.
                var animateProgress = 1 - (timeout / maxTimeout);
                
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i].HasProperty("_HighlightTexture"))
                    {
                        // Visibility rises linearly to 1 at progress 0.5 and falls back to 0 at 1,
                        // e.g. progress 0.25 gives 1 - 0.25*2 = 0.5.
                        materials[i].SetFloat("_HighlightVisibility", 1 - Mathf.Abs(animateProgress - 0.5f) * 2f);
                        materials[i].SetFloat("_HighlightU", -animateProgress * 0.4f);
                        materials[i].SetFloat("_HighlightV", animateProgress * 1.2f - 0.5f);
                    }
                }
                
                timeout -= Time.deltaTime * 0.6f;
                yield return null;
                
                // Visibility is zeroed after each yield and set again on the next pass, so once
                // the loop ends it is left at 0.
                for (int i = 0; i < materials.Length; i++)
                {
                    if (materials[i].HasProperty("_HighlightTexture"))
                    {
                        materials[i].SetFloat("_HighlightVisibility", 0);
                    }
                }
            }
        }

        public static System.Collections.IEnumerator _AnimateShaderHighlight(SpriteRenderer[] renderers, Material[] materials, float multiplier = 1f)
        {
            yield return null;

            var timeout = 1f;
            var maxTimeout = 1f;

            while (timeout > 0)
            {
                var animateProgress = 1 - (timeout / maxTimeout);

                for (int i = 0; i < materials.Length; i++)
                {
                    // Materials lacking _HighlightTexture, or renderers without a sprite, are
                    // skipped; bounds are recomputed every frame, so a sprite change mid-sweep is
                    // picked up.
                    if (materials[i].HasProperty("_HighlightTexture") && renderers[i].sprite != null)
                    {
                        var rect = renderers[i].sprite.textureRect;
                        var textureWidth = renderers[i].sprite.texture.width;
                        var textureHeight = renderers[i].sprite.texture.height;

                        materials[i].SetVector("_SpriteBounds", new Vector4(rect.xMin / textureWidth,
                            rect.yMin / textureHeight,
                            rect.width / textureWidth, rect.height / textureHeight));
                        
                        // Multiplier scales both peak visibility and travel, e.g. with 0.5 the
                        // peak at progress 0.5 is 0.5.
                        materials[i].SetFloat("_HighlightVisibility",
                            (1 - Mathf.Abs(animateProgress - 0.5f) * 2f) * multiplier);
                        materials[i].SetFloat("_HighlightU", -(animateProgress * 0.2f) * multiplier);
                        materials[i].SetFloat("_HighlightV", (animateProgress - 0.5f) * multiplier);
                    }
                }
                
                // Timeout drops at real time, so this sweep lasts about one second; unlike the UI
                // version, visibility is not reset at the end and keeps the last value written.
                timeout -= Time.deltaTime;
                yield return null;
            }
        }
    }
}
