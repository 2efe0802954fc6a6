/*
 * Animates a value of any type from current to wanted over time seconds. Each frame,
 * ExecuteTransition advances t, passes lerpDelegate's result to targetDelegate, and calls the
 * optional callback once t reaches 1. The loop runs through the CustomCoroutine singleton and
 * reads the current, wanted and t fields it shares with TransitionTo, so retargeting updates a
 * loop that is already running.
 */
using UnityEngine;

namespace Dallevex.Generic
{
        public class Transition<T>
        {
                public delegate T LerpDelegate(T current, T wanted, float time);
                public delegate void TargetDelegate(T target);
                
                private LerpDelegate lerpDelegate;
                private TargetDelegate targetDelegate;
                
                public T current;
                T wanted;
                public float time;
                float t;

                bool moving;
                
                System.Action callback;

                public Transition(T initValues, LerpDelegate lerpDelegate, float time, TargetDelegate targetDelegate, System.Action callback = null)
                {
                        current = initValues;
                        wanted = initValues;

                        this.time = time;
                        this.lerpDelegate = lerpDelegate;
                        this.targetDelegate = targetDelegate;
                        this.callback = callback;
                }

                public void TransitionTo(T wanted)
                {
                        // Snaps current to the value at the present t, so a new target starts from
                        // where the animation is now rather than from its old origin.
                        current = lerpDelegate(current, this.wanted, t);
                        this.wanted = wanted;
                        t = 0f;

                        Singleton<CustomCoroutine>.Instance.StartCustomCoroutine(ExecuteTransition());
                }
                
                public void TransitionTo(T current, T wanted)
                {
                        this.current = current;
                        this.wanted = wanted;
                        t = 0f;

                        Singleton<CustomCoroutine>.Instance.StartCustomCoroutine(ExecuteTransition());
                }

                System.Collections.IEnumerator ExecuteTransition()
                {
                        // A coroutine started while another is running exits at once. The running
                        // loop picks up the fields that TransitionTo just reset, and the callback
                        // fires only once, when that loop finishes.
                        if (!moving)
                        {
                                moving = true;
                                
                                t = 0f;
                                while (t < 1)
                                {
                                        // With time 0.5 at 60 frames per second, t grows by about
                                        // 0.033 per frame and reaches 1 in about 30 frames; the
                                        // final t can land slightly above 1.
                                        t += Time.deltaTime / time;
                                        targetDelegate(lerpDelegate(current, wanted, t));

                                        yield return 0;
                                }

                                moving = false;

                                if (callback != null)
                                        callback();
                        }
                }
        }
}
