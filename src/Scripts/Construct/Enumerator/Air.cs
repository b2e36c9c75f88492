/*
 * Flags enum with one bit for Ground and one bit per cell of a 3x3 grid, so positions combine with
 * bitwise OR; e.g. Top | Left is 4 + 16 = 20.
 */
using System;

namespace Construct
{
    /// <summary>
    /// Соседи
    /// </summary>
    [Flags]
    public enum Air
    {
        /// <summary>
        /// Под ногами
        /// </summary>
        Ground      = 0b0000000001,
        /// <summary>
        /// Grid bits run row by row: bits 1-3 top, 4-6 middle, 7-9 bottom.
        /// </summary>
        TopLeft     = 0b0000000010,
        Top         = 0b0000000100,
        TopRight    = 0b0000001000,
        Left        = 0b0000010000,
        Center      = 0b0000100000,
        Right       = 0b0001000000,
        BottomLeft  = 0b0010000000,
        Bottom      = 0b0100000000,
        BottomRight = 0b1000000000
        
        
    }
}
