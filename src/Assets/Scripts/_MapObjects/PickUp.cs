/*
 * A clickable pickup that loads and instantiates the UltraBossBuffSelector prefab from Resources
 * and destroys itself when its ButtonScript is pressed. After 5 seconds it shows a tutorial hand
 * whose sprite follows the hand's local height.
 */
using UnityEngine;

public class PickUp : MonoBehaviour
{
	const float SHOW_TUTORIAL_HAND_AFTER = 5f;

	ButtonScript PickUpButton;
	GameObject UltraBossBuffSelector;

	public EasingComponent easeLeft, easeRight;

	public SpriteRenderer tutorialHand;
	public Sprite handUp, handDown;
	public float handDownAtY;
	private float tutorialTimer = 0f;

	void Awake()
	{
		PickUpButton = this.GetComponent<ButtonScript>();
		PickUpButton.OnClickMethod = () =>
		{
			GameObject go = Instantiate(Resources.Load("Prefabs/UltraBossBuffSelector") as GameObject) as GameObject;
			Destroy(this.gameObject);
		};
	}

	void Update () 
	{
		if (tutorialTimer < SHOW_TUTORIAL_HAND_AFTER)
		{
			tutorialTimer += Time.deltaTime;
			// The timer stops counting once it passes the limit, so the hand is switched on a
			// single time.
			if (tutorialTimer >= SHOW_TUTORIAL_HAND_AFTER)
			{
				tutorialHand.gameObject.SetActive(true);
			}
		}

		if (tutorialHand.gameObject.activeSelf)
		{
			// At or below handDownAtY the down sprite is used: with handDownAtY at 0, a height of
			// -0.1 shows handDown.
			tutorialHand.sprite = tutorialHand.transform.localPosition.y <= handDownAtY ? handDown : handUp;
		}
	}

	public void GoRight(bool goRight)
	{
		// Only one easing component is enabled, and the other is left as it was.
		if (goRight)
			easeRight.enabled = true;
		else
			easeLeft.enabled = true;
	}
}
