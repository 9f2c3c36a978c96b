/*
 * Grows a farm's flower display over time. StartFarming picks the child container for the resource
 * type and records the time left. Once GameData has plant values for that resource,
 * InitializePlant builds one FlowerUpdateData per child flower from a random source seeded per
 * farm. Update then advances the elapsed time each frame and rescales every flower by the growth
 * fraction. If plant values are missing, pendingResource holds the name and Update polls until
 * they appear.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlowerController : MonoBehaviour {

	public Transform containerPrimary;
	public Transform containerSecondary;
	public Transform containerTrophies;
	public Transform containerKnowledge;
	public Transform containerSilver;
	public Transform containerDivine;

	private bool started = false;
	
	private void Start() {
		// StartFarming also sets started through DisableAllContainers, so a later Start does not
		// hide the container it has just activated.
		if (started) {
			return;
		}
		
		DisableAllContainers();
	}
	
	private void DisableAllContainers() {
		started = true;
		containerPrimary.gameObject.SetActive(false);
		containerSecondary.gameObject.SetActive(false);
		containerTrophies.gameObject.SetActive(false);
		containerKnowledge.gameObject.SetActive(false);
		containerSilver.gameObject.SetActive(false);
		containerDivine.gameObject.SetActive(false);
	}

    public void ChangeRandomSeed()
    {
        // The seed lives in PlayerPrefs per farm id and defaults to the id. Each call adds 1
        // modulo 1000, so 999 becomes 0 and an unsaved id of 1500 becomes 501.
        int seed = PlayerPrefs.GetInt("FarmSeed." + this.farmUniqueId, this.farmUniqueId);
        seed = (seed + 1) % 1000;
        PlayerPrefs.SetInt("FarmSeed." + this.farmUniqueId, seed);
        PlayerPrefs.Save();
    }
	
	/// <summary>
	/// The same stored seed gives the same sequence, so a farm's flower layout repeats until
	/// ChangeRandomSeed is called.
	/// </summary>
	private System.Random CreateRandom() {
		int seed = PlayerPrefs.GetInt("FarmSeed." + this.farmUniqueId, this.farmUniqueId);
		return new System.Random(seed);
	}


	class FlowerUpdateData {
		private const int TOTAL_POP_IN_TICKS = 60;

		private Transform flower;

		private float minSize;
		private float scalingSize;
		
		private float popInAtPercent;
		private int popInTicks;

		/// <summary>
		/// Draws random values in a fixed order (facing, sizes, pop-in point, shake settings).
		/// Changing that order changes every flower's look for a given seed.
		/// </summary>
		public FlowerUpdateData(Transform flower, float growthPercent, double totalTime, System.Random random) {
			this.flower = flower;
			
			float rotation = RandomBool(random) ? 0f : 180f;
			Vector3 angles = new Vector3(0, rotation, 0);
			this.flower.localRotation = Quaternion.Euler(angles);
			
			minSize = RandomFloat(random, 0.3f, 0.4f);
			float maxSize = RandomFloat(random, 0.9f, 1.1f);
			scalingSize = maxSize - minSize;
			
			double singlePercent = 1.0 / totalTime;
			// The pop-in point falls between 3 and 30 time units into the total, expressed as a
			// fraction. For example, totalTime 600 gives 0.005 to 0.05.
			popInAtPercent = RandomFloat(random, (float)(singlePercent * 3.0), (float)(singlePercent * 30.0));
			
			float easingDuration = RandomFloat(random, 1.8f, 3f);
			float easingAngle = RandomFloat(random, 3.5f, 5f);
			float easingMultiply = RandomBool(random) ? 1f : -1f;
			
			EasingComponent easing = flower.gameObject.GetComponent<EasingComponent>();
			
			if (easing == null) {
				easing = flower.gameObject.AddComponent<EasingComponent>();
			}
			
			easing.enabled = false;
			easing.actionData = new ActionData[] {
				new ActionData() {
					action = EasingComponent.Action.ROTATE,
					easing = EasingComponent.Easing.SHAKE_SINGLE,
					delay  = 0.0f,
					duration = easingDuration,
					change = new Vector3(0, 0, easingAngle * easingMultiply)
				}
			};
			
			easing.loop = true;
			easing.speed = 1.0f;
			easing.skipReset = new EasingComponent.ResetBool() {
				Position = true,
				Rotation = false,
				Scale    = true,
				Color    = true,
				TextBoxTint = true,
				SkipAnyRendererColor = true
			};
			
			easing.ReloadInitialValues();
			
			easing.enabled = true;
			easing.ResetAndPlay();
			
			// A flower already past its pop-in point starts with the full tick count, so it
			// appears at full size without the ramp.
			if (growthPercent > popInAtPercent) {
				popInTicks = TOTAL_POP_IN_TICKS;
			}
			
			UpdateGrowth(growthPercent);
		}

		private bool RandomBool(System.Random random) {
			return random.Next(2) == 0;
		}
		
		private float RandomFloat(System.Random random, float min, float max) {
			// Next(1000001) yields 0..1000000, so the result covers min through max inclusive in
			// millionth steps.
			return (random.Next(1000001) / 1000000f) * (max - min) + min;
		}

		public void PopInNow() {
			// A zero threshold makes the flower visible at any growth above zero. If it was not
			// yet past its original point, popInTicks is still 0 and it ramps in.
			popInAtPercent = 0f;
		}
		
		public void UpdateGrowth(float growthPercent) {
			if (growthPercent <= popInAtPercent) {
				flower.localScale = new Vector3(0f, 0f, 1f);
				return;
			}
			
			// Example: min 0.35, max 1.0 and growth 0.5 give 0.675. On the first pop-in call that
			// is multiplied by 1/60, reaching full size after 60 calls.
			float flowerSize = scalingSize * growthPercent + minSize;
			
			if (popInTicks < TOTAL_POP_IN_TICKS) {
				popInTicks++;
				flowerSize *= popInTicks / 60.0f;
			}
			
			flower.localScale = new Vector3(flowerSize, flowerSize, 1f);
		}

	}
	
	private List<FlowerUpdateData> flowerData;
	
	private double currentTime;
	private double totalTime;
	private string pendingResource;
	private Transform targetContainer;
	
	private long initialTimeLeft;
	private int farmUniqueId;
	
	public void StartFarming(Farm.resourceType resource, long timeLeft, int farmUniqueId) {
		this.farmUniqueId = farmUniqueId;

		DisableAllContainers();
		targetContainer = null;
		
		switch (resource) {
		case Farm.resourceType.PRIMARY:
			targetContainer = containerPrimary; break;
		case Farm.resourceType.SECONDARY:
			targetContainer = containerSecondary; break;
		case Farm.resourceType.TROPHIES:
			targetContainer = containerTrophies; break;
		case Farm.resourceType.KNOWLEDGE:
			targetContainer = containerKnowledge; break;
		case Farm.resourceType.SILVER_DUST:
			targetContainer = containerSilver; break;
		case Farm.resourceType.EVO_DUST:
			targetContainer = containerDivine; break;
		}
		
		// Unmapped resources leave flowerData null, so UpdateGrowth returns at once every frame.
		if (targetContainer == null) {
			flowerData = null;
			totalTime = 0;
			currentTime = 0;
			return;
		}
		
		string res = resource.ToString();
		initialTimeLeft = timeLeft;
		
		// Plant values may not be loaded yet, in which case Update retries with pendingResource.
		if (GameData.PlantValues.ContainsKey(res)) {
			InitializePlant(res);
		} else {
			pendingResource = res;
		}
	}
	
	private void InitializePlant(string resource) {
		pendingResource = null;		
		totalTime = GameData.GetPlantGrowthTime(resource);
		// For example, a growth time of 600 with 150 left gives 450 elapsed and 0.75 growth. More
		// time left than the total clamps growth to 0.
		currentTime = totalTime - initialTimeLeft;
		
		float growthPercent = Mathf.Clamp01((float) (currentTime / totalTime));
		targetContainer.gameObject.SetActive(true);
		
		flowerData = new List<FlowerUpdateData>();
		System.Random random = CreateRandom();
		
		foreach (Transform fl in targetContainer) {
			flowerData.Add(new FlowerUpdateData(fl, growthPercent, totalTime, random));
		}
		
		// Drawn only after every flower is built. The container needs at least one child, because
		// Next(0) returns 0 and index 0 must exist.
		flowerData[random.Next(flowerData.Count)].PopInNow();
		UpdateGrowth(growthPercent);
	}

	private void UpdateGrowth(float growthPercent) {
		if (flowerData == null)
			return;

		growthPercent = Mathf.Clamp01(growthPercent);
		
		for (int d = flowerData.Count, i = 0; i < d; i++) {
			flowerData[i].UpdateGrowth(growthPercent);
		}
	}
	
	private void Update() {
		if (pendingResource == null) {
			// Calling UpdateGrowth every frame also drives the pop-in ramp, since each flower's
			// tick count only advances inside it.
			currentTime += CoreScript.DynamicDelta;
			float growthPercent = Mathf.Clamp01((float) (currentTime / totalTime));
			UpdateGrowth(growthPercent);
		} else if (GameData.PlantValues.ContainsKey(pendingResource)) {
			InitializePlant(pendingResource);
		}
	}
	
}
