/*
 * Buttons reported by ButtonChanged events, where L2 and R2 are derived from the trigger axes.
 */
using UnityEngine;

public enum X360KeyType : int
{
    A,
    B,
    X,
    Y,
    L1,
    R1,
    L2,
    R2,
    Start,
}
