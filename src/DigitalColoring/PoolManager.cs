/*
 * Keeps one SubPool per prefab full name, creates it on the first Spawn, and sends each returned
 * object to whichever pool holds it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DigitalColoring
{
	/// <summary>
	/// 预制体管理器
	/// </summary>
	public class PoolManager : BaseManager
	{
		/// <summary>
		/// 存储 所有的缓存池 Key:预制体对应的路径+名称  Value:缓存池
		/// </summary>
		Dictionary<string, SubPool> allPools;

		public PoolManager(GlobalControl globalControl) : base(globalControl)
        {
			allPools = new Dictionary<string, SubPool>();
		}

        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();
        }
        public override void Update()
        {
            base.Update();
        }

		public GameObject Spawn(string fullName, Transform parent = null)
		{
			SubPool subPool = null;
			// The pool is added lazily, so callers need no registration step.
			if (!allPools.ContainsKey(fullName))
			{
				allPools.Add(fullName, new SubPool(fullName));
			}

			subPool = allPools[fullName];

			return subPool.Spawn(parent);
		}

		public void UnSpawn(GameObject go)
		{
			SubPool subPool = null;

			// This is a linear search over all pools. The object must come from one of them, or
			// subPool stays null and the call throws.
			foreach (SubPool item in allPools.Values)
			{
				if (item.Contains(go))
				{
					subPool = item;
					break;
				}
			}
			subPool.UnSpawn(go);
		}

		public void UnSpawnAll()
		{
			foreach (SubPool subPool in allPools.Values)
			{
				subPool.UnSpawnAll();
			}
		}

		public void UnSpawnAll(string fullName)
		{
			// Throws KeyNotFoundException if nothing was ever spawned under fullName.
			allPools[fullName].UnSpawnAll();
		}

	}
}
