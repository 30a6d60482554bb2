// Stand-in for the Unity engine: objects, components, the messages Unity sends them and one frame step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; } = string.Empty;
		internal bool destroyed;

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!(obj is null))
			{
				Engine.destroys.Add(new KeyValuePair<Object, float>(obj, Engine.time + t));
			}
		}

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed;
			bool bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		public string tag = "Untagged";

		public GameObject()
		{
			name = "New Game Object";
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get; private set; }

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			activeSelf = value;
			if (!wasActive && activeInHierarchy && Engine.sceneLoaded)
			{
				Engine.Activate(this, true);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			T component = Activator.CreateInstance<T>();
			component.gameObject = this;
			components.Add(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (!(behaviour is null) && Engine.sceneLoaded && activeInHierarchy)
			{
				Engine.Awaken(behaviour);
			}
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T found && !component.destroyed)
				{
					return found;
				}
			}
			return default(T);
		}

		public static GameObject Find(string in_name)
		{
			// Only whole names match in this stub, unlike Unity, whose GameObject.Find also
			// accepts a hierarchy path with slashes.
			return Engine.objects.Find(o => !o.destroyed && o.name == in_name && o.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string in_tag)
		{
			return Engine.objects.Find(o => !o.destroyed && o.tag == in_tag && o.activeInHierarchy);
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

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				bool wasEnabled = _enabled;
				_enabled = value;
				MonoBehaviour behaviour = this as MonoBehaviour;
				// Switching a behaviour off sends nothing in this stub, unlike Unity, which sends
				// OnDisable; SetActive(false) likewise sends no OnDisable here.
				if (!wasEnabled && value && !(behaviour is null) && behaviour.awoken && gameObject.activeInHierarchy)
				{
					behaviour.Send("OnEnable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		static Dictionary<string, MethodInfo> _messages = new Dictionary<string, MethodInfo>();

		internal void Send(string in_message)
		{
			string key = GetType().FullName + "." + in_message;
			MethodInfo method;
			if (!_messages.TryGetValue(key, out method))
			{
				for (Type type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					method = type.GetMethod(in_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				_messages[key] = method;
			}
			if (method != null)
			{
				try
				{
					method.Invoke(this, null);
				}
				catch (TargetInvocationException e)
				{
					// The script's exception is rethrown and stops the frame loop, unlike Unity,
					// which logs an exception from a message and goes on with the next script.
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Vector3 position
		{
			get { return _parent is null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent is null ? value : value + _parent.position * -1f; }
		}

		// Like Unity, the object keeps its place in the world when it changes parent.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 worldPosition = position;
				if (!(_parent is null))
				{
					_parent._children.Remove(this);
				}
				_parent = value;
				if (!(value is null))
				{
					value._children.Add(this);
				}
				position = worldPosition;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _children.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// What the Unity editor and player do around the scripts: loading the scene, the frame loop and
	/// destroying objects. The example and the tests drive it.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		internal static bool sceneLoaded;
		internal static float time;

		/// <summary>Forgets every object, as before a new scene is built.</summary>
		public static void Reset()
		{
			objects.Clear();
			destroys.Clear();
			sceneLoaded = false;
			time = 0f;
			Input.EndFrame();
			Input.held.Clear();
			AudioListener.volume = 1f;
			Application.quitRequested = false;
		}

		/// <summary>Sends Awake and OnEnable to the active objects built so far, in the order they were made.</summary>
		public static void LoadScene()
		{
			sceneLoaded = true;
			foreach (GameObject gameObject in objects.ToArray())
			{
				if (gameObject.activeInHierarchy)
				{
					Activate(gameObject, false);
				}
			}
		}

		/// <summary>Runs one frame: Start where due, Update, OnGUI, then the destroys that are due.</summary>
		public static void Step(float in_deltaTime)
		{
			Time.deltaTime = in_deltaTime;
			List<MonoBehaviour> frame = new List<MonoBehaviour>();
			foreach (GameObject gameObject in objects)
			{
				foreach (Component component in gameObject.components)
				{
					if (component is MonoBehaviour behaviour)
					{
						frame.Add(behaviour);
					}
				}
			}
			foreach (MonoBehaviour behaviour in frame)
			{
				if (!behaviour.started && IsRunning(behaviour))
				{
					behaviour.started = true;
					// A Start that returns IEnumerator is only invoked here, so its body never
					// runs, unlike Unity, which runs it as a coroutine.
					behaviour.Send("Start");
				}
			}
			foreach (MonoBehaviour behaviour in frame)
			{
				if (behaviour.started && IsRunning(behaviour))
				{
					behaviour.Send("Update");
				}
			}
			GUI.BeginFrame();
			foreach (MonoBehaviour behaviour in frame)
			{
				if (behaviour.started && IsRunning(behaviour))
				{
					// OnGUI is sent once a frame here, unlike Unity, which sends it for each GUI
					// event, at least layout and repaint. LateUpdate and FixedUpdate are never
					// sent.
					behaviour.Send("OnGUI");
				}
			}
			time += in_deltaTime;
			foreach (KeyValuePair<Object, float> destroy in destroys.ToArray())
			{
				if (destroy.Value <= time)
				{
					destroys.Remove(destroy);
					DestroyNow(destroy.Key);
				}
			}
			Input.EndFrame();
		}

		internal static void Activate(GameObject in_object, bool in_withChildren)
		{
			foreach (Component component in in_object.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (!(behaviour is null) && in_object.activeInHierarchy)
				{
					Awaken(behaviour);
				}
			}
			if (in_withChildren)
			{
				foreach (Transform child in in_object.transform)
				{
					if (child.gameObject.activeSelf)
					{
						Activate(child.gameObject, true);
					}
				}
			}
		}

		internal static void Awaken(MonoBehaviour in_behaviour)
		{
			if (!in_behaviour.awoken)
			{
				in_behaviour.awoken = true;
				in_behaviour.Send("Awake");
			}
			if (in_behaviour.enabled && !in_behaviour.destroyed)
			{
				in_behaviour.Send("OnEnable");
			}
		}

		static bool IsRunning(MonoBehaviour in_behaviour)
		{
			return !in_behaviour.destroyed && in_behaviour.enabled && in_behaviour.gameObject.activeInHierarchy;
		}

		static void DestroyNow(Object in_object)
		{
			if (in_object.destroyed)
			{
				return;
			}
			// No OnDisable or OnDestroy is sent to destroyed behaviours, unlike Unity.
			in_object.destroyed = true;
			GameObject gameObject = in_object as GameObject;
			Component component = in_object as Component;
			if (!(gameObject is null))
			{
				foreach (Transform child in gameObject.transform)
				{
					DestroyNow(child.gameObject);
				}
				gameObject.transform.parent = null;
				foreach (Component part in gameObject.components)
				{
					part.destroyed = true;
				}
				objects.Remove(gameObject);
			}
			else if (!(component is null))
			{
				component.gameObject.components.Remove(component);
			}
		}
	}
}
