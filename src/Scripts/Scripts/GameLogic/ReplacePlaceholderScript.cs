using UnityEngine;

/// <summary>
/// Create a placeholder with a certain size and position and replace it with
/// a more detailed prefab at run time.
/// </summary>
public class ReplacePlaceholderScript : MonoBehaviour {
	/// <summary>
	/// The object to replace the placeholder with.
	/// </summary>
	public GameObject replaceWith;

	/// <summary>
	/// If checked, the new object will have the same scale (local scale) as the scaffolding.
	/// </summary>
	public bool inheritScale = false;

	/// <summary>
	/// If checked, the new object will have the same rotation as the scaffolding.
	/// </summary>
	public bool inheritRotation = false;

	/// <summary>
	/// If checked, the new object will belong to the same parent as the scaffolding.
	/// </summary>
	public bool inheritParent = true;

	/// <summary>
	/// Specifies whether the new object will have the same local or global position as the scaffolding.
	/// </summary>
	public InheritScope inheritPosition = InheritScope.LOCAL;

	/// <summary>
	/// If checked the new object will have the same name as the scaffolding.
	/// </summary>
	public bool inheritObjectName = true;

	/// <summary>
	/// Specifies when the execution of the replacement should be started.
	/// </summary>
	public ExecuteTime executeTime = ExecuteTime.AWAKE;
	
	/// <summary>
	/// Specifies when the replacement should be executed.
	/// </summary>
	public enum ExecuteTime
	{
		NEVER = 0,
		AWAKE = 1,
		START = 2,
		MANUAL = 3
	}

	public enum InheritScope {
		NONE = 0,
		LOCAL = 1,
		GLOBAL = 2
	}

	private void Awake() {
		Execute(ExecuteTime.AWAKE);
	}

	private void Start() {
		Execute(ExecuteTime.START);
	}

	public GameObject ManualExecution() {
		return Execute(ExecuteTime.MANUAL);
	}

	public T ManualExecution<T>() where T : Component {
		return Execute(ExecuteTime.MANUAL).GetComponent<T>();
	}

	private GameObject Execute(ExecuteTime requiredTime) {
		if (executeTime == requiredTime) {
			if (replaceWith == null) {
				return null;
			}

			var instantiated = Instantiate(replaceWith);
			if (inheritParent) {
				instantiated.transform.parent = transform.parent;
			}
			switch (inheritPosition) {
			case InheritScope.LOCAL:
				instantiated.transform.localPosition = transform.localPosition;
				break;
			case InheritScope.GLOBAL:
				instantiated.transform.position = transform.position;
				break;
			default: break;
			}
			if (inheritScale) {
				instantiated.transform.localScale = transform.localScale;
			}
			if (inheritRotation) {
				instantiated.transform.rotation = transform.rotation;
			}
			if (inheritObjectName) {
				instantiated.name = gameObject.name;
			}

			Destroy(gameObject);

			return instantiated;
		}
		return null;
	}
}
