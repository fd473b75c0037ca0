/*
 * Declares a predicate delegate over a Unity KeyCode that returns a bool.
 */
using UnityEngine;
using UnityEngine.UI;


public delegate bool KeyDelegate(KeyCode k);
