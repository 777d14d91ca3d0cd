// Stand-in for the third-party UnityMainThreadDispatcher script: runs queued actions in its next Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
	private readonly Queue<Action> queue = new Queue<Action>();

	public static UnityMainThreadDispatcher Instance()
	{
		var live = FindObjectOfType<UnityMainThreadDispatcher>();
		// Makes a dispatcher when none is live, while the third-party script throws instead.
		return live != null ? live : new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
	}

	public void Enqueue(Action action)
	{
		lock (queue)
		{
			queue.Enqueue(action);
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		Action[] actions;
		lock (queue)
		{
			actions = queue.ToArray();
			queue.Clear();
		}
		foreach (var action in actions)
		{
			action();
		}
	}
}
