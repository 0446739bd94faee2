using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds what a Unity scene of the race would hold: the managers, the prefabs (kept under an
/// inactive parent), a straight road along +z with the player's car, three AI cars and one item
/// box, and the props data. The art is placeholder: named empty objects, sprites and clips.
/// </summary>
public class RaceSetup
{
    public PropManager manager;
    public XCarController player;
    // 0: 50 ahead of the player, in its view; 1: 100 behind it, in its lane; 2: far ahead.
    public XCarController[] aiCars;
    public GameProp box;

    private static readonly int vehicleLayer = LayerMask.NameToLayer("Vehicle");

    /// <summary>
    /// Clears the engine and builds the race. The box lies ahead of the player, or ahead of the AI
    /// car behind it when aiTakesBox.
    /// </summary>
    public static RaceSetup Build(PropType boxType, bool aiTakesBox)
    {
        Engine.Clear();
        var race = new RaceSetup();
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        XGlobal global = new GameObject("Global", typeof(XGlobal)).GetComponent<XGlobal>();
        global.propImgs = Array.ConvertAll(Enum.GetNames(typeof(PropType)), name => new Sprite { name = name });
        new GameObject("Audio", typeof(AudioPlayer)).GetComponent<AudioPlayer>().clips = new[] { new AudioClip { name = "tap" } };
        Make("Camera", null, new Vector3(0, 3, -8), typeof(Camera), typeof(XCarCamera));
        GameUI ui = new GameObject("GameUI", typeof(GameUI)).GetComponent<GameUI>();
        ui.AimingTip = Make("AimingTip", ui.transform, Vector3.zero, typeof(RectTransform), typeof(Image)).transform;
        ui.AimingTip.gameObject.SetActive(false);
        XCarInput button = Make("PropButton", ui.transform, Vector3.zero, typeof(RectTransform), typeof(Image), typeof(XCarInput)).GetComponent<XCarInput>();

        race.manager = new GameObject("PropManager", typeof(PropManager)).GetComponent<PropManager>();
        PropManager m = race.manager;
        m.getClip = new AudioClip { name = "get" };
        m.props = new PropData[(int)PropType.Dynamite + 1];
        foreach (PropType type in new[] { PropType.Bomb, PropType.Magnet, PropType.Missile, PropType.Boost, PropType.Dynamite })
        {
            m.props[(int)type] = new PropData { type = type, time = 2f };
        }
        m.props[0] = m.props[(int)PropType.Missile];
        m.propPrefabs = Array.ConvertAll(new[] { "Random", "Bomb", "Iced", "Magnet", "Jump" }, name => Make(name + "Model", prefabs, Vector3.zero, typeof(MeshRenderer)));
        m.AimingSound_ = Sound("AimingSound", prefabs);
        m.RocketBoSound_ = Sound("RocketBoSound", prefabs);
        m.RocketInSkySound_ = Sound("RocketInSkySound", prefabs);
        m.MagnetSound_ = Sound("MagnetSound", prefabs);
        m.GetPropSound_ = Sound("GetPropSound", prefabs);
        m.BomoClockSound_ = Sound("BomoClockSound", prefabs);
        m.BomoBoSound_ = Sound("BomoBoSound", prefabs);
        m.DynamiteSound_ = Sound("DynamiteSound", prefabs);
        m.HitSoundEf_ = Sound("HitSound", prefabs);
        m.Dynamite = Make("Dynamite", prefabs, Vector3.zero, typeof(MeshRenderer));

        RocketProp rocket = Make("Rocket", prefabs, Vector3.zero, typeof(Rigidbody), typeof(RocketProp)).GetComponent<RocketProp>();
        rocket.bodyRender = Trigger(Make("Body", rocket.transform, Vector3.zero, typeof(MeshRenderer), typeof(BoxCollider))).GetComponent<MeshRenderer>();
        rocket.bodyRender.enabled = false;
        rocket.Effect = Effect(rocket.transform);
        m.Rocket = rocket.gameObject;

        MagnetProp magnet = Trigger(Make("Magnet", prefabs, Vector3.zero, typeof(BoxCollider), typeof(MagnetProp))).GetComponent<MagnetProp>();
        magnet.bodyRender = Make("Body", magnet.transform, Vector3.zero, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        magnet.Effect = Effect(magnet.transform);
        m.Magent = magnet.gameObject;

        BombProp bomb = Trigger(Make("Bomb", prefabs, Vector3.zero, typeof(MeshRenderer), typeof(BoxCollider), typeof(ParticleSystem), typeof(BombProp))).GetComponent<BombProp>();
        bomb.bodyRender = bomb.GetComponent<MeshRenderer>();
        bomb.collider = bomb.GetComponent<BoxCollider>();
        bomb.particle = bomb.GetComponent<ParticleSystem>();
        m.Bomb = bomb.gameObject;

        AIAutoAiming aiRocket = Make("AutoAimRocket", prefabs, Vector3.zero, typeof(Rigidbody), typeof(AIAutoAiming)).GetComponent<AIAutoAiming>();
        aiRocket.GetComponent<Rigidbody>().useGravity = false;
        aiRocket.self = Trigger(Make("self", aiRocket.transform, Vector3.zero, typeof(MeshRenderer), typeof(BoxCollider)));
        aiRocket.bodyRender = aiRocket.self.GetComponent<MeshRenderer>();
        aiRocket.bodyRender.enabled = false;
        aiRocket.Effect = Effect(aiRocket.transform);
        m.AutoAimRocket = aiRocket.gameObject;
        m.AutoAimMagnet = Make("AutoAimMagnet", prefabs, Vector3.zero, typeof(AIautoAimingMagnet));

        race.player = Car("Player", Vector3.zero, false);
        race.player.GetComponent<PropOfCar>().inputProp = button;
        race.aiCars = new[] { Car("AI 0", new Vector3(3, 0, 50), true), Car("AI 1", new Vector3(0, 0, -100), true), Car("AI 2", new Vector3(-3, 0, 300), true) };
        RaceScene scene = new GameObject("RaceScene", typeof(RaceScene)).GetComponent<RaceScene>();
        scene.playerCarEngine = race.player;
        scene.aiCarList = race.aiCars;
        scene.finish = Make("Finish", null, new Vector3(0, 0, 1000)).transform;

        race.box = Make("ItemBox", null, new Vector3(0, 0, aiTakesBox ? -90 : 10), typeof(Rigidbody), typeof(GameProp)).GetComponent<GameProp>();
        race.box.GetComponent<Rigidbody>().useGravity = false;
        race.box.type = boxType;
        Trigger(Make("InterrogationMark Gold", race.box.transform, new Vector3(0, 1, 0), typeof(MeshRenderer), typeof(BoxCollider))).GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        Make("Burst", Make("Effect", race.box.transform, Vector3.zero).transform, Vector3.zero, typeof(ParticleSystem));
        return race;
    }

    /// <summary>
    /// Clears the engine and builds a screen with a progress bar (its fill 200 wide) and a button
    /// that plays the clip "tap".
    /// </summary>
    public static (UIProgressBar bar, UITapSound tap) BuildUi()
    {
        Engine.Clear();
        new GameObject("Audio", typeof(AudioPlayer)).GetComponent<AudioPlayer>().clips = new[] { new AudioClip { name = "tap" } };
        UIProgressBar bar = new GameObject("Bar", typeof(RectTransform), typeof(Image), typeof(UIProgressBar)).GetComponent<UIProgressBar>();
        bar.imgFill = Make("Fill", bar.transform, Vector3.zero, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        bar.imgFill.rectTransform.sizeDelta = new Vector2(200, 20);
        UITapSound tap = new GameObject("Button", typeof(RectTransform), typeof(Image), typeof(UITapSound)).GetComponent<UITapSound>();
        tap.tapSoundName = "tap";
        return (bar, tap);
    }

    // A car as the scripts find it: Self/Meshes, Self/rc/PropRsy/PropRsy (Aiming) and
    // Self/rc/Magnet Red_vfx with its beam and glows, the spawn points and the hit effects.
    private static XCarController Car(string name, Vector3 position, bool isAI)
    {
        GameObject root = Make(name, null, position, typeof(Rigidbody), typeof(XCarController), typeof(XAICar), typeof(PropOfCar));
        root.tag = "Vehicle";
        root.layer = vehicleLayer;
        root.GetComponent<Rigidbody>().useGravity = false;
        root.GetComponent<XAICar>().enabled = isAI;
        XCarController car = root.GetComponent<XCarController>();
        car.isAI = isAI;
        Transform self = Make("Self", root.transform, Vector3.zero).transform;
        BoxCollider body = Make("Meshes", self, Vector3.zero, typeof(BoxCollider)).GetComponent<BoxCollider>();
        body.gameObject.layer = vehicleLayer;
        body.center = new Vector3(0, 0.75f, 0);
        body.size = new Vector3(2, 1.5f, 4);
        Transform rc = Make("rc", self, Vector3.zero).transform;
        Make("PropRsy", Make("PropRsy", rc, Vector3.zero).transform, Vector3.zero, typeof(Aiming));
        GameObject beam = Make("Magnet Red_vfx", rc, Vector3.zero, typeof(LineRenderer));
        beam.SetActive(false);
        Make("Magnet Red 02", beam.transform, Vector3.zero, typeof(LineRenderer));
        Make("Glow01", beam.transform, Vector3.zero);
        Make("Glow02", beam.transform, Vector3.zero);

        PropOfCar props = root.GetComponent<PropOfCar>();
        props.m_PropTrans = Make("PropTrans", root.transform, new Vector3(0, 2, 0)).transform;
        props.bombSpawnLocalPos = Make("BombSpawn", root.transform, new Vector3(0, 0.5f, -5)).transform;
        props.rocketSpawnLocalPos = Make("RocketSpawn", root.transform, new Vector3(0, 1, 3)).transform;
        props.magentSpawnLocalPos = Make("MagnetSpawn", root.transform, new Vector3(0, 1, 2)).transform;
        props.bombClip = new AudioClip { name = "bomb" };
        props.rocketClip = new AudioClip { name = "rocket" };
        props.fxBomb = new[] { Hidden(Make("FxBomb", root.transform, Vector3.zero)).transform };
        props.fxRocket = new[] { Hidden(Make("FxRocket", root.transform, Vector3.zero)).transform };
        return car;
    }

    private static GameObject Make(string name, Transform parent, Vector3 localPosition, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go;
    }

    private static GameObject Sound(string name, Transform prefabs)
    {
        GameObject sound = Make(name, prefabs, Vector3.zero, typeof(AudioSource));
        sound.GetComponent<AudioSource>().clip = new AudioClip { name = name };
        return sound;
    }

    private static GameObject Trigger(GameObject go)
    {
        go.GetComponent<BoxCollider>().isTrigger = true;
        return go;
    }

    private static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    // An inactive blast effect with a "fire" particle system.
    private static GameObject Effect(Transform parent)
    {
        GameObject effect = Hidden(Make("Effect", parent, Vector3.zero));
        Make("fire", effect.transform, Vector3.zero, typeof(ParticleSystem));
        return effect;
    }
}
