#version 330
layout(location = 0) in vec3 aVertex;
in vec3 aColor;

uniform mat4 uModelViewProjectionMatrix;

out vec3 vColor;

void main(void)
{
    gl_Position = uModelViewProjectionMatrix * vec4(aVertex, 1.0);
    vColor = aColor;
}
