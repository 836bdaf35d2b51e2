// Stand-in of the Facebook Graph API and the Amazon S3 bucket: start it with a port and the app id it issues tokens for.
using System;

namespace FacebookServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: FacebookServer <port> <app id>");
				Environment.Exit(2);
			}

			var server = new GraphServer(int.Parse(args[0]), args[1]);
			server.Start();
			Console.WriteLine("Graph API stand-in on " + server.BaseUrl + " (S3 bucket under " + server.BaseUrl + "/s3/), Ctrl+C stops it");
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
	}
}
