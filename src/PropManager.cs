/*
 * Singleton component that holds the race's prop table, prop prefabs, tuning values and the shared
 * audio sources for prop effects. Awake stores the first instance in a static field, and callers
 * reach it through Instance. PropType lookups index into props, and Random picks a slot and falls
 * back to slot 0. Targeting helpers scan RaceScene's ranked racers for the nearest car on a layer
 * mask or the nearest car inside a forward cone, and walk a collider's parents up to its
 * PropOfCar. The SoundEf fields stay null until CreatPropSound runs.
 */
using System ;
using UnityEngine ;

public class PropManager : MonoBehaviour {
    static PropManager _instance ;
    /// <summary>
    /// GetPropByType casts a non-Random PropType straight to an index here, so enum order must
    /// match slot order; out-of-range values give null.
    /// </summary>
    public PropData[] props = new PropData[ 5 ] ;
    public GameObject[] propPrefabs ;
    [HideInInspector]public int LastItem = -1 ;

    public AudioClip getClip ;
    AudioSource getSound ;

    public float SpeedupTime = 3f ;
    public float AimDissqr = 100000f ;
    public float AimAngle = 30f ;

    public float MagnetSpeedADD = 100f ;
    public float MagnetSpeedReduce = 30f ;
    public GameObject Dynamite ;
    public GameObject Magent ;
    public GameObject Rocket ;
    public GameObject Bomb ;
    public GameObject AutoAimRocket ;
    public GameObject AutoAimMagnet ;
    public float DynamiteRedRange = 100f ;
    public float RocketFlySpeed = 100f ;

    private XCarController playerCarEngine ;

    [HideInInspector]public AudioSource AimingSoundEf ;
    [HideInInspector]public AudioSource RocketBoSoundEf ;
    [HideInInspector]public AudioSource RocketInSkySoundEf ;
    [HideInInspector]public AudioSource MagnetSoundEf ;
    [HideInInspector]public AudioSource GetPropSoundEf ;
    [HideInInspector]public AudioSource BomoClockSoundEf ;
    [HideInInspector]public AudioSource BomoBoSoundEf ;
    [HideInInspector]public AudioSource DynamiteSoundEf ;
    [HideInInspector]public AudioSource HitSoundEf ;

    public GameObject AimingSound_ ;
    public GameObject RocketBoSound_ ;
    public GameObject RocketInSkySound_ ;
    public GameObject MagnetSound_ ;
    public GameObject GetPropSound_ ;
    public GameObject BomoClockSound_ ;
    public GameObject BomoBoSound_ ;
    public GameObject DynamiteSound_ ;
    public GameObject HitSoundEf_ ;

    public static PropManager Instance {
        get{ return _instance ;}
    }
    void Awake() {
        if( _instance == null ) {
            _instance = this ;
        } else {
            // Only this component is removed, after 0.01 s, not its GameObject; _instance keeps
            // pointing at the first one.
            Destroy( this , 0.01f ) ;
        }
    }
    public AudioSource createSoundSource( Transform parent ) {
        // With no getClip assigned this returns null, so callers must check the result.
        if( !getClip ) {
            return null ;
        }
        return AudioPlayer.instance.createSoundSource( parent , 5f , 1f , getClip , false , false , false , null ) ;
    }
    public PropData GetPropByType( PropType type ) {
        if( type == PropType.Random ) {
            return GetRandomProp() ;
        } else {
            return GetPropByIndex( (int)type ) ;
        }
    }
    private PropData GetPropByIndex( int index ) {
        if( props == null || index < 0 || index >= props.Length ) {
            return null ;
        }
        return props[ index ] ;
    }
    private PropData GetRandomProp() {
        // An empty slot, or an index past the end of props, makes GetPropByIndex return null and
        // triggers the slot 0 fallback.
        int randomIndex = RandomUntil.NextInt( 0 , 5 ) ;
        PropData prop = Instance.GetPropByIndex( randomIndex ) ;
        if( prop == null ) {
            // If slot 0 is also empty or props is null, the result is still null.
            prop = Instance.GetPropByIndex( 0 ) ;
        }
        return prop ;
    }

    public XCarController GetTheNearestCarController( Transform player , int layerMask) {
        // The nearest racer other than player whose layer is in layerMask.
        XCarController nearest = null ;
        foreach( XCarController car in RaceScene.instance.getAllRankedRacers() ) {
            // The mask test needs the bit for the car's layer: a car on layer 8 needs bit 256 set.
            // Squared distances keep the order without a square root. The result is null when no
            // car qualifies.
            if( car.trans != player && ( layerMask & ( 1 << car.gameObject.layer ) ) != 0 &&
                ( nearest == null || ( car.trans.position - player.position ).sqrMagnitude < ( nearest.trans.position - player.position ).sqrMagnitude ) ) {
                nearest = car ;
            }
        }
        return nearest ;
    }
    public PropOfCar GetPropOfCarFromCollider( Transform child ) {
        // Climbs from the hit collider toward the root and stops at the first transform carrying
        // PropOfCar, or at null past the root.
        while( child != null && child.GetComponent<PropOfCar>() == null ) {
            child = child.parent ;
        }
        if( child == null ) {
            return null ;
        }
        return child.GetComponent<PropOfCar>() ;
    }
    public bool isFront(Transform player , Transform AI) {
        // A car exactly abeam gives a dot of 0 and counts as not in front.
        return Vector3.Dot( AI.position - player.position , player.forward ) > 0 ;
    }
    void Update() {
    }
    public XCarController GetFrontCar( XCarController from , float angle , bool ignorecast = true ) {
        // GetTheNearestCarController has no such guard against a missing RaceScene.
        if( RaceScene.instance == null ) {
            return null ;
        }
        XCarController car = null ;
        XCarController res = null ;
        // At the 180 limit the half-angle is 90°, and cos 90° is 0, so the cone becomes the whole
        // front hemisphere.
        angle = Mathf.Clamp( angle , 0 , 180 ) ;
        float nearestDis = 0 ;
        for( int i = RaceScene.instance.getAllRankedRacers().Length - 1 ; i >= 0 ; i -- ) {
            car = RaceScene.instance.getAllRankedRacers()[ i ] ;
            if( car == from ) {
                continue ;
            }
            // A car passes when it lies within half of angle from forward: for angle 30, within 15°.
            if( Vector3.Dot( from.trans.forward , ( car.trans.position - from.trans.position ).normalized) > Mathf.Cos(angle * 0.5f * Mathf.Deg2Rad) ) {
                // A nearestDis of 0 means no match yet. For cone matches at 40 then 25, the first
                // sets 40 and the second replaces it with 25. A car sharing from's position
                // normalizes to zero, gets a dot of 0 and never passes.
                if( nearestDis <= 0 ) {
                    nearestDis = ( car.trans.position - from.trans.position ).magnitude ;
                    res = car ;
                }
                if( nearestDis > ( car.trans.position - from.trans.position ).magnitude ) {
                    nearestDis = ( car.trans.position - from.trans.position ).magnitude ;
                    res = car ;
                }
            }
        }
        return res ;
    }
    public void CreatPropSound() {
        // Each source is parented to this object. Aiming and magnet pass true as the fifth
        // argument where the others pass false.
        AimingSoundEf = AudioPlayer.instance.createSoundSource( transform , 5f , 1f , null , true , false , true , AimingSound_ ) ;
        RocketBoSoundEf = AudioPlayer.instance.createSoundSource( transform , 5f , 1f , null , false , false , true , RocketBoSound_ ) ;
        RocketInSkySoundEf = AudioPlayer.instance.createSoundSource( transform , 5f , 1f , null , false , false , true , RocketInSkySound_ ) ;
        MagnetSoundEf = AudioPlayer.instance.createSoundSource( transform , 5f , 1f , null , true , false , true , MagnetSound_ ) ;
        GetPropSoundEf = AudioPlayer.instance.createSoundSource( transform , 5f , 1f , null , false , false , true , GetPropSound_ ) ;
        BomoClockSoundEf = AudioPlayer.instance.createSoundSource( transform , 5f , 1f , null , false , false , true , BomoClockSound_ ) ;
        BomoBoSoundEf = AudioPlayer.instance.createSoundSource( transform , 5f , 1f , null , false , false , true , BomoBoSound_ ) ;
        DynamiteSoundEf = AudioPlayer.instance.createSoundSource( transform , 5f , 1f , null , false , false , true , DynamiteSound_ ) ;
        HitSoundEf = AudioPlayer.instance.createSoundSource( transform , 5f , 1f , null , false , false , true , HitSoundEf_ ) ;
    }
}
