/*
 * An empty class with a constructor that does nothing and no state.
 */
using Obnedor;

public class DebugTool
{
	public DebugTool ()
	{
	}
}
