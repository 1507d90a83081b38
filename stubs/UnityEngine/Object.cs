// A stand-in for the Unity engine: objects, components and their lifecycle, with only the members
// that the project's code calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		/// <summary>
		/// Only a null reference gives false in this stub; in Unity a destroyed object also gives
		/// false.
		/// </summary>
		public static implicit operator bool(Object exists)
		{
			return (object)exists != null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	public class Behaviour : Component
	{
		internal bool Awoken;
		internal bool Started;
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				// The engine calls OnEnable only when the component turns on, not on every set.
				var turnsOn = !isEnabled && value && Awoken && gameObject.activeSelf;
				isEnabled = value;
				if (turnsOn)
				{
					Engine.Call(this, "OnEnable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject>();
		internal readonly List<Component> Components = new List<Component>();

		public GameObject(string name)
		{
			transform = new Transform { gameObject = this };
			activeSelf = true;
			All.Add(this);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; }

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			Components.Add(component);
			if (activeSelf)
			{
				Engine.Wake(component);
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return Components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Turning an object off here calls no OnDisable, and turning it on again calls no OnEnable
		/// on components already woken; Unity calls both.
		/// </summary>
		public void SetActive(bool value)
		{
			activeSelf = value;
			if (value)
			{
				Components.ForEach(Engine.Wake);
			}
		}
	}
}
