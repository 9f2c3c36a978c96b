using UnityEngine;

/// <summary>
/// A named point of the tutorial scenario: a unit sent to it walks there, waits, and then the scenario goes on.
/// </summary>
public class ScenarioWaypointScript : MonoBehaviour
{
	/// <summary>
	/// Walking speed, in world units per second.
	/// </summary>
	public float speed = 2f;

	/// <summary>
	/// Seconds the unit stays at the point before the scenario goes on.
	/// </summary>
	public float waitTime;

	private UnitsAnimation walker;
	private SimpleDelegate onComplete;
	private float waitLeft;

	private void Awake()
	{
		TutorialScenarioScript.RegisterWaypoint(this);
	}

	public void Apply(UnitsAnimation target, SimpleDelegate onComplete)
	{
		walker = target;
		this.onComplete = onComplete;
		waitLeft = waitTime;
		walker.CurrentAnimationState = AUnitsAnimation.State.Move;
	}

	private void Update()
	{
		if(walker == null)
			return;

		Vector3 position = walker.transform.position;
		Vector3 delta = new Vector3(transform.position.x - position.x, transform.position.y - position.y, 0);
		float step = speed * Time.deltaTime;

		if(delta.magnitude > step)
		{
			walker.CurrentAnimationDirection = delta.y > 0
				? (delta.x < 0 ? AUnitsAnimation.Direction.TopLeft : AUnitsAnimation.Direction.TopRight)
				: (delta.x < 0 ? AUnitsAnimation.Direction.FrontLeft : AUnitsAnimation.Direction.FrontRight);
			walker.transform.position = position + delta.normalized * step;
			return;
		}

		walker.transform.position = new Vector3(transform.position.x, transform.position.y, position.z);
		waitLeft -= Time.deltaTime;
		if(waitLeft > 0)
			return;

		SimpleDelegate done = onComplete;
		walker = null;
		onComplete = null;
		if(done != null)
			done();
	}
}
