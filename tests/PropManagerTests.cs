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
            Assert.Contains(manager.GetPropByType(PropType.Random), manager.props[0..5]);
        }
        Assert.Null(manager.GetPropByType((PropType)manager.props.Length));
    }
}
