/*
 * Runs a test scene for a single hero. It loads the selected test map, spawns a hero from settings
 * kept in PlayerPrefs, and lets the tester retarget friendly units by tapping. Each button handler
 * changes a setting, saves it, refreshes its label and calls RefreshHero, which destroys and
 * recreates the hero with the new stats and redraws the stats panel. Update handles the taps and,
 * for an immortal hero, refills health every second. OnGUIScriptStart must run first, because
 * Update does nothing while touch is still null.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using CatlikeCoding.TextBox;
using SmartLocalization;

public class BenchmarkConditionalScript : AbstractConditionalScript {

	private const string FLOAT_TO_STRING_MASK = "###0.00";

	#region Константы
	//Внешние переменные инспектора
	/// Кнопка уровня
	public ButtonScript levelButton;
	/// Кнопка Редкости
	public ButtonScript rarityButton;
	/// Кнопка Типа
	public ButtonScript typeButton;
	/// Кнопка Уровня скилла
	public ButtonScript skillButton;
	/// Кнопка Бессмертного
	public ButtonScript mortalButton;
	/// Кнопка Модификатора дамага
	public ButtonScript modifierButton;
	/// Кнопка спринта
	public ButtonScript sprintButton;
	/// Текст в кнопке Уровня
	public CatlikeCoding.TextBox.TextBox levelText;
	/// Текст в кнопке Редкости
	public CatlikeCoding.TextBox.TextBox rarityText;
	/// Текст в кнопке Типа
	public CatlikeCoding.TextBox.TextBox typeText;
	/// Текст в кнопке Уровня скилла
	public CatlikeCoding.TextBox.TextBox skillText;
	/// Текст в кнопке Бессмертного
	public CatlikeCoding.TextBox.TextBox mortalText;
	/// Текст в кнопке Модификатора дамага
	public CatlikeCoding.TextBox.TextBox modifierText;
	/// Текст в кнопке спринта
	public CatlikeCoding.TextBox.TextBox sprintText;
	/// Кнопка выхода в главное меню
	public ButtonScript exitButton;
	/// Кнопка перезагрузки
	public ButtonScript reloadButton;
	/// Кнопка сброса юнитов
	public ButtonScript resetUnits;
	/// Надпись описания выбранного героя
	public CatlikeCoding.TextBox.TextBox descrText;
	/// Подложка для текста выбранного героя
	public GameObject pixelBg;
	#endregion
	//Переменные
	/// Уровень героя
	private int level;
	/// Выбранная редкость
	private Rarity? rarity;
	/// Тип выбранного героя
	private HeroType type;
	/// Количество умений выбранного героя
	private int skill;
	/// Ввод с кнопок мыши или сенсорного дисплея
	private InputEvent touch;
	/// Выбранный герой
	private HeroUnit myUnit;
	/// Тапнули кнопкой или дрэгнули
	private bool tap;
	/// Позиция начала дрэга камеры
	private Vector2 touchStartDrag;
	/// Таймер регенерации здоровья героя
	private float healTimer;
	/// Игнорирует ли герой смерть от атак
	private bool isMortal;
	/// Модификатор урона атак героя
	private float fixedModifier;
	/// Герой перемещается спринтом или пешком
	private bool sprint;

	/// Инициализация сцены
	public override void OnGUIScriptStart(){
		//Считывание карты, загрузка и размещение героя
		LoadMap();
		Building.DisplayFloatingText = true;
		ElementManager.Get("DevOptions").IsEnabled = false;
		
		levelButton.OnClickMethod = ClickLevel;
		rarityButton.OnClickMethod = ClickRarity;
		typeButton.OnClickMethod = ClickType;
		skillButton.OnClickMethod = ClickSkill;
		
		exitButton.OnClickMethod = ClickExit;
		reloadButton.OnClickMethod = ClickReload;
		resetUnits.OnClickMethod = ResetUnits;

		mortalButton.OnClickMethod = ClickMortal;
		modifierButton.OnClickMethod = ClickModifier;
		sprintButton.OnClickMethod = ClickSprint;

		// Defaults apply on first run; a stored rarity of 5 stands for no fixed rarity and maps to
		// null.
		level = PlayerPrefs.GetInt("BENCHMARK.LEVEL", 50);
		int _rarity = PlayerPrefs.GetInt("BENCHMARK.RARITY", 1);
		if(_rarity == 5) {
			rarity = null;
			rarityText.SetText("Rarity: DEFAULT");
			rarityText.RenderText();
		} else {
			rarity = (Rarity)_rarity;
			rarityText.SetText("Rarity: " + rarity.ToString());
			rarityText.RenderText();
		}
		type = (HeroType)PlayerPrefs.GetInt("BENCHMARK.TYPE", 10);
		skill = PlayerPrefs.GetInt("BENCHMARK.SKILL", 1);
		isMortal = PlayerPrefs.GetInt("BENCHMARK.MORTAL", 0) == 1;
		fixedModifier = PlayerPrefs.GetFloat("BENCHMARK.MODIFIER", 0f);
		sprint = PlayerPrefs.GetInt("BENCHMARK.SPRINT", 0) == 1;

		levelText.SetText("Level: " + level);
		levelText.RenderText();
		typeText.SetText(type.ToString());
		typeText.RenderText();
		skillText.SetText("Skill: " + skill + "/" + (15) +"");
		skillText.RenderText();
		mortalText.SetText("Life: " + (isMortal ? "Mortal" : "Immortal"));
		mortalText.RenderText();
		modifierText.SetText("Modifier: " + fixedModifier.ToString(FLOAT_TO_STRING_MASK));
		modifierText.RenderText();
		sprintText.SetText(sprint ? "Sprint" : "Walk");
		sprintText.RenderText();

		// An always-invalid event makes the first Update fetch a real input event.
		touch = InputManager.alwaysInvalidEvent;

		// The map is already loaded and no hero exists yet, so the hero spawns at the map centre.
		RefreshHero();

		var syncScript = ElementManager.GetIfContains<ServerSyncScript>("SyncEventShield");
		if(syncScript != null) syncScript.GetComponent<ServerSyncScript>().Hide();
	}

	/// <summary>
	/// Метод загрузки карты.
	/// </summary>
	private void LoadMap() {
		// Считывание уровня
		string jsonString = Resources.Load<TextAsset>(TestMapSelector.SelectedTestMap.ToString().ToLower()).text;

		IDictionary<string, object> customEventData = null;

		// Map files may be stored compressed or as plain JSON; both become the same dictionary for
		// LoadVillage.
		if(CacheManager.IsCompressed(jsonString))
			customEventData = CacheManager.DecompressDungeon(jsonString);
		else
			customEventData = jsonString.toJsonDict();

		GS_Events.LoadVillage(customEventData, 0L);

		// Clears enemy units that came with the map; on maps other than BENCHMARK, ResetUnits does
		// nothing and its button is hidden below.
		ResetUnits();

		if(TestMapSelector.SelectedTestMap != TestMapSelector.TestMapName.BENCHMARK) 
			resetUnits.gameObject.SetActive(false);

		// On the first call no hero exists yet, so centring is left to the RefreshHero in
		// OnGUIScriptStart.
		if(myUnit == null) return;

		myUnit.DataPosX = Map.MapWidth / 2; myUnit.DataPosY = Map.MapHeight / 2; RefreshHero();
	}

	/// <summary>
	/// Выход в главное меню.
	/// </summary>
	private void ClickExit() {
		// The sync shield is shown before leaving, when the scene has one.
		var syncScript = ElementManager.GetIfContains<ServerSyncScript>("SyncEventShield");
		if(syncScript != null) syncScript.GetComponent<ServerSyncScript>().Show();
		GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
	}

	/// <summary>
	/// Перезагрузка сцены.
	/// </summary>
	private void ClickReload() {
		var syncScript = ElementManager.GetIfContains<ServerSyncScript>("SyncEventShield");
		if(syncScript != null) syncScript.GetComponent<ServerSyncScript>().Show();
		SceneManager.LoadScene("VillageBuilder");
	}

	/// <summary>
	/// Метод изменения уровня
	/// </summary>
	private void ClickLevel() {
		// The slider spans 0 to 1 over levels 1 to 100: level 50 starts at 49/99, and SliderToInt
		// gives round(99 × 49/99 + 1) = 50.
		DynamicSlider("Select Level", "Level: ", 1, 100, (level - 1) / 99f,
		              delegate { 
			level = SliderToInt(1, 100); 
			PlayerPrefs.SetInt("BENCHMARK.LEVEL", level);
			PlayerPrefs.Save();
			levelText.SetText("Level: " + level);
			levelText.RenderText();
			RefreshHero();
		});
	}
	
	/// <summary>
	/// Метод изменения редкости
	/// </summary>
	private void ClickRarity() {
		List<string> keys = Enum.GetNames(typeof(Rarity)).ToList(); keys.Add("DEFAULT");
		// The rarity slider is inverted. A stored 1 starts at 1.0, and value = 6 − SliderToInt(1,
		// 5) maps slider 1.0 back to 1 and slider 0 to 5, the DEFAULT entry added to keys.
		DynamicSlider("Select Rarity", "Rarity: ", 1, 5, 1f - (PlayerPrefs.GetInt("BENCHMARK.RARITY", 1) - 1) / 4f,
		              delegate { 
			int value = 6 - SliderToInt(1, 5);
			if(value == 5) {
				rarity = null; 
				rarityText.SetText("Rarity: DEFAULT");
				rarityText.RenderText();
			} else {
				rarity = (Rarity)value; 
				rarityText.SetText("Rarity: " + rarity.ToString());
				rarityText.RenderText();
			}
			PlayerPrefs.SetInt("BENCHMARK.RARITY", value);
			PlayerPrefs.Save();
			RefreshHero();
		}, keys.ToArray(), true);
	}
	
	/// <summary>
	/// Метод изменения типа
	/// </summary>
	private void ClickType() {
		string[] keys = Enum.GetNames(typeof(HeroType));
		// Type index 0 is left out of the range, so the slider covers indices 1 to keys.Length −
		// 1.
		DynamicSlider("Select Type", "Type: ", 1, keys.Length - 1, ((int)type - 1) / (keys.Length - 2f),
		              delegate { 
			type = (HeroType)SliderToInt(1, keys.Length - 1); 
			PlayerPrefs.SetInt("BENCHMARK.TYPE", (int)type);
			PlayerPrefs.Save();
			typeText.SetText(type.ToString());
			typeText.RenderText();
			RefreshHero();
		}, keys);
	}
	
	/// <summary>
	/// Метод изменения уровня умения
	/// </summary>
	private void ClickSkill() {
		DynamicSlider("Select Skill Level", "Skill Level: ", 1, 15, (skill - 1f) / (6f),
		              delegate { 
			skill = SliderToInt(1, 15);
			PlayerPrefs.SetInt("BENCHMARK.SKILL", skill);
			PlayerPrefs.Save();
			skillText.SetText("Skill: " + skill + "/" + (15) +"");
			skillText.RenderText();
			RefreshHero();
		});
	}

	private void ClickMortal() {
		isMortal = !isMortal;
		mortalText.SetText("Life: " + (isMortal ? "Mortal" : "Immortal"));
		mortalText.RenderText();
		PlayerPrefs.SetInt("BENCHMARK.MORTAL", isMortal ? 1 : 0);
		PlayerPrefs.Save();
		RefreshHero();
	}

	/// <summary>
	/// Метод изменения модификатора
	/// </summary>
	private void ClickModifier() {
		Debug.LogWarning("DISABLED");
	}

	private void ClickSprint() {
		sprint = !sprint;
		PlayerPrefs.SetInt("BENCHMARK.SPRINT", sprint ? 1 : 0);
		sprintText.SetText(sprint ? "Sprint" : "Walk");
		sprintText.RenderText();
		RefreshHero();
	}

	private void ResetUnits() {
		// Only the BENCHMARK map allows clearing units.
		if(TestMapSelector.SelectedTestMap != TestMapSelector.TestMapName.BENCHMARK) return;
		foreach(Unit unit in UnitManager.Instance.GetTeamNotFriendly) {
			unit.Destroy();
		}
		// Units are destroyed first and the team list is emptied afterwards, so the loop never
		// changes the collection it walks.
		UnitManager.Instance.GetTeamNotFriendly.Clear();
		// RefreshHero runs only if a hero exists; before the first spawn, OnGUIScriptStart handles
		// it.
		if(myUnit != null) RefreshHero();
	}

	private void DynamicSlider(string title, string body, int min, int max, float initial, SimpleDelegate onAccept, string[] keys = null, bool invert = false) {
		Debug.LogWarning("DISABLED");
	}

	private int SliderToInt(int min, int max) {
		// Maps the dialog's last slider value v in 0..1 linearly onto min..max and rounds; for
		// 1..5, v = 0.6 gives round(3.4) = 3.
		return Mathf.RoundToInt((max - min) * DialogWindow.GetLastKnownSliderValue + min);
	}
	
	private float SliderToFloat(float min, float max) {
		return (max - min) * DialogWindow.GetLastKnownSliderValue + min;
	}
	
	private void RefreshHero() {
		int posX, posY;
		// The first hero spawns at the map centre; later ones reuse the previous hero's cell.
		if(myUnit == null) {
			posX = Map.MapWidth / 2;
			posY = Map.MapHeight / 2;
		} else {
			posX = myUnit.DataPosX; posY = myUnit.DataPosY;
			UnitManager.Instance.Remove(myUnit);
			myUnit.Destroy();
			// Enemies lose their target and path so none keeps chasing the destroyed hero.
			foreach(Unit unit in UnitManager.Instance.GetTeamNotFriendly) {
				unit.Target = null;
				unit.ResetPath();
			}
			// Friendly units are set to zero health, and projectiles already in flight are
			// cleared.
			foreach(Unit unit in UnitManager.Instance.GetTeamFriendly) {
				unit.CurrentHealth = 0;
			}
			ProjectileManager.ClearProjectiles();
		}
		
		// The Hero is built from the current settings; its skill argument is skill − 1, so the
		// shown 1..15 becomes 0..14.
		myUnit = HeroUnit.Create(posX, posY, true, new Hero(1, type, level,
		                                                    0, Talent.Create(TalentType.DISABLED, 0), skill - 1, 0, true,
		                                                    rarity, fixedModifier, 100, false, 0, null));
		// Sprint raises movement speed to 5; pathfinding stays off until a tap gives the hero a
		// target.
		if(sprint) myUnit.MovementSpeed = 5f;
		myUnit.DisablePathFinding = true;

		// Stats are read before the immortal health override below, so the panel shows the hero's
		// real HP.
		string str = "<magenta>" + "DMG: " + SpecialMath.FormatNumber(myUnit.Damage) + "</> ; " + 
					 "<priceTagName>" + "AS: " + myUnit.Hero.AttackSpeed.ToString(FLOAT_TO_STRING_MASK) + "</>\n" +
					 "<flatBrown>" + "DPS: " + SpecialMath.FormatNumber(Mathf.CeilToInt(myUnit.Damage * myUnit.Hero.AttackSpeed)) + "</> ; " +
				     "<priceGood>" + "HP: " + SpecialMath.FormatNumber(myUnit.MaxHealth) + "</>\n";
		if(!isMortal) {
			// An immortal hero gets a billion health, which Update tops up every second.
			myUnit.MaxHealth = 1000000000;
			myUnit.CurrentHealth = myUnit.MaxHealth;
		}

		UnitManager.Instance.Add(myUnit);

		str += myUnit.Hero.Skill.ProcessTranslation();

		descrText.SetText(str);
		descrText.RenderText();

		// The background is scaled by 100 times the text bounds, then shifted left and up from the
		// text by its own rendered size.
		var bounds = descrText.TextRendererBounds;
		pixelBg.transform.localScale = new Vector3(bounds.size.x * 100, bounds.size.y * 100, 1);
		pixelBg.transform.position = new Vector3(descrText.transform.position.x - pixelBg.GetComponent<Renderer>().bounds.size.x, 
		                                         descrText.transform.position.y + pixelBg.GetComponent<Renderer>().bounds.size.y, pixelBg.transform.position.z);
	}

	private void Update() {
		if(myUnit == null) return;

		// touch stays null until OnGUIScriptStart runs, so Update waits for setup.
		if(touch == null) return;

		// An idle hero, one that is neither searching for a path nor holding a target, has
		// pathfinding switched off again.
		if(!myUnit.IsPathSearching && myUnit.Target == null) myUnit.DisablePathFinding = true;

		healTimer -= Time.deltaTime;
		// The health refill runs once per second and only for an immortal hero.
		if(healTimer <= 0f && !isMortal) {
			healTimer = 1f;
			myUnit.CurrentHealth = myUnit.MaxHealth;
		}

		// An invalid or finished event is replaced by GetNewEventByNumber(0).
		if(!touch.isValid()) touch = InputManager.Instance.GetNewEventByNumber(0);

		if(touch.isValid() && touch.isSet()) {
			// The touch is turned into world space and then into map coordinates, so tap and drag
			// compare in map units.
			Vector2 position = CameraElement.MainCameraComponent.ScreenToWorldPoint(touch.getPosition());
			position = Isometric.ScreenToMap(position);
			if(touch.onDown()) {
				touchStartDrag = position; tap = true; DraggableCamera.Disable();
			}
			// Any movement from the press point turns the gesture into a camera drag, and a drag
			// never selects anything.
			if(position != touchStartDrag) {tap = false; DraggableCamera.Enable();}

			// A tap picks a target in priority order: a unit within 1 of the point, else the
			// closest building within 2, else it clears all targets.
			if(touch.onUp() && tap) {
				Vector2 tPos = Isometric.MapToScreen(position);
				var nearestUnits = UnitManager.Instance.GetSomeRandomUnitInRange(int.MaxValue, tPos, 1f, false);

				if(nearestUnits.Count > 0) {
					foreach(Unit unit in UnitManager.Instance.GetTeamFriendly) {
						unit.DisablePathFinding = false;
						unit.ResetPath();
						unit.Target = nearestUnits.First();
						unit.TargetBuilding = null;
						unit.FindNewPath();
					}
				} else {
					// Buildings are sorted by squared distance, so First is the closest one.
					var nearestBuildings = Map.ListBuildingsInRadius(tPos, 2f, true).OrderBy(u => SpecialMath.DistanceSquared(tPos, u.Position));
					if(nearestBuildings.Count() > 0) {
						foreach(Unit unit in UnitManager.Instance.GetTeamFriendly) {
							unit.DisablePathFinding = false;
							unit.ResetPath();
							unit.Target = null;
							unit.TargetBuilding = nearestBuildings.First();
							unit.FindNewPath();
						}
					} else {
						// With nothing under the tap, both teams drop their targets and paths,
						// friendly pathfinding is turned off and projectiles are cleared, which
						// stops the fight.
						foreach(Unit unit in UnitManager.Instance.GetTeamNotFriendly) {
							unit.Target = null;
							unit.TargetBuilding = null;
							unit.ResetPath();
						}
						foreach(Unit unit in UnitManager.Instance.GetTeamFriendly) {
							unit.DisablePathFinding = true;
							unit.Target = null;
							unit.TargetBuilding = null;
							unit.ResetPath();
						}
						ProjectileManager.ClearProjectiles();
					}
				}
			}
		}
	}
}
