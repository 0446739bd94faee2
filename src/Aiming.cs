/*
 * Drives the player's lock-on. Every other physics step it scans the AI cars for the nearest one
 * within AimAngle of the player car's forward and within squared distance AimDissqr / 5. It keeps
 * that car in Target, plays the aiming sound and moves the on-screen aiming tip over it.
 * MagnetProp.OnStart reads Target to place its line. While StopAim is set, the tip is hidden and
 * Target is cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class Aiming : MonoBehaviour
{
    public GameObject Target;
    public GameObject main;
    int Racers;
    public Dictionary<int, float> targets = new Dictionary<int, float>();
    public float AimLength = 100000;
    public bool StopAim = true;
    private int CurIdxAI = -1;
    private int stepCount;

    void Start()
    {

        // The PropOfCar four levels up decides whether this car has the aiming prop; without it,
        // this object and component are switched off and FixedUpdate never runs.
        if (transform.parent.parent.parent.parent.GetComponent<PropOfCar>().enabled == false) //判断是否有瞄准导弹,没有则删除组件
        {
            gameObject.SetActive(false);
            this.enabled = false;
        }
        else
        {
            main = RaceScene.instance.playerCarEngine.gameObject;
            // Racers is the AI car count; unlike the AI rocket, this scan never includes the
            // player.
            Racers = RaceScene.instance.rankedCarsTargetDis.Length - 1;
        }

    }

    /// <summary>
    /// Runs every other physics step.
    /// </summary>
    void FixedUpdate()
    {
        stepCount++;
        if (stepCount % 2 == 0)
        {
            stepCount = 0;
            return;
        }
        int idx = 0;
        int OneIdx = -1;

        if (StopAim)
        {
            GameUI.instance.AimingTip.gameObject.SetActive(false);
            Target = null;
            
            if (PropManager.Instance.AimingSoundEf.isPlaying)
            {
                PropManager.Instance.AimingSoundEf.Stop();
            }
            return;
        }
        //判断出在视角范围内以及导弹机离得最近的一个目标数组
        for (int i = 0; i < Racers; i++)
        {
            Vector3 temp = RaceScene.instance.aiCarList[i].transform.position - main.transform.position;
            float distance_sqr = temp.sqrMagnitude;
            // This cone and range are tighter than the AI rocket's, which adds 10 degrees and 500
            // squared units.
            if (Vector3.Angle(main.transform.forward, temp) < PropManager.Instance.AimAngle && distance_sqr < PropManager.Instance.AimDissqr / 5)
            {
                targets.Add(i, distance_sqr);
                OneIdx = i;
            }

        }


        if (targets.Count > 0)
        {
            if (targets.Count > 1)
            {
                // With several candidates, idx ends as the nearest of them.
                idx = OneIdx;
                for (int i = 0; i < Racers; i++)
                {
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
            if (!PropManager.Instance.AimingSoundEf.isPlaying)
            {
                PropManager.Instance.AimingSoundEf.Play();
            }
            // Target is reassigned on every scan that has a candidate; CurIdxAI only serves to
            // stop the sound once candidates run out.
            Target = RaceScene.instance.aiCarList[idx].gameObject;

            CurIdxAI = idx;
        }
        else
        {

            if (CurIdxAI > -1)
            {
                CurIdxAI = -1;
                Target = null;
                if (PropManager.Instance.AimingSoundEf.isPlaying)
                {
                    PropManager.Instance.AimingSoundEf.Stop();
                }
            }


        }
        if (Target != null)
        {
            // An inactive target leaves the tip in whatever state it already had.
            if (Target.activeSelf)
            {

                GameUI.instance.AimingTip.gameObject.SetActive(true);
                GameUI.instance.updateAimingCar(Target.transform.position);
            }
        }
        else
        {

            GameUI.instance.AimingTip.gameObject.SetActive(false);

        }
        targets.Clear();
    }
}
