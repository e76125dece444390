using UnityEngine;
using System.Collections;
using CurveUtilityDuplicates;

public class CurveUtility
{
	/// <summary>
	/// Adds the handler once; adding it again leaves the delegate as it was.
	/// </summary>
	public static void AddDelegate(ref EmptyVoid del, EmptyVoid toAdd)
	{
		if(del == null)
			del = toAdd;
		else if(System.Array.IndexOf(del.GetInvocationList(), toAdd) < 0)
			del += toAdd;
	}

	/// <summary>
	/// Each frame while condition holds, calls func (which may be null), on a coroutine of runner.
	/// </summary>
	public static void DoFuncUntilBangFunc(EmptyVoid func, EmptyBool condition, MonoBehaviour runner)
	{
		DoFuncUntilBangFuncThenFunc(func, condition, null, runner);
	}

	/// <summary>
	/// As DoFuncUntilBangFunc, then calls then once when condition first fails.
	/// </summary>
	public static void DoFuncUntilBangFuncThenFunc(EmptyVoid func, EmptyBool condition, EmptyVoid then, MonoBehaviour runner)
	{
		runner.StartCoroutine(DoUntil(func, condition, then));
	}

	static IEnumerator DoUntil(EmptyVoid func, EmptyBool condition, EmptyVoid then)
	{
		while(condition())
		{
			if(func != null)
				func();
			yield return null;
		}
		if(then != null)
			then();
	}
}
