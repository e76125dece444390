using UnityEngine;

/// <summary>
/// Names why the game ended. The van's arrival ends it without setting a cause, so reaching the
/// destination is the first, default value.
/// </summary>
public class EndScreen : GUIScreen {
    public enum END_GAME_CAUSE { DESTINATION, OUT_OF_MONEY, MEMBER_LOSS }

    public static END_GAME_CAUSE endGameCause;
    public static EndScreen me;

    static string[] causeTexts = {
        "The van arrived at its destination.",
        "Out of money: the van can go no further.",
        "Too many of the crew have given up."
    };

    public TextMesh causeText;

    public override void Awake() {
        me = this;
        base.Awake();
    }

    public override System.Collections.IEnumerator TransitionIn() {
        Update();
        return base.TransitionIn();
    }

    // Shown again every frame the screen is up, since crew loss may change the cause after the
    // money check has ended the game in the same frame.
    void Update() {
        causeText.text = causeTexts[(int)endGameCause];
    }
}
