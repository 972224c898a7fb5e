// The terrain's effect: four ground textures blended by per-vertex weights and lit by one
// directional light. Terrain.draw_terrain sets every parameter below.

float4x4 xWorld;
float4x4 xView;
float4x4 xProjection;

float3 xLightDirection;
float xAmbient;
bool xEnableLighting;

Texture2D xTexture0;
sampler TextureSampler0 = sampler_state { Texture = <xTexture0>; };
Texture2D xTexture1;
sampler TextureSampler1 = sampler_state { Texture = <xTexture1>; };
Texture2D xTexture2;
sampler TextureSampler2 = sampler_state { Texture = <xTexture2>; };
Texture2D xTexture3;
sampler TextureSampler3 = sampler_state { Texture = <xTexture3>; };

struct MultiTexturedVertexToPixel
{
    float4 Position : POSITION;
    float3 Normal : TEXCOORD0;
    float4 TextureCoordinate : TEXCOORD1;
    float4 TexWeights : TEXCOORD2;
};

MultiTexturedVertexToPixel MultiTexturedVS(float4 inPosition : POSITION, float3 inNormal : NORMAL,
                                           float4 inTextureCoordinate : TEXCOORD0, float4 inTexWeights : TEXCOORD1)
{
    MultiTexturedVertexToPixel output;

    output.Position = mul(mul(mul(inPosition, xWorld), xView), xProjection);
    output.Normal = mul(inNormal, (float3x3)xWorld);
    output.TextureCoordinate = inTextureCoordinate;
    output.TexWeights = inTexWeights;

    return output;
}

float4 MultiTexturedPS(MultiTexturedVertexToPixel input) : COLOR0
{
    float4 color = tex2D(TextureSampler0, input.TextureCoordinate.xy) * input.TexWeights.x;
    color += tex2D(TextureSampler1, input.TextureCoordinate.xy) * input.TexWeights.y;
    color += tex2D(TextureSampler2, input.TextureCoordinate.xy) * input.TexWeights.z;
    color += tex2D(TextureSampler3, input.TextureCoordinate.xy) * input.TexWeights.w;

    // xLightDirection is where the light travels; the surface is lit from the opposite side.
    if (xEnableLighting)
        color.rgb *= saturate(saturate(dot(input.Normal, normalize(-xLightDirection))) + xAmbient);

    return color;
}

technique MultiTextured
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 MultiTexturedVS();
        PixelShader = compile ps_2_0 MultiTexturedPS();
    }
}
