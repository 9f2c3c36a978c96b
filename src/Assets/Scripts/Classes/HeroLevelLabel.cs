using System.Collections.Generic;
using CatlikeCoding.TextBox;
using UnityEngine;

/// <summary>
/// Quite dirty and bad way.
/// It will work, if it is applied to some other window
/// (say, in assassination), because it "sets" text internally,
/// so it is only required to set it and the transform hierarchy,
/// but it is NOT a click through solution.
/// </summary>
public class HeroLevelLabel : MonoBehaviour
{
	/// <summary>
	/// The TextBox label.
	/// </summary>
	public TextBoxWidthScript label;
	private string text;
	private List<Transform> stars;

	/// <summary>
	/// The text to be rendered.
	/// </summary>
	/// <value>The text.</value>
	public string Text 
	{ 
		set {
			if (text != value) {
				this.text = value;
				label.SetText(value);
			}
		}
	}

	/// <summary>
	/// Creates the (not cloned) star.
	/// </summary>
	/// <returns>The star.</returns>
	private Transform CreateStar(Sprite starSprite)
	{
		GameObject newStar = new GameObject("Star", typeof(SpriteRenderer));
		SpriteRenderer renderer = newStar.GetComponent<SpriteRenderer>();
		renderer.sprite = starSprite;
		renderer.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.SIMPLE);
		
		Transform t = newStar.transform;
		t.parent = gameObject.transform;
		t.localScale = new Vector3(0.7f, 0.7f, 1f);
		
		return t;
	}

	/// <summary>
	/// Creates the stars.
	/// </summary>
	/// <returns>The stars.</returns>
	/// <param name="starsCount">Stars count.</param>
	public void CreateStars(int starsCount)
	{
		if (starsCount <= 0 || (stars != null && stars.Count == starsCount))
			return;
		
		if (stars == null)
			stars = new List<Transform>();
		
		Sprite star = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR);
		
		// Create new stars
		for (int i = stars.Count; i < starsCount; i++)
			stars.Add(CreateStar(star));

		// Cut extra stars
		for (int i = stars.Count - 1; i >= starsCount; i--)
		{
			Destroy(stars[i].gameObject);
			stars.RemoveAt(i);
		}
		
		// Set local position of stars
		switch (starsCount)
		{
			case 1:
				stars[0].localPosition = new Vector3 (-0.622f, -0.054f, 0);
				break;
			case 2:
				stars[0].localPosition = new Vector3( -0.553f, 0.112f, 0);
				stars[1].localPosition = new Vector3( -0.553f, -0.232f, 0);
				break;
			case 3:
				stars[0].localPosition = new Vector3 (-0.622f, -0.054f, 0);
				stars[1].localPosition = new Vector3( -0.476f, 0.252f, 0);
				stars[2].localPosition = new Vector3( -0.476f, -0.36f, 0);
				break;
		}
	}
}
