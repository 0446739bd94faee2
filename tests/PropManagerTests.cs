/*
 * Checks PropManager's lookups on a fresh race, stepped once: the prop table and its random draw,
 * the sound sources, the cone search ahead of a car, the nearest car under a layer mask, the
 * mapping from a collider to its car, and the rule of a single instance. The last test checks
 * RaceScene's ranking by distance to the finish.
 */
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PropManagerTests
{
    [Fact]
    public void GetPropByTypeGivesTheEntryAtTheTypesIndex()
    {
        RaceSetup race = RaceSetup.Build(PropType.Missile, false);
        Engine.Step();
        PropManager manager = PropManager.Instance;

        Assert.Same(manager.props[(int)PropType.Bomb], manager.GetPropByType(PropType.Bomb));
        for (int i = 0; i < 20; i++)
        {
            // The range 0..5 covers entries 0 to 4, the only ones a Random draw may return in 20
            // tries.
            Assert.Contains(manager.GetPropByType(PropType.Random), manager.props[0..5]);
        }
        // A type value one past the end of props gives null.
        Assert.Null(manager.GetPropByType((PropType)manager.props.Length));
    }

    [Fact]
    public void SoundSourcesAreMadeWhenTheRaceStarts()
    {
        RaceSetup race = RaceSetup.Build(PropType.Missile, false);
        Engine.Step();

        Assert.Equal("AimingSound", race.manager.AimingSoundEf.clip.name);
        Assert.Same(race.manager.getClip, race.manager.createSoundSource(race.player.transform).clip);
    }

    [Fact]
    public void FrontCarIsTheNearestInsideTheConeAhead()
    {
        RaceSetup race = RaceSetup.Build(PropType.Missile, false);
        Engine.Step();
        PropManager manager = race.manager;

        Assert.Same(race.aiCars[0], manager.GetFrontCar(race.player, 30));
        // With AI 2 moved 500 aside, AI 0 is still the front car.
        race.aiCars[2].transform.position += new Vector3(500, 0, 0);
        Assert.Same(race.aiCars[0], manager.GetFrontCar(race.player, 30));
        // Put at (20, 0, 50), AI 0 falls outside a cone of 30 but inside a cone of 60.
        race.aiCars[0].transform.position = new Vector3(20, 0, 50);
        Assert.Null(manager.GetFrontCar(race.player, 30));
        Assert.Same(race.aiCars[0], manager.GetFrontCar(race.player, 60));
        // From AI 2, now far off to the side, no car is found even with 360.
        Assert.Null(manager.GetFrontCar(race.aiCars[2], 360));
    }

    [Fact]
    public void NearestCarKeepsToTheMasksLayers()
    {
        RaceSetup race = RaceSetup.Build(PropType.Missile, false);
        Engine.Step();

        Assert.Same(race.aiCars[0], race.manager.GetTheNearestCarController(race.player.transform, 1 << LayerMask.NameToLayer("Vehicle")));
        // A mask of 1 selects only layer 0, which holds no car.
        Assert.Null(race.manager.GetTheNearestCarController(race.player.transform, 1));
    }

    [Fact]
    public void ACollidersCarAndWhetherItIsInFront()
    {
        RaceSetup race = RaceSetup.Build(PropType.Missile, false);
        Engine.Step();
        PropManager manager = race.manager;

        Assert.Same(race.aiCars[0].GetComponent<PropOfCar>(), manager.GetPropOfCarFromCollider(race.aiCars[0].transform.Find("Self/Meshes")));
        // The item box's collider belongs to no car and maps to null.
        Assert.Null(manager.GetPropOfCarFromCollider(race.box.box));
        Assert.True(manager.isFront(race.player.transform, race.aiCars[0].transform));
        Assert.False(manager.isFront(race.player.transform, race.aiCars[1].transform));
    }

    [Fact]
    public void ASecondPropManagerRemovesItself()
    {
        RaceSetup race = RaceSetup.Build(PropType.Missile, false);
        // A second PropManager is added after the race's own has already taken Instance.
        GameObject second = new GameObject("Second", typeof(PropManager));
        Engine.Run(0.06f);

        Assert.Same(race.manager, PropManager.Instance);
        Assert.Null(second.GetComponent<PropManager>());
        // Only the component goes; the GameObject stays alive.
        Assert.True(second);
    }

    [Fact]
    public void RacersAreRankedByTheirDistanceToTheFinish()
    {
        RaceSetup race = RaceSetup.Build(PropType.Missile, false);
        Engine.Step();

        Assert.Equal(new[] { race.aiCars[2], race.aiCars[0], race.player, race.aiCars[1] }, RaceScene.instance.getAllRankedRacers());
        // The racer ranked second, AI 0, lies 1100 from the finish, to whole units.
        Assert.Equal(1100, RaceScene.instance.rankedCarsTargetDis[1], 0);
    }
}
