/*
 * Wraps a Unity GameObject so its transform, active state, renderer size and a few cached
 * components can be read and set as plain properties. Each constructor makes an empty GameObject,
 * wraps a given one, instantiates a prefab from Resources, or holds none. Every assignment goes
 * through the GameObject property, which keeps the cached Transform in step. The cached TextBox,
 * SpriteRenderer and ButtonScript are looked up once at construction and afterwards changed only
 * by the Install methods and Clone. Destroy ends the object and unregisters it from ElementManager
 * when it has a managedKey, and Clone rebuilds an element through reflection-based component
 * copying.
 */
using UnityEngine;
using System.Collections.Generic;
using CatlikeCoding.TextBox;
using System;
using System.Reflection;

public class Element
{
	/// <summary>
	/// Assigned only through the GameObject property, which also updates _transform; writing this
	/// field directly would leave the transform cache pointing at the old object.
	/// </summary>
	protected	UnityEngine.GameObject 		gameObject;
	protected	TextBox						textBox;
	protected	SpriteRenderer				spriteRenderer;
	protected	ButtonScript				buttonScript;
	public		string						managedKey;
	
	public Element (bool createGameObject = true)
	{
		// With false every reference stays null, so IsNull is true and any transform or GameObject
		// property throws; Clone returns such an element for a null original.
		if(createGameObject)
		{
			GameObject 		= new GameObject ();
			// A fresh GameObject carries only a Transform, so these lookups come back null until
			// the Install methods add components.
			textBox			= GameObject.GetComponent<TextBox>();
			spriteRenderer	= GameObject.GetComponent<SpriteRenderer>();
			buttonScript	= GameObject.GetComponent<ButtonScript>();
		}
		else
		{
			GameObject 		= null;
			spriteRenderer	= null;
			buttonScript	= null;
			textBox			= null;
		}
	}

	public 	Element(GameObject go)
	{
		GameObject		=	go;
		textBox			= GameObject.GetComponent<TextBox>();
		spriteRenderer	= GameObject.GetComponent<SpriteRenderer>();
		buttonScript	= GameObject.GetComponent<ButtonScript>();
	}
	
	public Element (string resourceToLoad)
	{
		// resourceToLoad must name a GameObject prefab under a Resources folder; the scene gets an
		// instantiated copy, not the asset itself.
		GameObject 		= 	GameObject.Instantiate(Resources.Load<GameObject>(resourceToLoad)) as GameObject;
		textBox			= GameObject.GetComponent<TextBox>();
		spriteRenderer	= GameObject.GetComponent<SpriteRenderer>();
		buttonScript	= GameObject.GetComponent<ButtonScript>();
	}

	protected UnityEngine.GameObject GameObject
	{
		get { return gameObject; }
		set 
		{ 
			gameObject = value; 
			
			if (gameObject != null) 
			{ 
				_transform = gameObject.transform; 
			} 
			else 
			{
				_transform = null;
			}
		}
	}

	/// <summary>
	/// Uses Unity's overloaded ==, which is also true for a GameObject that has been destroyed, not
	/// only for a null reference.
	/// </summary>
	public bool 	IsNull	{get { return GameObject == null ; } }

	private Transform 	_transform;
	public Transform 	GetTransform
	{
		get
		{
			return _transform;
		}
	}

	#region Position Properties
	/// <summary>
	/// All transform properties below throw NullReferenceException on an element built without a
	/// GameObject.
	/// </summary>
	public Vector3 	Position
	{
		get { return _transform.position; }
		set { _transform.position = value; }
	}
	
	public float 	X
	{
		get { return _transform.position.x; }
		// Transform.position returns a copy, so one axis is changed by rebuilding the whole
		// vector: position (1, 2, 3) with X = 5 becomes (5, 2, 3).
		set { _transform.position = new Vector3(value, Y, Z); }
	}
	
	public float 	Y
	{
		get { return _transform.position.y; }
		set { _transform.position = new Vector3(X, value, Z); }
	}
	
	public float 	Z
	{
		get { return _transform.position.z; }
		set { _transform.position = new Vector3(X, Y, value); }
	}
	
	public Vector2 	XY
	{
		// The getter drops z through the implicit Vector3 to Vector2 conversion; the setter keeps
		// the current Z.
		get { return _transform.position; }
		set { _transform.position = new Vector3(value.x, value.y, Z); }
	}
	#endregion



	#region LocalPosition Properties
	public Vector3 	LocalPosition
	{
		get { return _transform.localPosition; }
		set { _transform.localPosition = value; }
	}
	
	public float 	LocalX
	{
		get { return _transform.localPosition.x; }
		set { _transform.localPosition = new Vector3(value, LocalY, LocalZ); }
	}
	
	public float 	LocalY
	{
		get { return _transform.localPosition.y; }
		set { _transform.localPosition = new Vector3(LocalX, value, LocalZ); }
	}
	
	public float 	LocalZ
	{
		get { return _transform.localPosition.z; }
		set { _transform.localPosition = new Vector3(LocalX, LocalY, value); }
	}
	
	public Vector2 	LocalXY
	{
		get { return _transform.localPosition; }
		set { _transform.localPosition = new Vector3(value.x, value.y, LocalZ); }
	}
	#endregion
	#region Scale Properties
	public Transform 	Parent
	{
		get { return _transform.parent; }
		set { _transform.parent = value; }
	}
	
	/// <summary>
	/// Write-only; parents this element under another element's cached transform. An element with
	/// no GameObject passes null, which moves this one to the scene root. Transform.parent keeps
	/// the world placement by adjusting local values.
	/// </summary>
	public Element	SetParent
	{
		set { Parent = value.GetTransform; }
	}
	
	
	public Vector3 	Scale
	{
		get { return _transform.localScale; }
		set { _transform.localScale = value; }
	}
	
	public float 	ScaleX
	{
		get { return _transform.localScale.x; }
		set { _transform.localScale = new Vector3(value, ScaleY, ScaleZ); }
	}
	
	public float 	ScaleY
	{
		get { return _transform.localScale.y; }
		set { _transform.localScale = new Vector3(ScaleX, value, ScaleZ); }
	}
	
	public float 	ScaleZ
	{
		get { return _transform.localScale.z; }
		set { _transform.localScale = new Vector3(ScaleX, ScaleY, value); }
	}
	
	public Vector2 	ScaleXY
	{
		get { return _transform.localScale; }
		set { _transform.localScale = new Vector3(value.x, value.y, ScaleZ); }
	}
	
	/// <summary>
	/// Uniform scale on x and y only: 2 gives (2, 2, ScaleZ).
	/// </summary>
	public float 	SetScaleXY
	{
		set { _transform.localScale = new Vector3(value, value, ScaleZ); }
	}
	#endregion
	#region Rotation Properties
	public Vector3	Rotation
	{
		// World rotation; eulerAngles come back in the 0 to 360 range, so writing RotationZ = -90
		// reads back as 270.
		get { return _transform.rotation.eulerAngles; }
		set { _transform.rotation = Quaternion.Euler(value.x, value.y, value.z); }
	}
	
	public float 	RotationX
	{
		get { return _transform.rotation.eulerAngles.x; }
		set { _transform.rotation = Quaternion.Euler(value, RotationY, RotationZ); }
	}
	
	public float 	RotationY
	{
		get { return _transform.rotation.eulerAngles.y; }
		set { _transform.rotation = Quaternion.Euler(RotationX, value, RotationZ); }
	}
	
	public float 	RotationZ
	{
		get { return _transform.rotation.eulerAngles.z; }
		set { _transform.rotation = Quaternion.Euler(RotationX, RotationY, value); }
	}
	
	public Quaternion 	RotationQuaterion
	{
		get { return _transform.rotation; }
		set { _transform.rotation = value; }
	}
	
	#endregion

	#region Enable And Disable flag Element
	public string Name
	{
		get { return GameObject.name; }
		set { GameObject.name = value; } 
	}
	
	public bool IsEnabled
	{
		get { return GameObject.activeSelf; }
		set { GameObject.SetActive(value); }
	}
	
	public bool IsEnabledIgnoreHierarchy
	{
		// False whenever any parent is inactive, even while IsEnabled (activeSelf) is true.
		get { return GameObject.activeInHierarchy; }
	}
	#endregion
	
	#region Finalize
	public SpriteRenderer 	GetSpriteRenderer
	{
		get { return spriteRenderer; }
	}

	public string 			SetTextBoxValue
	{
		// Needs a TextBox that was present when this element was built; the text is set and then
		// rendered so the change shows at once.
		set
		{
			textBox.SetText(value);
			textBox.RenderText();
		}
	}

	public GameObject 		GetGameObject
	{
		get { return GameObject; }
	}

	public virtual float 	GetWidth
	{
		// Size of the first Renderer's world-space, axis-aligned bounds, so rotation and parent
		// scale change it; throws when no Renderer is attached.
		get { return GameObject.GetComponent<Renderer>().bounds.size.x; }
	}
	public virtual float 	GetHeight
	{
		get { return GameObject.GetComponent<Renderer>().bounds.size.y; }
	}
	
	public  virtual Vector2 GetWidthHeight
	{
		get { return GameObject.GetComponent<Renderer>().bounds.size; }
	}

	public ButtonScript 	GetButtonScript
	{
		get { return buttonScript; }
	}
	
	public static CameraElement	MainCamera
	{
		get { return CameraElement.MainCamera; }
	}
	public static CameraElement GUICamera
	{
		get { return CameraElement.GUICamera ; }
	}
	#endregion
	
	#region Advanced Element Manipulation
	public T GetComponent<T>() where T : Component
	{
		return GameObject.GetComponent<T>() as T;
	}
	
	public T AddComponent<T>() where T : Component
	{
		return GameObject.AddComponent<T>() as T;
	}
	
	public UnityEngine.SpriteRenderer InstallSpriteRenderer()
	{
		return spriteRenderer = GameObject.AddComponent<SpriteRenderer>();
	}
	
	public ButtonScript InstallButtonScript()
	{
		// A BoxCollider2D is added only when missing, while a ButtonScript is added on each call.
		if(GameObject.GetComponent<BoxCollider2D>() == null)
		{
			GameObject.AddComponent<BoxCollider2D>();
		}
		
		return buttonScript = GameObject.AddComponent<ButtonScript>();
	}
	#endregion
	
	#region Destroy Element
	public void Destroy()
	{
		// Object.Destroy takes effect at the end of the frame, so IsDestroyed can still read false
		// right after this call.
		UnityEngine.GameObject.Destroy(GameObject);
		
		spriteRenderer	= null;
		
		// Clearing managedKey after the removal keeps a second Destroy from touching
		// ElementManager again.
		if(managedKey != null)
		{
			ElementManager.Remove(managedKey);
			managedKey = null;
		}
	}

	public bool IsDestroyed
	{
		get
		{
			return GameObject == null;
		}
	}
	#endregion
	
	#region Static Methods
	/// <summary>
	/// Adds a component of the original's runtime type to this GameObject. It copies every public
	/// field, static ones included, and then every readable and writable property declared on that
	/// exact type, public or not. Inherited properties keep their defaults.
	/// </summary>
	public T CopyComponent<T>(T original) where T : Component
	{
		if (original == null)
		{
			return null;
		}
		
		System.Type type = original.GetType();
		var clonedComponent = GameObject.AddComponent(type);
		// Copied fields can be restricted with BindingFlags
		FieldInfo[] fields = type.GetFields();
		foreach (FieldInfo field in fields)
		{
			field.SetValue(clonedComponent, field.GetValue(original));
		}
		
		const BindingFlags propertyFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		PropertyInfo[] properties = type.GetProperties(propertyFlags);
		foreach (PropertyInfo prop in properties)
		{
			if (prop.CanWrite && prop.CanRead)
			{
				prop.SetValue(clonedComponent, prop.GetValue(original, null), null);
			}
		}
		
		return clonedComponent as T;
	}
	
	public static Element Clone(Element original, bool copyParent = true)
	{
		if(original.IsNull)
		{
			return new Element(false);
		}

		Element newElement = new Element ();
		newElement.Name = original.Name;

		// CopyComponent returns null when the original has no SpriteRenderer, so the clone has
		// none either.
		newElement.spriteRenderer = newElement.CopyComponent(original.GetSpriteRenderer);
		if(original.GetButtonScript != null)
		{
			// The collider is copied before the ButtonScript; managedKey and the TextBox are not
			// carried over.
			newElement.CopyComponent(original.GetComponent<BoxCollider2D>());
			newElement.buttonScript = newElement.CopyComponent(original.GetButtonScript);
		}

		// Position is world space and the parent is attached afterwards through Transform.parent,
		// which keeps that world position.
		newElement.Position = original.Position;
		newElement.Scale = original.Scale;
		newElement.RotationQuaterion = original.RotationQuaterion;
		newElement.IsEnabled = original.IsEnabled;

		if(copyParent)
		{
			newElement.Parent = original.Parent;
		}

		return newElement;
	}
	#endregion
}
