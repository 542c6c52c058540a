/*
 * Picks one of several delegates at random in proportion to a weight, and also provides simple
 * chance and coin-flip helpers. Each holder class pairs a weight with a delegate and an optional
 * weight callback. Each selector first calls UpdateWeight on every entry to refresh and total the
 * weights. It then rolls a number inside that total and walks the array in order, subtracting each
 * weight until the roll lands inside one entry. Because weights are refreshed on every pick, a
 * callback can change the odds between calls.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Runaway
{
    public static class RandomExtensions
    {
        /// <summary>
        /// ActionWeight holds the constructor weight until UpdateWeight runs with a WeightFunc set.
        /// From then on the callback's result overwrites it, and the original value is not kept.
        /// </summary>
        public class WeightedAction<T>
        {
            public int ActionWeight;
            public Func<T> ActionFunc;
            public Func<int> WeightFunc;

            public WeightedAction(int weight, Func<T> action, Func<int> weightFunc = null)
            {
                ActionWeight = weight;
                ActionFunc = action;
                WeightFunc = weightFunc;
            }

            public int UpdateWeight()
            {
                if (WeightFunc != null)
                    ActionWeight = WeightFunc.Invoke();
                return ActionWeight;
            }
        }

        public class PercentWeightedAction<T>
        {
            public float ActionWeight;
            public Func<T> ActionFunc;
            public Func<float> WeightFunc;

            public PercentWeightedAction(float weight, Func<T> action, Func<float> weightFunc = null)
            {
                ActionWeight = weight;
                ActionFunc = action;
                WeightFunc = weightFunc;
            }

            public float UpdateWeight()
            {
                if (WeightFunc != null)
                    ActionWeight = WeightFunc.Invoke();
                return ActionWeight;
            }
        }

        public class WeightedCoroutine
        {
            public int ActionWeight;
            public Func<MonoBehaviour, IEnumerator> ActionFunc;
            public Func<int> WeightFunc;

            public WeightedCoroutine(int weight, Func<MonoBehaviour, IEnumerator> action, Func<int> weightFunc = null)
            {
                ActionWeight = weight;
                ActionFunc = action;
                WeightFunc = weightFunc;
            }

            public int UpdateWeight()
            {
                if (WeightFunc != null)
                    ActionWeight = WeightFunc.Invoke();
                return ActionWeight;
            }
        }

        /// <summary>
        /// percentChance is a fraction, not a percent: 0.25 gives about one in four. The float
        /// overload of Random.Range includes both ends, so 1 always passes. A chance of 0 passes
        /// only when the roll is exactly 0.
        /// </summary>
        public static bool RandomChance(float percentChance)
        {
            // using <= to make random(0, 0) logic easier to follow
            return Random.Range(0f, 1f) <= percentChance;
        }

        public static bool FlipCoin()
        {
            return RandomChance(.5f);
        }

        /// <summary>
        /// Entries with weight 0 are never chosen, because the roll is at least 1. If the total is
        /// 0 (an empty array or all zero weights), Random.Range(1, 1) returns 1 and nothing
        /// matches, so the method logs an error and returns null.
        /// </summary>
        public static Func<T> RandomWeightedAction<T>(params WeightedAction<T>[] args)
        {
            //get total
            int total = 0;
            for (int i = 0; i < args.Length; i++)
            {
                var action = args[i];
                total += action.UpdateWeight();
            }

            //roll 
            int roll = Random.Range(1, total + 1);

            //take the weight into account and find the function to call
            for (int i = 0; i < args.Length; i++)
            {
                // Example with weights 3 and 1: the total is 4. A roll of 3 picks the first entry
                // (3 <= 3). A roll of 4 becomes 4 - 3 = 1, which picks the second.
                int currentWeight = args[i].ActionWeight;
                if (roll <= currentWeight)
                {
                    return args[i].ActionFunc;
                }
                else
                {
                    roll -= currentWeight;
                }
            }

            Debug.LogError("RandomWeightedAction failed to find an action!");

            return null;
        }

        /// <summary>
        /// Float weights are treated as shares of 1. When they sum to less than 1, the unassigned
        /// remainder becomes the chance of returning defaultValue instead.
        /// </summary>
        public static Func<T> RandomPercentWeightedAction<T>(T defaultValue, params PercentWeightedAction<T>[] args)
        {
            //get total
            float total = 0f;
            for (int i = 0; i < args.Length; i++)
            {
                var action = args[i];
                total += action.UpdateWeight();
            }

            //roll 
            float roll = Random.Range(0, total < 1f ? 1f : total);

            //take the weight into account and find the function to call
            for (int i = 0; i < args.Length; i++)
            {
                var thisWeight = args[i].ActionWeight;
                if (roll <= thisWeight)
                {
                    return args[i].ActionFunc;
                }
                else
                {
                    roll -= thisWeight;
                }
            }

            return delegate () { return defaultValue; };
        }

        /// <summary>
        /// This is an extension on the array and uses the same integer scheme as
        /// RandomWeightedAction. The returned delegate only builds an IEnumerator from a
        /// MonoBehaviour; nothing is started here.
        /// </summary>
        public static Func<MonoBehaviour, IEnumerator> RandomWeightedCoroutine(this WeightedCoroutine[] args)
        {
            //get total
            int total = 0;
            for (int i = 0; i < args.Length; i++)
            {
                var action = args[i];
                total += action.UpdateWeight();
            }

            //roll 
            int roll = Random.Range(1, total + 1);
            // The roll is kept because the loop decrements roll, and the failure message needs the
            // original value.
            int rollMemory = roll;

            //take the weight into account and find the function to call
            for (int i = 0; i < args.Length; i++)
            {
                var action = args[i];
                var thisWeight = action.ActionWeight;
                if (roll <= thisWeight)
                {
                    return action.ActionFunc;
                }
                else
                {
                    roll -= thisWeight;
                }
            }

            Debug.LogErrorFormat("RandomWeightedCoroutine failed to find an action! Rolled a {0}/{1}", rollMemory, total);

            return null; //failsafe
        }
    }
}
