/// <summary>
/// Converts any instance implicitly to bool, true exactly when the reference isn't null.
/// </summary>
public class Nullable 
{
	public static implicit operator bool(Nullable o)
	{
		return !(o == null);
	}
}
