// Stand-in for Unity's engine (UnityEngine): an operation that finishes later. A coroutine that
// yields one is resumed by the frame loop once isDone is true.
namespace UnityEngine {
    public class AsyncOperation {
        internal virtual bool isDone { get; }
    }
}
