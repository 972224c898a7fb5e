/*
 * Builds a heightmap terrain from grayscale images and draws it with a four-texture blending
 * shader. The constructor reads the red channel of the height map and four weight maps into float
 * grids. Each pixel then becomes one vertex with a position, a tiling texture coordinate and
 * normalized blend weights, and a triangle index list is built over the grid. Normals are
 * accumulated from those triangles, and both arrays are uploaded to GPU buffers. The steps must
 * run in that order, because vertices need the grids and normals need both vertices and indices.
 * On each call, draw_terrain sets the effect's textures, matrices and lighting and issues one
 * indexed draw per pass.
 */
using System;








using Microsoft.Xna.Framework.Graphics;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace WindowsGame1
{
    /// <summary>
    /// Vertex layout packing a position, a four-byte color and a normal; the element offsets 0, 12
    /// and 16 follow the field order, giving a 28-byte stride.
    /// </summary>
    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Color Color;
        public Vector3 Normal;

        public static int SizeInBytes = 28; // 12 (Pos) + 4 (Color) + 12 (Norm)

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0), // Position (Offset 0)
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),    // Color (Offset 12)
            new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0)   // Normal (Offset 16)
        );
    }
    /// <summary>
    /// Vertex layout used by the terrain; the element offsets 0, 12, 24 and 40 follow the field
    /// order, so reordering the fields would break the match with VertexElements.
    /// </summary>
    public struct VertexMultitextured
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector4 TextureCoordinate;
        public Vector4 TexWeights;

        public static int SizeInBytes = (3 + 3 + 4 + 4) * sizeof(float); // 56
        /// <summary>
        /// Both Vector4 fields are exposed as texture coordinates, usage 0 for the tiling
        /// coordinate and usage 1 for the four blend weights, which is how the shader tells them
        /// apart.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]
{
   new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position,0),
   new VertexElement(3 * sizeof(float), VertexElementFormat.Vector3,VertexElementUsage.Normal,0),
   new VertexElement(2 * 3 * sizeof(float), VertexElementFormat.Vector4,VertexElementUsage.TextureCoordinate,0),
   new VertexElement(2 * 3 * sizeof(float) + 4 * sizeof(float), VertexElementFormat.Vector4,VertexElementUsage.TextureCoordinate,1)
};
    }
    class Terrain
    {
        /// <summary>
        /// Grid size in pixels of the height map; every other map is read with these same
        /// dimensions.
        /// </summary>
        int terrain_width;
        int terrain_length;
        float[,] height_data;
        /// <summary>
        /// Per-pixel blend weights from the four weight maps, indexed [x, z] like height_data.
        /// </summary>
        float[,] tex0_data, tex1_data, tex2_data, tex3_data;

        VertexBuffer terrain_vertex_buffer;
        IndexBuffer terrain_index_buffer;
        /// <summary>
        /// Sized to the grid in set_up_terrain_vertices; draw_terrain uses only its length as the
        /// vertex count.
        /// </summary>
        VertexMultitextured[] vertices;
        /// <summary>
        /// Filled by set_up_terrain_indices; draw_terrain divides its length by three to get the
        /// triangle count.
        /// </summary>
        int[] indices;
        Texture2D tex0, tex1, tex2, tex3;
        Texture2D tex0map, tex1map, tex2map, tex3map;

        /// <summary>
        /// Divisor for texture coordinates: a vertex at x = 100 gets coordinate 2.0, so one texture
        /// span covers 50 grid cells.
        /// </summary>
        float terrainDetail = 50;

        Texture2D height_map;

        Effect effect;
        GraphicsDevice device;
        public Terrain(
                        GraphicsDevice device,
                        Effect effect,
                        Texture2D height_map,
                        Texture2D tex0,
                        Texture2D tex1,
                        Texture2D tex2,
                        Texture2D tex3,
                        Texture2D tex0map,
                        Texture2D tex1map,
                        Texture2D tex2map,
                        Texture2D tex3map
                        )
        {
            this.device = device;

            terrain_width = height_map.Width;
            terrain_length = height_map.Height;
            this.height_map = height_map;
            this.tex0 = tex0;
            this.tex1 = tex1;
            this.tex2 = tex2;
            this.tex3 = tex3;
            this.tex0map = tex0map;
            this.tex1map = tex1map;
            this.tex2map = tex2map;
            this.tex3map = tex3map;
            // Must come before the vertex setup, which reads height_data and the four weight
            // grids.
            load_map_data();

            VertexMultitextured[] v = set_up_terrain_vertices();
            int[] i = set_up_terrain_indices();
            // Normals need both the final positions and the triangle list, so this runs after both
            // are built.
            v = calculate_normals(v, i);
            copy_to_terrain_buffers(v, i);

            this.effect = effect;

        }

        private void load_map_data()
        {
            // Red values from 0 to 255, scaled by 0.2, give heights from 0 to 51 units.
            height_data = load_texmap(height_map, terrain_width, terrain_length, 0.2f);
            // Weights keep the raw 0 to 255 scale; they are normalized per vertex later, so only
            // their ratios matter.
            tex0_data = load_texmap(tex0map, terrain_width, terrain_length, 1.0f);
            tex1_data = load_texmap(tex1map, terrain_width, terrain_length, 1.0f);
            tex2_data = load_texmap(tex2map, terrain_width, terrain_length, 1.0f);
            tex3_data = load_texmap(tex3map, terrain_width, terrain_length, 1.0f);
        }

        // Samples the R component of the image in the texture and gets it grayscale value.
        float[,] load_texmap(Texture2D tex, int w, int l, float scale)
        {
            // The pixel array is sized from w and l, so every map is read as a w by l image, with
            // pixel (x, z) at element x + z * w in row order.
            float[,] data = new float[w, l];
            Color[] ca = new Color[w * l];
            tex.GetData<Color>(ca);

            for (int x = 0; x < w; x++)
                for (int z = 0; z < l; z++)
                    data[x, z] = ca[x + z * w].R * scale;

            return data;
        }

        // Sets up the vertex array from our loaded terrain data.
        VertexMultitextured[] set_up_terrain_vertices()
        {
            // Each grid point becomes one vertex at index x + z * terrain_width, matching the
            // pixel order of the maps.
            VertexMultitextured[] temp_vertices = new VertexMultitextured[terrain_width * terrain_length];

            vertices = new VertexMultitextured[terrain_width * terrain_length];

            for (int x = 0; x < terrain_width; x++)
                for (int z = 0; z < terrain_length; z++)
                {
                    // Pixel row z is placed at depth -z, so the grid extends toward negative Z.
                    temp_vertices[x + z * terrain_width].Position = new Vector3(x, height_data[x, z], -z);
                    temp_vertices[x + z * terrain_width].TextureCoordinate.X = x / terrainDetail;
                    temp_vertices[x + z * terrain_width].TextureCoordinate.Y = z / terrainDetail;
                    temp_vertices[x + z * terrain_width].TexWeights.X = tex0_data[x, z];
                    temp_vertices[x + z * terrain_width].TexWeights.Y = tex1_data[x, z];
                    temp_vertices[x + z * terrain_width].TexWeights.Z = tex2_data[x, z];
                    temp_vertices[x + z * terrain_width].TexWeights.W = tex3_data[x, z];

                    // Dividing by this sum makes the four weights add up to 1; for example, red
                    // values 255, 51, 0 and 0 sum to 306 and become about 0.83, 0.17, 0 and 0.
                    float total =
                                 temp_vertices[x + z * terrain_width].TexWeights.X;

                    total += temp_vertices[x + z * terrain_width].TexWeights.Y;

                    total += temp_vertices[x + z * terrain_width].TexWeights.Z;

                    total += temp_vertices[x + z * terrain_width].TexWeights.W;

                    // Where all four are zero, the four textures weigh the same.
                    if (total == 0)
                    {
                        temp_vertices[x + z * terrain_width].TexWeights = Vector4.One;
                        total = 4;
                    }

                    temp_vertices[x + z * terrain_width].TexWeights.X /= total;

                    temp_vertices[x + z * terrain_width].TexWeights.Y /= total;

                    temp_vertices[x + z * terrain_width].TexWeights.Z /= total;

                    temp_vertices[x + z * terrain_width].TexWeights.W /= total;
                }

            return temp_vertices;
        }

        // Normal calculation for each vertex based on the indices connected to it.
        VertexMultitextured[] calculate_normals(
                                 VertexMultitextured[] vertices,
                                 int[] indices)
        {
            // Normals are reset here because the loop below accumulates them with +=.
            for (int i = 0; i < vertices.Length; i++)
                vertices[i].Normal = Vector3.Zero;

            for (int i = 0; i < indices.Length / 3; i++)
            {
                int index0 = indices[i * 3];
                int index1 = indices[i * 3 + 1];
                int index2 = indices[i * 3 + 2];

                // The cross product is left unnormalized, so larger triangles contribute more to
                // each shared vertex. On flat ground, the first triangle of a cell has ld at
                // (0,0,-1), ru at (1,0,0) and lu at (0,0,0). That gives side0 (0,0,-1), side1
                // (-1,0,-1) and a normal of (0,1,0), pointing up.
                Vector3 side0 = vertices[index0].Position - vertices[index2].Position;
                Vector3 side1 = vertices[index0].Position - vertices[index1].Position;
                Vector3 normal = Vector3.Cross(side0, side1);

                vertices[index0].Normal += normal;
                vertices[index1].Normal += normal;
                vertices[index2].Normal += normal;
            }

            // After summing, each vertex normal is the area-weighted average direction of the
            // triangles that share it.
            for (int i = 0; i < vertices.Length; i++)
                vertices[i].Normal.Normalize();

            return vertices;
        }
        // create the appropriate index numbers for the triangles created from the vertices.
        // Each triangle has three vertices so indices to vertices are defined here.
        int[] set_up_terrain_indices()
        {
            int idx = 0;
            // Each grid cell gets two triangles, which is six indices; a 3 by 3 map has 4 cells,
            // 24 indices and 8 triangles.
            indices = new int[(terrain_width - 1) * (terrain_length - 1) * 6];

            for (int z = 0; z < terrain_length - 1; z++)
                for (int x = 0; x < terrain_width - 1; x++)
                {
                    // Corners of the cell: lu and ru lie on row z, and ld and rd on row z + 1.
                    int lu = x + z * (terrain_width);
                    int ru = (x + 1) + z * (terrain_width);
                    int ld = x + (z + 1) * (terrain_width);
                    int rd = (x + 1) + (z + 1) * (terrain_width);

                    // Both triangles start at ld and list their corners in the same winding, which
                    // makes the face normals from calculate_normals point upward on flat ground.
                    indices[idx++] = ld;
                    indices[idx++] = ru;
                    indices[idx++] = lu;

                    indices[idx++] = ld;
                    indices[idx++] = rd;
                    indices[idx++] = ru;

                }

            return indices;
        }

        // take the vertices and the indices and store them in the appropriate buffers.
        void copy_to_terrain_buffers(VertexMultitextured[] vertices, int[] indices)
        {
            // The declaration is built from VertexElements, so the buffer stride follows that
            // array.
            VertexDeclaration vertexDeclaration = new VertexDeclaration(VertexMultitextured.VertexElements);
            terrain_vertex_buffer = new VertexBuffer(device, vertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
            terrain_vertex_buffer.SetData(vertices);

            // Indices are 32-bit ints, so the vertex count may exceed what 16-bit indices can
            // address.
            terrain_index_buffer = new IndexBuffer(device, typeof(int), indices.Length, BufferUsage.WriteOnly);
            terrain_index_buffer.SetData(indices);
        }

        // Draws the terrain buffers. It also sets the shader parameters to display the whole thing realistically.
        public void draw_terrain(Matrix view_matrix, Matrix projection_matrix, Matrix world_matrix)
        {
            // The effect must provide a technique named MultiTextured and every parameter set
            // below.
            effect.CurrentTechnique = effect.Techniques["MultiTextured"];


            effect.Parameters["xTexture0"].SetValue(tex0);
            effect.Parameters["xTexture1"].SetValue(tex1);
            effect.Parameters["xTexture2"].SetValue(tex2);
            effect.Parameters["xTexture3"].SetValue(tex3);
            effect.Parameters["xWorld"].SetValue(world_matrix);
            effect.Parameters["xView"].SetValue(view_matrix);
            effect.Parameters["xProjection"].SetValue(projection_matrix);



            // Lighting is fixed: an ambient level of 0.1 and a light pointing down and toward
            // negative X and Z.
            effect.Parameters["xEnableLighting"].SetValue(true);
            effect.Parameters["xAmbient"].SetValue(0.1f);
            effect.Parameters["xLightDirection"].SetValue(new Vector3(-0.5f, -1.0f, -0.5f));




            // Buffers are bound and the draw is issued inside the loop, once for each pass the
            // technique defines.
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();

                device.Indices = terrain_index_buffer;
                device.SetVertexBuffer(terrain_vertex_buffer);

                // Draws the grid's vertices as a triangle list starting at index 0; the primitive
                // count, indices.Length / 3, is two per grid cell.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices.Length, 0, indices.Length / 3);
                
            }
        }
    }
}
