/*
 * Moves a spawned rocket toward a target car or, without one, along a short unguided arc, and ends
 * it with an explosion. OnStart sets speed and gravity, schedules timed speed changes and forces
 * OnEnd after 4 seconds; FixedUpdate moves and steers only while active is true. A hit comes from
 * distance in FixedUpdate, from trigger contact, or for a near target from a teleport 0.1 seconds
 * after launch, and each of these goes through OnEnd.
 */
using UnityEngine;

public class RocketProp : MonoBehaviour
{
	public bool active=false;
	public MeshRenderer bodyRender;
	private Transform target;
	public GameObject Effect;
	private Vector3 temp;
	/// <summary>
	/// Used both as the snap threshold in degrees and as the magnitude step passed to
	/// RotateTowards.
	/// </summary>
	private float deltaAngle = 5f;
	
	void FixedUpdate() {
		if(!active)
			return;
		
		if(target == null) {
			// Without a target the rocket goes straight at triple speed.
			transform.position += transform.forward.normalized * 3f * speed * Time.deltaTime;
			return;
		}
		temp = target.position - transform.position;

		Vector3 targetFromPlayer=target.position-RaceScene.instance.playerCarEngine.trans.position;
		// The squared hit radius is 10 (about 3.2 units), widened to 180 (about 13.4) when the
		// target is more than about 31.6 units from the player car.
		int hitDissqr=10;
		if(targetFromPlayer.sqrMagnitude>1000f){
			hitDissqr=180;
		}
		else hitDissqr=10;
		if(temp.sqrMagnitude < hitDissqr) {
			target.GetComponent<XCarController>().resetCar(false,0.5f,15,XcarAniState.XcarTurnOVer);
			OnEnd();
			return;
		}
		// Inside a squared distance of 1000 (about 31.6 units) the rocket moves at 5× speed, inside
		// 2000 (about 44.7 units) at 2.5×.
		if(temp.sqrMagnitude<1000){
		transform.position += transform.forward * speed * Time.deltaTime*5f;
		}
		else if(temp.sqrMagnitude<2000){
			transform.position += transform.forward * speed * Time.deltaTime*2.5f;
		}
		else
		transform.position += transform.forward * speed * Time.deltaTime;
		temp = target.position - transform.position;
		if (Vector3.Angle(transform.forward, temp) < deltaAngle)
		{
			transform.forward = temp.normalized;
		}
		
		// Steering only happens when no Road collider blocks the line to the target.
		if(!Physics.Raycast(transform.position,temp.normalized,temp.magnitude+1f,1 << LayerMask.NameToLayer("Road")))
	 	transform.forward = Vector3.RotateTowards(transform.forward, temp.normalized, 0.1f, deltaAngle);
		
		if(!PropManager.Instance.RocketInSkySoundEf.isPlaying)
		{
			PropManager.Instance.RocketInSkySoundEf.Play();
		}
	}

	private float speed;

	public void OnStart(Transform target,float flySpeed)
	{
		speed = flySpeed;
		GameUI.instance.AimingTip.gameObject.SetActive(false);
		if(target!=null){
			// The target's current speed is added, e.g. flySpeed 20 plus 30 gives 50.
			this.speed+=target.GetComponent<XCarController>().currentSpeed;
			
			temp=(target.position-transform.position);
			// A squared distance of 1300 is about 36 units; a far target gets an upward push and
			// triple speed after 0.5 seconds, a near one gets triple speed now and is reached by
			// teleport.
			if(temp.sqrMagnitude>1300){
				GetComponent<Rigidbody>().AddForce(new Vector3(0,20,10));
				DelayInvoke.delayDo(()=>{
					
					speed *= 3;
				},0.5f,gameObject); 
			}
			else {
				speed *= 3;
				DelayInvoke.delayDo(()=>{
				
					transform.position =target.position;
					
					target.GetComponent<XCarController>().resetCar(false,0.5f,15,XcarAniState.Empty);
					GameUI.instance.AimingTip.gameObject.SetActive(false);
					OnEnd(false);
				},.1f,gameObject); 
			}
		}
		active = true;
		bodyRender.enabled = true;
		if(target!=null)
		{this.target = target;
			// A guided rocket starts 10 units higher and ignores gravity.
			this. transform.position+=new Vector3(0,10,0);
		   GetComponent<Rigidbody>().useGravity=false;
		   	}
		else {
			this.target = null;
			GetComponent<Rigidbody>().useGravity=true;
			
		// An unguided rocket gets an upward push, then after 0.3 seconds an equal downward push,
		// an 18 degree pitch and half speed.
		GetComponent<Rigidbody>().AddForce(new Vector3(0,3000,0));
		DelayInvoke.delayDo(()=>{
		GetComponent<Rigidbody>().AddForce(new Vector3(0,-3000,0));
		transform.localEulerAngles=new Vector3(18,transform.localEulerAngles.y,transform.localEulerAngles.z);
		this.speed*=0.5f;
		},.3f,gameObject); 
		}
		DelayInvoke.delayDo(()=>{OnEnd();},4f,gameObject); 
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(!active || other.name == "dazhuo" || other.name == "InterrogationMark Gold")
		{
			return;
		}
		if (target != null)
		{
			// With a target, only colliders whose grandparent is tagged Vehicle count, and those
			// named Meshes are skipped.
			if (other.name == "Meshes" || other.transform.parent == null || other.transform.parent.parent == null || !other.transform.parent.parent.CompareTag("Vehicle"))
			{
				return;
			}
			if ((other.transform.parent.CompareTag("Road")))
			{
				return;
			}
		}

		// The player car's own children never set the rocket off.
		if (other.transform.parent == RaceScene.instance.playerCarEngine.trans)
		{
			return;
		}

		speed = 0;
		OnEnd();
	}
	
	
	public void OnEnd(bool reset = true)
	{

		active = false;
		bodyRender.enabled = false;
		PropManager.Instance.RocketBoSoundEf.Play();
		Effect.SetActive(true);
		Effect.transform.Find("fire").GetComponent<ParticleSystem>().Play();
		// With reset false, OnEnd flips the target car itself.
		if (target != null && !reset)
		{
			target.GetComponent<XCarController>().resetCar(false,0.5f,15,XcarAniState.XcarTurnOVer);
		}
		if (PropManager.Instance.RocketInSkySoundEf.isPlaying)
		{
			PropManager.Instance.RocketInSkySoundEf.Stop ();
		}
		// Hiding waits 0.5 seconds so the explosion can play; the object is destroyed 0.1 seconds
		// after that.
		DelayInvoke.delayDo(()=>
		                    {
			gameObject.SetActive(false);	
			target = null;
			Destroy(gameObject,0.1f);
		},0.5f,gameObject);
	}
	
	
}
