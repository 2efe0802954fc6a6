/*
 * Lets callers start a routine through this object's inherited StartCoroutine and returns its
 * Coroutine handle.
 */
using System.Collections;
using UnityEngine;

namespace Dallevex.Generic
{
        public class CustomCoroutine : Singleton<CustomCoroutine>
        {
                public Coroutine StartCustomCoroutine(IEnumerator routine)
                {
                        return StartCoroutine(routine);
                }
        }
}
