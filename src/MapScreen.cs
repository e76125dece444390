/*
 * The map screen writes each crew member's name and morale into its texts and passes its buttons
 * to the game controller. BEGIN starts the van along the route, SETUP calls UpdateJourney, and any
 * other button falls through to GUIScreen's handling. Awake stores the instance in me before the
 * base setup runs.
 */
using UnityEngine;

/// <summary>
/// The map phase's screen: resources, crew morale, and BEGIN and SETUP for the route.
/// </summary>
public class MapScreen : GUIScreen {
    public static MapScreen me;

    public TextMesh timeText, foodText, fuelText, moneyText;
    public TextMesh[] memberTexts;

    public override void Awake() {
        me = this;
        base.Awake();
    }

    public void UpdateMemberDisplay() {
        // The loop stops at the shorter of the text and crew arrays, so spare texts keep whatever
        // they held before.
        for (int i = 0; i < memberTexts.Length && i < PlayerVan.me.characters.Length; i++) {
            memberTexts[i].text = PlayerVan.me.characters[i].name + ": " + PlayerVan.me.characters[i].morale;
        }
    }

    public override void DoButtonUp(Button button, int buttonNum = 0, bool isTouch = false) {
        switch (button.buttonName) {
            case ButtonName.BEGIN:
                JourneyPlannerGameController.me2.StartPathTraverse();
                break;
            case ButtonName.SETUP:
                JourneyPlannerGameController.me2.UpdateJourney();
                break;
            default:
                base.DoButtonUp(button, buttonNum, isTouch);
                break;
        }
    }
}
