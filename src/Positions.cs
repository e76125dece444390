/// <summary>
/// Three horizontal and three vertical alignments, each ordered from one edge through center.
/// </summary>
public enum POSITION_X { LEFT, CENTER, RIGHT }
public enum POSITION_Y { TOP, CENTER, BOTTOM }
