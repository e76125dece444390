/*
 * Declares delegate types for parameterless callbacks that return a bool or nothing.
 */
namespace CurveUtilityDuplicates{
  public delegate bool EmptyBool();
  public delegate void EmptyVoid();
}
