/// <summary>
/// Identifies each button with a named constant, grouped by the screen it serves. The values are
/// implicit integers counting up from zero in declaration order. Inserting or reordering members
/// changes the number of every later member, while appending at the end keeps existing values.
/// </summary>
public enum ButtonName { // Debug Menu
                           SINGLEPLAYER, MULTIPLAYER, TUNNELRUNNERSP, TUNNELRUNNERMP, BACK, BEGIN, SETUP, RUNNER, ARCHITECT,
                           // Running
                           PAUSE, MUTE, EXIT, FULLSCREEN, REVERSECAMERA, RUNNERSPEEDUP, RUNNERBREAK, ARCHIDROP,
                           // Architect
                           LOADSCENE, PLAYERREPRESENTATION, SETTINGS, ARENABOUNDSTOGGLE, MOUSESENSITIVITY,
                           // Post Run Menu
                           RESTART, MAINMENU,
                           // Local Scene Selection Track/Stickers
                           TRACKONE, TRACKTWO, TRACKTHREE, TRACKFOUR, TRACKFIVE, LAUNCHERS, STICKERS, SWITCHTRACK,
                           // Cockpit Settings
                           STEERINGWHEELMODE, ONETOONEMODE, CENTER, INVERT, READY
                         };
