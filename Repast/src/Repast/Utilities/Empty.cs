using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Repast.Utilities
{
    // only used to start a coroutine since starting one requires a monobehaviour reference of some kind
    public static class CoroutineRunner
    {
        /// <summary>
        /// Created on demand. The null check also catches a runner whose GameObject was destroyed,
        /// for example on a scene change, because Unity's overloaded equality treats it as null.
        /// </summary>
        static Empty runner;

        static void Setup()
        {
            var go = new GameObject("CoroutineRunnerGameObject");
            runner = go.AddComponent<Empty>();
        }

        public static Coroutine StartCoroutine(IEnumerator method)
        {
            if (runner == null){ Setup(); }

            return runner.StartCoroutine(method);
        }

        public static void StopCoroutine(Coroutine coroutine)
        {
            if(runner == null){ Setup(); }

            runner.StopCoroutine(coroutine);
        }

    }

    /// <summary>
    /// A component with no behaviour of its own; it only serves as a MonoBehaviour host for
    /// coroutines.
    /// </summary>
    public class Empty : MonoBehaviour
    {
    }
}
