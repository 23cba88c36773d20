#version 330
// One line along the normal from each corner of each triangle; its length is a fixed share of
// the distance to the camera, so normals stay visible at any zoom.
layout(triangles) in;
layout(line_strip, max_vertices = 6) out;

in vec3 normalGeom[];

uniform mat4 uModelViewProjectionMatrix;
uniform mat4 uModelViewMatrix;
uniform vec3 uCameraPositionMC;

void main(void)
{
    for (int i = 0; i < 3; i++)
    {
        vec4 position = gl_in[i].gl_Position;
        float normalLength = 0.03 * length(uCameraPositionMC - (uModelViewMatrix * position).xyz);
        gl_Position = uModelViewProjectionMatrix * position;
        EmitVertex();
        gl_Position = uModelViewProjectionMatrix * (position + vec4(normalize(normalGeom[i]) * normalLength, 0.0));
        EmitVertex();
        EndPrimitive();
    }
}
