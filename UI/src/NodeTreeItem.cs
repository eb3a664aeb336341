/*
 * Recycles tree items through a shared thread-safe queue: New reuses a pooled instance or
 * allocates one, and Free resets one and queues it again.
 */
using System.Collections.Concurrent;
using System.Linq;

namespace UI
{

    public class NodeTreeItem
    {
        public UITree Tree;
        public bool IsExpanded;
        public int Level;
        public int NodeDrawNum;

        //A pool for reusing 
        public static ConcurrentQueue<NodeTreeItem> Pool = new ConcurrentQueue<NodeTreeItem>();
        public static NodeTreeItem New()
        {
            NodeTreeItem res;
            // Pooled items were cleared in Free, so callers get default fields either way.
            if (Pool.TryDequeue(out res))
            {
                return res;
            }
            else
            {
                return new NodeTreeItem();
            }
        }

        public void Free()
        {
            // Contains scans the whole queue, so freeing an already queued item adds an error
            // instead of queuing it twice.
            if (Pool.Contains(this) == false)
            {
                Tree = null;
                Level = 0;
                NodeDrawNum = 0;
                IsExpanded = false;
                Pool.Enqueue(this);
            }
            else
            {
                WelleRia.Error.AddError("Add Node Twise ");
            }

        }

    }

}
