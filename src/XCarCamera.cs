using UnityEngine;

/// <summary>
/// The race camera.
/// </summary>
public class XCarCamera : MonoBehaviour
{
    public static XCarCamera instance;

    void Awake()
    {
        instance = this;
    }
}
