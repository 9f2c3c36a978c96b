/*
 * Drives one scrollable spell button in the details window. SetType must run first, binding the
 * spell and the owning window. After that, Update shows upgrade progress each frame and mirrors
 * whether the window currently displays this spell. Clicks reach the window only while scrolling
 * allows them, and clip bounds from the window hide text outside the visible strip.
 */
using UnityEngine;

public class MagicSlotScript : ButtonScript
{
	public SizeScript sizeScript;
	public SpriteRenderer spellIcon;
	public SpriteRenderer spellFrame;
	public TextBoxWidthScript spellName;

	public ProgressBarScript progressBar;
	public CatlikeCoding.TextBox.TextBox progressTime;

	private MagicManager.MAGIC_TYPE mType;
	private MagicDetailsWindow parent;
	
	/// <summary>
	/// Mirrors the scroll manager's click permission. It starts false, so clicks are ignored until
	/// the window grants them through SetClickAllowed.
	/// </summary>
	private bool canClick = false;
	
	/// <summary>
	/// Remembers the last applied selection state so the glow is created or deleted only when it
	/// changes, not every frame.
	/// </summary>
	private bool isSelected = false;
	
	//Set shader variables for each icon
	public void SetShaderProperties(float left, float right)
	{
		SetProperty("_CLIP_LEFT", left);
		SetProperty("_CLIP_RIGHT", right);
	}

	private void SetProperty(string property, float value)
	{
		SpecialMath.SetPropertyToTextBox(spellName.TextBox, "clipx", property, value);
		SpecialMath.SetPropertyToTextBox(progressTime, "clipx", property, value);
	}
	
	public void SetType(MagicManager.MAGIC_TYPE mType, MagicDetailsWindow parent)
	{
		this.mType = mType;
		this.parent = parent;

		spellIcon.sprite = ReferenceDictionary.GetSpellSprite(mType);
		spellName.SetText("<clipX>" + Translate.Simple("Magic." + mType.ToString()));

		OnClickMethod = delegate()
		{
			if(canClick)
			{
				this.parent.SetMagic(mType);
			}
		};
		
		//Change material (for cliping)
		SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
	}

	private void Update()
	{
		if(GameData.Magic.UpgradeTime > 0 && GameData.Magic.GetUpgradeType == mType)
		{
			// Remaining time over total time, inverted: 25 of 100 seconds left gives 0.75.
			progressBar.Percent = (float)(1 - (GameData.Magic.UpgradeTime / GameData.Magic.totalUpgradeTime));
			// Truncation plus one keeps the display above zero while time remains: 24.3 seconds
			// gives (int)24 + 1 = 25.
			progressTime.SetText("<clipX>" + SpecialMath.Format(((int)GameData.Magic.UpgradeTime)+1));
			progressTime.RenderText();
			
			progressBar.gameObject.SetActive(true);
			progressTime.gameObject.SetActive(true);
		}
		else
		{
			progressBar.gameObject.SetActive(false);
			progressTime.gameObject.SetActive(false);
		}

		if(parent.IsCurrent(mType))
		{
			//Set selected
			if(!isSelected)
			{
				GlowScript.CreateGlow(spellFrame.gameObject, GlowScript.GLOW_TYPE.SPELL, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
				this.onPressResize = 1f;
				this.Disable();
				isSelected = true;
			}
		}
		else if(isSelected)
		{
			//Set out of selected
			GlowScript.DeleteGlow(spellFrame.gameObject);
			this.onPressResize = 0.9f;
			this.Enable();
			isSelected = false;
		}
	}
	
	public override bool SetClickAllowed 
	{ 
		set { base.SetClickAllowed = value; canClick = value; }
	}
}
