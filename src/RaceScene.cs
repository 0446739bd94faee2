using System.Linq;
using UnityEngine;

/// <summary>
/// The race: its racers and their distances to the finish, kept each frame in rankedCarsTargetDis
/// (the AI cars first, in aiCarList order, the player last).
/// </summary>
public class RaceScene : MonoBehaviour
{
    public static RaceScene instance;
    public XCarController playerCarEngine;
    public XCarController[] aiCarList;
    public Transform finish;
    [HideInInspector]
    public float[] rankedCarsTargetDis;

    private XCarController[] racers;

    void Awake()
    {
        instance = this;
        racers = aiCarList.Concat(new[] { playerCarEngine }).ToArray();
        rankedCarsTargetDis = new float[racers.Length];
    }

    void Start()
    {
        PropManager.Instance.CreatPropSound();
    }

    void Update()
    {
        for (int i = 0; i < racers.Length; i++)
        {
            rankedCarsTargetDis[i] = (racers[i].transform.position - finish.position).magnitude;
        }
    }

    /// <summary>
    /// All racers, the nearest to the finish first.
    /// </summary>
    public XCarController[] getAllRankedRacers()
    {
        return Enumerable.Range(0, racers.Length).OrderBy(i => rankedCarsTargetDis[i]).Select(i => racers[i]).ToArray();
    }
}
