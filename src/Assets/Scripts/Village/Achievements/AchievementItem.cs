/*
 * Displays one achievement row. Assigning Achievement fills the title and description, and
 * UpdateAchivementItem refreshes progress, reward, collect-button state, glow and medal.
 * Achievement must be set before Start, which reads IsMaxed and wires the collect button to call
 * Collect with ArrayIndex. SetShaderProperties handles horizontal clipping by writing the clip
 * bounds into three statically shared materials and into each label's text materials.
 */
using UnityEngine;

public class AchievementItem : MonoBehaviour {
	
	public TextBoxWidthScript titleLabel;
	public CatlikeCoding.TextBox.TextBox descriptionLabel;
	public ProgressBarScript progressBar;
	public TextBoxWidthScript progressLabel;
	public ButtonScript collectButton;
	public TextBoxWidthScript rewardLabel;
	public Sprite[] medals;
	public SpriteRenderer medal;
	public TextBoxWidthScript collectLabel;
	public SizeScript sizeSqare;
	public GameObject glowFX;	

	/// <summary>
	/// Loaded once, by the first Achievement assignment while defMat is null, and shared by all
	/// items. SetProperty and the button material swaps depend on that assignment having happened.
	/// </summary>
	private static Material defMat = null;
	private static Material desMat;
	private static Material defTilMat;

	private AchievementCore achievement;	
	
	public float GetWidth {
		get {
			return sizeSqare.Width;
		}
	}
	
	public int ArrayIndex {
		get;
		set;
	}
	
	public float LocalX {
		set {
			gameObject.transform.localPosition = new Vector3(value, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
		}
	}
	
	public AchievementCore Achievement {
		// Only the title and description are set here. Progress, reward and button state stay
		// unset until UpdateAchivementItem runs.
		set {
			if (defMat == null) {
				defMat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
				desMat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
				defTilMat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_X);
			}
			achievement = value;
			titleLabel.SetText("<clipX>" + achievement.TitleTranslation);
			descriptionLabel.SetText("<clipX>" + achievement.DescriptionTranslation);
			descriptionLabel.RenderText();
		}
	}
	
	public bool CanBeCollected {
		get {
			return achievement.CanBeCollected;
		}
	}
	
	public void SetShaderProperties(float left, float right) {
		SetProperty("_CLIP_LEFT", left);
		SetProperty("_CLIP_RIGHT", right);
	}

	/// <summary>
	/// The materials are static, so each call changes the clip range for every item that uses them.
	/// The reward label gets both its clipx and symbolsx materials updated.
	/// </summary>
	private void SetProperty(string name, float value) {
		desMat.SetFloat(name, value);
		defMat.SetFloat(name, value);
		defTilMat.SetFloat(name, value);

		SpecialMath.SetPropertyToTextBox(titleLabel.TextBox, "clipx", name, value);
		SpecialMath.SetPropertyToTextBox(descriptionLabel, "clipx", name, value);
		SpecialMath.SetPropertyToTextBox(progressLabel.TextBox, "clipx", name, value);
		SpecialMath.SetPropertyToTextBox(rewardLabel.TextBox, "clipx", name, value);
		SpecialMath.SetPropertyToTextBox(rewardLabel.TextBox, "symbolsx", name, value);
		SpecialMath.SetPropertyToTextBox(collectLabel.TextBox, "clipx", name, value);
	}
	
	void Start() {
		// In this class the button is re-enabled only by UpdateAchivementItem or by
		// SetAnimationDisable(false).
		collectButton.OnClickMethod = delegate {
			collectButton.Disable();
			achievement.Collect(ArrayIndex);
		};
		if (achievement.IsMaxed) {
			collectLabel.SetText("<brownClipX>" + Translate.Simple ("Max"));
		}else {
			collectLabel.SetText("<brownClipX>" + Translate.Simple("DailyRewardsWindow.Collect"));
		}
	}

	public void SetAnimationPosition(bool animating) {
		// Sets z to -1.25 while animating and back to 0 otherwise. X and y are kept.
		if (animating) {
			Vector3 temp = transform.localPosition;
			temp.z = -1.25f;
			transform.localPosition = temp;
		}else {
			Vector3 temp = transform.localPosition;
			temp.z = 0f;
			transform.localPosition = temp;
		}
	}

	public void SetAnimationDisable(bool animating) {
		if (animating) {
			collectButton.Disable();
			collectButton.GetComponent<Renderer>().sharedMaterial = desMat;
		}else {
			collectButton.Enable();
			collectButton.GetComponent<Renderer>().sharedMaterial = defMat;
		}
	}
	
	public void UpdateAchivementItem() {
		// The texts are rebuilt only when the achievement reports a translation change.
		if (achievement.TranslationChanged) {
			titleLabel.SetText("<clipX>" + achievement.TitleTranslation);
			descriptionLabel.SetText("<clipX>" + achievement.DescriptionTranslation);
			descriptionLabel.RenderText();
		}
		// For example, progress 3 and condition 10 show as 3/10, with each number passed through
		// SpecialMath.FormatNumber.
		progressLabel.SetText("<clipX>" + SpecialMath.FormatNumber(achievement.GetCurrentProgress) + "/" + SpecialMath.FormatNumber(achievement.GetCurrentConditionValue));
		progressBar.Percent = achievement.GetCurrentProgressPercent;
		
		if (achievement.IsMaxed) {
			// A maxed achievement hides the collect button and leaves the reward label unchanged.
			collectButton.gameObject.SetActive(false);
			collectLabel.SetText("<brownClipX>" + Translate.Simple ("Max"));
		}else {
			rewardLabel.SetText(SpecialIcons.GetPremiumX(achievement.GetCurrentRewardValue));
			if (achievement.CanBeCollected) {
				collectButton.Enable();
				collectButton.GetComponent<Renderer>().sharedMaterial = defMat;
				glowFX.SetActive(true);
			}else {
				collectButton.Disable();
				collectButton.GetComponent<Renderer>().sharedMaterial = desMat;
				glowFX.SetActive(false);
			}
		}
		// The level is clamped to 0–5, so medals needs six sprites; for example, level 7 shows
		// medals[5].
		medal.sprite = medals[Mathf.Clamp(achievement.CurrentLevel, 0, 5)];
	}
}
