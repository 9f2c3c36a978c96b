/*
 * Shows a row of timed buff icons near this object, one icon per sprite. AddBuff either stacks
 * onto the marker already keyed by that sprite or creates a BuffMarker that owns its own
 * GameObject with a SpriteRenderer and a TextBox, so buffTypesActive and buffsList must stay in
 * step. Update ticks each marker, centres the row on this transform and removes expired markers.
 * OnDestroy destroys the marker objects because they are not children of this object.
 */
using UnityEngine;
using System.Collections.Generic;
using CatlikeCoding.TextBox;

public class PickUpBuffMarker : MonoBehaviour {

	private Dictionary<Sprite,BuffMarker> buffTypesActive;

	private List<BuffMarker> buffsList;

	private float markerScale = 0.35f;

	private Vector3 baseMarkerOffset = new Vector3 (0f, -0.2f, -0.2f);

	void Awake () {
		buffTypesActive = new Dictionary<Sprite,BuffMarker>();
		buffsList = new List<BuffMarker> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Walks backwards so that removing index i does not skip the next marker.
		for (int i = buffsList.Count - 1; i >= 0; i--)
		{
			if(buffsList[i].Update(Time.deltaTime))
			{
				// x offset = (i - (n-1)/2) * 0.35 * 1.5. With three markers that gives -0.525, 0
				// and 0.525.
				buffsList[i].buff.transform.position = transform.position + baseMarkerOffset
					+ new Vector3((i - ((buffsList.Count - 1) / 2.0f)) * markerScale * 1.5f, 0f, 0f);
			}
			else
				RemoveBuff(i);
		}
	}

	void OnDestroy () {
		foreach(BuffMarker marker in buffsList)
			Destroy(marker.buff);
	}


	public void RemoveBuff(int i){
		buffTypesActive.Remove(buffsList[i].sprite);
		Destroy (buffsList [i].buff);
		buffsList.Remove (buffsList [i]);
	}

	public void AddBuff(Sprite sprite, float duration , TextStyleCollection font)
	{
		// The same sprite stacks instead of adding a second icon.
		if (buffTypesActive.ContainsKey (sprite)) 
		{
			buffTypesActive[sprite].AddStack(duration);
		}
		else
		{
			BuffMarker buff = new BuffMarker(font, sprite, duration, markerScale,0.15f,0.15f);
			buffsList.Add(buff);
			buffTypesActive.Add(sprite, buff);
		}
	}


	private class BuffMarker 
	{
		private TextBox countLabel;

		public GameObject buff;

		private int stackCount = 1;

		private float markerBaseScale;

		private Vector3 childOffset = new Vector3 (0f, -0.5f, -0.01f);

		private bool isBeggining;
		private bool isEnding;

		private float growthTime;
		private float shrinkTime;
		private float curTime;
		private float duration;

		BuffMarker parentMarker;

		/// <summary>
		/// The marker starts at scale zero in the grow phase, and its object is created without a
		/// parent.
		/// </summary>
		public BuffMarker(TextStyleCollection font,Sprite sprite, float duration, float markerScale, float growT = 0.15f, float shrinkT = 0.15f)
		{
			buff = new GameObject ();
			buff.transform.localScale = Vector3.zero;
			this.sprite = sprite;
			countLabel = buff.AddComponent <TextBox>() ;
			countLabel.styleCollection =font;
			countLabel.textScale = 1.4f;

			buff.AddComponent<SpriteRenderer> ().sprite = sprite;
			isBeggining = true;
			growthTime = growT;
			shrinkTime = shrinkT;

			this.duration = duration;
			markerBaseScale = markerScale;
		}
		public float TimeLeft { get { return duration - curTime; } } 

		public Sprite sprite { get; private set; }


		/// <summary>
		/// Returns false once curTime reaches duration, which makes the owner remove the marker.
		/// Grow and shrink run on the same tick that advances the time.
		/// </summary>
		public bool Update(float deltaTime)
		{
			if(curTime < duration)
			{
				curTime += deltaTime;
				if(isBeggining)
					Grow();
				// Shrinking starts once less than shrinkTime remains. For example, with duration 5
				// and shrink 0.15 it starts from 4.85 on.
				if(!isBeggining && duration - shrinkTime - curTime <= 0f)
					isEnding = true;
				if(isEnding)
					Shrink();
				return true;
			}
			return false;
		}

		public void RescaleMarker(float scale)
		{
			buff.transform.localScale = floatToVector3Scale(scale);
			markerBaseScale = scale;
		}

		/// <summary>
		/// Scale rises linearly from 0 to markerBaseScale over growthTime, and the grow phase ends
		/// on the first tick after that.
		/// </summary>
		private void Grow()
		{
			if(curTime > growthTime)
				isBeggining = false;
			else
				buff.transform.localScale = floatToVector3Scale(Mathf.Lerp(0f,markerBaseScale,curTime/growthTime));
		}

		/// <summary>
		/// t = (curTime + shrinkTime - duration) / shrinkTime. At curTime 4.9 in the example above,
		/// t is 1/3 and a base scale of 0.35 drops to about 0.233.
		/// </summary>
		private void Shrink()
		{
			if(buff.transform.localScale.magnitude >= 0f)
				buff.transform.localScale = floatToVector3Scale(Mathf.Lerp(markerBaseScale,0f,(curTime + shrinkTime - duration)/shrinkTime));
		}

		private Vector3 floatToVector3Scale(float scale)
		{
			return new Vector3(scale,scale,scale);
		}

		/// <summary>
		/// A longer new duration restarts the timer. The count label first appears at the second
		/// stack.
		/// </summary>
		public void AddStack(float duration)
		{
			if(TimeLeft < duration)
				SetDuration(duration);

			stackCount ++;
			if(stackCount > 1)
				countLabel.SetTextWithRender (stackCount.ToString());
		}

		public void SetDuration(float duration)
		{
			curTime = 0f;
			this.duration = duration;
			SetParentDurationIfNeeded(duration);
		}

		/// <summary>
		/// Places this marker's object under the parent's at a fixed local offset. From then on,
		/// SetDuration also extends the parent when the parent's time left is shorter.
		/// </summary>
		public void SetParentMarker(BuffMarker parent)
		{
			parentMarker = parent;


			buff.transform.parent = parent.buff.transform;
			buff.transform.localScale = Vector3.one;
			buff.transform.localPosition = Vector3.zero + childOffset;
		}

		private void SetParentDurationIfNeeded(float duration)
		{
			if(parentMarker != null )
				if(parentMarker.TimeLeft < duration)
					parentMarker.SetDuration(duration);
		}

	}

}
