/*
 * A connectable water tile whose movementValue comes from its level's config. TryFreeze and
 * TryDisable each set movementValue to 1 and place an ice or footbridge object at the tile.
 * TryUnfreeze restores the config value and removes the ice. Disabling is one-way: it unfreezes
 * first, and afterwards freezing and unfreezing both return early.
 */
using UnityEngine;

public class Moat : Connectable
{
	private bool isDisabled;
	private bool isFreezed;
	private GameObject iceObject;
	public Moat () : base(true) { }

	public Moat(int x, int y, int level) : base (true, x, y, level){ }

	protected override void Initialize ()
	{
		// targetFolder is set before base.Initialize runs.
		targetFolder = 2;
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.MOAT);
		base.Initialize ();
	}

	protected override void SetPropertiesToLevel()
	{
		base.SetPropertiesToLevel();
		movementValue = ((MoatUpgradeConfig)buildingConfig.Upgrades[buildingLevel - 1]).movement;
	}

	public void TryDisable()
	{
		if (isDisabled)
		{
			return;
		}

		if (isFreezed)
		{
			// This call must come before isDisabled is set, because TryUnfreeze returns early once
			// the moat is disabled.
			TryUnfreeze();
		}

		isDisabled = true;
		movementValue = 1f;

		// The footbridge object is not stored, so nothing in this class removes it.
		GameObject go = GameObject.Instantiate(ResourceManager.Load("Unit/destroyersfootbridge") as GameObject);
		Vector3 position = buildingPrefab.GetThePrefabItself.transform.position;
		position.z = 9190f;
		go.transform.position = position;

	}

	public void TryFreeze()
	{
		// A moat that is already frozen or disabled is left unchanged.
		if (isFreezed || isDisabled)
		{
			return;
		}

		isFreezed = true;
		movementValue = 1f;

		iceObject = GameObject.Instantiate(ResourceManager.Load("Prefabs/icewater") as GameObject);
		Vector3 position = buildingPrefab.GetThePrefabItself.transform.position;
		position.z = 9190f;
		iceObject.transform.position = position;
		
	}

	public void TryUnfreeze()
	{
		if (!isFreezed || isDisabled)
		{
			return;
		}

		isFreezed = false;
		// Restores the same config value that SetPropertiesToLevel sets, using the index level
		// minus one.
		movementValue = ((MoatUpgradeConfig)buildingConfig.Upgrades[buildingLevel - 1]).movement;

		if (iceObject != null)
		{
			GameObject.Destroy(iceObject);
		}

	}

}
