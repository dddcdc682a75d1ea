namespace EvbeDex.ZallaLio.Utilities {

    /// <summary>
    /// One item of a statistics file, as StatisticFileItemCollection holds them. No caller reads
    /// a member of it, so it has none.
    /// </summary>
    public class StatisticFileItem {
    }

}
