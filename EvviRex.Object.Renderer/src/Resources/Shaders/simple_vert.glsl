#version 330
layout(location = 0) in vec3 aVertex;
in vec3 aNormal;
in vec2 aTexCoord0;
in vec4 aColor;

uniform mat4 uModelViewProjectionMatrix;
uniform mat4 uModelViewMatrix;

out vec3 vNormalMC;
out vec2 vTexCoord;
out vec4 vColor;

void main(void)
{
    gl_Position = uModelViewProjectionMatrix * vec4(aVertex, 1.0);
    vNormalMC = normalize(mat3(uModelViewMatrix) * aNormal);
    vTexCoord = aTexCoord0;
    vColor = aColor;
}
