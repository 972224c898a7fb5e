using System;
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
        public static Color[] Render(int w, int h, Action draw)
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

        // How brightly draw_terrain's light, turned round, and its ambient term light a surface facing normal.
        public static float Light(Vector3 normal)
        {
            return Vector3.Dot(normal, Vector3.Normalize(new Vector3(0.5f, 1, 0.5f))) + 0.1f;
        }

        public static void AssertColour(Vector3 expected, Color actual)
        {
            Vector3 difference = expected * 255 - new Vector3(actual.R, actual.G, actual.B);
            Assert.True(Math.Abs(difference.X) <= 2 && Math.Abs(difference.Y) <= 2 && Math.Abs(difference.Z) <= 2,
                "expected " + expected * 255 + ", drew " + actual);
        }
    }
}
