/*
 * Drives the race that RaceSetup builds and steps the clock with Engine.Step and Engine.Run to
 * check when AI 1's rocket and magnet, and a thrown magnet missile, take aim, fire, flip a car or
 * are removed. Each test builds a fresh race, then moves cars by hand, with OutOfView or with
 * RoadBetween to decide which car is in view and whether a Road collider lies in the way.
 * FlippedWithin waits for a flip without pinning the exact frame it happens on.
 */
using UnityEngine;
using Xunit;

// The AI cars' props and the magnet missile, in the race that RaceSetup builds: with ai, AI 1, 100
// behind the player in its lane, reaches the item box at 0.84 s.
public class AiPropTests
{
    /// <summary>
    /// Steps until the car's aniState leaves Empty or the given seconds pass, then returns the same
    /// car so the caller asserts on its state; a car already out of Empty comes back with no step
    /// taken.
    /// </summary>
    static XCarController FlippedWithin(float seconds, XCarController car)
    {
        for (float end = Time.time + seconds; Time.time < end && car.aniState == XcarAniState.Empty;)
        {
            Engine.Step();
        }
        return car;
    }

    [Fact]
    public void AiRocketRidesAboveItsCarThenLaunchesAtThePlayer()
    {
        // Race has already run 1 s, past the 0.84 s pickup, so AI 1 holds its rocket.
        RaceSetup race = PlayerPropTests.Race(PropType.Missile, true);
        // Takes the first AIAutoAiming found; the next assert ties it to AI 1.
        AIAutoAiming rocket = Object.FindObjectsOfType<AIAutoAiming>()[0];
        XAICar owner = race.aiCars[1].GetComponent<XAICar>();

        Assert.Same(owner.transform, rocket.MainSelfCar);
        Assert.True(owner.InProp);
        // At 3.5 s into the race the rocket still rides 6 above its owner, checked to one decimal
        // place.
        Engine.Run(2.5f);
        Assert.Equal(6, rocket.transform.position.y - owner.transform.position.y, 1);
        // By 6 s the rocket has left and the owner's InProp is cleared.
        Engine.Run(2.5f);
        Assert.False(owner.InProp);
        Assert.Equal(XcarAniState.XcarTurnOVer, FlippedWithin(2f, race.player).aniState);
        // The flip lasts under 0.6 s.
        Engine.Run(0.6f);
        Assert.Equal(XcarAniState.Empty, race.player.aniState);
    }

    // At launch the player is put 35 degrees off the rocket's nose, where it no longer snaps to it.
    [Fact]
    public void AiRocketDoesNotTurnWhileTheRoadBlocksTheWay()
    {
        RaceSetup race = PlayerPropTests.Race(PropType.Missile, true);
        AIAutoAiming rocket = Object.FindObjectsOfType<AIAutoAiming>()[0];
        // Waits until the rocket has fired, so the wall goes up while it is already flying.
        while (!rocket.NowFire)
        {
            Engine.Step();
        }
        // A side of 70 against 100 ahead is what sets the 35 degree angle.
        Vector3 forward = PlayerPropTests.RoadBetween(rocket.transform, race.player.transform, 70);

        Engine.Step();
        Assert.Equal(forward, rocket.transform.forward);
    }

    // AI 2 is put in view just beyond the player, and AI 0 out of view.
    [Fact]
    public void AiRocketAndMagnetGoForTheNearestCarInView()
    {
        // Each pass builds its own race, so the missile and the magnet run the same setup.
        foreach (PropType type in new[] { PropType.Missile, PropType.Magnet })
        {
            RaceSetup race = PlayerPropTests.Race(type, true);
            PlayerPropTests.OutOfView(race.aiCars[0]);
            // Puts AI 2 3 to the right of the player and 10 further ahead; the player, lying 100
            // ahead of AI 1, stays nearer to AI 1 and must be the one flipped.
            race.aiCars[2].transform.position = race.player.transform.position + new Vector3(3, 0, 10);

            Assert.Equal(XcarAniState.XcarTurnOVer, FlippedWithin(7f, race.player).aniState);
        }
    }

    [Fact]
    public void AiRocketWithNoCarInViewExplodesAtEightSeconds()
    {
        RaceSetup race = PlayerPropTests.Race(PropType.Missile, true);
        PlayerPropTests.OutOfView(race.player);
        AIAutoAiming rocket = Object.FindObjectsOfType<AIAutoAiming>()[0];

        // The Effect turns on between 8.8 and 8.9 s of race time, which is eight seconds after the
        // 0.84 s pickup.
        Engine.Run(7.8f);
        Assert.False(rocket.Effect.activeSelf);
        Engine.Run(0.1f);
        Assert.True(rocket.Effect.activeSelf);
        // 0.7 s after the blast the rocket object is gone and the player was never flipped.
        Engine.Run(0.7f);
        Assert.Empty(Object.FindObjectsOfType<AIAutoAiming>());
        Assert.Equal(XcarAniState.Empty, race.player.aniState);
    }

    [Fact]
    public void AiMagnetPullsItsCarToThePlayerAndFlipsIt()
    {
        RaceSetup race = PlayerPropTests.Race(PropType.Magnet, true);

        // At 3.4 s of race time the beam on AI 1 is showing.
        Engine.Run(2.4f);
        Assert.True(race.aiCars[1].transform.Find("Self/rc/Magnet Red_vfx").gameObject.activeSelf);
        Assert.Equal(XcarAniState.XcarTurnOVer, FlippedWithin(2f, race.player).aniState);
        // The pull leaves AI 1 within 5 of the player, and the player's speed drops to 0.
        Assert.True((race.player.transform.position - race.aiCars[1].transform.position).magnitude < 5);
        Assert.Equal(0, race.player.currentSpeed);
    }

    [Fact]
    public void AiMagnetWithNoTargetShowsTheBeamBrieflyAndGoes()
    {
        RaceSetup race = PlayerPropTests.Race(PropType.Magnet, true);
        PlayerPropTests.OutOfView(race.player);
        GameObject beam = race.aiCars[1].transform.Find("Self/rc/Magnet Red_vfx").gameObject;

        Engine.Run(2.4f);
        Assert.True(beam.activeSelf);
        // The beam is off again within 0.3 s and the AI magnet object is removed.
        Engine.Run(0.3f);
        Assert.False(beam.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<AIautoAimingMagnet>());
    }

    [Fact]
    public void AiMagnetAtACarUsingItsOwnPropHidesTheBeamAndGoes()
    {
        RaceSetup race = PlayerPropTests.Race(PropType.Magnet, true);
        PlayerPropTests.OutOfView(race.player);
        // AI 2 stands 20 ahead of AI 1, and InProp marks it as busy with its own prop.
        race.aiCars[2].transform.position = race.aiCars[1].transform.position + new Vector3(0, 0, 20);
        race.aiCars[2].GetComponent<XAICar>().InProp = true;

        Engine.Run(2.5f);
        Assert.False(race.aiCars[1].transform.Find("Self/rc/Magnet Red_vfx").gameObject.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<AIautoAimingMagnet>());
        // The busy car is not flipped.
        Assert.Equal(XcarAniState.Empty, race.aiCars[2].aniState);
    }

    /// <summary>
    /// Spawns the manager's Magent prefab at the given point and starts it on the target, lending
    /// it the player's beam LineRenderer and the player's transform; a null target is allowed.
    /// </summary>
    static MagnetProp Magnet(RaceSetup race, Vector3 at, Transform target)
    {
        MagnetProp magnet = Object.Instantiate(race.manager.Magent, at, Quaternion.identity).GetComponent<MagnetProp>();
        LineRenderer line = race.player.transform.Find("Self/rc/Magnet Red_vfx").GetComponent<LineRenderer>();
        magnet.OnStart(target, 100, line, race.player.transform);
        return magnet;
    }

    // The item box lies behind, out of the missile's way.
    [Fact]
    public void MagnetMissileHomesInOnItsTargetAndFlipsIt()
    {
        RaceSetup race = RaceSetup.Build(PropType.Magnet, true);
        // One step after Build, well before the 0.84 s pickup.
        Engine.Step();

        Magnet(race, race.player.transform.position, race.aiCars[0].transform);
        Assert.Equal(XcarAniState.XcarTurnOVer, FlippedWithin(1f, race.aiCars[0]).aniState);
    }

    [Fact]
    public void MagnetMissileWithNoTargetFliesStraightAndEndsOnTouchingAnythingButACar()
    {
        RaceSetup race = RaceSetup.Build(PropType.Magnet, true);
        Engine.Step();

        MagnetProp magnet = Magnet(race, new Vector3(0, 1, -20), null);
        // One step moves the missile 2 along +z; the positions are compared through ToString, so
        // only their rounded text has to match.
        Engine.Step();
        Assert.Equal(new Vector3(0, 1, -18).ToString(), magnet.transform.position.ToString());
        Assert.True(magnet.active);

        // The item box collider is not a car, so touching it ends the missile and shows its
        // Effect.
        magnet.transform.position = race.box.box.position;
        Engine.Step();
        Assert.False(magnet.active);
        Assert.True(magnet.Effect.activeSelf);
    }

    [Fact]
    public void MagnetMissileAndAiMagnetDoNotTurnWhileTheRoadBlocksTheWay()
    {
        RaceSetup race = RaceSetup.Build(PropType.Magnet, true);
        Engine.Step();
        MagnetProp magnet = Magnet(race, race.player.transform.position, race.aiCars[0].transform);
        Vector3 forward = PlayerPropTests.RoadBetween(magnet.transform, race.aiCars[0].transform);
        Engine.Step();
        Assert.Equal(forward, magnet.transform.forward);

        // The second half checks the AI magnet: the wall is placed at 3.2 s and the beam is
        // checked at 3.4 s with AI 1's facing unchanged.
        race = PlayerPropTests.Race(PropType.Magnet, true);
        Engine.Run(2.2f);
        forward = PlayerPropTests.RoadBetween(race.aiCars[1].transform, race.player.transform);
        Engine.Run(0.2f);
        Assert.True(race.aiCars[1].transform.Find("Self/rc/Magnet Red_vfx").gameObject.activeSelf);
        Assert.Equal(forward, race.aiCars[1].transform.forward);
    }
}
