#version 330
// The renderer gives each part its number as a colour (IntColorConversion).
uniform vec4 uDiffuseColor;

out vec4 outputColor;

void main(void)
{
    outputColor = vec4(uDiffuseColor.rgb, 1.0);
}
