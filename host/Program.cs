using System;
using System.IO;

namespace Host {

	/// <summary>
	/// Does Unity's part: builds the scene, then plays the input lines read from the file given as
	/// argument, or from standard input.
	/// </summary>
	public static class Program {

		public static int Main(string[] args) {
			var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			var exitCode = 0;
			Scene.Build();
			string line;
			while((line = input.ReadLine()) != null) {
				try {
					Runner.Run(line);
				} catch(Exception e) {
					Console.Error.WriteLine(line + ": " + (e is ArgumentException ? e.Message : e.ToString()));
					exitCode = 1;
				}
			}
			return exitCode;
		}
	}
}
