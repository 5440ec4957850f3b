/*
 * Each test writes an object's marked members to JSON text with ToJSON and Print, parses that text
 * into a new JSONObject and reads it into a second instance with FromJSON. The second instance is
 * set up with values that differ from the first, so the assertions show which members the load
 * overwrote and which it left alone. The value test needs no scene, while the reference test
 * starts the test level first so that ids can resolve to live scene objects.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Solnelix;
using Solnelix.Saving;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The save format's rules (GameSaveExtensions.ToJSON, GameLoadExtensions.FromJSON,
    /// HashConversion): the [GameSave] members of an object written to JSON text and read back
    /// into a fresh one.
    /// </summary>
    public class SaveRulesTests : EngineHost
    {
        /// <summary>
        /// Locker is saved rather than the default None, so a read-back that failed to set the enum
        /// would show.
        /// </summary>
        public enum Spot { None, Vent, Locker }

        public class Values
        {
            [GameSave] public int count;
            [GameSave] public float speed;
            [GameSave] public bool seen;
            [GameSave] public string label;
            [GameSave] public Spot spot;
            [GameSave] public Vector3 place;
            [GameSave] public IntVector2 cell;
            [GameSave] public List<int> steps = new List<int>();
            [GameSave] public int[] costs = new int[0];
            [GameSave] public Dictionary<string, int> tally = new Dictionary<string, int>();
            [GameSave] public IntWrapper ap = new IntWrapper();
            /// <summary>
            /// The setter is private, and the test sets it through reflection, so reading 5 back
            /// shows the loader writes through a non-public setter.
            /// </summary>
            [GameSave] public int Turn { get; private set; }
            /// <summary>
            /// Without the attribute, 9 on the saved object and 3 on the fresh one show the member
            /// is neither written nor overwritten.
            /// </summary>
            public int notSaved;
        }

        public class References
        {
            [GameSave] public Tile tile;
            [GameSave] public Entity unit;
            [GameSave] public GameObject door;
            [GameSave] public HidingSpot spot;
            [GameSave] public List<Entity> units = new List<Entity>();
        }

        /// <summary>
        /// The text is passed out so tests can check the written form, and it is parsed again so
        /// the fresh object shares nothing with the saved one.
        /// </summary>
        static T RoundTrip<T>(object _saved, T _fresh, out string _text)
        {
            _text = _saved.ToJSON().Print();
            _fresh.FromJSON(new JSONObject(_text));
            return _fresh;
        }

        [Fact]
        public void EachKindOfSavedValueReadsBackAndWhatIsNotMarkedIsNeitherWrittenNorTouched()
        {
            var saved = new Values { count = 7, speed = 2.5f, seen = true, label = "at the door", spot = Spot.Locker, place = new Vector3(1.5f, -2f, 3f), cell = new IntVector2(3, -1), notSaved = 9 };
            saved.steps.AddRange(new[] { 4, 5 });
            saved.costs = new[] { 1, 2, 3 };
            saved.tally["guards"] = 2;
            saved.tally["doors"] = 1;
            saved.ap.Value = 11;
            typeof(Values).GetProperty("Turn").SetValue(saved, 5);
            var fresh = new Values { notSaved = 3 };
            var heard = new List<(int, int)>();
            // Subscribed before the load, so the load's own change is recorded as an (old, new)
            // pair, expected here as (0, 11).
            fresh.ap.onValueChanged += (o, n) => heard.Add((o, n));

            RoundTrip(saved, fresh, out string text);

            Assert.DoesNotContain("notSaved", text);
            Assert.Equal(3, fresh.notSaved);
            Assert.Equal((7, 2.5f, true, "at the door", Spot.Locker), (fresh.count, fresh.speed, fresh.seen, fresh.label, fresh.spot));
            Assert.Equal(new Vector3(1.5f, -2f, 3f), fresh.place);
            Assert.Equal(new IntVector2(3, -1), fresh.cell);
            Assert.Equal(new[] { 4, 5 }, fresh.steps);
            Assert.Equal(new[] { 1, 2, 3 }, fresh.costs);
            Assert.Equal(new Dictionary<string, int> { { "guards", 2 }, { "doors", 1 } }, fresh.tally);
            Assert.Equal(5, fresh.Turn);
            Assert.Equal(11, fresh.ap.Value);
            Assert.Equal(new List<(int, int)> { (0, 11) }, heard); // a loaded wrapper tells its listeners
        }

        [Fact]
        public void ReferencesAreSavedAsIdsATileByItsCellAndReadBackAsTheSameObjects()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            // Sixty frames at 30 per second let the level finish starting before its objects are
            // looked up.
            EngineLoop.Run(60, 1f / 30f);
            Tile tile = Grid.Instance.GetGridObjectsWithComponent<Tile>(new IntVector2(2, 1)).First();
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>(), lifeform = GameObject.Find("Lifeform").GetComponent<Entity>();
            var saved = new References { tile = tile, unit = guard, door = GameObject.Find("Door"), spot = null };
            saved.units.Add(lifeform);

            // The fresh spot is set to the locker beforehand, so the saved "NULL" must actively
            // clear it rather than leave it untouched.
            References fresh = RoundTrip(saved, new References { spot = GameObject.Find("Locker").GetComponent<HidingSpot>() }, out string text);

            Assert.Contains("\"tile\":\"TILE_(2,1)\"", text);
            Assert.Contains("\"spot\":\"NULL\"", text);
            // The unit is written under the hash of its GameObject, not of its Entity component.
            Assert.Contains("\"unit\":\"" + HashConversion.Object2Hash(guard.gameObject) + "\"", text);
            Assert.Same(tile, fresh.tile);
            Assert.Same(guard, fresh.unit);
            Assert.Same(saved.door, fresh.door);
            Assert.Null(fresh.spot);
            Assert.Equal(new[] { lifeform }, fresh.units);
        }
    }
}
