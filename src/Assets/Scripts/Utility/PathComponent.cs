/*
 * Moves mover along the path Transforms on a Catmull-Rom spline, spending durationPerNode on each
 * segment. Start optionally hides mover for startDelay, skips ahead by initialTime, and places
 * mover on its first point. Update eases between nodes; at the end of the list it wraps or stops,
 * and can spawn an object there. Without loop, the first and last points serve only as spline
 * control points.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathComponent : SuperMonoBehaviour
{
	public GameObject mover;
	public GameObject spawnOnLastNode;
	public bool putSpawnInsideMover;
	public List<Transform> path;
	public float initialTime;

	public bool followRotation = true;
	public bool loop = true;
	public float duration = 1;

	public float startDelay;
	float currentTime;
	float durationPerNode;
	int currentNode = 0;
	float remainingDelay;

	Vector3 previousPos;

	Vector3 initialAngle;


	void Start()
	{
		if (startDelay > 0)
		{
			remainingDelay = startDelay;
			mover.SetActive(false);
		}

		currentTime = 0;
		// Example without loop: 6 points and duration 3 give 3 traveled segments of 1 s each.
		durationPerNode = duration /( loop ? path.Count : path.Count - 3);
		
		float offsetTime = initialTime;		
		currentNode = 0;

		// Whole segments of initialTime are skipped; the remainder becomes time into the current
		// segment.
		while (offsetTime > 0)
		{
			if (offsetTime >= durationPerNode)
			{
				offsetTime -= durationPerNode;
				TryNextNode();
			}
			else
			{
				currentTime = offsetTime;
				break;
			}
		}

		if (loop)
			mover.transform.position = previousPos = path[0].position;
		else
			mover.transform.position = previousPos = path[1].position;

		initialAngle = mover.transform.rotation.eulerAngles;
	}

	void Update()
	{
		if (remainingDelay > 0)
		{
			remainingDelay -= Time.deltaTime;
			if (remainingDelay <= 0)
				mover.SetActive(true);
			return;
		}

		// Without loop, these nodes are stepped past one per frame, so only the inner segments are
		// traveled.
		if (currentNode == 0 || currentNode == path.Count - 2 || currentNode == path.Count - 1)
		{
			//dont do smoothing since we're at the ends!
			if (!loop)
			{
				TryNextNode();
				return;
			}
		}

		// ClampPos wraps neighbour indices past either end to get the four control points.
		Vector3 firstPos 	= path[ClampPos(currentNode - 1)].position;
		Vector3 secondPos 	= path[currentNode].position;
		Vector3 thirdPos 	= path[ClampPos(currentNode + 1)].position;
		Vector3 fourthPos 	= path[ClampPos(currentNode + 2)].position;

		currentTime += Time.deltaTime;
		
		float lerp = currentTime / durationPerNode;
		
		if (lerp >= 1)
		{
			TryNextNode();
			lerp = 1;
		}
		
		// The curve passes through secondPos at lerp 0 and thirdPos at lerp 1.
		Vector3 newPos = CatmullRom(lerp, firstPos, secondPos, thirdPos, fourthPos);
		
		mover.transform.position = newPos;

		if (followRotation)
		{			
			Vector3 newAngle = initialAngle;
			// Heading is the angle from last frame's position to this one, added to the starting z
			// rotation.
			newAngle.z += SpecialMath.AngleBetweenPoints(previousPos, newPos);
			mover.transform.rotation = Quaternion.Euler(newAngle);
			previousPos = newPos;
		}
	}

	void TryNextNode()
	{
		currentNode++;
		currentTime = 0;

		// On either end-of-path outcome, the spawn is placed at mover's current position.
		if (currentNode >= path.Count)
		{
			if (loop)
				currentNode = 0;
			else
				enabled = false;
			
			if (spawnOnLastNode != null)
			{
				GameObject newSpawn = Instantiate(spawnOnLastNode) as GameObject;
				if (putSpawnInsideMover)
					newSpawn.transform.parent = mover.transform;
				else
					newSpawn.transform.parent = transform;
				
				newSpawn.transform.position = mover.transform.position;
			}
		}
	}

	Vector3 CatmullRom(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		Vector3 a = 0.5f * (2f * p1);
		Vector3 b = 0.5f * (p2 - p0);
		Vector3 c = 0.5f * (2f * p0 - 5f * p1 + 4f * p2 - p3);
		Vector3 d = 0.5f * (-p0 + 3f * p1 - 3f * p2 + p3);
		return a + b * t + c * t * t + d * t * t * t;
	}

	int ClampPos(int i)
	{
		if (i < 0) i = path.Count - 1;
		// Example with 5 points: -1 maps to 4, 5 maps to 0 and 6 maps to 1.
		if (i > path.Count) return 1;
		if (i > path.Count - 1) return 0;
		return i;
	}

	/// <summary>
	/// Restores the rotation captured by the previous Start before Start captures it again.
	/// </summary>
	public void Restart()
	{
		mover.transform.rotation = Quaternion.Euler(initialAngle);

		Start();
		enabled = true;
	}
}
