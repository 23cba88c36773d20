#version 330
// Green where the texture keeps its proportions on the surface, red or blue where it is
// stretched along one screen direction more than the other.
in vec3 vPositionMC;
in vec2 vTexCoord;

out vec4 outputColor;

void main(void)
{
    float ratio = (length(dFdx(vTexCoord)) * length(dFdy(vPositionMC)) + 1e-9)
                / (length(dFdy(vTexCoord)) * length(dFdx(vPositionMC)) + 1e-9);
    float distortion = abs(log2(ratio));
    outputColor = vec4(ratio > 1.0 ? distortion : 0.0, clamp(1.0 - distortion, 0.0, 1.0), ratio < 1.0 ? distortion : 0.0, 1.0);
}
