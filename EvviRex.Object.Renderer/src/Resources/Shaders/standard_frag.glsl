#version 330
in vec3 vPositionMC;
in vec3 vNormalMC;
in vec3 vTangentMC;
in vec3 vBiTangentMC;
in vec2 vTexCoord;
in vec4 vColor;

uniform bool uDoLightCalculations;
uniform bool uBlendColorAndTexture;
uniform bool uNightMode;
uniform bool uDoubleSided;
uniform bool uHasVertexColor;
uniform vec3 uLightDirectionMC;
uniform vec3 uCameraPositionMC;
uniform float uDiffuseLightStrength;
uniform float uAmbientLightStrength;
uniform vec4 uDiffuseColor;
uniform vec4 uSpecularColor;
uniform float uSpecularPower;
uniform bool uHasDiffuseTexture;
uniform sampler2D uDiffuseTexture;
uniform bool uHasNormalTexture;
uniform sampler2D uNormalTexture;
uniform vec2 uNormalTextureScale;
uniform bool uHasSpecularTexture;
uniform sampler2D uSpecularTexture;
uniform bool uHasEmissiveTexture;
uniform sampler2D uEmissiveTexture;
uniform int uNumSpotLight;
uniform float uSpotLightOuterCone[16];
uniform float uSpotLightInnerCone[16];
uniform vec3 uSpotLightDirMC[16];
uniform vec3 uSpotLightPosMC[16];
uniform vec4 uSpotLightColor[16];
uniform float uSpotLightRange[16];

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
    if (!uDoLightCalculations)
    {
        outputColor = base;
        return;
    }

    vec3 normal = normalize(vNormalMC);
    if (uDoubleSided && !gl_FrontFacing)
        normal = -normal;
    if (uHasNormalTexture)
    {
        vec3 bump = texture(uNormalTexture, vTexCoord).xyz * 2.0 - 1.0;
        bump.xy *= uNormalTextureScale;
        normal = normalize(normalize(vTangentMC) * bump.x + normalize(vBiTangentMC) * bump.y + normal * bump.z);
    }
    float diffuse = max(dot(normal, uLightDirectionMC), 0.0);
    vec3 toCamera = normalize(uCameraPositionMC - vPositionMC);
    vec3 specularColor = uHasSpecularTexture ? texture(uSpecularTexture, vTexCoord).rgb : uSpecularColor.rgb;
    float specular = diffuse > 0.0 ? pow(max(dot(reflect(-uLightDirectionMC, normal), toCamera), 0.0), max(uSpecularPower, 1.0)) : 0.0;
    float daylight = uNightMode ? 0.15 : 1.0;
    vec3 color = daylight * (base.rgb * (uAmbientLightStrength + uDiffuseLightStrength * diffuse) + uDiffuseLightStrength * specular * specularColor);

    for (int i = 0; i < uNumSpotLight; i++)
    {
        vec3 toLight = uSpotLightPosMC[i] - vPositionMC;
        float dist = length(toLight);
        float cone = smoothstep(uSpotLightOuterCone[i], uSpotLightInnerCone[i], dot(-toLight / dist, normalize(uSpotLightDirMC[i])));
        color += base.rgb * uSpotLightColor[i].rgb * uSpotLightColor[i].a * cone * clamp(1.0 - dist / uSpotLightRange[i], 0.0, 1.0);
    }
    if (uNightMode && uHasEmissiveTexture)
        color += texture(uEmissiveTexture, vTexCoord).rgb;
    outputColor = vec4(color, base.a);
}
