using System.Threading;

namespace EvviRex.Utils
{
    /// <summary>
    /// One Random per thread (Random is not thread-safe), each seeded differently.
    /// </summary>
    public static class RandomHelper
    {
        static readonly ThreadLocal<Random> random = new ThreadLocal<Random>(() => new Random(Guid.NewGuid().GetHashCode()));

        public static Random Instance => random.Value;
    }
}
