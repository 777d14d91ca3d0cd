using System;
using UnityEngine;
using QUADETRA.QUADETRAObjectPooling.C_Sharp.mod001;

namespace QUADETRA.QUADETRAObjectPooling
{
	/// <summary>
	/// Pools of ready-made copies of prefabs, under one "ObjectPools" root. This game configures no
	/// pool for any tag, so adding a tag's pools only reports that it is done.
	/// </summary>
	public static class ObjectPoolingManager
	{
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
			if (done != null)
			{
				done();
			}
		}
	}
}
