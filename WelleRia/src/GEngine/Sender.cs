/*
 * Holds caller-assigned delegates for sending data and for reading or replacing two object trees,
 * which the properties below forward to.
 */
using System;

namespace GEngine
{
    public class Sender
    {
        public Action<byte[]> SendData;
        public Action<byte[]> OnData;
        public Func<int> GetComNum;
        public Action<string> OnLoadModule;
        public Func<byte[], int, int, byte[], byte[]> SendRequest;
        public Func<object> GetEnumTree;
        public Action<object> SetEnumTree;
        public Func<object> GetClassTree;
        public Action<object> SetClassTree;

        /// <summary>
        /// Reading or writing this property throws NullReferenceException if the matching delegate
        /// was never assigned.
        /// </summary>
        public object EnumTree { get=>GetEnumTree.Invoke(); set => SetEnumTree(value); }
        public object ClassTree { get => GetClassTree.Invoke(); set => SetClassTree(value); }

    }
}
