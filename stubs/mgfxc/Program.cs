// Stand-in for MonoGame's effect compiler, mgfxc, which cannot run on these machines (it needs
// Windows, or Wine with Windows' Direct3D compiler). It reads no HLSL: it holds the MultiTextured
// technique of src/Content/effects.fx translated by hand to GLSL 1.10, and writes it to the file
// named by its argument in the OpenGL MGFX layout that MonoGame's Effect(GraphicsDevice, byte[]) reads.
//
//     dotnet run --project stubs/mgfxc -- src/Content/effects.mgfxo
using System.IO;
using System.Text;

static class Mgfxc
{
    // Matrices arrive transposed: vec4 k of a matrix is column k + 1 of the XNA matrix, so
    // HLSL's mul(v, M) is v * M here. posFixup and the lines that use it are MonoGame's.
    const string VertexShader = @"
uniform vec4 vs_uniforms_vec4[12];
uniform vec4 posFixup;
attribute vec4 inPosition;
attribute vec3 inNormal;
attribute vec4 inTextureCoordinate;
attribute vec4 inTexWeights;
varying vec3 normal;
varying vec4 textureCoordinate;
varying vec4 texWeights;

void main()
{
    mat4 world = mat4(vs_uniforms_vec4[0], vs_uniforms_vec4[1], vs_uniforms_vec4[2], vs_uniforms_vec4[3]);
    mat4 view = mat4(vs_uniforms_vec4[4], vs_uniforms_vec4[5], vs_uniforms_vec4[6], vs_uniforms_vec4[7]);
    mat4 projection = mat4(vs_uniforms_vec4[8], vs_uniforms_vec4[9], vs_uniforms_vec4[10], vs_uniforms_vec4[11]);

    gl_Position = inPosition * world * view * projection;
    normal = (vec4(inNormal, 0.0) * world).xyz;
    textureCoordinate = inTextureCoordinate;
    texWeights = inTexWeights;

    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
";

    // ps_uniforms_vec4: [0] xLightDirection, [1].x xAmbient, [2].x xEnableLighting.
    const string PixelShader = @"
uniform vec4 ps_uniforms_vec4[3];
uniform sampler2D xTexture0;
uniform sampler2D xTexture1;
uniform sampler2D xTexture2;
uniform sampler2D xTexture3;
varying vec3 normal;
varying vec4 textureCoordinate;
varying vec4 texWeights;

void main()
{
    vec4 color = texture2D(xTexture0, textureCoordinate.xy) * texWeights.x;
    color += texture2D(xTexture1, textureCoordinate.xy) * texWeights.y;
    color += texture2D(xTexture2, textureCoordinate.xy) * texWeights.z;
    color += texture2D(xTexture3, textureCoordinate.xy) * texWeights.w;

    if (ps_uniforms_vec4[2].x != 0.0)
        color.rgb *= clamp(clamp(dot(normal, normalize(-ps_uniforms_vec4[0].xyz)), 0.0, 1.0) + ps_uniforms_vec4[1].x, 0.0, 1.0);

    gl_FragColor = color;
}
";

    // EffectParameterClass and EffectParameterType values.
    const byte Scalar = 0, Vector = 1, Matrix = 2, Object = 3;
    const byte Bool = 1, Single = 3, Texture2D = 7;

    static void Main(string[] args)
    {
        using (BinaryWriter w = new BinaryWriter(File.Create(args[0])))
        {
            // Header: OpenGL profile and the key the device caches this effect's shaders by.
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Write((byte)10);
            w.Write((byte)0);
            w.Write(0x7E44A1);

            // Constant buffers: parameter index and byte offset of each value.
            w.Write(2);
            w.Write("vs_uniforms_vec4");
            w.Write((short)192);
            w.Write(3);
            for (int i = 0; i < 3; i++) { w.Write(i); w.Write((ushort)(i * 64)); }
            w.Write("ps_uniforms_vec4");
            w.Write((short)48);
            w.Write(3);
            for (int i = 0; i < 3; i++) { w.Write(3 + i); w.Write((ushort)(i * 16)); }

            // Shaders. Vertex attributes: name, VertexElementUsage (Position 0, TextureCoordinate 2,
            // Normal 3) and usage index, as VertexMultitextured.VertexElements feeds them.
            w.Write(2);
            Shader(w, true, VertexShader, 0, 0);
            w.Write((byte)4);
            Attribute(w, "inPosition", 0, 0);
            Attribute(w, "inNormal", 3, 0);
            Attribute(w, "inTextureCoordinate", 2, 0);
            Attribute(w, "inTexWeights", 2, 1);
            Shader(w, false, PixelShader, 4, 1);
            w.Write((byte)0);

            w.Write(10);
            Parameter(w, Matrix, Single, "xWorld", 4, 4);
            Parameter(w, Matrix, Single, "xView", 4, 4);
            Parameter(w, Matrix, Single, "xProjection", 4, 4);
            Parameter(w, Vector, Single, "xLightDirection", 1, 3);
            Parameter(w, Scalar, Single, "xAmbient", 1, 1);
            Parameter(w, Scalar, Bool, "xEnableLighting", 1, 1);
            for (int i = 0; i < 4; i++)
                Parameter(w, Object, Texture2D, "xTexture" + i, 0, 0);

            // One technique of one pass: vertex shader 0, pixel shader 1, no states of its own.
            w.Write(1);
            w.Write("MultiTextured");
            w.Write(0);
            w.Write(1);
            w.Write("Pass0");
            w.Write(0);
            w.Write(0);
            w.Write(1);
            w.Write(false);
            w.Write(false);
            w.Write(false);

            w.Write(Encoding.ASCII.GetBytes("MGFX"));
        }
    }

    // Writes a shader's GLSL, its samplers (texture i in slot i, taken from parameter 6 + i,
    // keeping the device's sampler state) and its constant buffer; its attributes follow.
    static void Shader(BinaryWriter w, bool isVertexShader, string glsl, int samplers, byte constantBuffer)
    {
        w.Write(isVertexShader);
        byte[] code = Encoding.ASCII.GetBytes(glsl);
        w.Write(code.Length);
        w.Write(code);
        w.Write((byte)samplers);
        for (int i = 0; i < samplers; i++)
        {
            w.Write((byte)0);
            w.Write((byte)i);
            w.Write((byte)i);
            w.Write(false);
            w.Write("xTexture" + i);
            w.Write((byte)(6 + i));
        }
        w.Write((byte)1);
        w.Write(constantBuffer);
    }

    static void Attribute(BinaryWriter w, string name, byte usage, byte usageIndex)
    {
        w.Write(name);
        w.Write(usage);
        w.Write(usageIndex);
        w.Write((short)0);
    }

    // Writes a parameter with no annotations, elements or members; numbers start at zero.
    static void Parameter(BinaryWriter w, byte parameterClass, byte type, string name, byte rows, byte columns)
    {
        w.Write(parameterClass);
        w.Write(type);
        w.Write(name);
        w.Write("");
        w.Write(0);
        w.Write(rows);
        w.Write(columns);
        w.Write(0);
        w.Write(0);
        if (type != Texture2D)
            w.Write(new byte[rows * columns * sizeof(float)]);
    }
}
