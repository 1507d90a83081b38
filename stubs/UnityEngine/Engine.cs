// A stand-in for the Unity engine: the engine's calls into the behaviours, the scene's filling of
// serialized fields, Time and Debug.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Runs one frame: Start for each enabled behaviour on an active object that has not started,
		/// then Update for each of them that is still enabled and active.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			var behaviours = GameObject.All.Where(o => o.activeSelf)
				.SelectMany(o => o.Components.OfType<Behaviour>())
				.Where(b => b.enabled)
				.ToList();
			foreach (var behaviour in behaviours.Where(b => !b.Started))
			{
				behaviour.Started = true;
				Call(behaviour, "Start");
			}
			foreach (var behaviour in behaviours.Where(b => b.enabled && b.gameObject.activeSelf))
			{
				Call(behaviour, "Update");
			}
		}

		/// <summary>
		/// Sets a field by name, private or not, as a loaded scene does for [SerializeField] fields.
		/// </summary>
		public static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, AnyInstance).SetValue(target, value);
		}

		internal static void Wake(Component component)
		{
			var behaviour = component as Behaviour;
			if (behaviour == null || behaviour.Awoken)
			{
				return;
			}
			behaviour.Awoken = true;
			Call(behaviour, "Awake");
			if (behaviour.enabled)
			{
				Call(behaviour, "OnEnable");
			}
		}

		internal static void Call(Behaviour behaviour, string method)
		{
			var info = behaviour.GetType().GetMethod(method, AnyInstance, Type.EmptyTypes);
			if (info != null)
			{
				info.Invoke(behaviour, null);
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}
}
