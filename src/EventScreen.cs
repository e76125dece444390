using UnityEngine;

/// <summary>
/// Shows the current event's text, wrapped to its box; READY ends the event and play resumes.
/// </summary>
public class EventScreen : GUIScreen {
    public static EventScreen me;

    public TextMesh eventText;
    public Collider textBox;

    public override void Awake() {
        me = this;
        base.Awake();
    }

    public override System.Collections.IEnumerator TransitionIn() {
        WordWrap.WrapText(JourneyPlannerGameController.me2.currentEvent.text, eventText, textBox, true, false);
        return base.TransitionIn();
    }

    public override void DoButtonUp(Button button, int buttonNum = 0, bool isTouch = false) {
        if (button.buttonName == ButtonName.READY) JourneyPlannerGameController.me2.EndEvent = true;
        else base.DoButtonUp(button, buttonNum, isTouch);
    }
}
