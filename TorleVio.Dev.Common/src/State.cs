/*
 * Lists the states ready, running, error, normal, stop and none.
 */
namespace TorleVio.Dev.Common
{
	public enum State : int
	{
		ready = 0,
		running = 1,
		error = 2,
		normal = 3,
		stop = 4,
		none = 5,
	}
}
