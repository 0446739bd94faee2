/*
 * Drives a rocket prop launched by an AI car on a fixed timeline set up in Start. From 2 s after
 * Start, it rides above the launching car (MainSelfCar) and scans the AI cars and the player for
 * the nearest one inside a view cone. At 5 s it launches toward the last chosen Target, and at 8 s
 * it explodes if nothing has ended it sooner. FixedUpdate does the scanning and calls Fire for
 * flight. Hits, triggers and the timeout all end in OnEnd, which flips the target where asked and
 * destroys the rocket.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIAutoAiming : MonoBehaviour
{
    /// <summary>
    /// Set true from 5 s to 8 s after Start; while set, FixedUpdate stops scanning and steers
    /// through Fire instead.
    /// </summary>
    public bool NowFire = false;
    /// <summary>
    /// Lets Fire apply the launch push and gravity setting only on its first call.
    /// </summary>
    private bool firstStart = true;
    private int Racers;
    private GameObject Target;
    /// <summary>
    /// Per-scan candidates, keyed by racer index (AI cars 0 to Racers-1, the player as Racers),
    /// mapped to squared distance; cleared at the end of each scan so Add never meets a duplicate
    /// key.
    /// </summary>
    public Dictionary<int, float> targets = new Dictionary<int, float>();
    /// <summary>
    /// True until 2 s after Start and again once OnEnd runs; while true, FixedUpdate drops the
    /// target and silences the aiming sound.
    /// </summary>
    public bool StopAim = true;
    /// <summary>
    /// Index of the current Target, or -1; Target is reassigned only when the nearest candidate's
    /// index differs from it.
    /// </summary>
    private int CurIdxAI = -1;
    /// <summary>
    /// Last index JudgeAutoAim accepted in the current scan, used as the starting point of the
    /// nearest-candidate search.
    /// </summary>
    private int OneIdx = -1;
    private float speed;
    public GameObject Effect;
    public MeshRenderer bodyRender;
    public GameObject self;

    [HideInInspector]
    public Transform MainSelfCar;

    private int stepCount;

    void Start()
    {
        // rankedCarsTargetDis holds one entry per racer, so Racers is the AI car count and also
        // the player's key in targets.
        Racers = RaceScene.instance.rankedCarsTargetDis.Length - 1;
        speed = PropManager.Instance.RocketFlySpeed;
        self.SetActive(false);
        // Timeline: aiming starts at 2 s, the rocket appears and launches at 5 s, and it explodes
        // at 8 s unless something ended it sooner.
        DelayInvoke.delayDo(() =>
        {
            StopAim = false;
        }, 2.0f, gameObject);
        DelayInvoke.delayDo(() =>
        {
            NowFire = true;
            bodyRender.enabled = true;
            self.SetActive(true);
            // The launching car's InProp is cleared at the moment the rocket becomes visible and
            // starts flying.
            MainSelfCar.GetComponent<XAICar>().InProp = false;
        }, 5f, gameObject);
        DelayInvoke.delayDo(() =>
        {
            NowFire = false;
            StopAim = true;
            OnEnd();
        }, 8f, gameObject);
    }

    /// <summary>
    /// Counts every physics step but runs the body only on odd counts, and resetting stepCount to 0
    /// keeps the count from growing; the work runs every other step.
    /// </summary>
    void FixedUpdate()
    {
        stepCount++;
        if (stepCount % 2 == 0)
        {
            return;
        }
        stepCount = 0;

        int idx = 0;
        OneIdx = -1;

        if (StopAim)
        {
            Target = null;
            if (PropManager.Instance.AimingSoundEf.isPlaying)
            {
                PropManager.Instance.AimingSoundEf.Stop();
            }
            
            return;
        }

        if (!NowFire)
        {
            // Before launch the rocket sits 6 units above the launching car and turns with it,
            // tilted -15 degrees about its x axis, so the scan cone follows that car's heading.
            transform.position = MainSelfCar.position + new Vector3(0, 6, 0);
            transform.rotation = MainSelfCar.rotation * Quaternion.Euler(-15, 0, 0);
            for (int j = 0; j < Racers; j++)
            {
                if (transform != RaceScene.instance.aiCarList[j].transform)
                {
                    JudgeAutoAim(transform, RaceScene.instance.aiCarList[j].transform, j);
                }
                
            }
            
            // The player car is tested last, under key Racers, after all the AI cars.
            JudgeAutoAim(transform, RaceScene.instance.playerCarEngine.gameObject.transform, Racers);
            
            if (targets.Count > 0)
            {
                if(targets.Count > 1)
                {
                    // With several candidates, idx ends as the nearest of them, the player
                    // (key Racers) included.
                    idx = OneIdx;
                    for (int i = 0; i <= Racers; i++)
                    {
                        // Example: with targets {0: 900, 2: 400, Racers: 1600} and OneIdx =
                        // Racers, idx moves to 0 and then to 2, ending at 2.
                        if (targets.ContainsKey(i) && targets[i] < targets[idx])
                        {
                            idx = i;
                        }
                    }
                }
                else
                {
                    idx = OneIdx;
                }
                // Reassigning only on a change keeps Target steady while the same racer stays
                // nearest.
                if (CurIdxAI != idx)
                {
                    if (idx != Racers)
                    {
                        Target = RaceScene.instance.aiCarList[idx].gameObject;
                    }
                    else
                    {
                        Target = RaceScene.instance.playerCarEngine.gameObject;
                    }
                    CurIdxAI = idx;
                }
                
            }
            else
            {
                // Losing every candidate clears Target, so a launch at 5 s with nothing in the
                // cone takes Fire's untargeted path.
                if (CurIdxAI > -1)
                {
                    CurIdxAI = -1;
                    Target = null;
                    if (PropManager.Instance.AimingSoundEf.isPlaying)
                    {
                        PropManager.Instance.AimingSoundEf.Stop();
                    }
                }
                Target = null;
            }
            
            targets.Clear();
        }
        else //瞄准
        {
            // Once launched, no further scans run, so the rocket keeps whatever Target it held at
            // 5 s.
            Fire();
        }

    }

    /// <summary>
    /// Accepts obj when it lies within AimAngle + 10 degrees of self's forward and its squared
    /// distance is below AimDissqr / 5 + 500; for example, AimDissqr 10000 gives a limit of 2500,
    /// about 50 units. Accepted racers go into targets and become OneIdx.
    /// </summary>
    void JudgeAutoAim(Transform self, Transform obj, int idx)
    {
        Vector3 distance = obj.position - self.position;
        float distance_sqr = distance.sqrMagnitude;

        if (Vector3.Angle(self.forward, distance) < PropManager.Instance.AimAngle + 10 &&
            distance_sqr < PropManager.Instance.AimDissqr / 5f + 500) //视角范围 && 距离范围
        {
            targets.Add(idx, distance_sqr);
            OneIdx = idx;
        }
    }


    /// <summary>
    /// Reached from FixedUpdate, where Time.deltaTime returns the fixed step length.
    /// </summary>
    void Fire()
    {
        if (Target == null)
        {
            // Without a target, the rocket gets a one-time push up and forward with gravity on.
            // Half a second later it gets a downward push, an 18 degree pitch and half its speed,
            // so it arcs away. Each step it moves forward at twice the current speed.
            if (firstStart)
            {
                firstStart = false;

                GetComponent<Rigidbody>().AddForce(new Vector3(0, 20, 10));
                GetComponent<Rigidbody>().useGravity = true;
                DelayInvoke.delayDo(() =>
                {
                    GetComponent<Rigidbody>().AddForce(new Vector3(0, -20, 0));
                    transform.localEulerAngles = new Vector3(18, transform.localEulerAngles.y, transform.localEulerAngles.z);
                    speed *= 0.5f;
                }, 0.5f, gameObject);

            }

            transform.position += transform.forward * speed * 2 * Time.deltaTime;

        }
        else
        {
            // With a target, gravity is turned off, so only the forward steering below moves the
            // rocket.
            if (firstStart)
            {
                firstStart = false;
                GetComponent<Rigidbody>().AddForce(new Vector3(0, 20, 10));
                GetComponent<Rigidbody>().useGravity = false;
            }

            Vector3 temp = Target.transform.position - transform.position;
            // Speed scales with squared distance: below 10 is a hit, below 1000 (about 31.6 units)
            // is 5x, below 2000 (about 44.7 units) is 2.5x, and anything farther is 1x.
            if (temp.sqrMagnitude < 10)
            {
                Target.GetComponent<XCarController>().resetCar(false, 0.5f, 15, XcarAniState.XcarTurnOVer);
                OnEnd();
                return;
            }
            else if (temp.sqrMagnitude < 1000)
            {
                transform.position += transform.forward * speed * Time.deltaTime * 5;
            }
            else if (temp.sqrMagnitude < 2000)
            {
                transform.position += transform.forward * speed * Time.deltaTime * 2.5f;
            }
            else
            {
                transform.position += transform.forward * speed * Time.deltaTime;
            }

            // Distance is measured again after the move, so a rocket that just came within squared
            // distance 2 hits on this step.
            temp = Target.transform.position - transform.position;
            if (temp.sqrMagnitude < 2f)
            {
                Target.GetComponent<XCarController>().resetCar(false, 0.5f, 15, XcarAniState.XcarTurnOVer);
                OnEnd();
                return;

            }
            
            // Inside the AimAngle cone the rocket snaps to face the target directly.
            if (Vector3.Angle(transform.forward, temp) < PropManager.Instance.AimAngle)
            {
                transform.forward = temp.normalized;
            }

            // When no Road-layer surface lies between the rocket and a point one unit past the
            // target, it turns toward the target by at most 0.1 radians per step; with road in
            // between, it keeps its heading.
            if (!Physics.Raycast(transform.position, temp.normalized, temp.magnitude + 1, 1 << LayerMask.NameToLayer("Road")))
            {
                transform.forward = Vector3.RotateTowards(transform.forward, temp.normalized, 0.1f, PropManager.Instance.AimAngle);
            }

            if (!PropManager.Instance.RocketInSkySoundEf.isPlaying)
            {
                PropManager.Instance.RocketInSkySoundEf.Play();
            }

        }
    }

    /// <summary>
    /// The default reset=true only blows up the rocket; passing false also flips the locked car.
    /// The rocket stops aiming and flying, and is destroyed 0.5 s later so the blast effect can play.
    /// </summary>
    public void OnEnd(bool reset = true)
    {
        StopAim = true;
        bodyRender.enabled = false;
        Effect.SetActive(true);

        PropManager.Instance.RocketBoSoundEf.Play();



        // Only a call with reset false flips the locked car; Fire's hit paths flip it themselves
        // and then call OnEnd with the default.
        if (Target != null && !reset)
        {
            Target.GetComponent<XCarController>().resetCar(false, 0.5f, 15, XcarAniState.XcarTurnOVer);


        }

        if (PropManager.Instance.RocketInSkySoundEf.isPlaying)
        {
            PropManager.Instance.RocketInSkySoundEf.Stop();
        }

        // StopAim, set above, halts FixedUpdate's work, so nothing moves the rocket during this
        // half second.
        DelayInvoke.delayDo(() =>
        {
            gameObject.SetActive(false);
            Target = null;
            Destroy(gameObject, 0.1f);


        }, 0.5f, gameObject);
    }



    void OnTriggerEnter(Collider other)
    {
        // Colliders named dazhuo or Meshes leave the rocket flying; any other collider ends it.
        if (other.name == "dazhuo" || other.name == "Meshes") //碰撞到车身不爆炸
        {

            return;
        }

        if (other.name == "Meshes" && !other.transform.parent.parent.CompareTag("Vehicle"))
        {

            return;
        }

        OnEnd();
    }

}
