using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace WindowsGame1
{
    /// <summary>
    /// Shows the terrain built from the images in Content/, seen from a fixed camera.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        Terrain terrain;
        Matrix view_matrix;
        Matrix projection_matrix;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // The terrain's indices are 32-bit, which needs the HiDef profile.
            graphics.GraphicsProfile = GraphicsProfile.HiDef;
        }

        protected override void LoadContent()
        {
            MemoryStream effect_bytes = new MemoryStream();
            using (Stream stream = TitleContainer.OpenStream("Content/effects.mgfxo"))
                stream.CopyTo(effect_bytes);
            Texture2D height_map = load_texture("heightmap");

            terrain = new Terrain(GraphicsDevice, new Effect(GraphicsDevice, effect_bytes.ToArray()), height_map,
                                  load_texture("texture0"), load_texture("texture1"), load_texture("texture2"), load_texture("texture3"),
                                  load_texture("weightmap0"), load_texture("weightmap1"), load_texture("weightmap2"), load_texture("weightmap3"));

            // The terrain runs from the origin along +X and -Z; the camera stands above its near
            // edge and looks down at its middle.
            Vector3 middle = new Vector3(height_map.Width / 2f, 0, -height_map.Height / 2f);
            view_matrix = Matrix.CreateLookAt(middle + new Vector3(0, height_map.Height, height_map.Height), middle, Vector3.Up);
            projection_matrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, GraphicsDevice.Viewport.AspectRatio, 1, height_map.Height * 4);
        }

        Texture2D load_texture(string name)
        {
            using (Stream stream = TitleContainer.OpenStream("Content/" + name + ".png"))
                return Texture2D.FromStream(GraphicsDevice, stream);
        }

        protected override void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            terrain.draw_terrain(view_matrix, projection_matrix, Matrix.Identity);

            base.Draw(gameTime);
        }
    }
}
