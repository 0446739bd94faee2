/*
 * Drives a timed targeting prop for a car. After two seconds, FixedUpdate keeps this object six
 * units above MainSelfCar and rebuilds `targets` each step through JudgeAutoAim, locking Target on
 * the nearest racer inside a forward cone. Half a second later the delegate in Start freezes
 * aiming and calls AIMagnet. AIMagnet draws two line renderers and runs a coroutine that slows the
 * target, pushes the owner car forward and steers it toward the target, then destroys this object.
 * Fire, OnEnd and OnTriggerEnter form a separate flight path: it moves toward Target and ends with
 * an explosion sound and delayed destruction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class AIautoAimingMagnet : MonoBehaviour
{

    public bool NowFire; 
    /// <summary>
    /// Number of AI cars scanned. The player car uses this value as its own key in `targets`, one
    /// past the last AI index.
    /// </summary>
    int Racers ;
    GameObject Target;
    /// <summary>
    /// Maps a candidate index to its squared distance from this object. It is filled only during
    /// one aiming pass and cleared at the end of that pass, so Add never meets a duplicate key.
    /// </summary>
    public Dictionary<int,float> targets = new Dictionary<int,float>();
    public bool StopAim = true;
    float speed;
    [HideInInspector]
    public Transform MainSelfCar;
    int stepCount = 0;
    /// <summary>
    /// Index of the currently locked target, or -1 when none. Target is reassigned only when the
    /// chosen index differs from this.
    /// </summary>
    int CurIdxAI = -1;
    /// <summary>
    /// Last index added by JudgeAutoAim in this pass, or -1. It seeds the nearest-candidate search.
    /// </summary>
    int OneIdx = -1;
    void Start()
    {

        
        // Example: a ranking array of length 8 gives 7 AI cars at indices 0..6, and the player at
        // key 7.
        Racers = RaceScene.instance.rankedCarsTargetDis.Length-1;
        speed = PropManager.Instance.RocketFlySpeed;
        DelayInvoke.delayDo(delegate()
        {
            StopAim = false;
        }, 2, gameObject);
        // The 2.5 s callback sets StopAim to true, so FixedUpdate stops changing Target while the
        // magnet coroutine reads it.
        DelayInvoke.delayDo(delegate()
        {
            NowFire = true;
            StopAim = true;
            AIMagnet();
            MainSelfCar.GetComponent<XAICar>().InProp = false;
        }, 2.5f, gameObject);
        
    }

    void FixedUpdate()
    {


        stepCount++;

        if (stepCount % 2 == 0)
            return;
        stepCount = 0;

        int idx = 0;
        OneIdx = -1;

        // While StopAim is true, nothing below runs, including Fire.
        if (StopAim)
        {
            if (PropManager.Instance.AimingSoundEf.isPlaying)
                PropManager.Instance.AimingSoundEf.Stop();
            return;
        }
            

        if (NowFire == false)
        {

            // Keeps the aiming cone anchored to the owner car, so JudgeAutoAim measures angles
            // from the car's heading.
            gameObject.transform.position = MainSelfCar.position + new Vector3(0, 6, 0);
            gameObject.transform.rotation = MainSelfCar.rotation;


            for (int i = 0; i < Racers; i++)
            {
                // Skips a car whose transform is this object itself.
                if (this.transform != RaceScene.instance.aiCarList[i].transform)
                {
                    JudgeAutoAim(transform, RaceScene.instance.aiCarList[i].transform, i);
                }
            }
            JudgeAutoAim(transform, RaceScene.instance.playerCarEngine.gameObject.transform, Racers);
            if (targets.Count > 0)
            {
                if (targets.Count > 1)
                {
                    // The nearest candidate, the player (index Racers) included.
                    idx = OneIdx;
                    for (int i = 0; i <= Racers; i++)
                    {
                        // Example: targets {2: 900, 7: 400} with OneIdx 7 keeps idx at 7, because
                        // 900 is not below 400.
                        if (targets.ContainsKey(i) && targets[i] < targets[idx])
                            idx = i;
                    }
                }
                else
                {
                    idx = OneIdx;
                }
                if(CurIdxAI != idx)
                {
                    if (idx != Racers)
                        Target = RaceScene.instance.aiCarList[idx].gameObject;
                    else
                        Target = RaceScene.instance.playerCarEngine.gameObject;
                    CurIdxAI = idx;
                }
            }
            else
            {
                if(CurIdxAI > -1)
                {
                    CurIdxAI = -1;
                    Target = null;
                    if (PropManager.Instance.AimingSoundEf.isPlaying)
                        PropManager.Instance.AimingSoundEf.Stop();
                }
                
                // Target is cleared on every empty pass, so AIMagnet falls back to the no-target
                // effect.
                Target = null;
            }

            targets.Clear();
        }
        else
        {
            Fire();
        }

              
    }

    void JudgeAutoAim(Transform self ,Transform obj ,int idx )
    {
        Vector3 targetDir = obj.position - self.position;
        float distance = targetDir.sqrMagnitude;
        // Both limits are squared distances. Example: AimDissqr 10000 gives 10000/5+500 = 2500, or
        // a 50-unit reach. The cone is AimAngle plus 10 degrees wide on either side of forward.
        if (Vector3.Angle(self.forward, targetDir) < PropManager.Instance.AimAngle + 10 && distance < PropManager.Instance.AimDissqr / 5 + 500)
        {
            targets.Add(idx, distance);
            OneIdx = idx;
        }
    }

    void Fire()
    {

      
        if (Target == null)
        {
            // With no target the object flies straight and the steering below is skipped.
            this.transform.position += this.transform.forward * speed * Time.deltaTime;
            return;
        }
        this.transform.position += this.transform.forward * speed * Time.deltaTime;
        
        Vector3 dir = Target.transform.position - this.transform.position;



        // A squared distance under 2 means closer than about 1.41 units. That counts as a hit: the
        // target is flipped and the flight ends.
        if (dir.sqrMagnitude < 2f)
        {
            Target.GetComponent<XCarController>().resetCar(false, 0.5f, 15, XcarAniState.XcarTurnOVer);
            OnEnd();
            return;
        }
        // Inside the aim cone the heading snaps fully onto the target.
        if (Vector3.Angle(this.transform.forward, dir) < PropManager.Instance.AimAngle)
        {
            this.transform.forward = dir.normalized;       
        }


        

        // Steers only when the ray toward the target, one unit longer than the gap, meets nothing
        // on the Road layer. Terrain in between leaves the heading unchanged.
        if (Physics.Raycast(this.transform.position, dir.normalized, dir.magnitude + 1, 1 << LayerMask.NameToLayer("Road")) == false)
        {
            // Turns at most 0.1 radians per call toward the target.
            this.transform.forward = Vector3.RotateTowards(this.transform.forward, dir.normalized, 0.1f, PropManager.Instance.AimAngle);
        }

        if (!PropManager.Instance.RocketInSkySoundEf.isPlaying)
            PropManager.Instance.RocketInSkySoundEf.Play();
    }

    public void OnEnd()
    {
        PropManager.Instance.RocketBoSoundEf.Play();
        if (PropManager.Instance.RocketInSkySoundEf.isPlaying)
            PropManager.Instance.RocketInSkySoundEf.Stop();
        // The explosion sound starts at once, but the object is hidden after 0.5 s and destroyed
        // 0.1 s after that.
        DelayInvoke.delayDo(delegate()
        {
            gameObject.SetActive(false);
            Target = null;
            Destroy(gameObject,0.1f);
        }, 0.5f, gameObject);
    }

    void OnTriggerEnter(Collider other)
    {

        Debug.LogError("trigger" + other.name);
        // These colliders are passed through without ending the flight.
        if (other.name == "dazhuo" || other.name == "InterrogationMark Gold")
            return;

        if(other.name == "Meshes")
        {
            // A "Meshes" collider counts only if its grandparent is tagged Vehicle, so it must
            // have two parent levels.
            if(!other.transform.parent.parent.CompareTag("Vehicle"))
            {
                return;
            }
        }
        OnEnd();
    }

    void AIMagnet()
    {
        MainSelfCar.Find("Self/rc/Magnet Red_vfx").gameObject.SetActive(true);
        LineRenderer lr = MainSelfCar.Find("Self/rc/Magnet Red_vfx").GetComponent<LineRenderer>();
        LineRenderer lr1 = MainSelfCar.Find("Self/rc/Magnet Red_vfx/Magnet Red 02").GetComponent<LineRenderer>();
        // Ensures the aiming pass stays idle for the rest of this object's life.
        StopAim = true;
        if (Target == null)
        {
            StartCoroutine(MagnetEffectNoTarget(lr, lr1));
            DelayInvoke.delayDo(delegate()
            {
                lr.gameObject.SetActive(false);
            }, 0.2f, lr.gameObject);
        }
        else
        {

            // A target that already has a prop running is left alone: the effect is hidden and
            // this object is destroyed at once. This check needs an XAICar component on the
            // target.
            if (Target.transform.GetComponent<XAICar>().enabled && Target.transform.GetComponent<XAICar>().InProp)
            {
                lr.gameObject.SetActive(false);
                Destroy(gameObject);
            }
            else
            {
                StartCoroutine(MagnetEffect(lr, lr1));
            }
        }
    }

    IEnumerator MagnetEffect(LineRenderer lr, LineRenderer lr1)
    {
        bool pulling = true;
        while (pulling)
        {
            if (!PropManager.Instance.MagnetSoundEf.isPlaying)
                PropManager.Instance.MagnetSoundEf.Play();
            lr.SetPosition(0,MainSelfCar.position + new Vector3(0, 1, 0));
            lr1.SetPosition(0, MainSelfCar.position + new Vector3(0, 1, 0));

            MainSelfCar.Find("Self/rc/Magnet Red_vfx/Glow01").transform.position = MainSelfCar.position + new Vector3(0, 1, 0);
            lr.SetPosition(1, Target.transform.position + new Vector3(0, 1, 0));
            lr1.SetPosition(1, Target.transform.position + new Vector3(0, 1, 0));
            MainSelfCar.Find("Self/rc/Magnet Red_vfx/Glow02").transform.position = Target.transform.position + new Vector3(0, 1, 0);

            // Subtracts MagnetSpeedReduce from the target's speed once per frame, not scaled by
            // deltaTime.
            Target.transform.GetComponent<XCarController>().currentSpeed -= PropManager.Instance.MagnetSpeedReduce;
            MainSelfCar.position += MainSelfCar.forward * PropManager.Instance.MagnetSpeedADD * Time.deltaTime;
            
            Vector3 temp = Target.transform.position - MainSelfCar.position;
            // Within 5 degrees the owner car's heading snaps onto the target. Otherwise it turns
            // by at most 0.1 radians per frame, and only when no Road-layer surface lies in
            // between.
            if (Vector3.Angle(MainSelfCar.forward, temp) < 5f)
            {
                MainSelfCar.forward = temp.normalized;      
            }
            if (Physics.Raycast(MainSelfCar.position, temp.normalized, temp.magnitude + 1, 1 << LayerMask.NameToLayer("Road")) == false)
            {
               MainSelfCar.forward = Vector3.RotateTowards(MainSelfCar.forward, temp.normalized, 0.1f, 5);
            }
           

            Vector3 dir = Target.transform.position - MainSelfCar.position;
            // Closer than about 4.47 units (squared 20), the pull succeeds: the hit is reported
            // through the player car's PropOfCar, the target is flipped, and the loop ends.
            if (dir.sqrMagnitude < 20)
            {
                RaceScene.instance.playerCarEngine.GetComponent<PropOfCar>().SetCarMeshHit(Target.transform);
                Target.transform.GetComponent<XCarController>().resetCar(false, 0.5f, 15, XcarAniState.XcarTurnOVer);
                pulling = false;
            }

            // The pull also ends once the target leaves the same squared reach used by
            // JudgeAutoAim.
            if((Target.transform.position - MainSelfCar.position).sqrMagnitude > PropManager.Instance.AimDissqr / 5 + 500)
            {
                pulling = false;
            }
           yield return null; 
        }
        if (PropManager.Instance.MagnetSoundEf.isPlaying)
            PropManager.Instance.MagnetSoundEf.Stop();
        lr.gameObject.SetActive(false);
        // Each exit path from the magnet effect ends by destroying this object, so it is used for
        // a single shot.
        Destroy(gameObject);
    }

    IEnumerator MagnetEffectNoTarget(LineRenderer lr, LineRenderer lr1)
    {
        float time = 0;
        if (!PropManager.Instance.MagnetSoundEf.isPlaying)
            PropManager.Instance.MagnetSoundEf.Play();
        while (time < 0.2f)
        {

            lr.SetPosition(0, MainSelfCar.position + new Vector3(0, 1, 0));
            lr1.SetPosition(0, MainSelfCar.position + new Vector3(0, 1, 0));

            MainSelfCar.Find("Self/rc/Magnet Red_vfx/Glow01").transform.position = MainSelfCar.position + new Vector3(0, 1, 0);
            // With no target, the beam points 100 units ahead of the owner car and 3 units up,
            // redrawn each frame for 0.2 s.
            lr.SetPosition(1, MainSelfCar.position + 100 * MainSelfCar.forward + new Vector3(0, 3, 0));
            lr1.SetPosition(1, MainSelfCar.position + 100 * MainSelfCar.forward + new Vector3(0, 3, 0));
            MainSelfCar.Find("Self/rc/Magnet Red_vfx/Glow02").transform.position = MainSelfCar.position + 100 * MainSelfCar.forward + new Vector3(0, 3, 0);
            time = time + Time.deltaTime;
            yield return null;
        }
        if (PropManager.Instance.MagnetSoundEf.isPlaying)
            PropManager.Instance.MagnetSoundEf.Stop();
        lr.gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
