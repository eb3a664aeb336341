/*
 * Hands out reusable PoolObject instances. GetObject claims a free one with an atomic FREE-to-USED
 * swap, or grows the pool by one. Free returns an object to FREE after a short delay. Init runs
 * each time an object is handed out, and FreePrepare runs each time it is freed.
 */
using System.Threading;
using System.Threading.Tasks;

namespace WelleRia
{
    public class ObjectPool<T> where T : PoolObject, new()
    {
        private T[] pool = System.Array.Empty<T>();
        private object poolLocker = new object();


        public T GetObject(T obj)
        {
            try
            {
                for (int i = 0, sz = pool.Length; i < sz; i++)
                {
                    T item = pool[i];

                    // Only one thread can win the swap for a given item, and objects in PREPARE
                    // are skipped.
                    if (Interlocked.CompareExchange(ref item.Use, PoolState.USED, PoolState.FREE) == PoolState.FREE)
                    {
                        item.Init();
                        return item;
                    }
                }

                // Growth copies the array, appends one new item already marked USED and then
                // publishes the new array. Threads scanning with the old length never reach the
                // new item.
                lock (poolLocker)
                {
                    T[] arr = new T[pool.Length + 1];
                    System.Array.Copy(pool, arr, pool.Length);
                    T t = new T();
                    t.Use = PoolState.USED;
                    t.Init();
                    arr[arr.Length - 1] = t;
                    Interlocked.Exchange(ref pool, arr);
                    return t;
                }
            }
            catch (System.Exception ex)
            {
                // Errors are reported through Error and the caller gets null.
                Error.AddError(ex);
                return null;
            }

        }


    }

    public class PoolObject
    {
        public int Use;

        public virtual void FreePrepare() { }

        public async void Free()
        {
            // PREPARE stops GetObject from claiming the object while it is being released.
            Interlocked.Exchange(ref Use, PoolState.PREPARE);
            FreePrepare();
            await Task.Delay(100); // ждем для завершения всех потоков работающих с объектом
            Interlocked.Exchange(ref Use, PoolState.FREE);
        }
        public virtual void Init() { }
    }
}
