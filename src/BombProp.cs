/*
 * A dropped mine that, while active, waits for a collider on the Vehicle layer and hits that car's
 * PropOfCar. It then hides itself, plays its particle burst and destroys itself once the burst is
 * over.
 */
using UnityEngine;


public class BombProp : MonoBehaviour
{
    public bool active;
    public MeshRenderer bodyRender;
    public new Collider collider;
    public ParticleSystem particle;

    void Start()
    {
        active = true;
        gameObject.SetActive(true);
        bodyRender.enabled = true;
        collider.enabled = true;
    }


    public void OnEnd()
    {
        active = false;
        bodyRender.enabled = false;
        collider.enabled = false;
        particle.Play();


        DelayInvoke.delayDo(() =>
        {
            gameObject.SetActive(false);
            Destroy(gameObject, 0.1f);

        }, particle.duration + 0.01f);
    }

    public void OnTriggerEnter(Collider other)
    {
        // active is cleared in OnEnd, so a second vehicle touching it during the burst is ignored.
        if (!active)
        {
            return;
        }

        if (other.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
        {

            PropOfCar propOfCar = PropManager.Instance.GetPropOfCarFromCollider(other.transform);
            // A vehicle collider without a PropOfCar leaves the mine armed.
            if(propOfCar == null)
            {
                return;
            }
            propOfCar.BeBombHited();

            OnEnd();
            return;
        }
    }

}
