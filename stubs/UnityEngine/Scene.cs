//-------------------------------------------------------------
//-- Stand-in for Unity's engine (UnityEngine): Unity cannot run
//-- here. Scene objects: only the members that src/ calls.
//-------------------------------------------------------------
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		//-------------------------------------------------------------
		public static Object Instantiate(Object hOriginal)
		{
			Object hCopy = hOriginal.Copy();
			hCopy.name = hOriginal.name + "(Clone)";
			return hCopy;
		}

		//-------------------------------------------------------------
		public static Object Instantiate(Object hOriginal, Vector3 vPosition, Quaternion qRotation)
		{
			// Unity sets the world position and rotation here, while the stub sets the local ones.
			GameObject hCopy = (GameObject)Instantiate(hOriginal);
			hCopy.transform.localPosition = vPosition;
			hCopy.transform.localRotation = qRotation;
			return hCopy;
		}

		//-------------------------------------------------------------
		public static void Destroy(Object hObject)
		{
			// Removal happens at once, where Unity waits until the end of the frame. Only
			// GameObject overrides Remove, so destroying a component here removes nothing, unlike
			// Unity.
			hObject.Remove();
		}

		//-------------------------------------------------------------
		internal virtual Object Copy()
		{
			return (Object)MemberwiseClone();
		}

		//-------------------------------------------------------------
		internal virtual void Remove()
		{
		}
	}

	//-------------------------------------------------------------

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	//-------------------------------------------------------------

	public class MonoBehaviour : Component
	{
	}

	//-------------------------------------------------------------

	public class GameObject : Object
	{
		internal static readonly List<GameObject> s_hScene = new List<GameObject>();
		internal readonly List<Component> m_hComponents = new List<Component>();

		public int layer;
		public Transform transform { get; private set; }

		public Renderer renderer
		{
			get { return (Renderer)GetComponent(typeof(Renderer)); }
		}

		//-------------------------------------------------------------
		public GameObject(string sName) : this(sName, true)
		{
		}

		//-------------------------------------------------------------
		internal GameObject(string sName, bool bInScene)
		{
			name = sName;
			transform = (Transform)AddComponent(typeof(Transform));

			if( bInScene == true )
				s_hScene.Add(this);
		}

		//-------------------------------------------------------------
		public Component GetComponent(Type hType)
		{
			foreach(Component hComponent in m_hComponents)
			{
				if( hType.IsInstanceOfType(hComponent) )
					return hComponent;
			}

			return null;
		}

		//-------------------------------------------------------------
		public Component AddComponent(Type hType)
		{
			Component hComponent = (Component)Activator.CreateInstance(hType);
			hComponent.gameObject = this;
			m_hComponents.Add(hComponent);

			return hComponent;
		}

		//-------------------------------------------------------------
		//-- by name, or by a path "parent/child" read from its end
		//-------------------------------------------------------------
		public static GameObject Find(string sPath)
		{
			string[] pNames = sPath.Split('/');

			foreach(GameObject hObject in s_hScene)
			{
				Transform hTransform = hObject.transform;
				int i = pNames.Length - 1;

				while( i >= 0 && hTransform != null && hTransform.gameObject.name == pNames[i] )
				{
					hTransform = hTransform.parent;
					i--;
				}

				if( i < 0 )
					return hObject;
			}

			return null;
		}

		//-------------------------------------------------------------
		internal override Object Copy()
		{
			GameObject hCopy = new GameObject(name);
			hCopy.layer = layer;
			hCopy.transform.localPosition = transform.localPosition;
			hCopy.transform.localScale = transform.localScale;
			hCopy.transform.localRotation = transform.localRotation;

			// Only components are copied, not child objects, unlike Unity, which clones the whole
			// hierarchy.
			foreach(Component hComponent in m_hComponents)
			{
				if( hComponent != transform )
				{
					Component hComponentCopy = (Component)hComponent.Copy();
					hComponentCopy.gameObject = hCopy;
					hCopy.m_hComponents.Add(hComponentCopy);
				}
			}

			return hCopy;
		}

		//-------------------------------------------------------------
		internal override void Remove()
		{
			foreach(Transform hChild in transform.m_hChildren.ToArray())
				hChild.gameObject.Remove();

			transform.parent = null;
			s_hScene.Remove(this);
		}
	}

	//-------------------------------------------------------------

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> m_hChildren = new List<Transform>();
		private Transform m_hParent = null;

		public Vector3 localPosition = Vector3.zero;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		//-------------------------------------------------------------
		public Transform parent
		{
			get { return m_hParent; }
			// Local position, rotation and scale stay as they were, whereas Unity's parent setter
			// keeps the world placement and changes the local values.
			set
			{
				if( m_hParent != null )
					m_hParent.m_hChildren.Remove(this);

				m_hParent = value;

				if( m_hParent != null )
					m_hParent.m_hChildren.Add(this);
			}
		}

		//-------------------------------------------------------------
		public IEnumerator GetEnumerator()
		{
			return m_hChildren.GetEnumerator();
		}
	}
}
