using UnityEngine;

/// <summary>
/// An AI racer's props: a Missile or a Magnet it takes is fired as its own homing rocket or magnet,
/// made at the car. InProp stays true until that prop is launched.
/// </summary>
public class XAICar : MonoBehaviour
{
    [HideInInspector]
    public bool InProp;

    public void GetProp(PropType type)
    {
        switch (type)
        {
            case PropType.Missile:
                Instantiate(PropManager.Instance.AutoAimRocket, transform.position, transform.rotation).GetComponent<AIAutoAiming>().MainSelfCar = transform;
                InProp = true;
                break;
            case PropType.Magnet:
                Instantiate(PropManager.Instance.AutoAimMagnet, transform.position, transform.rotation).GetComponent<AIautoAimingMagnet>().MainSelfCar = transform;
                InProp = true;
                break;
        }
    }
}
