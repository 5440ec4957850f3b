using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lifeform's stealth moves: hiding in the locker (right-click it, right-click a tile to
    /// leave), crawling through the vents, and opening a door (right-click it).
    /// </summary>
    public class StealthTests : EngineHost
    {
        static Entity StartSelected()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);
            Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
            return GameObject.Find("Lifeform").GetComponent<Entity>();
        }

        static HidingSpot Spot(string _name)
        {
            return GameObject.Find(_name).GetComponent<HidingSpot>();
        }

        [Fact]
        public void TheLifeformHidesInTheLockerAndLeavesItOntoItsOutsideTile()
        {
            Entity lifeform = StartSelected();
            HidingSpot locker = Spot("Locker");

            // It walks to the locker's tile (2,2), spends the entry's AP and gets in: hidden.
            Assert.True(Commands.Run(new[] { "hide", "Locker" }));
            Assert.Equal(locker, lifeform.HidingSpot);
            Assert.Equal(lifeform, locker.Occupier);
            Assert.False(lifeform.IsVisible);
            Assert.Equal(2, lifeform.AP.Current.Value); // 6 - 3 for the walk - 1 to get in

            // A click on the locker's own tile leaves it there.
            Assert.True(Commands.Run(new[] { "move", "2", "2" }));
            EngineLoop.Run(60, 1f / 30f);
            Assert.Null(lifeform.HidingSpot);
            Assert.Null(locker.Occupier);
            Assert.True(lifeform.IsVisible);
            Assert.Equal(locker.ExternalTile, lifeform.CurrentTile);
            Assert.Equal(locker.ExternalTile.transform.position, lifeform.transform.position);
        }

        [Fact]
        public void FromAVentTheLifeformCrawlsToTheOtherVentOnlyWhileItHasTheAPForTheTrip()
        {
            Entity lifeform = StartSelected();
            HidingSpot ventA = Spot("VentA"), ventB = Spot("VentB");

            Assert.True(Commands.Run(new[] { "hide", "VentA" }));
            Assert.Equal(ventA, lifeform.HidingSpot);
            Assert.Equal(4, lifeform.AP.Current.Value);

            // Each trip costs 2 AP and puts the unit in the other vent, on its tile.
            Assert.True(Commands.Run(new[] { "hide", "VentB" }));
            Assert.Equal(ventB, lifeform.HidingSpot);
            Assert.Equal(lifeform, ventB.Occupier);
            Assert.Null(ventA.Occupier);
            Assert.Equal(ventB.InternalTile, lifeform.CurrentTile);
            Assert.Equal(2, lifeform.AP.Current.Value);
            Assert.True(Commands.Run(new[] { "hide", "VentA" }));
            Assert.Equal(ventA, lifeform.HidingSpot);
            Assert.Equal(0, lifeform.AP.Current.Value);

            // With no AP left the trip is refused: it stays where it is.
            Assert.True(Commands.Run(new[] { "hide", "VentB" }));
            Assert.Equal(ventA, lifeform.HidingSpot);
            Assert.Equal(lifeform, ventA.Occupier);
            Assert.Null(ventB.Occupier);
            Assert.Equal(ventA.InternalTile, lifeform.CurrentTile);
        }

        [Fact]
        public void AClosedDoorStopsTheLifeformsSightAndOnlyAUnitBesideItCanOpenIt()
        {
            Entity lifeform = StartSelected();
            Door door = GameObject.Find("Door").GetComponent<Door>();
            Tile beside = door.sideA[0].tile, behind = door.sideB[0].tile;

            // From its start tile, away from the door, the command opens nothing.
            Assert.True(Commands.Run(new[] { "open", "Door" }));
            Assert.Equal(Door.DoorState.Closed, door.CurrentState);

            // Beside the shut door, facing the tile behind it, it does not see that tile.
            Assert.True(Commands.Run(new[] { "move", "1", "1" }));
            EngineLoop.Run(60, 1f / 30f);
            Assert.Equal(beside, lifeform.CurrentTile);
            Assert.DoesNotContain(behind, lifeform.Vision.LastVisionData.allVisionTiles);

            Assert.True(Commands.Run(new[] { "open", "Door" }));
            Assert.Equal(Door.DoorState.Open, door.CurrentState);
            Assert.Contains(behind, lifeform.Vision.LastVisionData.allVisionTiles);
        }

        [Fact]
        public void ADoorOpenedAgainWhileItSlidesOpenStillEndsOpen()
        {
            Entity lifeform = StartSelected();
            Door door = GameObject.Find("Door").GetComponent<Door>();
            Assert.True(Commands.Run(new[] { "move", "1", "1" }));
            EngineLoop.Run(60, 1f / 30f);

            lifeform.Unit.OpenDoor(door);
            EngineLoop.Run(3, 1f / 30f);
            Assert.Equal(Door.DoorState.Opening, door.CurrentState);
            door.Open(GameObject.Find("Lifeform2").GetComponent<Entity>()); // a second unit crossing
            EngineLoop.Run(90, 1f / 30f);
            Assert.Equal(Door.DoorState.Open, door.CurrentState);
        }
    }
}
