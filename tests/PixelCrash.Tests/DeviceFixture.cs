using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PixelCrash.Tests
{
	/// <summary>One game window for the whole run (tests run under Xvfb), so that tests have a GraphicsDevice.</summary>
	public sealed class DeviceFixture : IDisposable
	{
		public Game Game { get; private set; }

		public DeviceFixture()
		{
			Game = new Game();
			new GraphicsDeviceManager(Game).ApplyChanges();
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
