/*
 * Base for camera image effects: subclasses set shader, material lazily builds a hidden, unsaved
 * material from it, blit draws source into destination through that material, and OnDisable
 * destroys it; camera caches the Camera on this object.
 */
using System;

using UnityEngine;

namespace BrateLor.Shaders.ImageEffects
{

	[Serializable]
	[ExecuteInEditMode]
	public class IEBase : MonoBehaviour
	{
		protected Material material
		{
			get
			{
				// Unity's overloaded bool check is also false after DestroyImmediate, so
				// re-enabling the component rebuilds the material.
				if (!_material)
				{
					_material = new Material(shader);
					_material.hideFlags = HideFlags.HideAndDontSave;
				}

				return _material;
			}
		}
		
		private Material _material;

		protected Shader shader
		{
			get; set;
		}
		
		protected Camera camera
		{
			get
			{
				if (!_camera)
				{
					_camera = GetComponent<Camera>();
				}
				
				return _camera;
			}
		}
		private Camera _camera;

		void Awake()
		{ }

		void Start()
		{ }

		void Update()
		{ }
		
		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{ }

		protected void blit(RenderTexture source, RenderTexture destination)
		{
			Graphics.Blit(source, destination, material);
		}

		void OnDisable()
		{
			if (_material)
			{
				DestroyImmediate(_material);
			}
		}
	}
}
