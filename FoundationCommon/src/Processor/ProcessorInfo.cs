using System;
using System.Linq;

namespace Foundation.Common.Processor
{
    /// <summary>
    /// Core counts of the machine's processor. A hybrid processor has cores of more than one
    /// efficiency class: performance cores (the highest class) and efficiency cores (the rest).
    /// Where the system reports no CPU sets, every logical processor counts as one core.
    /// </summary>
    public static class ProcessorInfo
    {
        private static readonly Lazy<Counts> s_counts = new Lazy<Counts>(Count);

        public static bool IsHybrid => s_counts.Value.PCores > 0 && s_counts.Value.ECores > 0;

        public static int CoresCount => s_counts.Value.PCores + s_counts.Value.ECores;

        public static int PCoresCount => s_counts.Value.PCores;

        public static int ECoresCount => s_counts.Value.ECores;

        private static Counts Count()
        {
            var cpuSets = CpuSets.All;
            if (cpuSets.Count == 0)
            {
                return new Counts(Environment.ProcessorCount, 0);
            }

            var highest = cpuSets.Max(cpuSet => cpuSet.EfficiencyClass);
            var cores = cpuSets.GroupBy(cpuSet => cpuSet.CoreIndex).Select(core => core.Max(cpuSet => cpuSet.EfficiencyClass)).ToList();
            var performance = cores.Count(efficiencyClass => efficiencyClass == highest);
            return new Counts(performance, cores.Count - performance);
        }

        private readonly struct Counts
        {
            public Counts(int pCores, int eCores)
            {
                PCores = pCores;
                ECores = eCores;
            }

            public int PCores { get; }

            public int ECores { get; }
        }
    }
}
