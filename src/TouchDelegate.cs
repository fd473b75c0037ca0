/*
 * Predicate delegate type that takes an EasyTouch argument and returns a bool.
 */
using UnityEngine;

public delegate bool TouchDelegate(EasyTouch t);
