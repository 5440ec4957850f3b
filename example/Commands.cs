/*
 * Run reads one command line already split into words: the first word, lowercased, picks a case,
 * and the rest are handed to the command class for that area (world, units, menus, saves, options,
 * camera, growth, stealth, debug, VR). It returns true when the word is known and its handler
 * reports success, and false for an unknown word, too few arguments, or a handler that returns
 * false. Commands that only list or tap something always return true. Frames pass at 1/30 s each,
 * and several commands step frames themselves through their handlers.
 */
using System;
using UnityEngine;

namespace Example
{
    /// <summary>Turns typed words into the stand-in's input and frames.</summary>
    public static class Commands
    {
        /// <summary>
        /// _words must hold at least one word, the command itself; an empty array is not checked
        /// here.
        /// </summary>
        public static bool Run(string[] _words)
        {
            // Only the command word is lowercased, so "Help" and "HELP" both match while names and
            // values after it keep their case for the handlers.
            switch (_words[0].ToLowerInvariant())
            {
                // Each line of the help text lines up the command and its arguments in a column,
                // followed by what it does; it prints without stepping any frames.
                case "help":
                    Console.WriteLine("wait [frames]  step frames (default 30)");
                    Console.WriteLine("key NAME       tap a key (a UnityEngine.KeyCode name)");
                    Console.WriteLine("end            end the turn (the game's end-turn key); the Human side's turn plays out");
                    Console.WriteLine("select NAME    left-click the unit named NAME");
                    Console.WriteLine("move X Z       right-click tile X,Z (the selected unit's command)");
                    Console.WriteLine("attack NAME    right-click the unit named NAME (the selected unit attacks it)");
                    Console.WriteLine("mark NAME      Ctrl + right-click the unit NAME (the selected unit marks it for a group attack; click GroupAttack strikes, GroupAttackCancel unmarks)");
                    Console.WriteLine("abilities      list the selected unit's ability bar (number key, name)");
                    Console.WriteLine("ability N [NAME]  press ability key N; NAME left-clicks the target to pick");
                    Console.WriteLine("buttons        list what can be clicked (name and label)");
                    Console.WriteLine("click NAME     click the UI object named NAME");
                    Console.WriteLine("choose NAME I  pick option I of the dropdown named NAME");
                    Console.WriteLine("options        list the option widgets on screen (name, label, value)");
                    Console.WriteLine("slide NAME V   drag the slider of option NAME to V");
                    Console.WriteLine("scroll NAME V  drag the scrollbar NAME to V (0 top, 1 the end), e.g. the pause menu's InstructionsScrollbar");
                    Console.WriteLine("toggle NAME    click the toggle of option NAME");
                    Console.WriteLine("type TEXT      type TEXT into the input field that has the typing (e.g. a save's name)");
                    Console.WriteLine("slot N|NAME    click row N (1 = newest) or the save named NAME in the open save/load list");
                    Console.WriteLine("hold KEY [N]   hold a key down for N frames (default 30), e.g. W/A/S/D or the arrows pan the camera; prints the camera");
                    Console.WriteLine("zoom in|out [N]  turn the mouse wheel N notches (the zoom binding); prints the camera");
                    Console.WriteLine("camera         print the camera: position, rotation, the point it looks at, its turn and zoom (Q/E turn it, Tab switches units)");
                    Console.WriteLine("achievements   list the achievements and stats (the game's copy, and Steam's when signed in)");
                    Console.WriteLine("upgrades       list the biomass and the selected unit's upgrade tree (cell X Y, upgrade, cost, state)");
                    Console.WriteLine("upgrade X Y    click the upgrade tree button at cell X,Y (buys it if the biomass allows)");
                    Console.WriteLine("mutagens       list the mutagen left and the mutagen slots (button name, cost, state)");
                    Console.WriteLine("skip           tap the cutscene skip key (Space; the cutscene fast-forwards to its end)");
                    Console.WriteLine("hide NAME      right-click the hiding spot NAME (walk there and hide; from a vent, crawl to vent NAME); move X Z leaves it");
                    Console.WriteLine("spots          list the hiding spots (where they are entered, who is inside, where a vent leads) and doors");
                    Console.WriteLine("open NAME      right-click the door NAME (the selected unit, beside it, opens it)");
                    Console.WriteLine("debug [NAME [V]|close]  open the debug panel and list its options; set option NAME to V, or press NAME; close it");
                    Console.WriteLine("vr turn X [N]  (--vr) hold the touch controller's right stick at X for N frames; vr hand L|R X Y Z moves a hand");
                    Console.WriteLine("props          list the level's effects and props and what each has changed (lights, fan, hologram, monitor, roof, dissolve)");
                    Console.WriteLine("quit           quit (through the game's Quit button)");
                    return true;
                case "wait":
                    // With no count it steps 30 frames, one second at 1/30 s; "wait 90" steps 90
                    // frames. A count that is not a whole number makes int.Parse throw instead of
                    // returning false.
                    EngineLoop.Run(_words.Length > 1 ? int.Parse(_words[1]) : 30, 1f / 30f);
                    return true;
                case "key":
                    // TryParse ignores case, so "key escape" and "key Escape" both tap
                    // KeyCode.Escape; a missing or unknown key name returns false without tapping
                    // anything.
                    if (_words.Length < 2 || !Enum.TryParse(_words[1], true, out KeyCode key)) return false;
                    Input.Tap(key);
                    return true;
                case "end":
                    // The end-turn key is tapped first so the game ends the turn, and only then
                    // does AfterEndTurn let the other side's turn play out.
                    Input.Tap(KeyCode.Return);
                    UnitCommands.AfterEndTurn();
                    return true;
                case "units":

                    // Prints every Entity in the scene with its world position and the name of its
                    // current tile, or "none" when it stands on no tile.
                    foreach (Entity entity in UnityEngine.Object.FindObjectsOfType<Entity>())
                        Console.WriteLine(entity.name + " at " + entity.transform.position + ", tile " + (entity.CurrentTile != null ? entity.CurrentTile.name : "none"));
                    return true;
                case "select":
                    // The && short-circuits, so when the name is missing the handler is never
                    // called and the command returns false.
                    return _words.Length > 1 && WorldCommands.Select(_words[1]);
                case "attack":
                    return _words.Length > 1 && UnitCommands.Attack(_words[1]);
                case "mark":
                    return _words.Length > 1 && CombatCommands.Mark(_words[1]);
                case "abilities":
                    UnitCommands.List();
                    return true;
                case "ability":
                    // The target name is optional; without it null is passed, and the ability key
                    // is pressed with no target picked.
                    return _words.Length > 1 && UnitCommands.Ability(_words[1], _words.Length > 2 ? _words[2] : null);
                case "move":
                    // X and Z are passed on as the raw words; turning them into a tile is left to
                    // WorldCommands.Tile.
                    return _words.Length > 2 && WorldCommands.Tile(_words[1], _words[2], 1);
                case "hover": return _words.Length > 1 && HudScene.Hover(string.Join(" ", _words, 1, _words.Length - 1)); // points at a unit or UI object (an ability button by its ability's name) until its tooltip shows
                case "buttons":
                    MenuCommands.List();
                    return true;
                case "click":
                    // Every word after the command is joined back with single spaces, so a name
                    // that contains spaces works: "click Main Menu" clicks "Main Menu".
                    return _words.Length > 1 && MenuCommands.Click(string.Join(" ", _words, 1, _words.Length - 1));
                case "type":
                    // The text to type is rejoined the same way, so a save name can hold several
                    // words.
                    return _words.Length > 1 && SaveLoadCommands.Type(string.Join(" ", _words, 1, _words.Length - 1));
                case "slot":
                    // One argument covers both forms; deciding between a row number and a save
                    // name is left to Slot.
                    return _words.Length > 1 && SaveLoadCommands.Slot(string.Join(" ", _words, 1, _words.Length - 1));
                case "choose":
                    // Only the second and third words are used; any words after the option index
                    // are ignored.
                    return _words.Length > 2 && MenuCommands.Choose(_words[1], _words[2]);
                case "options":
                    OptionsCommands.List();
                    return true;
                case "scroll":
                    return _words.Length > 2 && ScriptScene.Scroll(_words[1], _words[2]);
                case "slide":
                    return _words.Length > 2 && OptionsCommands.Slide(_words[1], _words[2]);
                case "toggle":
                    return _words.Length > 1 && OptionsCommands.Toggle(_words[1]);
                case "hold":
                    // The frame count stays optional; null leaves the default of 30 frames to
                    // Hold.
                    return _words.Length > 1 && CameraCommands.Hold(_words[1], _words.Length > 2 ? _words[2] : null);
                case "zoom":
                    // Only the direction is lowercased, so "zoom IN 3" works; the notch count is
                    // passed on as typed, or null.
                    return _words.Length > 1 && CameraCommands.Zoom(_words[1].ToLowerInvariant(), _words.Length > 2 ? _words[2] : null);
                case "achievements":
                    AchievementCommands.List();
                    return true;
                case "camera":
                    CameraCommands.Print();
                    return true;
                case "upgrades":
                    GrowthCommands.List();
                    return true;
                case "upgrade":
                    return _words.Length > 2 && GrowthCommands.Click(_words[1], _words[2]);
                case "mutagens":
                    GrowthCommands.Mutagens();
                    return true;
                case "skip":
                    // The skip key comes from StoryScene.Key() rather than being fixed here, so
                    // this command follows whatever key that returns.
                    Input.Tap(StoryScene.Key());
                    return true;
                case "hide":
                    return _words.Length > 1 && StealthCommands.Hide(_words[1]);
                case "spots":
                    StealthCommands.List();
                    return true;
                case "open":
                    return _words.Length > 1 && StealthCommands.Open(_words[1]);
                case "debug":
                    // The whole word array, including the command word, goes to the debug and VR
                    // handlers, which parse their own sub-commands and argument counts.
                    return DebugCommands.Run(_words);
                case "vr":
                    return VRScene.Command(_words);
                case "props":
                    PropsScene.List();
                    return true;
                case "quit":
                    MenuCommands.Quit();
                    return true;
            }
            // Reached only when no case matched the first word, so an unknown command returns
            // false.
            return false;
        }
    }
}
