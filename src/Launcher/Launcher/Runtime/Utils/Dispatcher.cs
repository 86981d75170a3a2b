using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Launcher.Launcher.Runtime.Utils
{
    /// <summary>
    /// Runs actions queued from any thread on the main thread, in their order, each frame. Every
    /// name the launcher calls queues the same way.
    /// </summary>
    public class Dispatcher : MonoBehaviour
    {
        private readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();

        public void Invoke(Action action)
        {
            _actions.Enqueue(action);
        }

        public void Post(Action action)
        {
            Invoke(action);
        }

        public void Send(Action action)
        {
            Invoke(action);
        }

        public void BeginInvoke(Action action)
        {
            Invoke(action);
        }

        public void Enqueue(Action action)
        {
            Invoke(action);
        }

        public void Schedule(Action action)
        {
            Invoke(action);
        }

        public void InvokeAsync(Action action)
        {
            Invoke(action);
        }

        private void Update()
        {
            while (_actions.TryDequeue(out Action action))
            {
                action();
            }
        }
    }
}
