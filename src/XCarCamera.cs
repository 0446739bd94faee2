using UnityEngine;

/// <summary>
/// The camera that follows the player's car.
/// </summary>
public class XCarCamera : MonoBehaviour
{
    public static XCarCamera instance;

    void Awake()
    {
        instance = this;
    }
}
