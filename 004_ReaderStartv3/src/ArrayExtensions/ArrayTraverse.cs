/*
 * Walks every index tuple of a multi-dimensional array like an odometer: Position starts at all
 * zeros, and each Step call advances it, returning false once every dimension sits at its last
 * index.
 */
using System;

namespace System.ArrayExtensions
{
    internal class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(Array array)
        {
            maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i)
            {
                // Holds the highest valid index rather than the length, so a 2x3 array gives {1,
                // 2}.
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }

        public bool Step()
        {
            for (int i = 0; i < Position.Length; ++i)
            {
                // Dimension 0 turns fastest: with {1, 2}, Step yields (1,0), (0,1), (1,1), (0,2),
                // (1,2), then false.
                if (Position[i] < maxLengths[i])
                {
                    Position[i] = Position[i] + 1;
                    for (int j = 0; j < i; j++)
                    {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
