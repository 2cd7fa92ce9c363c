// Stand-in for the product's controller server, which cannot be had here: it runs until it is
// killed.
using System.Threading;

namespace IntegritiControllerServer
{
	internal static class Program
	{
		private static void Main()
		{
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
