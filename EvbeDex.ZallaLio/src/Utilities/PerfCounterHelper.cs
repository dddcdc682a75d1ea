using System.Collections.Generic;

namespace EvbeDex.ZallaLio.Utilities {

    /// <summary>
    /// The service's performance counters, by name: counts raised by the servers and gauges the
    /// statistics loop sets. Kept in memory (the system's performance counters are not used).
    /// </summary>
    public class PerfCounterHelper {
        private static Dictionary<string, long> counters = new Dictionary<string, long>();

        private PerfCounterHelper() {
        }

        public static void IncrementCounter(string name) {
            IncrementCounter(name, 1);
        }

        public static void IncrementCounter(string name, int amount) {
            lock (counters) {
                long value;
                counters.TryGetValue(name, out value);
                counters[name] = value + amount;
            }
        }

        public static void SetCounter(string name, long value) {
            lock (counters)
                counters[name] = value;
        }
    }
}
