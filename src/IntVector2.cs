public class IntVector2
{
	public int x;
	public int y;
}
