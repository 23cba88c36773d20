#version 330
in vec3 vNormalMC;
in vec2 vTexCoord;
in vec4 vColor;

uniform bool uDoLightCalculations;
uniform bool uBlendColorAndTexture;
uniform bool uNightMode;
uniform bool uDoubleSided;
uniform bool uHasVertexColor;
uniform vec3 uLightDirectionMC;
uniform float uDiffuseLightStrength;
uniform float uAmbientLightStrength;
uniform vec4 uDiffuseColor;
uniform bool uHasDiffuseTexture;
uniform sampler2D uDiffuseTexture;

out vec4 outputColor;

void main(void)
{
    vec4 base = uDiffuseColor;
    if (uHasDiffuseTexture)
    {
        vec4 texel = texture(uDiffuseTexture, vTexCoord);
        base = uBlendColorAndTexture ? vec4(mix(texel.rgb, uDiffuseColor.rgb, 0.5), texel.a) : texel * uDiffuseColor;
    }
    if (uHasVertexColor)
        base *= vColor;
    if (uDoLightCalculations)
    {
        vec3 normal = normalize(vNormalMC);
        if (uDoubleSided && !gl_FrontFacing)
            normal = -normal;
        float light = uAmbientLightStrength + uDiffuseLightStrength * max(dot(normal, uLightDirectionMC), 0.0);
        base.rgb *= light * (uNightMode ? 0.15 : 1.0);
    }
    outputColor = base;
}
