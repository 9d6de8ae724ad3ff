/*
 * Sets each registered entity's z from its y and virtual sorting layer, so depth follows screen
 * height and layer. Static objects are aligned once when registered; others are realigned in
 * LateTick whenever their transform reports a change.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Game.Managers.AlignManager
{
	public class AlignManager : ILateTickable
	{
		private const float LayerSize = 20f;
		
		private readonly List<IAlignableEntity> _alignableEntities = new List<IAlignableEntity>();

		public void LateTick()
		{
			foreach (var alignableEntity in _alignableEntities)
			{
				if (alignableEntity.GetTransform()?.hasChanged ?? false)
				{
					Realign(alignableEntity);
					// Realign moves the transform and so sets hasChanged again; clearing it
					// afterwards stops a realign on every frame.
					alignableEntity.GetTransform().hasChanged = false;
				}
			}
		}

		public void Register(IAlignableEntity entity)
		{
			if (entity.GetTransform().gameObject.isStatic)
			{
				Realign(entity);
			}
			else if (!_alignableEntities.Contains(entity))
			{
				_alignableEntities.Add(entity);
			}
		}

		public void Unregister(IAlignableEntity entity)
		{
			if (!entity.GetTransform().gameObject.isStatic)
			{
				_alignableEntities.Remove(entity);
			}
		}

		public void Realign(IAlignableEntity entity)
		{
			var pos = entity.GetTransform().position;
			// Example: layer value 2 at y = 3 gives z = 3 - 40 = -37; each layer step shifts z by
			// 20.
			pos.z = pos.y - ((int)entity.GetVirtualSortingLayer() * LayerSize);
			entity.GetTransform().position = pos;
		}
	}
}
