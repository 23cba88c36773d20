#version 330
in vec3 vNormalMC;

out vec4 outputColor;

void main(void)
{
    outputColor = vec4(abs(normalize(vNormalMC)), 1.0);
}
