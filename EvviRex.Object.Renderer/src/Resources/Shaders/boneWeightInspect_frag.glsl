#version 330
// Blue where the active bone has no weight, red where it has full weight.
in float vBoneWeight;

out vec4 outputColor;

void main(void)
{
    outputColor = vec4(mix(vec3(0.0, 0.0, 1.0), vec3(1.0, 0.0, 0.0), clamp(vBoneWeight, 0.0, 1.0)), 1.0);
}
