#version 330
layout(location = 0) in vec3 aVertex;
in vec3 aNormal;

out vec3 normalGeom;

void main(void)
{
    gl_Position = vec4(aVertex, 1.0);
    normalGeom = aNormal;
}
