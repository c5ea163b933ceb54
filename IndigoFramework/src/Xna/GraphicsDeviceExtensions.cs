/*
 * Remembers one default render target per graphics device and switches the device back to it;
 * GameMode points it at the screenshot target.
 */
using System.Runtime.CompilerServices;

using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna
{
    public static class GraphicsDeviceExtensions
    {
        /// <summary>
        /// Weak keys, so an entry does not keep its device alive.
        /// </summary>
        private static readonly ConditionalWeakTable<GraphicsDevice, RenderTarget2D> defaultTargets =
            new ConditionalWeakTable<GraphicsDevice, RenderTarget2D>();

        /// <summary>
        /// Stores the device's default render target; null is the back buffer.
        /// </summary>
        public static void SetDefaultTarget(this GraphicsDevice device, RenderTarget2D target)
        {
            defaultTargets.AddOrUpdate(device, target);
        }

        public static void RestoreDefaultTarget(this GraphicsDevice device)
        {
            RenderTarget2D target;
            // An unregistered device leaves target null, falling back to the back buffer.
            defaultTargets.TryGetValue(device, out target);
            device.SetRenderTarget(target);
        }
    }
}
