// Stand-in for the product's application server, which cannot be had here: it signals the
// manager's ready event and then runs until it is killed.
using System.Threading;

namespace IntegritiApplicationServer
{
	internal static class Program
	{
		private static void Main()
		{
			new EventWaitHandle(false, EventResetMode.AutoReset, "61FC32DA-A54C-47E6-BA0A-9AB26AFE92B4").Set();
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
