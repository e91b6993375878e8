/*
 * Plain data holders for stope jobs and mineral veins, covering stock, product level, worker
 * lists, capacity and workload.
 */
using UnityEngine;
using System.Collections.Generic;

public class StopeProductData
{
	public int Stock;
	public int ProductLevel;
}
public class StopeJobData
{
	public StopeProductData ProductData;
	//人数上限
	public int Threshold;
	//矿脉距离
	public float WorkLoad;
	//工作者
	public List<int> Workers;

	/// <summary>
	/// Empties only Workers and leaves ProductData, Threshold and WorkLoad unchanged.
	/// </summary>
	public void Clear()
	{
		Workers.Clear();
	}
}

public class MineralVein
{
	public string OreID;
	public List<int> Wokers;
	public float WorkLoad;
	//品阶->数量
	public Dictionary<int,int> Properties;
}
