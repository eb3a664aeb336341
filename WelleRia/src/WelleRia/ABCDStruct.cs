/*
 * A value type that groups four public unsigned 32-bit fields, A through D.
 */
using System;

namespace WelleRia
{
    internal struct ABCDStruct
    {
        public UInt32 A;
        public UInt32 B;
        public UInt32 C;
        public UInt32 D;
    }
}
