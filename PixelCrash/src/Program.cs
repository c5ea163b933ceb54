/*
 * Starts the game; unless debug is set, any exception escaping the run is caught and logged.
 */
using Indigo.Framework;
using System;
namespace PixelCrash
{
	/// <summary>
	/// The main class.
	/// </summary>
	public static class Program
	{
		static Manager game;
		static bool debug = true;
		[STAThread]
		static void Main()
		{
			// In debug mode exceptions are left uncaught so they reach the debugger.
			if (debug)
			{
				game = new Manager();
				game.Run();
			}
			else
			{
				try
				{
					game = new Manager();
					game.Run();
				}
				catch (Exception e)
				{
					Dev.WriteLine(e.ToString());
				}
			}
		}
	}
}
