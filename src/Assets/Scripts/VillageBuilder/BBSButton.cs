/*
 * Animates one bottom-bar button in and out in two steps. SetActive records the wanted state and
 * updates the shared ActiveBBSCount at once, and Commit later plays the slide. Prepare must run
 * before Commit, since it creates the easing list and stores the resting y and z. The X setter
 * places the button horizontally, snapping on the first assignment and easing afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class BBSButton : ButtonScript {

	private const float Y_IN_DURATION = 0.25f;
	private const float Y_OUT_DURATION = 0.15f;
	private const float X_DURATION = 0.2f;
	private static readonly Vector3 BOTTOM_OFFSET = new Vector3(0f, -5f, 0.1f);

	/// <summary>
	/// Counts buttons whose uncommitted state is active; OnSceneLoad resets it because a static
	/// value outlives a scene.
	/// </summary>
	public static int ActiveBBSCount { get; private set; }

	public bool IsActive {
		get { return uncommitedActive; }
	}

	private bool uncommitedActive = false;
	private bool commitedActive = false;

	private List<ulong> yEasingIDs = null;
	private ulong xEasingID;
	
	private float? requestedX = null;


	private float initialY = 0f;
	private float initialZ = 0f;

	public static void OnSceneLoad(){
		ActiveBBSCount = 0;
	}

	public void Prepare(){
		uncommitedActive = false;
		commitedActive = false;

		gameObject.SetActive(false);

		yEasingIDs = new List<ulong>();

		Vector3 pos = gameObject.transform.localPosition;
		initialY = pos.y;
		initialZ = pos.z;

		// BOTTOM_OFFSET puts the hidden button 5 units lower and 0.1 further back in z.
		gameObject.transform.localPosition = pos + BOTTOM_OFFSET;
	}

	public void SetActive(bool active){
		if(uncommitedActive != active){
			uncommitedActive = active;

			if(active){
				ActiveBBSCount++;
			} else {
				ActiveBBSCount--;
			}
		}
	}

	public void Commit(){
		if(commitedActive != uncommitedActive){
			commitedActive = uncommitedActive;

			// Pending slide-in or slide-out easings are finished first, so a quick toggle starts
			// from a settled position.
			EasingManager.BatchProcessing(EasingManager.FinishAndRemove, yEasingIDs);
			yEasingIDs.Clear();

			Vector3 endLocalPosition = new Vector3(gameObject.transform.localPosition.x, initialY, initialZ);
			Vector3 startLocalPosition = endLocalPosition + BOTTOM_OFFSET;

			if(uncommitedActive){
				gameObject.SetActive(true);
				Enable(Color.white);

				// Sliding in uses the resting z at once, while sliding out below keeps the offset
				// z; only y is eased.
				gameObject.transform.localPosition = new Vector3(startLocalPosition.x, startLocalPosition.y, endLocalPosition.z);
				yEasingIDs.Add(EasingManager.Add(SpecialMath.EasingQuadOut, startLocalPosition.y, endLocalPosition.y, Y_IN_DURATION,
				                                 delegate(float delegate_value) {
					if(this != null && gameObject != null){
						Vector3 cur = gameObject.transform.localPosition;
						cur.y = delegate_value;
						gameObject.transform.localPosition = cur;
					}
				}));
			} else {
				Disable(Color.white);

				gameObject.transform.localPosition = new Vector3(endLocalPosition.x, endLocalPosition.y, startLocalPosition.z);
				ulong Y_easing_id = EasingManager.Add(SpecialMath.EasingQuadOut, endLocalPosition.y, startLocalPosition.y, Y_OUT_DURATION,
				                                      delegate(float delegate_value) {
					if(this != null && gameObject != null){
						Vector3 cur = gameObject.transform.localPosition;
						cur.y = delegate_value;
						gameObject.transform.localPosition = cur;
					}
				});
				yEasingIDs.Add(Y_easing_id);

				// Clearing requestedX after hiding makes the next X assignment snap instead of
				// easing from a stale spot.
				yEasingIDs.Add(EasingManager.AddAfter(Y_easing_id, gameObject, delegate { gameObject.SetActive(false); requestedX = null; }));
			}
		}
	}

	public float X {
		set {
			if(!requestedX.HasValue){
				requestedX = value;
				Vector3 pos = gameObject.transform.position;
				pos.x = value;
				gameObject.transform.position = pos;
			} else {
				// Repeating the same x is ignored, so setting X every frame does not restart the
				// 0.2 s easing.
				if(requestedX.Value != value){
					requestedX = value;

					EasingManager.FinishAndRemove(xEasingID);
					xEasingID = EasingManager.Add(SpecialMath.EasingQuadOut, gameObject.transform.position.x, value, X_DURATION,
					                              delegate(float delegate_value) { 
						if(this != null && gameObject != null){
							Vector3 cur = gameObject.transform.position;
							cur.x = delegate_value;
							gameObject.transform.position = cur;
						}
					});
				}
			}
		}
	}
}
