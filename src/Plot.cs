/*
 * Runs one farm plot on the network. When a Seed is planted, the host copies the seed's crop data
 * onto the plot, and later Age and Produce calls move the crop through its stages and spawn scrap
 * produce. Soil nutrients are stored on a MasterPlot that several plots share. Every fertilize or
 * harvest goes through FertilizeClientRpc, which clamps N, P and K to the capacity and refreshes
 * the hover text on each sibling plot. Clients that are not the host ask the server to replay the
 * crop and nutrient state when they spawn, and the nested Save copies the plot's fields into
 * ES3-serializable arrays and indexes.
 */
using GameNetcodeStuff;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace NorteNor;
public class Plot : Grower
{
	/// <summary>
	/// Index into Plugin.cropList of the crop's current stage prefab, or -1 when the plot is empty.
	/// </summary>
	internal short cropID = -1;

	internal Save save;

	/// <summary>
	/// Amount taken from the MasterPlot on each harvest. Because Produce subtracts it, a negative
	/// value adds nutrients instead.
	/// </summary>
	internal short useNitrogen;

	internal short usePhosphorous;

	internal short usePotassium;

	/// <summary>
	/// Index into Plugin.itemList, kept so the plot can be saved. A value of -1 means no produce
	/// and also makes Age return at once.
	/// </summary>
	internal short produceIndex = -1;

	internal short produceRareIndex = -1;


	[SerializeField]
	internal Vector3 posMin;

	[SerializeField]
	internal Vector3 posMax;

	internal GameObject crop;

	/// <summary>
	/// Plugin.cropList indexes, one for each growth stage, in the order they are read with life.
	/// </summary>
	internal short[] cropStages;

	internal Item produce;

	internal Item produceRare;

	/// <summary>
	/// Number of Age calls since planting; it picks the stage and gates harvesting.
	/// </summary>
	internal short life;

	internal short growChance;

	internal short maxValue;

	internal short rareChance;

	/// <summary>
	/// A seed is planted here only if its type matches this value; a seed of type -1 is used as
	/// fertilizer.
	/// </summary>
	[SerializeField]
	internal short type;

	[SerializeField]
	internal bool canAge;

	[SerializeField]
	private MasterPlot masterPlot;

	[SerializeField]
	private InteractTrigger trigger;

	/// <summary>
	/// Set only on the host, from config. A crop that can age dies when life reaches exactly this
	/// value.
	/// </summary>
	private short maxLife;

	private const string hover = "Plant Seed : [LMB]\n";

	public override void OnNetworkSpawn()
	{
		base.OnNetworkSpawn();

		if (!IsHost) 
		{ 
			//Get data if a new client joins
			SyncServerRpc();
			SyncData();
			return;
		}

		// Only the host ticks growers, and OnDestroy removes the plot from this list again.
		HarmonyPatches.growers.Add(this);
		this.save = new Save(this);
		this.maxLife = (short)LorrolorCookedConfig.cropMaxLife.Value;
	}

	internal void SyncData()
	{
		if (cropID != -1)
		{
			crop = Instantiate(Plugin.cropList[cropID], transform.position, transform.rotation, transform);
		}
	}

	[ServerRpc(RequireOwnership = false)]
	private void SyncServerRpc()
	{
		if (cropID != -1)
		{
			PlantSeedClientRpc(cropID);
		}

		// Nutrients are sent even when there is no crop, so the hover text is filled in for the
		// joining client.
		FertilizeClientRpc(masterPlot.nitrogen, masterPlot.phosphorous, masterPlot.potassium);
	}

	public virtual void PlantSeed(PlayerControllerB playerWhoTriggered)
	{
		GrabbableObject item = playerWhoTriggered.currentlyHeldObjectServer;

		if (item != null && item.TryGetComponent<Seed>(out Seed seed) && item.TryGetComponent<NetworkObject>(out NetworkObject netObj))
		{
			if (seed.type == -1)
			{
				// Adds the fertilizer's amounts to the current stock; clamping happens in the
				// client RPC, so with capacity 10, a nitrogen of 8 plus 5 becomes 10.
				FertilizeServerRpc((short)(masterPlot.nitrogen + seed.useNitrogen), (short)(masterPlot.phosphorous + seed.usePhosphorous), (short)(masterPlot.potassium + seed.usePotassium));
			}
			else if(seed.type == type)
			{
				PlantSeedServerRpc(netObj);
			}
			else
			{
				// A seed of the wrong type returns here before the despawn, so the player keeps
				// it.
				return;
			}

			playerWhoTriggered.DespawnHeldObject();
		}
	}

	[ServerRpc(RequireOwnership = false)]
	private void FertilizeServerRpc(short n, short p, short k)
	{
		FertilizeClientRpc(n, p, k);
	}

	[ClientRpc]
	private void FertilizeClientRpc(short n, short p, short k)
	{
		masterPlot.nitrogen = (short)Mathf.Clamp(n, 0, masterPlot.capacity);
		masterPlot.phosphorous = (short)Mathf.Clamp(p, 0, masterPlot.capacity);
		masterPlot.potassium = (short)Mathf.Clamp(k, 0, masterPlot.capacity);

		// All plots that share this MasterPlot show the same nutrient text.
		foreach(Plot plot in masterPlot.plots)
		{
			plot.trigger.hoverTip = string.Format("{0}N: {1}, P: {2}, K: {3}", hover, masterPlot.nitrogen, masterPlot.phosphorous, masterPlot.potassium);
		}
	}

	[ServerRpc(RequireOwnership = false)]
	internal void PlantSeedServerRpc(NetworkObjectReference netObjRef)
	{
		if (netObjRef.TryGet(out var networkObject))
		{
			Seed seed = networkObject.GetComponent<Seed>();
			posMin = seed.posMin;
			posMax = seed.posMax;
			produce = seed.produce;
			// IndexOf returns -1 when the item is not in Plugin.itemList.
			produceIndex = (short)Plugin.itemList.IndexOf(produce);
			produceRare = seed.produceRare;
			produceRareIndex = -1;
			if(produceRare != null)
			{
				produceRareIndex = (short)Plugin.itemList.IndexOf(produceRare);
			}
			
			growChance = seed.growChance;
			rareChance = seed.rareChance;
			useNitrogen = seed.useNitrogen;
			usePhosphorous = seed.usePhosphorous;
			usePotassium = seed.usePotassium;
			maxValue = seed.maxValue;
			canAge = seed.canAge;
			List<short> stages = new List<short>();
			foreach (GameObject prefab in seed.crop)
			{
				stages.Add((short)Plugin.cropList.IndexOf(prefab));
			}
			cropStages = stages.ToArray();
			// The first stage is taken from index 0, so seed.crop must contain at least one
			// prefab.
			cropID = cropStages[0];
			life = 0;

			// All growth data stays on the server, and clients receive only the prefab to display.
			PlantSeedClientRpc(cropID);
		}
	}


	[ClientRpc]
	private void PlantSeedClientRpc(short cropID)
	{
		if(crop != null)
		{
			Destroy(crop);
		}
		crop = Instantiate(Plugin.cropList[cropID], transform.position, transform.rotation, transform);
	}

	internal override void Produce()
	{
		// Harvests only at the last stage: with 3 stages, life must be at least 2.
		if(produce == null || life < cropStages.Length - 1)
		{
			return;
		}

		// With capacity 10 and N=P=K=5, modifier = 15/30 = 0.5, and it never drops below 0.2.
		float modifier = Mathf.Clamp((float)(masterPlot.nitrogen + masterPlot.phosphorous + masterPlot.potassium) / (masterPlot.capacity * 3), 0.2f, 1f);
		// Random.Range(0,100) returns 0–99, so a growChance of 100 always passes the roll, while
		// any nutrient shortage blocks the harvest.
		if (Mathf.Abs(useNitrogen) > masterPlot.nitrogen || Mathf.Abs(usePhosphorous) > masterPlot.phosphorous || Mathf.Abs(usePotassium) > masterPlot.potassium || Random.Range(0, 100) > growChance)
		{
			return;
		}

		FertilizeClientRpc((short)(masterPlot.nitrogen - useNitrogen), (short)(masterPlot.phosphorous - usePhosphorous), (short)(masterPlot.potassium - usePotassium));

		GameObject obj;
		// With maxValue 100 and modifier 0.5, the float lies between 45 and 100 and is truncated
		// to a short.
		short value = (short)(Random.Range(maxValue * 0.9f * modifier, maxValue));
		if (produceRare != null && rareChance > Random.Range(0, 100))
		{
			obj = Instantiate(produceRare.spawnPrefab, transform);
			value *= 10;
		}
		else
		{
			obj = Instantiate(produce.spawnPrefab, transform);
		}
		// The produce is placed at a random local point inside the box copied from the seed.
		obj.transform.localPosition = new Vector3(Random.Range(posMin.x, posMax.x), Random.Range(posMin.y, posMax.y), Random.Range(posMin.z, posMax.z));
		obj.transform.localEulerAngles = new Vector3(-90, 0, 0);
		if(obj.TryGetComponent<NetworkObject>(out NetworkObject networkObject))
		{
			networkObject.Spawn(destroyWithScene: false);
			// The value is set on every client only after the object has been spawned, so the
			// reference can resolve there.
			ProduceClientRpc(networkObject, value);
		}
	}

	[ClientRpc]
	private void ProduceClientRpc(NetworkObjectReference netObjRef, short value)
	{
		if (netObjRef.TryGet(out var networkObject))
		{
			networkObject.GetComponent<GrabbableObject>().SetScrapValue(value);
		}
	}

	internal override void Age()
	{
		if(produceIndex == -1)
		{
			return;
		}

		this.life++;
		// Once life runs past the last stage, the crop keeps showing the final prefab.
		if (life < cropStages.Length)
		{	
			cropID = cropStages[this.life];
			PlantSeedClientRpc(cropID);
		}

		if (!this.canAge || this.life != maxLife)
		{
			return;
		}

		// Clearing produceIndex stops later Age calls, while cropStages and life keep their
		// values.
		produce = null;
		produceRare = null;
		useNitrogen = 0;
		usePhosphorous = 0;
		usePotassium = 0;
		cropID = -1;
		growChance = 0;
		rareChance = 0;
		maxValue = 0;
		produceIndex = -1;
		produceRareIndex = -1;
		DieClientRpc();
	}

	[ClientRpc]
	private void DieClientRpc()
	{
		if (crop != null)
		{
			Destroy(crop);
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (this.IsHost && HarmonyPatches.growers.Contains(this))
		{
			HarmonyPatches.growers.Remove(this);
		}
	}

	[ES3Serializable]
	internal class Save
	{
		private readonly Plot GrowingPlot;

		public float[] posMin;
		public float[] posMax;
		public short cropID;
		public short[] cropStages;
		public short useNitrogen;
		public short usePhosphorous;
		public short usePotassium;
		public short produce;
		public short produceRare;
		public short life;
		public short growChance;
		public short rareChance;
		public short maxValue;
		public short type;
		public bool canAge;

		public Save(Plot instance)
		{
			this.GrowingPlot = instance;
			// -1 marks "no produce" until GetInfo fills in the real indexes.
			produce = -1;
			produceRare = -1;
		}

		/// <summary>
		/// Refreshes this same instance from the plot and returns it; cropStages shares the plot's
		/// array and is not copied.
		/// </summary>
		internal Save GetInfo()
		{
			posMin = new float[] { GrowingPlot.posMin.x, GrowingPlot.posMin.y, GrowingPlot.posMin.z };
			posMax = new float[] { GrowingPlot.posMax.x, GrowingPlot.posMax.y, GrowingPlot.posMax.z };
			cropID = GrowingPlot.cropID;
			cropStages = GrowingPlot.cropStages;
			produce = GrowingPlot.produceIndex;
			produceRare = GrowingPlot.produceRareIndex;
			useNitrogen = GrowingPlot.useNitrogen;
			usePhosphorous = GrowingPlot.usePhosphorous;
			usePotassium = GrowingPlot.usePotassium;
			life = GrowingPlot.life;
			growChance = GrowingPlot.growChance;
			rareChance = GrowingPlot.rareChance;
			maxValue = GrowingPlot.maxValue;
			type = GrowingPlot.type;
			canAge = GrowingPlot.canAge;
			return this;
		}
	}
}
