using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace Assets
{
    /// <summary>
    /// Runs queued actions on Unity's main thread, draining the whole queue each frame.
    /// </summary>
    public class DoOnMainThread : MonoBehaviour
    {
        /// <summary>
        /// Worker threads enqueue while this consumer drains, so the queue is a concurrent one.
        /// </summary>
        public static readonly ConcurrentQueue<Action> ExecuteOnMainThread = new ConcurrentQueue<Action>();

        void Update()
        {
            Action action;
            while (ExecuteOnMainThread.TryDequeue(out action))
            {
                action.Invoke();
            }
        }
    }
}
