/*
 * Wraps a Unity GameObject, caching its Transform and SpriteRenderer and exposing position, single
 * axes and rendered size as properties. An instance is built by instantiating a named resource, by
 * cloning a given GameObject, or through the protected empty constructor followed by
 * CreateFromTexture or CreateFromPrefab. Each of these paths resets position to
 * StaticDefinition.Vector3Zero. Destroy removes the GameObject and clears its references.
 */
using UnityEngine;

public class BetterObject
{
	private GameObject _gameObject;
	protected SpriteRenderer _spriteRenderer;
	private Transform _transform;

	public BetterObject (string gameObjectName)
	{
		_gameObject = Object.Instantiate (Resources.Load (gameObjectName)) as GameObject;
		// Reads through the gameObject property, which returns the _gameObject field assigned just
		// above.
		_transform = gameObject.transform;
		_spriteRenderer = _gameObject.GetComponent<SpriteRenderer> ();
		// Goes through the virtual position setter, so a subclass override already runs inside
		// this constructor.
		position = StaticDefinition.Vector3Zero;
	}

	public BetterObject (GameObject gameObjectToCopy)
	{
		_gameObject = Object.Instantiate<GameObject> (gameObjectToCopy);
		_transform = gameObject.transform;
		_spriteRenderer = _gameObject.GetComponent<SpriteRenderer> ();
		position = StaticDefinition.Vector3Zero;
	}

	protected BetterObject ()
	{
	}

	public GameObject gameObject
	{
		get { return _gameObject; }
	}

	public Transform transform
	{
		get { return _transform; }
	}

	public virtual Vector3 position
	{
		get { return _transform.position; }
		set { _transform.position = value; }
	}

	public virtual float x
	{
		get { return _transform.position.x; }
		// Transform.position returns a copy, so the whole vector is rebuilt and assigned back,
		// keeping the other two axes.
		set { _transform.position = new Vector3 (value, _transform.position.y, _transform.position.z); }
	}

	public virtual float y
	{
		get { return _transform.position.y; }
		set { _transform.position = new Vector3 (_transform.position.x, value, _transform.position.z); }
	}

	public float z
	{
		get { return _transform.position.z; }
		set { _transform.position = new Vector3 (_transform.position.x, _transform.position.y, value); }
	}

	public virtual float width
	{
		// Renderer bounds are in world space, so scale and rotation affect the result.
		get { return _gameObject.GetComponent<Renderer> ().bounds.size.x; }
	}

	public virtual float height
	{
		get { return _gameObject.GetComponent<Renderer> ().bounds.size.y; }
	}

	public SpriteRenderer spriteRenderer
	{
		get { return _spriteRenderer; }
	}

	public void Destroy ()
	{
		// The null check makes repeated Destroy calls do nothing after the first.
		if (_gameObject != null)
		{
			Object.Destroy (_gameObject);
			_gameObject = null;
			_spriteRenderer = null;
		}
	}

	protected void CreateFromTexture (string textureName)
	{
		CreateFromTexture ("BetterObject", textureName);
	}

	protected void CreateFromTexture (string objectName, string textureName)
	{
		_gameObject = new GameObject (objectName);
		_transform = _gameObject.transform;
		_spriteRenderer = _gameObject.AddComponent<SpriteRenderer> ();
		_spriteRenderer.sprite = Resources.Load<Sprite> (textureName);
		position = StaticDefinition.Vector3Zero;
	}

	protected virtual void CreateFromPrefab (string objectName, string prefabName)
	{
		_gameObject = Object.Instantiate<GameObject> (ResourceManager.GetResource (prefabName));
		// The clone is renamed so its name is objectName rather than the one Unity gives it.
		_gameObject.name = objectName;
		_transform = _gameObject.transform;
		_spriteRenderer = _gameObject.GetComponent<SpriteRenderer> ();
		position = StaticDefinition.Vector3Zero;
	}

	public void ChangeSprite (string textureName)
	{
		_spriteRenderer.sprite = Resources.Load<Sprite> (textureName);
	}

	public void ChangeSprite (Sprite sprite)
	{
		_spriteRenderer.sprite = sprite;
	}

	public static BetterObject FromTexture (string textureName)
	{
		// Fields stay null until CreateFromTexture fills them.
		BetterObject betterObject = new BetterObject ();
		betterObject.CreateFromTexture (textureName);
		return betterObject;
	}
}
