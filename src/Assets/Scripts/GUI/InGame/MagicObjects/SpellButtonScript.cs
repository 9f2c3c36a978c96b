/*
 * Makes a spell button that toggles spell selection in Attack or Defence play and locks itself for
 * a cooldown after use. SetDungeonCD or SetValhallaCD picks a duration by spell type and passes it
 * to SetCD, which disables and desaturates the button. Update then counts cd down each frame and
 * restores the button at zero. While cd is positive, the SetClickAllowed override refuses to allow
 * clicks.
 */
using System;
using CatlikeCoding.TextBox;
using StoryboardSystem;
using UnityEngine;

public class SpellButtonScript : ButtonScript
{
	/// <summary>
	/// Remaining cooldown in seconds. It can end slightly below 0 after the last frame.
	/// </summary>
	private float cd;

	public SpriteRenderer background;

	public SpriteRenderer foreground;

	public SpriteRenderer icon;

	public TextBoxWidthScript timer;
	
	public TextBox levelTextBox;

	private GameObject glowFx;

    public MagicManager.MAGIC_TYPE magicType;

	public int id;

    /// <summary>
    /// Counts dungeon cooldowns on this button, so each later use waits 5 seconds longer.
    /// </summary>
    private int timesUsedThisFight = 0;
	
	public override bool SetClickAllowed
	{
		set
		{
			base.SetClickAllowed = value && cd <= 0f;
		}
	}
	
	public override void Start()
	{
		timer.gameObject.SetActive(false);
		OnClickMethod = delegate
		{
			// Clicks are ignored once the battle is finished. Gameplay types other than Attack and
			// Defence do nothing.
			if (UnitManager.Instance.finishBattle)
			{
				return;
			}
			switch (Main.gameplayType)
			{
			case GameplayType.Attack:
				// Clears any unit or hero selection so the spell becomes the only active choice.
				UnitManager.Instance.unitSelected = Unit.UnitType.UNKNOWN;
				UnitManager.Instance.heroSelected = null;
				// Clicking the already selected spell deselects it and moves selection to the next
				// unit.
				if (AttackConditionalScript.Instance.selectedSpellButton == this)
				{
					AttackConditionalScript.Instance.UnselectSpell();
					UnitManager.Instance.SelectNextUnit();
				}
				else
				{
					AttackConditionalScript.Instance.SelectSpell(this);
					SetSelect(true);
				}
				break;
			case GameplayType.Defence:
				if (DefenseConditionalScript.Instance.selectedSpellButton == this)
				{
					DefenseConditionalScript.Instance.UnselectSpell();
					DefenseConditionalScript.Instance.selectedSpellButton = null;
				}
				else
				{
					DefenseConditionalScript.Instance.SelectSpell(this);
					SetSelect(true);
				}
				break;
			}
		};
	}

	public void SetLevelLabel(int level)
	{
        // RenderText is called after SetText so the new label is drawn at once.
        levelTextBox.SetText(Translate.Simple("Spell.Level") + level.ToString());
        levelTextBox.RenderText();
	}
	
	private void SetCD(float cd)
	{
		Disable(Color.white);
        SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
		this.cd = cd;
		timer.gameObject.SetActive(true);
		// The timer shows whole seconds rounded up, so 14.2 seconds reads 15.
		timer.SetText(SpecialMath.Format(Mathf.CeilToInt(cd)));
	}

	public void SetDungeonCD()
	{
		AttackSpellManager attackSpell = ElementManager.Get<AttackSpellManager>("ConditionalLayer.Attack");
        MagicManager.MAGIC_TYPE spellType = attackSpell.spellsGO[id].GetComponent<SpellItem>().magicType;

        switch (spellType)
        {
            case MagicManager.MAGIC_TYPE.HEALING:
                this.cd = 10;		    		
                break;
            case MagicManager.MAGIC_TYPE.RAGE:    				
                this.cd = 15;
                break;		    
            case MagicManager.MAGIC_TYPE.GUARDIAN:    				
                this.cd = 20;
                break;		    
            case MagicManager.MAGIC_TYPE.FREEZE:
                this.cd = 20;
                break;
        }

        // The base duration grows by 5 seconds per earlier use. For example, HEALING waits 10,
        // then 15, then 20 seconds.
        SetCD(this.cd + (5 * timesUsedThisFight));
        timesUsedThisFight++;		    
    }

    public void SetValhallaCD()
    {
        // Valhalla cooldowns read the spell type from the Defense layer and do not grow with use.
        AttackSpellManager magicManager = ElementManager.Get<AttackSpellManager>("ConditionalLayer.Defense");
        MagicManager.MAGIC_TYPE spellType = magicManager.spellsGO[id].GetComponent<SpellItem>().magicType;

        switch (spellType)
        {
            case MagicManager.MAGIC_TYPE.HEALING:
                this.cd = 20;
                break;
            case MagicManager.MAGIC_TYPE.RAGE:
                this.cd = 30;
                break;
            case MagicManager.MAGIC_TYPE.GUARDIAN:
                this.cd = 30;
                break;
            case MagicManager.MAGIC_TYPE.FREEZE:
                this.cd = 45;
                break;
            case MagicManager.MAGIC_TYPE.BALLISTA:
                this.cd = 10;
                break;
            case MagicManager.MAGIC_TYPE.DISPEL:
                this.cd = 30;
                break;
        }

        SetCD(this.cd);
    }

	/// <summary>
	/// These values are written to shared materials, so every renderer that uses the same materials
	/// is clipped too.
	/// </summary>
	public void SetShaderProperties(float left, float right)
	{
		background.sharedMaterial.SetFloat("_CLIP_LEFT", left);
		background.sharedMaterial.SetFloat("_CLIP_RIGHT", right);
		foreground.sharedMaterial.SetFloat("_CLIP_LEFT", left);
		foreground.sharedMaterial.SetFloat("_CLIP_RIGHT", right);
		icon.sharedMaterial.SetFloat("_CLIP_LEFT", left);
		icon.sharedMaterial.SetFloat("_CLIP_RIGHT", right);
	}

	public void SetSelect(bool select)
	{
		if (select)
		{
			GlowScript.CreateGlow(background.gameObject, GlowScript.GLOW_TYPE.SPELL, background.sharedMaterial);
			glowFx = UnityEngine.Object.Instantiate(ResourceManager.GetResource("FxPrefabs/SpellGlow"));
			glowFx.transform.parent = base.transform;
			glowFx.transform.localPosition = new Vector3(0f, 0f, -0.049f);
			if (Main.gameplayType == GameplayType.Defence)
			{
				// In Defence the glow particles are enlarged by a factor of 1.7.
				SpecialMath.RescaleParticle(1.7f, glowFx);
			}
		}
		else
		{
			GlowScript.DeleteGlow(background.gameObject);
			UnityEngine.Object.Destroy(glowFx);
		}
	}

	private void Update()
	{
		if (cd > 0f)
		{
			cd -= Time.deltaTime;
			timer.SetText(SpecialMath.Format(Mathf.CeilToInt(cd)));
			// When the countdown crosses zero, the button is re-enabled, the timer is hidden and
			// the default material is restored.
			if (cd <= 0f)
			{
				Enable(Color.white);
				timer.gameObject.SetActive(false);
				SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
			}
		}
	}
}
