/*
 * Checks at Start that the assigned scriptContainer object has each required component, and throws
 * as soon as one is missing. A subclass can override runChecks and call check<T> to use its own
 * list.
 */
using System;
using Assets.Resources.Scripts.Controls;
using JetBrains.Annotations;
using Resources.Scripts.GameObjects.InterfaceShortScripts;
using UnityEngine;

namespace Assets.Resources.Scripts.GameObjects
{
    public class ScriptContainerChecker : MonoBehaviour
    {
        public GameObject scriptContainer;

        [UsedImplicitly]
        private void Start()
        {
            if (scriptContainer == null)
            {
                // Throwing here stops this Start only, so a missing container is reported as an
                // error and no checks run.
                throw new Exception("No script container found");
            }
            runChecks();
        }

        protected virtual void runChecks()
        {
            // Checks run in this order and stop at the first missing component, so later ones are
            // not reported.
            check<MessageControl>();
            check<InterfaceControl>();
            check<PlayerLearning>();
            check<UnityAds>();
            check<AnimStarter>();
            check<FPSDisplay>();
            check<AnalyticsClient>();
        }

        protected void check<T>()
        {
            var instance = scriptContainer.GetComponent<T>();
            if (instance == null)
            {
                throw new Exception("Not found " + typeof(T).FullName + " in " + scriptContainer.name);
            }
        }
    }
}
