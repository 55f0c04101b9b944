using System;
using System.Collections;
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
        /// Queue is not thread-safe, and both producers and this consumer use it without a lock.
        /// </summary>
        public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

        void Update()
        {
            while (ExecuteOnMainThread.Count > 0)
            {
                ExecuteOnMainThread.Dequeue().Invoke();
            }
        }
    }
}
