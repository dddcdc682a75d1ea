/*
 * An empty class with only a default constructor, not marked serializable.
 */
namespace EvbeDex.ZallaLio.Remoting.Sharing {
    public class SharedItem {
        public SharedItem() {
        }
    }
}
