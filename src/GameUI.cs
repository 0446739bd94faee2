using UnityEngine;

/// <summary>
/// The race screen: the lock-on tip, put on the screen point of the aimed car.
/// </summary>
public class GameUI : MonoBehaviour
{
    public static GameUI instance;
    public Transform AimingTip;

    void Awake()
    {
        instance = this;
    }

    public void updateAimingCar(Vector3 position)
    {
        AimingTip.position = XCarCamera.instance.GetComponent<Camera>().WorldToScreenPoint(position);
    }
}
