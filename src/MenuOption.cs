/*
 * Tags a menu entry with the Option value that CanvasManager acts on.
 */
using UnityEngine;

public class MenuOption : MonoBehaviour
{
    public Option Option;
}
