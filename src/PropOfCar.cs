/*
 * Holds one collected prop per car and fires it. GetProp stores a PropData from PropManager and
 * shows the matching prefab copy and sprite. In Update the Q key passes the held type to UseProp,
 * which spawns a dynamite, bomb or rocket, speeds the car up or runs a magnet coroutine, then
 * empties the slot. Hits from other props arrive through BeBombHited and BeRocketHited, which
 * brake the car and restore Run after the prop's time. Aiming is paused and resumed through an
 * Aiming component found by path under the car. AI cars disable the component in Awake, so Update
 * never runs for them and Start waits until it is enabled, leaving the sound sources and prefab
 * copies null; ResetProp and the hit handlers check for that.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake reads XCarController without a null check, which this attribute makes possible.
/// </summary>
[RequireComponent(typeof(XCarController))]
public class PropOfCar: MonoBehaviour {
	[HideInInspector]
	public Transform m_PropTrans;
	public Transform bombSpawnLocalPos;
	public Transform rocketSpawnLocalPos;
	[HideInInspector]
	public Transform magentSpawnLocalPos;
	
	[HideInInspector]
	public PropData prop;
	private XCarController car;

	[HideInInspector]
	public AudioClip bombClip;
	[HideInInspector]
	public AudioClip rocketClip;
	[HideInInspector]
	private AudioSource bombSound;
	[HideInInspector]
	private AudioSource rocketSound;
	[HideInInspector]
	public Transform[] fxBomb;
	[HideInInspector]
	public Transform[] fxRocket;

	[HideInInspector]
	public XCarInput inputProp;

	private GameObject[] propPrefabs;
	
	private Transform target;
	private Transform trans;

	private Rigidbody rigid;

	/// <summary>
	/// Cooldown gate: cleared on each use and set again one second later by delay.
	/// </summary>
	private bool propReady =true;

	void Awake() {
		trans = transform;
		
		car = GetComponent<XCarController> ();

		rigid = GetComponent<Rigidbody> ();

		if (car.isAI) {
			enabled = false;
		}
		// A null prop means an empty slot; GetProp only fills the slot while it is null.
		prop = null;

		if(inputProp && !car.isAI)
		{
			inputProp.ChangeSprite(XGlobal.instance.propImgs[5]);
		}
	}

	void Start () {
		bombSound = AudioPlayer.instance.createSoundSource (trans, 5f, 1f, bombClip, false, false, false, null);
		rocketSound = AudioPlayer.instance.createSoundSource (trans, 5f, 1f, rocketClip, false, false, false, null);
		SetPropPrefabs();
	}

	void SetPropPrefabs()
	{
		propPrefabs = new GameObject[5];
		// Each copy is parented under m_PropTrans and hidden, keeping index i so that ResetProp
		// can match it to (int)PropType.
		for (int i = PropManager.Instance.propPrefabs.Length - 1; i >= 0; i--)
		{
			propPrefabs[i] = Instantiate(PropManager.Instance.propPrefabs[i], m_PropTrans.position, Quaternion.identity);
			propPrefabs[i].transform.parent = m_PropTrans;
			propPrefabs[i].SetActive(false);
		}
	}

	void ResetProp(PropType type)
	{
		if (propPrefabs == null)
		{
			return;
		}
		// Exactly one copy ends up active, e.g. a type whose int value is 2 shows only
		// propPrefabs[2].
		for (int i = 0; i < propPrefabs.Length; i++)
		{
			if(i == (int)type)
			{
				propPrefabs[i].SetActive(true);
			}
			else{
				propPrefabs[i].SetActive(false);
			}
		}
	}

	public void GetProp(PropType type)
	{
		// A pickup while a prop is held is ignored until that prop is used.
		if (prop != null)
		{
			return;
		}
		prop = PropManager.Instance.GetPropByType(type);

		ResetProp(prop.type);

		inputProp.ChangeSprite(XGlobal.instance.propImgs[(int)prop.type]);
		// Resumes aiming (StopAim false) when the new prop is a Magnet or Missile.
		PropUpdate();
	}

	public void UseProp(PropType type)
	{
		switch (type)
		{
			case PropType.Boost:
				car.SpeedUp();
				break;
			case PropType.Dynamite:
				Instantiate(PropManager.Instance.Dynamite, trans.position, Quaternion.identity);
				
				break;
			case PropType.Magnet:
    			trans.Find("Self/rc/Magnet Red_vfx").gameObject.SetActive(true);
				LineRenderer lr=trans.Find("Self/rc/Magnet Red_vfx").GetComponent<LineRenderer>();
				LineRenderer lr1=trans.Find("Self/rc/Magnet Red_vfx/Magnet Red 02").GetComponent<LineRenderer>();
				// Without an aimed target the beam only flashes forward; with one, the pulling
				// coroutine runs.
				if(RaceScene.instance.playerCarEngine.trans.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>().Target==null)
				{
					StartCoroutine(MagnetEffectNoTarget(lr, lr1));
					break;
				}
				StartCoroutine(MagnetEffect(lr, lr1));
				break;
			case PropType.Missile:
				SetAimState(true);
				GameObject rocketprop  = Instantiate(PropManager.Instance.Rocket, rocketSpawnLocalPos.position, Quaternion.identity);
				// The rocket faces the camera direction, pitched up by 15 degrees.
				rocketprop.transform.rotation=XCarCamera.instance.gameObject.transform.rotation*Quaternion.Euler(-15,0,0);
				
				if(trans.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>().Target!=null)
				{
					target=trans.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>().Target.transform;
				}
				else target=null;
				// A null target makes RocketProp fly unguided.
				rocketprop.GetComponent<RocketProp>().OnStart(target,PropManager.Instance.RocketFlySpeed);
			
				break;
			case PropType.Bomb:
				Instantiate(PropManager.Instance.Bomb, bombSpawnLocalPos.position, Quaternion.identity);
				break;
		}
		

		// The slot is emptied for every type, including any that the switch does not handle.
		prop = null;
	}
	public void setTarget(Transform car){
		target=car;
	}
	public Transform getTarget()
	{
		return target;
	}

	public void PropUpdate()
	{
		switch (prop.type)
		{
			case PropType.Magnet:
			case PropType.Missile:
				SetAimState(false);
				break;
		}
	}

	public void ApplyPropToBrake(Transform[] fx, float time)
	{
		// Both velocities drop to a tenth, e.g. 30 becomes 3.
		rigid.velocity *= 0.1f;
		rigid.angularVelocity *= 0.1f;
		for (int i = fx.Length - 1; i >= 0; i--)
		{
			fx[i].gameObject.SetActive(true);
		}

		// After time seconds the car returns to Run and the same fx array is hidden again.
		DelayInvoke.delayDo(() => {
			car.SetState(XCarController.CarState.Run);

			for (int i = fx.Length - 1; i >= 0; i--)
			{
				fx[i].gameObject.SetActive(false);
			}
		}, time, null);
	}

	public void BeBombHited()
	{
		// This local shadows the field, so only the Bomb entry's duration is read and the held
		// prop is untouched.
		PropData prop = PropManager.Instance.GetPropByType(PropType.Bomb);
		car.SetState(XCarController.CarState.Brake);
		if (bombSound != null)
		{
			bombSound.Play();
		}
		ApplyPropToBrake(fxBomb, prop.time);
	}

	public void BeRocketHited()
	{
		PropData prop = PropManager.Instance.GetPropByType(PropType.Missile);
		car.SetState(XCarController.CarState.Brake);
		if (rocketSound != null)
		{
			rocketSound.Play();
		}
		ApplyPropToBrake(fxRocket, prop.time);
	}
	void Update()
	{

// Firing needs the key, the cooldown clear and a held prop.
if (Input.GetKeyDown(KeyCode.Q) && propReady && prop != null) {
		propReady = false;
		UseProp(prop.type);
		StartCoroutine(delay());
}
	}
	IEnumerator delay(){
	yield return new WaitForSeconds(1);
	propReady=true;
	}
	public void SetAimState(bool  stop){
	trans.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>().StopAim=stop;
	}
	/// <summary>
	/// Pulls this car toward the target each frame while draining the target's speed, until they
	/// are close enough to hit.
	/// </summary>
	IEnumerator MagnetEffect(LineRenderer lr, LineRenderer lr1){
	  bool pulling=true;
	  	if(trans.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>().Target!=null)
		{
			target=trans.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>().Target.transform;
			GameUI.instance.AimingTip.gameObject.SetActive(false);
		}
		// OutController stays true for the whole pull and is cleared after the loop.
		trans.GetComponent<XCarController>().OutController=true;
		SetAimState(true);
	  while(pulling){
	  	if(!PropManager.Instance.MagnetSoundEf.isPlaying)
		{PropManager.Instance.MagnetSoundEf.Play();}
	  lr.SetPosition(0,trans.position+new Vector3(0,1,0));
	  lr1.SetPosition(0,trans.position+new Vector3(0,1,0));
	  trans.Find("Self/rc/Magnet Red_vfx/Glow01").transform.position=trans.position+new Vector3(0,1,0);
	  lr.SetPosition(1,target.position+new Vector3(0,1,0));
	  lr1.SetPosition(1,target.position+new Vector3(0,1,0));
		trans.Find("Self/rc/Magnet Red_vfx/Glow02").transform.position=target.position+new Vector3(0,1,0);
	// The reduction is applied once per frame, not scaled by time.
	target.GetComponent<XCarController> ().currentSpeed -= PropManager.Instance.MagnetSpeedReduce;
		trans.position+=trans.forward*PropManager.Instance.MagnetSpeedADD*Time.deltaTime;
		Vector3 temp = target.position - trans.position;
				// Within 5 degrees the car snaps straight at the target.
				if (Vector3.Angle(trans.forward, temp) < 5f)
				{
					transform.forward = temp.normalized;
				}
				
					// Otherwise it turns up to 0.1 radians per frame, but only when no Road-layer
					// collider lies between the two cars.
					if(!Physics.Raycast(trans.position,temp.normalized,temp.magnitude+1f,1 << LayerMask.NameToLayer("Road")))
				trans.forward = Vector3.RotateTowards(trans.forward, temp.normalized, 0.1f, 5f);
			
		// A squared distance of 20 is about 4.47 units.
		if((target.position-trans.position).sqrMagnitude<20){
		SetCarMeshHit(target);
		target.GetComponent<XCarController>().resetCar(false,0.5f,15,XcarAniState.XcarTurnOVer);
		 pulling=false;

		}
		yield return null;
		}
			if(PropManager.Instance.MagnetSoundEf.isPlaying)
		{PropManager.Instance.MagnetSoundEf.Stop();}
		 trans.GetComponent<XCarController>().OutController=false;
		// lr1 sits under this object, so hiding it hides both beams.
		lr.gameObject.SetActive(false);
	}
	/// <summary>
	/// Draws the beam 100 units ahead and 3 up for about 0.2 seconds, with nothing pulled.
	/// </summary>
	IEnumerator MagnetEffectNoTarget(LineRenderer lr, LineRenderer lr1){
	  float  time=0;
	    SetAimState(true);
	  if(!PropManager.Instance.MagnetSoundEf.isPlaying)
		{PropManager.Instance.MagnetSoundEf.Play();}
	  while(time<0.2f){
	  lr.SetPosition(0,trans.position+new Vector3(0,1,0));
	  lr1.SetPosition(0,trans.position+new Vector3(0,1,0));
	  trans.Find("Self/rc/Magnet Red_vfx/Glow01").transform.position=trans.position+new Vector3(0,1,0);
	
	lr.SetPosition(1,trans.position+100*trans.forward+new Vector3(0,3,0));
	  lr1.SetPosition(1,trans.position+100*trans.forward+new Vector3(0,3,0));
		trans.Find("Self/rc/Magnet Red_vfx/Glow02").transform.position=trans.position+100*trans.forward+new Vector3(0,3,0);
	
		time+=Time.deltaTime;
		yield return null;
		}	
		if(PropManager.Instance.MagnetSoundEf.isPlaying)
		{PropManager.Instance.MagnetSoundEf.Stop();}
		lr.gameObject.SetActive(false);
	}
	
	 void OnDrawGizmosSelected(){
    Gizmos.color=Color.yellow;
    // The cube's edge is the square root of DynamiteRedRange, e.g. 25 gives 5 units.
    Gizmos.DrawWireCube(transform.position,
     new Vector3(Mathf.Sqrt(PropManager.Instance.DynamiteRedRange),Mathf.Sqrt(PropManager.Instance.DynamiteRedRange),Mathf.Sqrt(PropManager.Instance.DynamiteRedRange)));
    }
	/// <summary>
	/// Turns off the hit car's Self/Meshes box collider for 0.5 seconds and plays the hit sound.
	/// </summary>
	public void SetCarMeshHit(Transform car){
		car.Find("Self/Meshes").GetComponent<BoxCollider>().enabled = false;
		  DelayInvoke.delayDo(()=>{ car.Find("Self/Meshes").GetComponent<BoxCollider>().enabled = true;},0.5f,gameObject);
	
			
			PropManager.Instance.HitSoundEf.Play();
	}
}

/// <summary>
/// A single shared System.Random is created on first use, seeded from a new Guid's hash; max is
/// exclusive, so NextInt(0, 5) returns 0 to 4.
/// </summary>
public class RandomUntil
{
	private static System.Random rand;
	public static int NextInt(int min, int max)
	{
		if(rand == null) rand = new System.Random(Guid.NewGuid().GetHashCode());
		return rand.Next(min, max);
	}
	
}
