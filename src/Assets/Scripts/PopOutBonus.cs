/*
 * Animates a bonus amount that pops out and flies away. SetPopUPBonus must run first to fill in
 * the text and timings. Update then grows the object with a bounce over growTime, holds it for
 * waitTime, then moves and shrinks it together, and destroys it after growTime + waitTime +
 * shrinkTime.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class PopOutBonus : MonoBehaviour {

	public TextBox[] ammountTextBoxes;

	private Vector3 targetPosition;

	private Vector3 startPosition;

	private float timer;

	private float maxTime;
	private float maxScale;
	
	private float growTime;
	private float waitTime;

	void Update ()
	{
		timer += Time.deltaTime;

		if(timer < growTime)
			Grow(timer);

		if(timer > growTime + waitTime)
			TranslatePosition(timer - growTime - waitTime);

		if(timer > growTime + waitTime)
			Shrink(timer - growTime - waitTime);

		// Without a prior SetPopUPBonus, maxTime is 0 and the object is destroyed on its first
		// frame.
		if(timer > maxTime)
			GameObject.Destroy(this.gameObject);
	}


	public void SetPopUPBonus(float ammount, Vector3 targetPosition, float maxScale = 1, float growTime = 1, float waitTime =1 , float shrinkTime = 1)
	{
		foreach(var box in ammountTextBoxes)
			box.SetTextWithRender("<fct_healing>+" + ammount.ToString());
		timer = 0f;
		// The flight starts from the fixed world point (0, 0, -5), not from the current position,
		// and keeps the target's z.
		startPosition = new Vector3(0f,0f,-5f);
		this.targetPosition = targetPosition;
		this.maxScale = maxScale;
		this.growTime = growTime;
		this.waitTime = waitTime;
		maxTime = growTime + shrinkTime + waitTime;
	}

	private void Grow(float timer)
	{
		transform.localScale = floatToVector3(SpecialMath.EasingBounceOut(timer,0f,maxScale,growTime));
	}

	/// <summary>
	/// t is the raw seconds since the hold ended, so scale reaches zero after one second whatever
	/// shrinkTime is, because Lerp clamps t to 1.
	/// </summary>
	private void Shrink(float timer)
	{
		transform.localScale = floatToVector3(Mathf.Lerp(maxScale,0f,timer));
	}

	private void TranslatePosition(float timer)
	{
		transform.position = QuadInVector (timer, startPosition, targetPosition, growTime); 
	}

	private Vector3 floatToVector3(float flt)
	{
		return new Vector3(flt,flt,flt);
	}

	/// <summary>
	/// Each axis eases over growTime, the same length as the grow phase.
	/// </summary>
	private Vector3 QuadInVector(float timer, Vector3 startPos, Vector3 endPos, float duration)
	{
		return new Vector3(SpecialMath.EasingQuadOut(timer,startPos.x,endPos.x,growTime), SpecialMath.EasingQuadOut(timer,startPos.y,endPos.y,growTime),endPos.z);
	}

}
