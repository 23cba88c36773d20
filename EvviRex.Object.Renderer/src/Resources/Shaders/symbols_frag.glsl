#version 330
in vec3 vColor;

out vec4 outputColor;

void main(void)
{
    outputColor = vec4(vColor, 1.0);
}
