#version 330
// Shared by the standard, inspect and select programs. The modelview matrix holds the node
// transforms only (the camera is in the projection), so it maps to model coordinates (MC).
layout(location = 0) in vec3 aVertex;
in vec3 aNormal;
in vec3 aTangent;
in vec3 aBiTangent;
in vec2 aTexCoord0;
in vec2 aTexCoord1;
in vec4 aWeight;
in ivec4 aBoneIndex;
in vec4 aColor;

uniform mat4 uModelViewProjectionMatrix;
uniform mat4 uModelViewMatrix;
uniform bool uSkinnedMesh;
uniform mat4 uBoneMatrix[128];
uniform int uActiveBone;
uniform int uRenderUV;

out vec3 vPositionMC;
out vec3 vNormalMC;
out vec3 vTangentMC;
out vec3 vBiTangentMC;
out vec2 vTexCoord;
out vec4 vColor;
out float vBoneWeight;

void main(void)
{
    vec4 position = vec4(aVertex, 1.0);
    vec4 normal = vec4(aNormal, 0.0);
    vBoneWeight = 0.0;
    if (uSkinnedMesh)
    {
        mat4 skin = mat4(0.0);
        for (int i = 0; i < 4; i++)
        {
            skin += aWeight[i] * uBoneMatrix[aBoneIndex[i]];
            if (aBoneIndex[i] == uActiveBone)
                vBoneWeight += aWeight[i];
        }
        position = skin * position;
        normal = skin * normal;
    }
    vPositionMC = (uModelViewMatrix * position).xyz;
    vNormalMC = normalize(mat3(uModelViewMatrix) * normal.xyz);
    vTangentMC = mat3(uModelViewMatrix) * aTangent;
    vBiTangentMC = mat3(uModelViewMatrix) * aBiTangent;
    vTexCoord = uRenderUV == 1 ? aTexCoord1 : aTexCoord0;
    vColor = aColor;
    gl_Position = uModelViewProjectionMatrix * position;
}
