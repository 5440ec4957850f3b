using System.Collections.Generic;
using System.Linq;
using Example;
using Solnelix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules moves rest on (EntityMovement, Pathfinding, MoveAction): what a step costs, how
    /// far the unit's AP reaches, and which steps are barred.
    /// </summary>
    public class MovementRulesTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static Entity StartSelected()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
            Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
            return GameObject.Find("Lifeform").GetComponent<Entity>();
        }

        static void Move(int _x, int _z)
        {
            WorldCommands.Tile(_x.ToString(), _z.ToString(), 1);
            EngineLoop.Run(90, Frame);
        }

        static IntVector2 At(Entity _unit)
        {
            return _unit.CurrentTile.gridObject.position;
        }

        static PathNode Node(int _x, int _z)
        {
            return Grid.Instance.GetGridObjectsWithComponent<Tile>(new IntVector2(_x, _z)).First().Node;
        }

        /// <summary>The tiles of the unit's move area, built as the game builds it for the selected unit.</summary>
        static List<IntVector2> MoveArea(Entity _unit)
        {
            return _unit.Movement.GetMoveAreaNodes(_unit.MovementTile.Node, (x, y) => EntityMovement.AllowMove(x, y, _unit))
                .Select(n => n.gridObject.position).ToList();
        }

        [Fact]
        public void DiagonalStepsCostTwoThenOneAlternatelyAcrossMovesAndTheCountRestartsEachTurn()
        {
            Entity lifeform = StartSelected();

            Move(1, 1);
            Assert.Equal(new IntVector2(1, 1), At(lifeform));
            Assert.Equal(4, lifeform.AP.Current.Value); // the turn's first diagonal: 2
            Move(2, 0);
            Assert.Equal(new IntVector2(2, 0), At(lifeform));
            Assert.Equal(3, lifeform.AP.Current.Value); // the second, though in a new move: 1
            Move(1, 1);
            Assert.Equal(new IntVector2(1, 1), At(lifeform));
            Assert.Equal(1, lifeform.AP.Current.Value); // the third: 2
            Assert.Equal(3, lifeform.Movement.Diagonals);

            Assert.True(Commands.Run(new[] { "end" })); // the Human side's turn, then the lifeform's next
            Assert.Equal(0, lifeform.Movement.Diagonals);
            Move(2, 0);
            Assert.Equal(new IntVector2(2, 0), At(lifeform));
            Assert.Equal(4, lifeform.AP.Current.Value); // the new turn's first diagonal costs 2 again
        }

        [Fact]
        public void ATileBeyondTheUnitsAPIsRefusedAndAPathHandedToTheMoveIsWalkedOnlyAsFarAsTheAPPays()
        {
            Entity lifeform = StartSelected();
            Move(2, 0);
            Move(0, 0);
            Assert.Equal(2, lifeform.AP.Current.Value);

            // Along the row, 2,0 costs 2 and 3,0 costs 3: only the first is in reach.
            List<IntVector2> area = MoveArea(lifeform);
            Assert.Contains(new IntVector2(2, 0), area);
            Assert.DoesNotContain(new IntVector2(3, 0), area);
            Move(3, 0);
            Assert.Equal(new IntVector2(0, 0), At(lifeform));
            Assert.Equal(2, lifeform.AP.Current.Value);

            // The whole row handed to the move action (as the AI and abilities hand a path): it stops where the AP runs out.
            List<PathNode> row = Enumerable.Range(0, 4).Select(x => Node(x, 0)).ToList();
            bool finished = false;
            lifeform.StartCoroutine(lifeform.Actions.DoAction(DefaultActions.Instance.move, row, _ => finished = true));
            for (int i = 0; i < 300 && !finished; i++) EngineLoop.Step(Frame);

            Assert.True(finished);
            Assert.Equal(new IntVector2(2, 0), At(lifeform));
            Assert.Equal(0, lifeform.AP.Current.Value);
        }

        [Fact]
        public void ATileHeldByASeenEnemyIsRefusedUntilTheEnemyIsDead()
        {
            Entity lifeform = StartSelected();
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            Assert.True(Commands.Run(new[] { "attack", "Guard" })); // it walks up beside the guard, which it now sees
            Assert.True(lifeform.Vision.CanSeeEntity(guard));
            PathNode guardNode = guard.CurrentTile.Node;

            Assert.DoesNotContain(At(guard), MoveArea(lifeform));
            Assert.Null(lifeform.Movement.GetPath(lifeform.CurrentTile.Node, guardNode, (x, y) => EntityMovement.AllowMove(x, y, lifeform)));

            guard.Damage(new DamageInfo(guard.Health.Current.Value, DamageType.Melee, lifeform.gameObject, guard.gameObject, DefaultActions.Instance.attack, true));
            Assert.False(guard.IsAlive);

            Assert.Contains(At(guard), MoveArea(lifeform));
            Assert.NotNull(lifeform.Movement.GetPath(lifeform.CurrentTile.Node, guardNode, (x, y) => EntityMovement.AllowMove(x, y, lifeform)));
        }

        [Fact]
        public void ALockedDoorBarsTheStepAcrossItSoThePathGoesRoundIt()
        {
            Entity lifeform = StartSelected();
            Door door = GameObject.Find("Door").GetComponent<Door>();
            PathNode beside = door.sideA[0].tile.Node, behind = door.sideB[0].tile.Node;
            // The checks the move action paths with: no AP limit, no fog.
            System.Func<PathNode, PathNode, bool> walk = (x, y) => EntityMovement.AllowMove(x, y, lifeform, false, false, true, true, true, false, false);

            Assert.Equal(new[] { beside, behind }, lifeform.Movement.GetPath(beside, behind, walk));

            door.Lock();
            List<PathNode> path = lifeform.Movement.GetPath(beside, behind, walk);

            Assert.NotNull(path); // round by a tile beside both
            Assert.Equal(3, path.Count);
            Assert.Equal(beside, path[0]);
            Assert.Equal(behind, path[2]);
        }
    }
}
