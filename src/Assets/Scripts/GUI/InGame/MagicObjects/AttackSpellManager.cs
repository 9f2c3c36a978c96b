using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the spells of the battle (on the attack or defense conditional layer) and casts the active one
/// where the player taps the battlefield.
/// </summary>
public class AttackSpellManager : MonoBehaviour
{
	/// <summary>
	/// Inactive templates of the loaded spells, in the order of the spell buttons
	/// </summary>
	public List<GameObject> spellsGO = new List<GameObject>();

	private int activeSpell = -1;
	private InputEvent touch = InputManager.alwaysInvalidEvent;

	/// <summary>
	/// Loads the spell prefab of the given type; level -1 takes the player's level of that spell
	/// </summary>
	public void LoadSpell(MagicManager.MAGIC_TYPE type, int level)
	{
		GameObject template = Instantiate(Resources.Load<GameObject>("Spells/Prefabs/" + GetPrefabName(type)));
		template.SetActive(false);
		template.transform.parent = transform;

		template.GetComponent<SpellItem>().currentLevel = level == -1 ? GameData.Magic.GetMagicLevel(type) : level;

		spellsGO.Add(template);
	}

	private static string GetPrefabName(MagicManager.MAGIC_TYPE type)
	{
		switch (type)
		{
			case MagicManager.MAGIC_TYPE.BALLISTA: return "SpellBalista";
			case MagicManager.MAGIC_TYPE.HEALING: return "SpellHealing";
			case MagicManager.MAGIC_TYPE.BANNER: return "SpellBanner";
			case MagicManager.MAGIC_TYPE.RAGE: return "SpellRage";
			case MagicManager.MAGIC_TYPE.DISPEL: return "SpellDispel";
			case MagicManager.MAGIC_TYPE.FREEZE: return "SpellFreeze";
			case MagicManager.MAGIC_TYPE.GUARDIAN: return "SpellGuardian";
			default: throw new UnityException("Unknown Magic Type");
		}
	}

	public void ActiveSpell(int id)
	{
		activeSpell = id;
	}

	public void UnselectActiveSpell()
	{
		activeSpell = -1;
	}

	private void Update()
	{
		if (!touch.isValid())
		{
			touch = InputManager.Instance.GetNewEventByNumber(0);
		}

		if (activeSpell == -1 || !touch.isValid() || !touch.onTap() || SpeechBubble.IsVisible || UnitManager.Instance.finishBattle)
		{
			return;
		}

		Vector2 position = CameraElement.MainCameraComponent.ScreenToWorldPoint(touch.getPosition());
		CastSpell(position);
	}

	private void CastSpell(Vector2 position)
	{
		GameObject template = spellsGO[activeSpell];
		MagicManager.MAGIC_TYPE type = template.GetComponent<SpellItem>().magicType;

		GameObject spell = Instantiate(template);
		spell.transform.position = new Vector3(position.x, position.y, template.transform.position.z);
		spell.GetComponent<SpellItem>().LoadSpells(MagicConfig.Load(type).levels);
		spell.SetActive(true);

		if (Main.gameplayType == GameplayType.Defence)
		{
			SpellButtonScript button = DefenseConditionalScript.Instance.selectedSpellButton;
			if (DefenseManager.IsValhallaMode)
			{
				// valhalla spells come back after a cooldown
				button.SetValhallaCD();
				DefenseConditionalScript.Instance.UnselectSpell();
			}
			else
			{
				UseUpSpell(type);
				DefenseConditionalScript.Instance.RemoveSpellFromList();
				DefenseConditionalScript.Instance.selectedSpellButton = null;
			}
		}
		else
		{
			SpellButtonScript button = AttackConditionalScript.Instance.selectedSpellButton;
			if (DungeonHelper.IsDungeon)
			{
				// dungeon spells come back after a cooldown
				button.SetDungeonCD();
				AttackConditionalScript.Instance.UnselectSpell();
			}
			else
			{
				UseUpSpell(type);
				AttackConditionalScript.Instance.RemoveSpellFromList();
				AttackConditionalScript.Instance.selectedSpellButton = null;
			}
			UnitManager.Instance.SelectNextUnit();
		}
	}

	/// <summary>
	/// A bought spell is used once: it leaves the player's spells and the list of this battle
	/// </summary>
	private void UseUpSpell(MagicManager.MAGIC_TYPE type)
	{
		GameData.Magic.UseMagic(type);
		GameData.Magic.RegisterUsedSpell(type);
		GS_Events.RequestEvent(GS_Events.SpellsUse, type);

		Destroy(spellsGO[activeSpell]);
		spellsGO.RemoveAt(activeSpell);
		activeSpell = -1;
	}
}
