/*
 * A homing magnet missile. OnStart sets its speed and target and draws a line from the player to
 * the player's current aim. Update flies it forward each frame; with a target, it steers toward
 * that car and flips it on contact. Any trigger other than car-body meshes ends it through OnEnd.
 */
using UnityEngine;

public class MagnetProp : MonoBehaviour
{
    public bool active;
    public MeshRenderer bodyRender;
    private Transform target;
    private float speed;
    private Vector3[] points;

    private Vector3 temp;
    private float deltaAngle = 5;
    public GameObject Effect;

    // Update is called once per frame
    void Update()
    {
        if (!active)
        {
            return;
        }

        //当没有发射过  或者没有锁定目标 就直接飞
        if (target == null)
        {
            transform.position += transform.forward * speed * Time.deltaTime;
            return;
        }

        transform.position += transform.forward * speed * Time.deltaTime;

        temp = target.position - transform.position;
        // A squared distance below 2, about 1.4 units, counts as a hit.
        if (temp.sqrMagnitude < 2)
        {
            target.GetComponent<XCarController>().resetCar(false, 0.5f, 15, XcarAniState.XcarTurnOVer);
            OnEnd();
            return;

        }

        // deltaAngle is 5 degrees; inside that cone the missile snaps to face the target.
        if (Vector3.Angle(transform.forward, temp) < deltaAngle)
        {
            transform.forward = temp.normalized;
        }

        if (!Physics.Raycast(transform.position, temp.normalized, temp.magnitude + 1, 1 << LayerMask.NameToLayer("Road")))
        {
            transform.forward = Vector3.RotateTowards(transform.forward, temp.normalized, 0.1f, deltaAngle);
        }
    }

    //磁铁导弹创建
    public void OnStart(Transform target, float speed, LineRenderer lr, Transform main)
    {
        this.speed = speed;
        active = true;
        if (target != null)
        {
            // The homing target is the one passed in. The parameter is then reused only to place
            // the line's end at the Aiming component's current Target; with no such Target, the
            // end point stays as it was.
            this.target = target;
            lr.SetPosition(0, main.position); //划线从主角开始
            if (main.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>().Target != null) //瞄准目标
            {
                target = main.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>().Target.transform;
            }
            else
            {
                target = null;
            }

            if (target != null)
            {
                lr.SetPosition(1, target.position);
            }
        }
        else
        {
            this.target = null;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.LogError("trigger"+other.name);
        if (other.name == "Meshes" || other.name == "dazhuo") //碰撞到车身不爆炸
        {
      
            return;
        }

        OnEnd();
    }

    public void OnEnd()
    {
        // Clearing active stops Update from moving the missile while the effect plays.
        active = false;
        bodyRender.enabled = false;
        Effect.SetActive(true);
        DelayInvoke.delayDo(() =>
        {
            gameObject.SetActive(false);
            target = null;
            Destroy(gameObject, 0.1f);
        }, 0.5f);
    }
}
