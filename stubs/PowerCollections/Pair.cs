// Stand-in for Wintellect.PowerCollections (not served by any package registry): the Pair and Triple
// members the back end calls. Pairs are equal when both parts are equal, and order by First, then Second.
using System;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    [Serializable]
    public struct Pair<TFirst, TSecond> : IComparable<Pair<TFirst, TSecond>>, IEquatable<Pair<TFirst, TSecond>>
    {
        public TFirst First;
        public TSecond Second;

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public int CompareTo(Pair<TFirst, TSecond> other)
        {
            int c = Comparer<TFirst>.Default.Compare(First, other.First);
            return c != 0 ? c : Comparer<TSecond>.Default.Compare(Second, other.Second);
        }

        public bool Equals(Pair<TFirst, TSecond> other)
        {
            return EqualityComparer<TFirst>.Default.Equals(First, other.First) && EqualityComparer<TSecond>.Default.Equals(Second, other.Second);
        }

        public override bool Equals(object obj)
        {
            return obj is Pair<TFirst, TSecond> && Equals((Pair<TFirst, TSecond>)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(First, Second);
        }

        public override string ToString()
        {
            return string.Format("First: {0}, Second: {1}", First, Second);
        }
    }

    /// <summary>
    /// Unlike the library's Triple, this stub overrides nothing. Equals falls back to the runtime's
    /// field-by-field struct comparison, ToString gives only the type name, and it cannot be
    /// ordered.
    /// </summary>
    [Serializable]
    public struct Triple<TFirst, TSecond, TThird>
    {
        public TFirst First;
        public TSecond Second;
        public TThird Third;

        public Triple(TFirst first, TSecond second, TThird third)
        {
            First = first;
            Second = second;
            Third = third;
        }
    }
}
