/*
 * Holds one crop's cost, production, growth time and worker flag, all set through the constructor.
 */
using UnityEngine;

public class FarmResourcesConfig
{
	public int cost;
	public int production;
	public int growthTime;
    public bool useWorker;

	public FarmResourcesConfig (int cost, int production, int growthTime, bool useWorker)
	{
		this.cost = cost;
		this.production = production;
		this.growthTime = growthTime;
        this.useWorker = useWorker;
	}
}
