using System;
using System.Collections.Generic;
using UnityEngine;
using QUADETRA.QUADETRAObjectPooling.C_Sharp.mod001;

namespace QUADETRA.QUADETRAObjectPooling
{
	/// <summary>
	/// Pools of ready-made inactive copies of prefabs, under one "ObjectPools" root. Pools are
	/// registered per tag; this game registers none.
	/// </summary>
	public static class ObjectPoolingManager
	{
		public struct PoolConfig
		{
			public GameObject prefab;
			public int size;
		}

		private static readonly Dictionary<ObjectPoolingTag, List<PoolConfig>> registrations = new Dictionary<ObjectPoolingTag, List<PoolConfig>>();
		private static GameObject root;

		public static void CreatePools(bool persistent)
		{
			if (root == null)
			{
				root = new GameObject("ObjectPools");
			}
			if (persistent)
			{
				UnityEngine.Object.DontDestroyOnLoad(root);
			}
		}

		public static void AddPoolsWithTag(ObjectPoolingTag tag, Action done)
		{
			List<PoolConfig> pools;
			if (registrations.TryGetValue(tag, out pools))
			{
				CreatePools(false);
				foreach (PoolConfig config in pools)
				{
					GameObject pool = new GameObject(config.prefab.name + " Pool");
					pool.transform.SetParent(root.transform);
					for (int i = 0; i < config.size; i++)
					{
						GameObject copy = (GameObject)UnityEngine.Object.Instantiate(config.prefab, Vector3.zero, Quaternion.identity);
						copy.transform.SetParent(pool.transform);
						copy.SetActive(false);
					}
				}
			}
			if (done != null)
			{
				done();
			}
		}
	}
}
