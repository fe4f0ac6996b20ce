/*
 * Callback that receives the Thread object it concerns as its argument.
 */
using System.Threading;

namespace NntpApp.util {
	public delegate void ThreadStop(Thread thread);
}
