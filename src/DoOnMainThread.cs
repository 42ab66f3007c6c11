using System.Collections.Generic;
using UnityEngine;

public class DoOnMainThread : MonoBehaviour
{
    public static readonly Queue<System.Action> ExecuteOnMainThread = new Queue<System.Action>();

    public virtual void Update()
    {
        lock (ExecuteOnMainThread)
        {
            while (ExecuteOnMainThread.Count > 0)
            {

                ExecuteOnMainThread.Dequeue().Invoke();
            }
        }
    }
}
