/*
 * Tests CustomTexturePacker.PackAtlas with solid-colour textures. The test checks the page sizes
 * it chooses, that each packed sprite maps back to its source by index and name, that sprite
 * pixels land on the pages where their rectangles say, and that padded rectangles do not overlap.
 * It also checks that a sprite wider than the largest page throws.
 */
using System;
using System.Linq;
using Game.BuildCloud;
using UnityEngine;
using Xunit;
using Sprite = Game.BuildCloud.CustomTexturePacker.PackedSpriteDescription;

namespace Game.Tests.BuildCloud
{
    public class CustomTexturePackerTests
    {
        /// <summary>
        /// Every pixel has the same colour, so reading two corners of a sprite's rectangle on a
        /// page is enough to show the right texture was copied there.
        /// </summary>
        private static Texture2D Solid(int width, int height, Color color)
        {
            var texture = new Texture2D(width, height, TextureFormat.RGBA32, false, false);
            texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
            return texture;
        }

        [Fact]
        public void PacksSpritesIntoShrunkPagesWithPaddingAndMapsEachToItsSprite()
        {
            var green = Solid(50, 50, Color.green);
            var sprites = new[]
            {
                new Sprite { Texture = Solid(100, 60, Color.red), Name = "red" },
                new Sprite { Texture = Solid(120, 120, Color.blue), Name = "blue" },
                new Sprite { Texture = green, Name = "green" },
                new Sprite { Texture = green, Name = "green copy" },
            };

            // Going by the checks below, 256 is the largest page side and 2 is the padding between
            // sprites. Blue needs 120 + 2 = 122, which fits a 128 page.
            var result = CustomTexturePacker.PackAtlas(sprites, 256, 2);

            // The blue sprite fills a 128 page best; the rest share a second 128 page, not one 256.
            Assert.Equal(new[] { "128x128", "128x128" }, result.Pages.Select(p => p.width + "x" + p.height));
            Assert.Equal(new[] { "blue", "green", "green copy", "red" }, result.Sprites.Select(s => s.Name).OrderBy(n => n));
            foreach (var packed in result.Sprites)
            {
                // SpriteIndex points back into the input array, so it must find the source sprite
                // whose name matches.
                var source = sprites[packed.SpriteIndex];
                Assert.Equal(source.Name, packed.Name);
                var rect = packed.SourceRect;
                var page = result.Pages[packed.PageIndex];
                // Checks the bottom-left pixel and the top-right pixel (xMax - 1, yMax - 1) of the
                // rectangle.
                Assert.Equal(source.Texture.GetPixel(0, 0), page.GetPixel((int) rect.x, (int) rect.y));
                Assert.Equal(source.Texture.GetPixel(0, 0), page.GetPixel((int) rect.xMax - 1, (int) rect.yMax - 1));
                foreach (var other in result.Sprites.Where(o => o.PageIndex == packed.PageIndex && o.Name != packed.Name))
                {
                    // Grows the rectangle by the padding on its right and top; on the same page it
                    // must not touch any other sprite.
                    var padded = new Rect(rect.x, rect.y, rect.width + 2, rect.height + 2);
                    Assert.False(padded.Overlaps(other.SourceRect), packed.Name + " touches " + other.Name);
                }
            }

            var tooBig = new[] { new Sprite { Texture = Solid(300, 10, Color.red), Name = "wide" } };
            // xUnit's Assert.Throws requires exactly Exception, not a subclass, so this also pins
            // the exception type; 300 is wider than the 256 limit.
            Assert.Throws<Exception>(() => CustomTexturePacker.PackAtlas(tooBig, 256, 2));
        }
    }
}
