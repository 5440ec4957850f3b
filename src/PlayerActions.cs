/*
 * Declares the game's named InControl input actions and combines the four pan actions into one
 * two-axis pan action. CreateDefaultBindings builds a fresh set and attaches keyboard and mouse
 * defaults, which loaded bindings may later replace.
 */
using InControl;

public class PlayerActions : PlayerActionSet
{
    public PlayerAction panUp;
    public PlayerAction panLeft;
    public PlayerAction panRight;
    public PlayerAction panDown;
    public PlayerAction rotateCW;
    public PlayerAction rotateCCW;
    /// <summary>
    /// Ten actions, one per number key; index i is bound to the key for digit i.
    /// </summary>
    public PlayerAction[] useAbilities;
    public PlayerAction useAbility;
    public PlayerAction cycleUnits;
    public PlayerAction pause;
    public PlayerAction groupAttackSetup;
    public PlayerAction endTurn;
    public PlayerAction issueCommand;
    public PlayerAction select;
    public PlayerAction deselect;
    public PlayerAction viewTutorials;
    public PlayerAction cycleAbilitiesLeft;
    public PlayerAction cycleAbilitiesRight;
    public PlayerAction zoomPositive;
    public PlayerAction zoomNegative;
    /// <summary>
    /// Reads the four pan actions as one vector, so it is created in the constructor only after
    /// them.
    /// </summary>
    public PlayerTwoAxisAction pan;

    /// <summary>
    /// Each name is the key that Save and Load use to match stored bindings to an action, so
    /// renaming one means its saved binding is no longer found.
    /// </summary>
    public PlayerActions()
    {
        panUp = CreatePlayerAction("Pan Up");
        panDown = CreatePlayerAction("Pan Down");
        panLeft = CreatePlayerAction("Pan Left");
        panRight = CreatePlayerAction("Pan Right");
        // Arguments run negative X, positive X, negative Y, positive Y, so left and down give
        // negative values and right and up give positive ones; holding D and W moves both axes
        // positive.
        pan = CreateTwoAxisPlayerAction(panLeft, panRight, panDown, panUp);
        rotateCW = CreatePlayerAction("Rotate Clockwise");
        rotateCCW = CreatePlayerAction("Rotate Anti-Clockwise");
        // Naming yields Use Ability 0 through Use Ability 9.
        useAbilities = new PlayerAction[10];
        for (int i = 0; i < useAbilities.Length; i++)
        {
            useAbilities[i] = CreatePlayerAction("Use Ability " + i);
        }
        useAbility = CreatePlayerAction("Use Ability");
        cycleUnits = CreatePlayerAction("Switch Units");
        pause = CreatePlayerAction("Pause");
        groupAttackSetup = CreatePlayerAction("Group Attack Hotkey");
        endTurn = CreatePlayerAction("End Turn");
        issueCommand = CreatePlayerAction("Issue Command");
        select = CreatePlayerAction("Select");
        deselect = CreatePlayerAction("Deselect");
        viewTutorials = CreatePlayerAction("View Tutorials");
        cycleAbilitiesLeft = CreatePlayerAction("Cycle Abilities Left");
        cycleAbilitiesRight = CreatePlayerAction("Cycle Abilities Right");
        zoomPositive = CreatePlayerAction("Zoom Positive");
        zoomNegative = CreatePlayerAction("Zoom Negative");
    }

    public static PlayerActions CreateDefaultBindings()
    {
        var playerActions = new PlayerActions();
        // Each call adds a binding rather than replacing one, so W and the up arrow both pan up.
        playerActions.panUp.AddDefaultBinding(new[] { Key.W });
        playerActions.panUp.AddDefaultBinding(new[] { Key.UpArrow });
        playerActions.panDown.AddDefaultBinding(new[] { Key.S });
        playerActions.panDown.AddDefaultBinding(new[] { Key.DownArrow });
        playerActions.panLeft.AddDefaultBinding(new[] { Key.A });
        playerActions.panLeft.AddDefaultBinding(new[] { Key.LeftArrow });
        playerActions.panRight.AddDefaultBinding(new[] { Key.D });
        playerActions.panRight.AddDefaultBinding(new[] { Key.RightArrow });
        playerActions.rotateCW.AddDefaultBinding(new[] { Key.Q });
        playerActions.rotateCCW.AddDefaultBinding(new[] { Key.E });
        // Key0 goes to index 0, so the array index matches the digit pressed.
        playerActions.useAbilities[0].AddDefaultBinding(new[] { Key.Key0 });
        playerActions.useAbilities[1].AddDefaultBinding(new[] { Key.Key1 });
        playerActions.useAbilities[2].AddDefaultBinding(new[] { Key.Key2 });
        playerActions.useAbilities[3].AddDefaultBinding(new[] { Key.Key3 });
        playerActions.useAbilities[4].AddDefaultBinding(new[] { Key.Key4 });
        playerActions.useAbilities[5].AddDefaultBinding(new[] { Key.Key5 });
        playerActions.useAbilities[6].AddDefaultBinding(new[] { Key.Key6 });
        playerActions.useAbilities[7].AddDefaultBinding(new[] { Key.Key7 });
        playerActions.useAbilities[8].AddDefaultBinding(new[] { Key.Key8 });
        playerActions.useAbilities[9].AddDefaultBinding(new[] { Key.Key9 });
        playerActions.cycleUnits.AddDefaultBinding(new[] { Key.Tab });
        playerActions.pause.AddDefaultBinding(new[] { Key.Escape });
        playerActions.groupAttackSetup.AddDefaultBinding(new[] { Key.Control });
        playerActions.endTurn.AddDefaultBinding(new[] { Key.Return });
        // Mouse buttons use the Mouse overload rather than a key array.
        playerActions.issueCommand.AddDefaultBinding(Mouse.RightButton);
        playerActions.select.AddDefaultBinding(Mouse.LeftButton);
        playerActions.viewTutorials.AddDefaultBinding(new[] { Key.F1 });
        // Zoom gets the scroll wheel plus both a main-row key and a keypad key in each direction.
        playerActions.zoomNegative.AddDefaultBinding(Mouse.NegativeScrollWheel);
        playerActions.zoomNegative.AddDefaultBinding(new[] { Key.Minus });
        playerActions.zoomNegative.AddDefaultBinding(new[] { Key.PadMinus });
        playerActions.zoomPositive.AddDefaultBinding(Mouse.PositiveScrollWheel);
        playerActions.zoomPositive.AddDefaultBinding(new[] { Key.PadPlus });
        playerActions.zoomPositive.AddDefaultBinding(new[] { Key.Equals });
        // useAbility, deselect and the two ability-cycle actions receive no default binding here.
        return playerActions;
    }
}
