namespace Ignition.Continuation
{
	/// <summary>
	/// Gets the frames waited so far and returns true to keep waiting.
	/// </summary>
	public delegate bool WaitWhile(int frames);
}
