/*
 * Attaches a single public level number to a game object.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
    public int LevelNo;
}
