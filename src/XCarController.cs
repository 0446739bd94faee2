using UnityEngine;

/// <summary>
/// A racer's engine. While it runs, stands upright and is not pulled by a magnet, it drives forward
/// with its speed moving toward maxSpeed, or twice that for SpeedupTime seconds after SpeedUp.
/// </summary>
public class XCarController : MonoBehaviour
{
    public enum CarState
    {
        Run,
        Brake,
    }

    public bool isAI;
    public float maxSpeed = 20f;
    public float acceleration = 20f;
    [HideInInspector]
    public float currentSpeed;
    [HideInInspector]
    public bool OutController;
    [HideInInspector]
    public Transform trans;
    [HideInInspector]
    public CarState state = CarState.Run;
    [HideInInspector]
    public XcarAniState aniState = XcarAniState.Empty;

    private Rigidbody rigid;
    private float speedUpEnd = -1f;
    private float aniEnd;

    void Awake()
    {
        trans = transform;
        rigid = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (Time.time < aniEnd)
        {
            return;
        }
        aniState = XcarAniState.Empty;
        if (state != CarState.Run || OutController)
        {
            return;
        }
        float speed = Time.time < speedUpEnd ? maxSpeed * 2 : maxSpeed;
        currentSpeed = Mathf.MoveTowards(Mathf.Max(currentSpeed, 0), speed, acceleration * Time.deltaTime);
        rigid.velocity = trans.forward * currentSpeed;
    }

    public void SetState(CarState state)
    {
        this.state = state;
    }

    public void SpeedUp()
    {
        speedUpEnd = Time.time + PropManager.Instance.SpeedupTime;
    }

    /// <summary>
    /// The car stops and shows ani for time seconds, then drives on.
    /// </summary>
    public void resetCar(bool keepSpeed, float time, int height, XcarAniState ani)
    {
        aniState = ani;
        aniEnd = Time.time + time;
        currentSpeed = 0;
        rigid.velocity = Vector3.zero;
    }
}
