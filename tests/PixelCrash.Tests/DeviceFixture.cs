using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PixelCrash.Tests
{
	/// <summary>The game itself, started once for the whole run (tests run under Xvfb): its first frame loads the title screen.</summary>
	public sealed class DeviceFixture : IDisposable
	{
		public Manager Game { get; private set; }

		public DeviceFixture()
		{
			Game = new Manager();
			Game.RunOneFrame();
		}

		public GraphicsDevice GraphicsDevice
		{
			get { return Game.GraphicsDevice; }
		}

		public void Dispose()
		{
			Game.Dispose();
		}
	}

	[CollectionDefinition("Device")]
	public class DeviceCollection : ICollectionFixture<DeviceFixture>
	{
	}
}
