/*
 * Splits an array's index range into chunks and runs the loop body once per chunk in parallel,
 * only the array length being used.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Rendaro.HostObjects
{
    public static class ParallelExtensions
    {
        public static void Parallel<T>(this T[] that, Action<int, int> fromToLoop)
        {
            // Each range is [from, to): for length 10 a chunk could be (0, 5); an empty array
            // yields no calls.
            var rangePartitioner = Partitioner.Create(0, that.Length);
            System.Threading.Tasks.Parallel.ForEach(rangePartitioner, (range, loopState) => fromToLoop(range.Item1, range.Item2));
        }
    }
}
