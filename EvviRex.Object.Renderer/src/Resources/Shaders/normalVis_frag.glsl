#version 330
uniform vec4 uDiffuseColor;

out vec4 outputColor;

void main(void)
{
    outputColor = vec4(uDiffuseColor.rgb, 1.0);
}
