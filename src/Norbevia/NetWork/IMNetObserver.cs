/*
 * Three callbacks through which a network request reports an MNetResult: finished, failed or
 * stopped.
 */
namespace Norbevia.NetWork {
    public interface IMNetObserver {
        void OnFinish(MNetResult result);
        void OnError(MNetResult result);
        void OnStop(MNetResult result);
    }
}
