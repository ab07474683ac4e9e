// A plain stand-in for the game engine (not the engine itself): a scene of objects and components,
// messages found by name, a frame clock, input set by the host. No rendering, no physics.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The host's side of the stand-in: the scene's objects, the frame clock and the repeating calls.
	/// </summary>
	public static class Engine
	{
		public static List<GameObject> Objects = new List<GameObject>();
		public static float Time;
		internal static List<Invocation> Invocations = new List<Invocation>();

		internal class Invocation
		{
			public MonoBehaviour Target;
			public string Method;
			public float Next;
			public float Rate;
		}

		/// <summary>
		/// An object outside the scene, as a prefab or a resource is: not found, started or updated.
		/// </summary>
		public static GameObject Prefab(string aName)
		{
			GameObject go = new GameObject(aName);
			Objects.Remove(go);
			return go;
		}

		public static void Reset()
		{
			Objects.Clear();
			Invocations.Clear();
			Time = 0;
		}

		/// <summary>
		/// One frame of 1/60 s: Start for what has not started, Update, then the calls that are due.
		/// </summary>
		public static void Frame()
		{
			for (int i = 0; i < Objects.Count; i++)
			{
				foreach (MonoBehaviour mb in Objects[i].Behaviours())
				{
					if (!mb.Started)
					{
						mb.Started = true;
						mb.Send("Start");
					}
				}
			}
			foreach (GameObject go in Objects.ToArray())
			{
				foreach (MonoBehaviour mb in go.Behaviours())
				{
					if (mb && mb.Started)
						mb.Send("Update");
				}
			}
			Input.KeysDown.Clear();
			Time += 1f / 60f;
			foreach (Invocation inv in Invocations.ToArray())
			{
				if (!inv.Target)
					Invocations.Remove(inv);
				else if (inv.Next <= Time + 0.0001f)
				{
					inv.Next += inv.Rate;
					inv.Target.Send(inv.Method);
				}
			}
		}

		internal static void SendAll(string aMessage)
		{
			foreach (GameObject go in Objects.ToArray())
			{
				foreach (MonoBehaviour mb in go.Behaviours())
					mb.Send(aMessage);
			}
		}
	}

	public class Object
	{
		internal bool Destroyed;
		private string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal virtual bool Alive { get { return !Destroyed; } }

		public static implicit operator bool(Object aObject)
		{
			return aObject != null && aObject.Alive;
		}

		/// <summary>
		/// Clones the original's object with its components, their public fields copied, into the scene.
		/// </summary>
		public static Object Instantiate(Object aOriginal, Vector3 aPosition, Quaternion aRotation)
		{
			GameObject source = aOriginal as GameObject;
			if (source == null)
				source = ((Component)aOriginal).gameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = aPosition;
			foreach (Component c in source.Components)
			{
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					f.SetValue(n, f.GetValue(c));
				copy.Attach(n);
			}
			if (source == aOriginal)
				return copy;
			return copy.GetComponent(aOriginal.GetType());
		}

		public static void Destroy(Object aObject)
		{
			GameObject go = (GameObject)aObject;
			go.Destroyed = true;
			Engine.Objects.Remove(go);
			foreach (GameObject child in Engine.Objects.ToArray())
			{
				if (child.transform.parent == go.transform)
					Destroy(child);
			}
		}

		public static void DontDestroyOnLoad(Object aObject)
		{
			GameObject go = aObject as GameObject;
			if (go == null)
				go = ((Component)aObject).gameObject;
			go.Kept = true;
		}

		public static Object[] FindObjectsOfType(Type aType)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject go in Engine.Objects)
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.Components)
					{
						if (aType.IsInstanceOfType(c))
							found.Add(c);
					}
				}
			}
			Array result = Array.CreateInstance(aType, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> Components = new List<Component>();
		internal bool Kept;
		private bool active = true;
		public Transform transform;

		public GameObject(string aName)
		{
			name = aName;
			transform = new Transform();
			Attach(transform);
			Engine.Objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool aActive)
		{
			active = aActive;
		}

		public static GameObject Find(string aName)
		{
			foreach (GameObject go in Engine.Objects)
			{
				if (go.name == aName && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Attach(new T());
		}

		/// <summary>
		/// Adds a component; Awake runs at once when the object is active in the scene.
		/// </summary>
		internal Component Attach(Component aComponent)
		{
			aComponent.gameObject = this;
			Components.Add(aComponent);
			MonoBehaviour mb = aComponent as MonoBehaviour;
			if (mb != null && activeInHierarchy && Engine.Objects.Contains(this))
				mb.Send("Awake");
			return aComponent;
		}

		public Component GetComponent(Type aType)
		{
			foreach (Component c in Components)
			{
				if (aType.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		internal List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			if (!Destroyed && activeInHierarchy)
			{
				foreach (Component c in Components)
				{
					if (c is MonoBehaviour)
						list.Add((MonoBehaviour)c);
				}
			}
			return list;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		internal override bool Alive { get { return !Destroyed && !gameObject.Destroyed; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Transform parent;
	}

	public class MonoBehaviour : Component
	{
		internal bool Started;

		public static void print(object aMessage)
		{
			Console.WriteLine(aMessage);
		}

		/// <summary>
		/// Calls the method of that name, private or public, without arguments, where there is one.
		/// </summary>
		internal void Send(string aMessage)
		{
			for (Type t = GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(aMessage, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
				{
					m.Invoke(this, null);
					return;
				}
			}
		}

		public void InvokeRepeating(string aMethod, float aDelay, float aRate)
		{
			Engine.Invocation inv = new Engine.Invocation();
			inv.Target = this;
			inv.Method = aMethod;
			inv.Next = Engine.Time + aDelay;
			inv.Rate = aRate;
			Engine.Invocations.Add(inv);
		}

		public void CancelInvoke(string aMethod)
		{
			Engine.Invocations.RemoveAll(inv => inv.Target == this && inv.Method == aMethod);
		}
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static Dictionary<string, Action> Levels = new Dictionary<string, Action>();

		/// <summary>
		/// PERSISTENT_DATA_PATH where it is set, else SaveData under the current folder; made if missing.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = System.IO.Path.GetFullPath("SaveData");
				System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Drops the scene's objects but those kept, has the host build the level, then sends OnLevelWasLoaded.
		/// </summary>
		public static void LoadLevel(string aName)
		{
			foreach (GameObject go in Engine.Objects.ToArray())
			{
				Transform root = go.transform;
				while (root.parent != null)
					root = root.parent;
				if (!root.gameObject.Kept)
					Object.Destroy(go);
			}
			Levels[aName]();
			Engine.SendAll("OnLevelWasLoaded");
		}
	}

	public static class Input
	{
		public static HashSet<string> Keys = new HashSet<string>();
		// Keys pressed since the last frame began; each frame clears it.
		public static HashSet<string> KeysDown = new HashSet<string>();
		public static bool MouseDown;
		public static Vector3 mousePosition;

		public static bool GetKey(string aName)
		{
			return Keys.Contains(aName);
		}

		public static bool GetKeyDown(string aName)
		{
			return KeysDown.Contains(aName);
		}

		public static bool GetMouseButtonDown(int aButton)
		{
			return aButton == 0 && MouseDown;
		}
	}

	public static class Resources
	{
		public static Dictionary<string, Object> Registered = new Dictionary<string, Object>();

		public static Object Load(string aPath)
		{
			return Registered[aPath];
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type aType)
		{
		}
	}

	public class HideInInspector : Attribute
	{
	}
}
