/*
 * Holds the helpers that both prop test classes share and checks the player's own props: box
 * pickup, the lock-on tip, the rocket, magnet, mine, boost and dynamite effects, and when Q is
 * ignored. Race builds a race and runs it past the pickup. PressQ presses the key and steps once.
 * OutOfView and RoadBetween place cars so that aiming, view and the Road wall can be set up. Each
 * test checks timings by running the clock in fixed amounts from a fresh race.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The player's props, in the race that RaceSetup builds: the player reaches the item box at 0.84 s.
public class PlayerPropTests
{
    /// <summary>
    /// Running 1 s carries the car past the 0.84 s pickup, so it already holds the prop; ai is
    /// passed on to Build.
    /// </summary>
    internal static RaceSetup Race(PropType type, bool ai = false)
    {
        RaceSetup race = RaceSetup.Build(type, ai);
        Engine.Run(1f);
        return race;
    }

    /// <summary>
    /// Presses Q, then steps once so the frame reads the key.
    /// </summary>
    internal static void PressQ()
    {
        Input.Press(KeyCode.Q);
        Engine.Step();
    }

    internal static void OutOfView(XCarController car)
    {
        // A 500 shift along x puts the car far outside every view cone these tests use.
        car.transform.position += new Vector3(500, 0, 0);
    }

    // Puts target 100 ahead of mover and side to its right, by default more than 5 degrees off its
    // facing, with a wall on the Road layer in between; gives mover's facing.
    internal static Vector3 RoadBetween(Transform mover, Transform target, float side = 30)
    {
        // With the default side of 30, the target sits at (30, 0, 100) in the mover's frame, about
        // 16.7 degrees off its nose.
        target.position = mover.position + mover.rotation * new Vector3(side, 0, 100);
        GameObject road = new GameObject("Road", typeof(BoxCollider));
        road.layer = LayerMask.NameToLayer("Road");
        // The wall sits at (15, 0, 50) in the mover's frame, at the midpoint of the line to the
        // target; at 10 by 10 by 30 it spans z 35 to 65 across that line.
        road.transform.position = mover.position + mover.rotation * new Vector3(side / 2, 0, 50);
        road.GetComponent<BoxCollider>().size = new Vector3(10, 10, 30);
        // The facing is read before any step, so callers compare it against the facing after the
        // prop has had a frame to turn.
        return mover.forward;
    }

    static Transform Named(string name)
    {
        // Finds the first Transform with exactly this name, or null, for spawned clones such as
        // "Dynamite(Clone)".
        return Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name);
    }

    [Fact]
    public void PickupBurstsTheBoxAndTheCarHoldsItsProp()
    {
        RaceSetup race = Race(PropType.Magnet);
        PropOfCar player = race.player.GetComponent<PropOfCar>();

        Assert.Equal(PropType.Magnet, player.prop.type);
        Assert.Equal("Magnet", player.inputProp.GetComponent<UnityEngine.UI.Image>().sprite.name);
        // Of the props held under m_PropTrans, only the model of the held prop is shown.
        Assert.True(player.m_PropTrans.Find("MagnetModel(Clone)").gameObject.activeSelf);
        Assert.False(player.m_PropTrans.Find("BombModel(Clone)").gameObject.activeSelf);
        Assert.False(race.box.box.gameObject.activeSelf);
        Assert.True(race.box.transform.Find("Sound").GetComponent<AudioSource>().isPlaying);
        Assert.True(race.box.transform.Find("Effect/Burst").GetComponent<ParticleSystem>().isPlaying);
        // One more second, at 2 s of race time, and the whole box object is off; Reset brings back
        // both it and its inner box.
        Engine.Run(1f);
        Assert.False(race.box.gameObject.activeSelf);

        race.box.Reset();
        Assert.True(race.box.gameObject.activeSelf && race.box.box.gameObject.activeSelf);
    }

    [Fact]
    public void ABoxWithItsEffectSetInTheInspectorBurstsToo()
    {
        RaceSetup race = RaceSetup.Build(PropType.Magnet, false);
        // Points effectParent at the box's own Effect child, the way it would be set in the
        // Inspector.
        race.box.effectParent = race.box.transform.Find("Effect");
        Engine.Run(2f);

        Assert.Equal(PropType.Magnet, race.player.GetComponent<PropOfCar>().prop.type);
        Assert.False(race.box.gameObject.activeSelf);
    }

    [Fact]
    public void ARandomPropShowsTheIconOfThePropDrawn()
    {
        RaceSetup race = RaceSetup.Build(PropType.Dynamite, false);
        Engine.Step();
        PropOfCar player = race.player.GetComponent<PropOfCar>();

        // Random resolves to a drawn type, and the icon sprite is named after that type.
        player.GetProp(PropType.Random);
        Assert.Equal(player.prop.type.ToString(), player.inputProp.GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void ASecondPropIsNotTakenWhileOneIsHeld()
    {
        PropOfCar player = Race(PropType.Magnet).player.GetComponent<PropOfCar>();

        // Offered while the magnet is still held, the bomb is turned away.
        player.GetProp(PropType.Bomb);

        Assert.Equal(PropType.Magnet, player.prop.type);
        Assert.Equal("Magnet", player.inputProp.GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    [Fact]
    public void LockOnShowsTheTipOnTheAiCarInViewAndHidesItWithNone()
    {
        RaceSetup race = Race(PropType.Missile);
        Aiming aiming = race.player.transform.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>();

        Assert.Same(race.aiCars[0].gameObject, aiming.Target);
        Assert.True(GameUI.instance.AimingTip.gameObject.activeSelf);
        // The tip must be within 2 pixels of AI 0's screen x.
        Vector3 screen = XCarCamera.instance.GetComponent<Camera>().WorldToScreenPoint(race.aiCars[0].transform.position);
        Assert.InRange(GameUI.instance.AimingTip.position.x - screen.x, -2, 2);
        Assert.True(race.manager.AimingSoundEf.isPlaying);

        OutOfView(race.aiCars[0]);
        // 0.06 s of stepping is enough for the lock and the tip to update.
        Engine.Run(0.06f);
        Assert.Null(aiming.Target);
        Assert.False(GameUI.instance.AimingTip.gameObject.activeSelf);
    }

    [Fact]
    public void LockOnTakesTheNearestOfSeveralCarsInView()
    {
        RaceSetup race = Race(PropType.Missile);
        // AI 1 stands 80 straight ahead and AI 2 100 ahead; AI 0 keeps the lock as the nearest.
        race.aiCars[1].transform.position = race.player.transform.position + new Vector3(0, 0, 80);
        race.aiCars[2].transform.position = race.player.transform.position + new Vector3(-3, 0, 100);
        Engine.Run(0.06f);

        Assert.Same(race.aiCars[0].gameObject, race.player.transform.Find("Self/rc/PropRsy/PropRsy").GetComponent<Aiming>().Target);
    }

    [Fact]
    public void MissileFliesToTheLockedCarAndFlipsIt()
    {
        RaceSetup race = Race(PropType.Missile);

        PressQ();
        // The hit flips AI 0 within 0.3 s; by 0.9 s it is upright and moving again.
        Engine.Run(0.3f);
        Assert.Equal(XcarAniState.XcarTurnOVer, race.aiCars[0].aniState);
        Engine.Run(0.6f);
        Assert.Equal(XcarAniState.Empty, race.aiCars[0].aniState);
        Assert.True(race.aiCars[0].currentSpeed > 0);
    }

    [Fact]
    public void RocketMovesAtFiveTimesItsSpeedInsideTheInnerRange()
    {
        RaceSetup race = RaceSetup.Build(PropType.Missile, false);
        Engine.Step();
        Transform target = race.aiCars[2].transform;
        RocketProp rocket = Object.Instantiate(race.manager.Rocket, Vector3.zero, Quaternion.identity).GetComponent<RocketProp>();
        // 100 is the rocket's speed; the step size asserted below is five times 100 plus the
        // target's current speed.
        rocket.OnStart(target, 100);
        target.position = rocket.transform.position + new Vector3(0, 0, 20);
        Vector3 before = rocket.transform.position;

        Engine.Step();
        // For example, a target at speed 0 and a step of 0.02 s give 5 × 100 × 0.02 = 10 units,
        // matched to whole units.
        Assert.Equal(5 * (100 + race.aiCars[2].currentSpeed) * Time.deltaTime, (rocket.transform.position - before).magnitude, 0);
    }

    [Fact]
    public void RocketAndMagnetDoNotTurnWhileTheRoadBlocksTheWay()
    {
        RaceSetup race = RaceSetup.Build(PropType.Missile, false);
        Engine.Step();
        RocketProp rocket = Object.Instantiate(race.manager.Rocket, Vector3.zero, Quaternion.identity).GetComponent<RocketProp>();
        rocket.OnStart(race.aiCars[2].transform, 100);
        Vector3 forward = RoadBetween(rocket.transform, race.aiCars[2].transform);
        Engine.Step();
        Assert.Equal(forward, rocket.transform.forward);

        // The second half checks the player's magnet: the wall goes up between the player and AI
        // 0, and Q takes away control but does not turn the car.
        race = Race(PropType.Magnet);
        forward = RoadBetween(race.player.transform, race.aiCars[0].transform);
        Engine.Run(0.06f);
        PressQ();
        Assert.True(race.player.OutController);
        Assert.Equal(forward, race.player.transform.forward);
    }

    [Fact]
    public void MissileWithNoLockFliesStraightAndIsGoneAfterFourSeconds()
    {
        RaceSetup race = Race(PropType.Missile);
        OutOfView(race.aiCars[0]);
        Engine.Run(0.06f);

        PressQ();
        // 4 s after firing the unlocked rocket still exists; by 4.7 s it is gone, and no AI car
        // was flipped.
        Engine.Run(4f);
        Assert.Single(Object.FindObjectsOfType<RocketProp>());
        Engine.Run(0.7f);
        Assert.Empty(Object.FindObjectsOfType<RocketProp>());
        Assert.All(race.aiCars, car => Assert.Equal(XcarAniState.Empty, car.aniState));
    }

    [Fact]
    public void MagnetPullsTheCarToTheLockedCarWhichIsFlipped()
    {
        RaceSetup race = Race(PropType.Magnet);
        BoxCollider body = race.aiCars[0].transform.Find("Self/Meshes").GetComponent<BoxCollider>();

        PressQ();
        Assert.True(race.player.OutController);
        // Within 0.5 s AI 0 is flipped, the player is within 5 of it and back in control, and AI
        // 0's body collider is off; it is on again by 1 s.
        Engine.Run(0.5f);
        Assert.Equal(XcarAniState.XcarTurnOVer, race.aiCars[0].aniState);
        Assert.True((race.player.transform.position - race.aiCars[0].transform.position).magnitude < 5);
        Assert.False(race.player.OutController);
        Assert.False(body.enabled);
        Engine.Run(0.5f);
        Assert.True(body.enabled);
    }

    [Fact]
    public void MagnetWithNoLockShowsTheBeamBrieflyAndIsUsedUp()
    {
        RaceSetup race = Race(PropType.Magnet);
        OutOfView(race.aiCars[0]);
        Engine.Run(0.06f);
        GameObject beam = race.player.transform.Find("Self/rc/Magnet Red_vfx").gameObject;

        PressQ();
        // With no lock the beam still shows at once, goes out within 0.3 s, and the prop is used
        // up.
        Assert.True(beam.activeSelf);
        Engine.Run(0.3f);
        Assert.False(beam.activeSelf);
        Assert.Null(race.player.GetComponent<PropOfCar>().prop);
    }

    [Fact]
    public void MineBrakesTheCarBehindUntilItsTime()
    {
        RaceSetup race = Race(PropType.Bomb);
        XCarController behind = race.aiCars[1];
        Rigidbody rigid = behind.GetComponent<Rigidbody>();
        PressQ();
        float speed = 0;
        // Records the car's speed each frame before stepping while it still runs, so the last
        // value is its speed just before braking; the 10 s cap stops the loop if the mine never
        // hits.
        while (behind.state == XCarController.CarState.Run && Time.time < 10)
        {
            speed = rigid.velocity.magnitude;
            Engine.Step();
        }

        Assert.Equal(XCarController.CarState.Brake, behind.state);
        // Braking cuts the speed to a tenth, to two decimals: 20 becomes 2.
        Assert.Equal(speed * 0.1f, rigid.velocity.magnitude, 2);
        Assert.True(behind.GetComponent<PropOfCar>().fxBomb[0].gameObject.activeSelf);
        // The mine object is gone 1.1 s after the hit, and after another second the car runs again
        // with its bomb effect hidden.
        Engine.Run(1.1f);
        Assert.Empty(Object.FindObjectsOfType<BombProp>());
        Engine.Run(1f);
        Assert.Equal(XCarController.CarState.Run, behind.state);
        Assert.False(behind.GetComponent<PropOfCar>().fxBomb[0].gameObject.activeSelf);
    }

    [Fact]
    public void RocketHitBrakesWithTheRocketEffect()
    {
        RaceSetup race = Race(PropType.Bomb);
        PropOfCar car = race.aiCars[0].GetComponent<PropOfCar>();

        car.BeRocketHited();
        Assert.Equal(XCarController.CarState.Brake, race.aiCars[0].state);
        Assert.True(car.fxRocket[0].gameObject.activeSelf);
        // props is indexed by the PropType value; the extra 0.1 s covers the last frame of the
        // missile's time.
        Engine.Run(race.manager.props[(int)PropType.Missile].time + 0.1f);
        Assert.Equal(XCarController.CarState.Run, race.aiCars[0].state);
    }

    [Fact]
    public void BoostDoublesTheTopSpeedForItsTime()
    {
        RaceSetup race = Race(PropType.Boost);

        PressQ();
        // After 1.5 s the car has reached twice its maxSpeed, to one decimal; after SpeedupTime
        // more it is back at maxSpeed.
        Engine.Run(1.5f);
        Assert.Equal(2 * race.player.maxSpeed, race.player.currentSpeed, 1);
        Engine.Run(race.manager.SpeedupTime);
        Assert.Equal(race.player.maxSpeed, race.player.currentSpeed, 1);
    }

    [Fact]
    public void DynamiteAppearsAtTheCar()
    {
        RaceSetup race = Race(PropType.Dynamite);
        Vector3 at = race.player.transform.position;

        PressQ();
        Transform dynamite = Named("Dynamite(Clone)");
        // The dynamite is spawned within 1 of where the car stood when Q was pressed.
        Assert.True((dynamite.position - at).magnitude < 1);
    }

    [Fact]
    public void QDoesNothingWithNoPropOrWithinASecondOfAUse()
    {
        RaceSetup race = RaceSetup.Build(PropType.Dynamite, false);
        Engine.Step();
        // Before the pickup, Q has no prop to use and spawns nothing.
        PressQ();
        Assert.Null(Named("Dynamite(Clone)"));

        // At about 1 s the dynamite is held and Q uses it, so the boost taken next is accepted.
        Engine.Run(1f);
        PressQ();
        PropOfCar player = race.player.GetComponent<PropOfCar>();
        player.GetProp(PropType.Boost);
        // This press comes within a second of the last use and is ignored; a second later the next
        // press uses the boost.
        PressQ();
        Assert.NotNull(player.prop);
        Engine.Run(1f);
        PressQ();
        Assert.Null(player.prop);
        Assert.NotNull(Named("Dynamite(Clone)"));
    }
}
