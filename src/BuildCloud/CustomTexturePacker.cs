/*
 * Packs sprite textures into square atlas pages. Sprites are sorted by area, largest first. For
 * each page, every power-of-two halving of maxSize that still fits the largest remaining sprite is
 * tried with MaxRectsBinPack, and the size with the highest occupancy wins. The placed sprites are
 * removed, copied onto a fresh transparent texture, and recorded with their page and original
 * index. The loop runs until no sprites remain.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Game.BuildCloud {
	public class CustomTexturePacker {
         
		public struct PackedSpriteDescription {
			public Texture2D Texture;
			public string Name;
		}
		
		public struct PackResult {
			public Texture2D[] Pages;
			public PackedSprite[] Sprites;
		}
		
		/// <summary>
		/// SpriteIndex points into the caller's original array, not the sorted list. SourceRect is
		/// the sprite's placement on its page.
		/// </summary>
		public struct PackedSprite {
			public int PageIndex;
			public int SpriteIndex;
			public Rect SourceRect;
			public string Name;
		}
		
		/// <summary>
		/// Inserts sprites in array order. A returned height of zero means the sprite did not fit,
		/// and it is skipped. Returns the indices of the placed sprites into the given array, plus
		/// the packer's occupancy.
		/// </summary>
		private static Tuple<Tuple<int, Rect>[], float> PackPage(PackedSpriteDescription[] sprites, int maxSize, int padding)
		{
			MaxRectsBinPack packer = new MaxRectsBinPack(maxSize, maxSize, false);

			var packerSprites = new List<Tuple<int, Rect>>();
			
			for (int i = 0; i < sprites.Length; i++) {
				
				var result = packer.Insert(sprites[i].Texture.width, sprites[i].Texture.height, MaxRectsBinPack.FreeRectChoiceHeuristic.RectBestAreaFit, padding);
				if (result.height > 0) {
					packerSprites.Add(Tuple.Create(i, result));
				}
			}

			var spritesOrder = packerSprites.ToArray();
			
			return Tuple.Create(spritesOrder, packer.Occupancy());
		}
			
		public static PackResult PackAtlas(PackedSpriteDescription[] sprites, int maxSize = 2048, int padding = 2)
		{
			var toPack = sprites.OrderByDescending(x => x.Texture.width*x.Texture.height).ToList();

			foreach (var sprite in toPack)
			{
				// A sprite larger than the biggest page could never be placed, so the whole pack
				// fails up front.
				if (sprite.Texture.width > maxSize || sprite.Texture.height > maxSize)
				{
					throw new Exception("Trying to pack big sprite into small atlas.");
				}
			}

			var result = new List<Texture2D>();
			var rects = new List<PackedSprite>();

			while (toPack.Count > 0) {
				var size = maxSize;
				var outcomes = new List<Tuple<int, Tuple<Tuple<int, Rect>[], float>>>();
				// Example: maxSize 2048 with the largest remaining sprite 300x500 tries 2048, 1024
				// and 512, then stops because 256 < 500.
				for (; size >= Mathf.Max(toPack[0].Texture.width, toPack[0].Texture.height); size /= 2) {
					var page = PackPage(toPack.ToArray(), size, padding);	
					outcomes.Add(Tuple.Create(size, page));
				}
				
				// Highest occupancy wins. On a tie, the stable sort keeps the earlier, larger
				// size.
				var bestOutcome = outcomes.OrderByDescending(x => x.Item2.Item2).First();

				var currentPage = new List<PackedSprite>();
				
				// Removal runs from the highest index down, so the remaining indices into toPack
				// stay valid.
				foreach (var sprite in bestOutcome.Item2.Item1.OrderByDescending(x => x.Item1)) {
					currentPage.Add(new PackedSprite {
						Name = toPack[sprite.Item1].Name,
						PageIndex = result.Count,
						SourceRect = sprite.Item2,
						SpriteIndex = Array.IndexOf(sprites, toPack[sprite.Item1])
					});
					toPack.RemoveAt(sprite.Item1);
				}

				var texture = new Texture2D(bestOutcome.Item1, bestOutcome.Item1, TextureFormat.RGBA32, false, false);

				// Zeroes only alpha, so the new page starts fully transparent around the sprites.
				var pixels = texture.GetPixels();
				
				for (int i = 0; i < pixels.Length; i++) {
					pixels[i].a = 0;
				}
				
				texture.SetPixels(pixels);
				
                
				foreach (var sprite in currentPage) {
					var source = sprites[sprite.SpriteIndex].Texture;
					// Copies the whole source texture to the packed rectangle's corner. Padding is
					// left as the transparent background.
					Graphics.CopyTexture(
						source, 
						0, 0, 
						0, 0, 
						source.width, 
						source.height,
						texture, 
						0, 0, 
						(int)sprite.SourceRect.position.x, 
						(int)sprite.SourceRect.position.y
					);
				}
                
				rects.AddRange(currentPage);
				
				result.Add(texture);
			}

			return new PackResult {
				Pages = result.ToArray(),
				Sprites = rects.ToArray(),
			};
		}
	}
}
