using UnityEngine;

/// <summary>
/// Behaviour on the Cave's Pendulum prop; RoomCave enables it once the pendulum is repaired.
/// </summary>
public class Pendulum : MonoBehaviour
{
}
