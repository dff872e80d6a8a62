/*
 * Watches a numeric value by polling it once per frame in a coroutine, and calls the callback
 * whenever the value differs from the last one seen. isPause suspends polling without stopping the
 * coroutine, and Kill ends the coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PeldaRel.Common
{
    public class DataMonitor
    {
        /// <summary>
        /// Shared by all instances, so each monitor created without a name gets a distinct numbered
        /// one.
        /// </summary>
        static int counter = 0;
        public bool isPause = false;

        Action invoker;
        Func<long> provider;

        CoroutineProcessor processor;

        public DataMonitor(Func<long> provider, Action invoker, string wantedName="")
        {
            this.provider = provider;
            this.invoker = invoker;
            string name = wantedName;
            if (string.IsNullOrWhiteSpace(wantedName))
            {
                name=$"数值监视器_{counter++}";
            }

            processor = CoroutineProcessor.Begin(processingMonitor(), false, name);
            processor.AllowDestroyByOthers = true;
        }

        IEnumerator processingMonitor()
        {
            // Starts at 0, so a first reading of 0 triggers nothing, while any other first reading
            // fires the callback once.
            long oldValue = 0;
            yield return new WaitForEndOfFrame();
            while (true)
            {
                if (!isPause)
                {
                    try
                    {
                        long newValue = provider.Invoke();
                        // The stored value is updated before the callback runs. If the callback
                        // throws, the exception is swallowed and the same value will not fire
                        // again.
                        if (oldValue != newValue)
                        {
                            oldValue = newValue;
                            invoker.Invoke();
                        }
                    }
                    catch { ; }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        public void Kill() => processor?.Kill();
    }
}
