/*
 * Drives one boss entry in the boss list. Create wires a click that selects this button's map in
 * the boss window and adds a glow to its icon background. The Set methods switch between the
 * locked and open looks and show the killed overlay, the tries left and the stars. The map field
 * must be set before a click, SetStars or RefreshFrame, since each of them reads it.
 */
using UnityEngine;

public class BossButtonScript : ButtonScript {
	
	#region Внешние переменные инспектора объекта

	//Материал иконки
	public SpriteRenderer icon;
	//Подложка серого цвета
	public SpriteRenderer killed;
	//Подложка цвета фона выбранной роли
	public SpriteRenderer chancesBG;
	//Надпись имени босса
	public SpriteRenderer nameLabel;
	//Надпись со количеством оставшихся попыток босса
	public TextBoxWidthScript chances;
	//Рамка босса
	public SpriteRenderer frame;
	//Задний фон
	public GameObject iconBG;
	//Звезды под боссами
	public SpriteRenderer[] stars;

	#endregion

	#region Приватные переменные
	/// <summary>
	/// Тип боссов в кнопке
	/// </summary>
	[HideInInspector]
	public DungeonHelper.MapName map;

	#endregion

	/// <summary>
	/// Создание кнопки
	/// </summary>
	public void Create(){
		OnClickMethod = delegate { ElementManager.Get<BossWindow>("WindowType." + WindowType.BOSS).SelectBoss(map); 
			GlowScript.CreateGlow(iconBG.gameObject, GlowScript.GLOW_TYPE.MINIATURE, ReferenceDictionary.GetMaterial(ReferenceDictionary
			                                                                                                        .MATERIAL_KEY.CLIP_Y)); };
	}

	/// <summary>
	/// Установка вариаций кнопки
	/// </summary>
	/// <param name="locked">Если <c>true</c> locked.</param>
	public void SetToLocked(bool locked = true) {
		// A locked boss shows neither the tries counter nor its background, and the killed overlay
		// is forced off.
		chancesBG.gameObject.SetActive(!locked);
		chances.gameObject.SetActive(!locked);
		if(locked) killed.gameObject.SetActive(false);

		// Locked entries get the DESATURATION_CLIP_Y material on all children, open ones the
		// CLIP_Y material.
		if(locked) SpecialMath.SetChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y));
		else SpecialMath.SetChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));

		// Any glow left from an earlier selection is removed whenever the state is set.
		GlowScript.DeleteGlow(iconBG.gameObject);
	}

	public void SetKilled(bool killed) {
		this.killed.gameObject.SetActive(killed);
	}

	/// <summary>
	/// Установка надписи для босса
	/// </summary>
	/// <param name="chances">Оставшиеся попытки.</param>
	public void SetChances(int chances) {
		// Negative counts clamp to zero, so −1 shows as 0/2 against a fixed maximum of 2.
		this.chances.SetText("<clipY>" + (chances >= 0 ? chances : 0) + "/" + 2);
	}

	public void SetStars() {
		int stars = GameData.GetBossStars(map);
		// Exactly three star slots are filled: with 2 stars, slots 0 and 1 get gold and slot 2 the
		// empty star.
		for(int i = 0; i < 3; i++) {
			this.stars[i].sprite = i < stars ? 
				ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR) 
					: ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
		}
	}

	/// <summary>
	/// Процедура установки шейдерных свойств
	/// </summary>
	/// <param name="top">Верх границы отображения.</param>
	/// <param name="bottom">Низ границы отображения.</param>
	public void SetShaderProperties(float top, float bottom) {
		// Passes the visible top and bottom limits to the counter's text under the clipy key.
		SpecialMath.SetPropertyToTextBox(chances.TextBox, "clipy", "_CLIP_TOP", top);
		SpecialMath.SetPropertyToTextBox(chances.TextBox, "clipy", "_CLIP_DOWN", bottom);

	}

	public void RefreshFrame() {
		// Frame colour follows the boss group: 1–3 blue, 4–6 purple, 7–10 red, 11–12 gold; any
		// other map keeps its current frame.
		switch(map) {
			case DungeonHelper.MapName.BOSS1:
			case DungeonHelper.MapName.BOSS2:
			case DungeonHelper.MapName.BOSS3:
			frame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_BLUE);
			break;
			
			case DungeonHelper.MapName.BOSS4:
			case DungeonHelper.MapName.BOSS5:
			case DungeonHelper.MapName.BOSS6:
			frame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_PURPLE);
			break;
			
			case DungeonHelper.MapName.BOSS7:
			case DungeonHelper.MapName.BOSS8:
			case DungeonHelper.MapName.BOSS9:
			case DungeonHelper.MapName.BOSS10:
			frame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_RED);
			break;
			
			case DungeonHelper.MapName.BOSS11:
			case DungeonHelper.MapName.BOSS12:
			frame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOSS_FRAME_GOLD);
			break;
		}
	}
}
