/*
 * A pickup box on the track that hands its prop type to whichever car drives into it, then blows
 * up and hides until Reset restores it. Start caches the spawn pose, the first child as the box,
 * the trigger collider, the effect and a sound source, and asks PropManager for a prop.
 * OnTriggerEnter gives that prop's type to the car and calls Bomb.
 */
using UnityEngine;

public class GameProp : MonoBehaviour
{
    private PropData prop;
    public Transform curTrans;
    public Transform box;
    public PropType type = PropType.Random;
    public new Collider collider;
    public Transform effectParent;

    public Vector3 originPos = Vector3.zero;
    public Vector3 originScale = Vector3.zero;
    public Vector3 originEulerAngle = Vector3.zero;


    private AudioSource getsound;

    private ParticleSystem bombEffect;

    void Start()
    {
        curTrans = transform;
        originPos = curTrans.position;
        originEulerAngle = curTrans.eulerAngles;
        originScale = curTrans.localScale;

        // The first child is the visible box that Disappear hides and Reset shows again.
        box = curTrans.GetChild(0);

        if (collider == null)
        {
            collider = box.GetComponent<Collider>();
            collider.isTrigger = true;
        }


        // Without one set in the inspector, a box is expected to have a child named "Effect"
        // holding a ParticleSystem; otherwise Find returns null and the line after it throws.
        if (effectParent == null)
        {
            effectParent = curTrans.Find("Effect");
        }
        bombEffect = effectParent.GetComponentInChildren<ParticleSystem>();
        effectParent.gameObject.SetActive(false);


        getsound = PropManager.Instance.createSoundSource(transform);

        prop = PropManager.Instance.GetPropByType(type);
    }


    public void Bomb()
    {
        Disappear();
        if (getsound)
        {
            getsound.Play();
        }

        effectParent.gameObject.SetActive(true);
        bombEffect.Play();

        DelayInvoke.delayDo(() =>
        {
            // The whole object goes inactive only after the effect has played, plus 0.1 s; Reset
            // makes it active again.
            gameObject.SetActive(false);
        }, bombEffect.duration + 0.1f);
    }

    public void Disappear()
    {
        box.gameObject.SetActive(false);
    }

    public void Reset()
    {
        gameObject.SetActive(true);
        curTrans.position = originPos;
        curTrans.localScale = originScale;
        curTrans.eulerAngles = originEulerAngle;

        box.gameObject.SetActive(true);
        effectParent.gameObject.SetActive(false);

        // A Random box draws a new prop on each Reset; a fixed type keeps the prop it got in
        // Start.
        if (type == PropType.Random)
        {
            prop = PropManager.Instance.GetPropByType(type);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // With no prop from PropManager, the box ignores every car.
        if (prop == null)
        {
            return;
        }

        XCarController car = other.GetComponent<XCarController>();
        if (car == null)
        {
            // Falls back to a parent, so touching one of a car's child colliders still counts.
            car = other.GetComponentInParent<XCarController>();
        }

        if (car == null)
        {
            return;
        }

        // The car takes the box's prop: the player's through PropOfCar, an AI car's through XAICar.
        if (car.isAI)
        {
            car.GetComponent<XAICar>().GetProp(prop.type);
        }
        else
        {
            car.GetComponent<PropOfCar>().GetProp(prop.type);
        }
        Bomb();
    }
}
