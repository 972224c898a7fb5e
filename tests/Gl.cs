using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

// MonoGame does GL work only on the thread that first touched it, so every test runs on one.
[assembly: CollectionBehavior(DisableTestParallelization = true, MaxParallelThreads = 1)]

namespace WindowsGame1
{
    // One game, its window and graphics device for all tests.
    static class Gl
    {
        public static readonly Game1 Game = Start();
        public static GraphicsDevice Device { get { return Game.GraphicsDevice; } }

        static Game1 Start()
        {
            Game1 game = new Game1();
            game.RunOneFrame();
            return game;
        }

        // Runs draw into a w x h render target and returns its pixels.
        public static Color[] Render(int w, int h, System.Action draw)
        {
            RenderTarget2D target = new RenderTarget2D(Device, w, h, false, SurfaceFormat.Color, DepthFormat.Depth24);
            Device.SetRenderTarget(target);
            Device.Clear(Color.Black);
            draw();
            Device.SetRenderTarget(null);
            Color[] pixels = new Color[w * h];
            target.GetData(pixels);
            target.Dispose();
            return pixels;
        }
    }
}
