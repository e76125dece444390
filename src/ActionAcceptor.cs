/**
  * ActionAcceptor.cs
  * An interface for buttons to hold onto a page and pass along events
  */
public interface ActionAcceptor {
   /// <summary>
   /// Defaults here apply only to calls made through the interface type.
   /// </summary>
   void DoButtonDown(Button button, int buttonNum,bool isTouch=false);
   void DoButtonUp(Button button, int buttonNum, bool isTouch = false);
   void DoTouchMove(Button button, int buttonNum, bool isTouch = false);

}
