/*
 * Names two player sound states, idle and moving.
 */
using UnityEngine;

public enum PlayerSound
{
    Idle,
    Moving
}
