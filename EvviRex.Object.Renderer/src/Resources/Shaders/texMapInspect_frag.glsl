#version 330
// The texture coordinates of the chosen channel (uRenderUV) as red and green.
in vec2 vTexCoord;

out vec4 outputColor;

void main(void)
{
    outputColor = vec4(fract(vTexCoord), 0.0, 1.0);
}
