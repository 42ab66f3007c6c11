/*
 * Runs, each frame in Update, every action that worker threads queued, so Unity calls happen on
 * the main thread.
 */
using System.Collections.Concurrent;
using UnityEngine;

public class DoOnMainThread : MonoBehaviour
{
    public static readonly ConcurrentQueue<System.Action> ExecuteOnMainThread = new ConcurrentQueue<System.Action>();

    public virtual void Update()
    {
        System.Action action;
        while (ExecuteOnMainThread.TryDequeue(out action))
        {

            action.Invoke();
        }
    }
}
