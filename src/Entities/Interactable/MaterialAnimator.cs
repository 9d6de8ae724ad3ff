/*
 * Drives per-renderer shader effects by tweening values in MaterialPropertyBlocks with DOTween, so
 * each renderer's look changes without touching its shared material. The constructor caches one
 * block per renderer and checks that the shader exposes _Flash. _sequences holds the running
 * effect for each renderer slot: PunchHighlight and StartFlashing skip slots that are busy, and
 * completion callbacks free them. Flashing sequences loop forever and are also kept in
 * _sequencesFlashing, so the stop methods can kill them and force _Flash back to 0. SetAlpha
 * writes _Color directly, with no tween.
 */
using System.Collections.Generic;
using DG.Tweening;
using Game.Entities.Interactable.Interfaces;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable
{
	public class MaterialAnimator
	{
		/// <summary>
		/// Every looping flash sequence made by StartFlashing or StartTargetFlashing, kept so the
		/// stop methods can kill them.
		/// </summary>
		private readonly List<Sequence> _sequencesFlashing = new List<Sequence>();
		private readonly List<Sequence> _sequencesLighting = new List<Sequence>();

		/// <summary>
		/// These three arrays run in parallel by renderer index; block i is the cached copy for
		/// renderer i, and tween getters read from it rather than from the renderer.
		/// </summary>
		private readonly MaterialPropertyBlock[] _propertyBlocks;
		private readonly Renderer[] _renderers;
		private readonly Sequence[] _sequences;

		/// <summary>
		/// Property IDs are hashed once, so the per-frame tween setters avoid string lookups.
		/// </summary>
		private readonly int _highlightUHash = Shader.PropertyToID("_HighlightU");
		private readonly int _highlightVHash = Shader.PropertyToID("_HighlightV");
		private readonly int _highlightVisibilityHash = Shader.PropertyToID("_HighlightVisibility");
		private readonly int _flashHash = Shader.PropertyToID("_Flash");
		private readonly int _spriteBoundsHash = Shader.PropertyToID("_SpriteBounds");

		public MaterialAnimator(Renderer[] renderers)
		{
			_renderers = renderers;
			_propertyBlocks = new MaterialPropertyBlock[_renderers.Length];
			_sequences = new Sequence[_renderers.Length];

			for (var i = 0; i < renderers.Length; i++)
			{
				var r = renderers[i];
				_propertyBlocks[i] = new MaterialPropertyBlock();
				// Seeds the block with the renderer's current overrides, so later SetPropertyBlock
				// calls don't wipe them.
				r.GetPropertyBlock(_propertyBlocks[i]);
				Assert.That(r.sharedMaterial.HasProperty(_flashHash), $"Some of interactable materials {r} hasn't _Flash property. Are you sure you used right shader?");
			}
		}

		public void PunchHighlight()
		{
			for (var i = 0; i < _renderers.Length; i++)
			{
				var r = _renderers[i];
				// A slot that already has a running effect is skipped, so a punch never starts
				// over a flash or another punch on that renderer.
				if (_sequences[i] != null) continue;

				var bounds = r.bounds;
				var boundsX = r.bounds.size.x;
				var boundsY = r.bounds.size.y;

				// Re-reads the block so that values written elsewhere, such as _Color from
				// SetAlpha, are kept.
				r.GetPropertyBlock(_propertyBlocks[i]);
				// Packs the world-space minimum divided by the size, then the size itself; for
				// example, min (2,1) and size (4,2) give (0.5, 0.5, 4, 2).
				_propertyBlocks[i].SetVector(_spriteBoundsHash, new Vector4(bounds.min.x / boundsX, bounds.min.y / boundsY, boundsX, boundsY));
				// The highlight starts at U=0, V=0.5 and then moves toward (-0.2, -0.5).
				_propertyBlocks[i].SetFloat(_highlightUHash, 0f);
				_propertyBlocks[i].SetFloat(_highlightVHash, .5f);
				r.SetPropertyBlock(_propertyBlocks[i]);

				// Visibility rises to 1 over 0.5s and falls to 0 over the next 0.5s, while U and
				// V, inserted at time 0, tween in parallel across the full 1s.
				Sequence sequence = DOTween.Sequence();
				// Copies the loop variable so that each closure captures its own renderer index.
				var index = i;

				sequence.Append(
					DOTween.To(() => _propertyBlocks[index].GetFloat(_highlightVisibilityHash),
							value =>
							{
								// Each setter pushes the block back to the renderer; changing the
								// block alone has no visible effect.
								_propertyBlocks[index].SetFloat(_highlightVisibilityHash, value);
								_renderers[index].SetPropertyBlock(_propertyBlocks[index]);
							}, 1f, .5f))
					.Append(
						DOTween.To(() => _propertyBlocks[index].GetFloat(_highlightVisibilityHash),
							value =>
							{
								_propertyBlocks[index].SetFloat(_highlightVisibilityHash, value);
								_renderers[index].SetPropertyBlock(_propertyBlocks[index]);
							}, 0f, .5f)
					)
					.Insert(0f, DOTween.To(() => _propertyBlocks[index].GetFloat(_highlightUHash),
						value =>
						{
							_propertyBlocks[index].SetFloat(_highlightUHash, value);
							_renderers[index].SetPropertyBlock(_propertyBlocks[index]);
						}, -.2f, 1f))
					.Insert(0f, DOTween.To(() => _propertyBlocks[index].GetFloat(_highlightVHash),
						value =>
						{
							_propertyBlocks[index].SetFloat(_highlightVHash, value);
							_renderers[index].SetPropertyBlock(_propertyBlocks[index]);
						}, -.5f, 1f))
					.OnComplete(() => { _sequences[index] = null; });
				_sequences[i] = sequence;
			}
		}

		public void StartFlashing()
		{
			for (var i = 0; i < _renderers.Length; i++)
			{
				if (_sequences[i] != null) continue;

				// SetLoops(-1) repeats forever, so OnComplete does not free this slot; only
				// StopFlashing clears it.
				Sequence sequence = DOTween.Sequence().SetLoops(-1);
				var index = i;

				// One cycle raises _Flash to 0.35 over 0.5s and returns it to 0 over 0.5s, a 1s
				// period.
				sequence.Append(
					DOTween.To(() => _propertyBlocks[index].GetFloat(_flashHash),
							value =>
							{
								_propertyBlocks[index].SetFloat(_flashHash, value);
								_renderers[index].SetPropertyBlock(_propertyBlocks[index]);
							}, .35f, .5f))
					.Append(
						DOTween.To(() => _propertyBlocks[index].GetFloat(_flashHash),
							value =>
							{
								_propertyBlocks[index].SetFloat(_flashHash, value);
								_renderers[index].SetPropertyBlock(_propertyBlocks[index]);
							}, 0f, .5f)
					).OnComplete(() => { _sequences[index] = null; });
				_sequences[i] = sequence;
				_sequencesFlashing.Add(sequence);
			}
		}

		public void StopFlashing()
		{
			// Kill(true) cannot complete infinite loops, so OnComplete never fires; each flashing
			// slot is cleared here before _Flash is forced to 0.
			_sequencesFlashing.ForEach(x => { x.Kill(true);});
			for (var i = 0; i < _renderers.Length; i++)
			{
				// Only slots that hold a flashing sequence are freed, so a punch highlight still
				// running keeps its slot.
				if (_sequencesFlashing.Contains(_sequences[i])) _sequences[i] = null;
				_propertyBlocks[i].SetFloat(_flashHash, 0f);
				_renderers[i].SetPropertyBlock(_propertyBlocks[i]);
			}

			// Emptying the list keeps the next stop from killing sequences that are already dead.
			_sequencesFlashing.Clear();
		}

		public void StartTargetFlashing()
		{
			for (var i = 0; i < _renderers.Length; i++)
			{
				// This method does not check _sequences, so every slot gets a new looping sequence
				// whether or not one is running.
				Sequence sequence = DOTween.Sequence().SetLoops(-1);
				var index = i;

				sequence.Append(
					DOTween.To(() => _propertyBlocks[index].GetFloat(_flashHash),
							value =>
							{
								_propertyBlocks[index].SetFloat(_flashHash, value);
								_renderers[index].SetPropertyBlock(_propertyBlocks[index]);
							}, .35f, .5f))
					.Append(
						DOTween.To(() => _propertyBlocks[index].GetFloat(_flashHash),
							value =>
							{
								_propertyBlocks[index].SetFloat(_flashHash, value);
								_renderers[index].SetPropertyBlock(_propertyBlocks[index]);
							}, 0f, .5f)
					).OnComplete(() => { _sequences[index] = null; });
				_sequences[i] = sequence;
				_sequencesFlashing.Add(sequence);
			}
		}

		public void StopTargetFlashing()
		{
			// Kills the tracked flash sequences and resets _Flash to 0 on every renderer.
			_sequencesFlashing.ForEach(x => { x.Kill(true);});
			for (var i = 0; i < _renderers.Length; i++)
			{
				_propertyBlocks[i].SetFloat(_flashHash, 0f);
				_renderers[i].SetPropertyBlock(_propertyBlocks[i]);
			}
		}
		
		/// <summary>
		/// Sets _Color to white with alpha f by property name, right away and regardless of any
		/// running sequence.
		/// </summary>
		public void SetAlpha(float f)
		{
			for (var i = 0; i < _renderers.Length; i++)
			{
				var r = _renderers[i];
				r.GetPropertyBlock(_propertyBlocks[i]);
				_propertyBlocks[i].SetColor("_Color", new Color(1,1,1,f));
				r.SetPropertyBlock(_propertyBlocks[i]);
			}
		}
	}
}
