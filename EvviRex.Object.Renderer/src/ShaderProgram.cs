/*
 * Compiles GLSL vertex, optional geometry and fragment sources supplied by subclasses into one
 * OpenGL program, then caches the locations of a fixed set of uniform and vertex attribute names.
 * The constructor runs the steps in a set order: it registers with the event distributor, builds
 * the program, and then looks up uniforms and attributes. The subclass source methods are
 * therefore called from the base constructor, before any derived constructor body runs. Compile
 * and link logs are split into lines, raised as log events and collected into an error list, and a
 * failed build leaves the program handle at -1. The uniform setters convert doubles to float and
 * do nothing for a name whose location was not cached.
 */
using EvviRex.Interfaces.Events;
using OpenTK.Graphics.OpenGL;
using OpenTK;

namespace EvviRex.Object.Renderer;

/// <summary>
/// Shader program.
/// </summary>
public abstract class ShaderProgram : ITransmitEventLogMessages
{
    /// <summary>
    /// An empty string skips a stage. An empty or failing vertex or fragment source makes the whole
    /// program -1, while an empty geometry source only leaves that stage out.
    /// </summary>
    protected abstract string GetVertexShaderCode();
    protected abstract string GetGeometryShaderCode();
    protected abstract string GetFragmentShaderCode();
    public abstract string GetShaderName();

    /// <summary>
    /// Holds only names whose location was not -1. Names the linked shader does not use as active
    /// uniforms are absent, so setters for them do nothing.
    /// </summary>
    private readonly Dictionary<string, int> _uniformLocs;
    private readonly Dictionary<string, int> _attributeLocs;
    /// <summary>
    /// The linked GL program handle, or -1 when a required stage failed to compile or linking
    /// failed.
    /// </summary>
    private int _program;
    /// <summary>
    /// Holds every non-empty log line reported, including warnings when ShowShaderWarnings is on,
    /// so it can be non-empty even when HasErrors is false.
    /// </summary>
    private readonly List<string> _errorList;

    public event EventLogMessages? EventLogMessages;

    /// <summary>
    /// Wraps the message in a one-element list tagged with "ShaderProgram", the current local time
    /// and an empty final field, and does nothing when no handler is attached.
    /// </summary>
    private void RaiseLogEvent(string message, EventLogLevel level)
    {
        if (EventLogMessages == null)
        {
            return;
        }

        List<EventLogMessage> list = [new EventLogMessage(message, "ShaderProgram", DateTime.Now, level, string.Empty)];
        EventLogMessages.Invoke(list);
    }

    protected ShaderProgram()
    {
        _uniformLocs = [];
        _attributeLocs = [];
        _errorList = [];
        EventDistributor.Instance.RegisterComponent(this);
        InitShaderProgram();
        // The uniform and attribute lookups pass _program, so they must run after
        // InitShaderProgram has set it.
        InitializeShaderUniforms();
        InitializeShaderAttributes();
    }

    /// <summary>
    /// Runs on the finalizer thread at a time chosen by the garbage collector, so unregistering is
    /// not tied to when the program stops being used.
    /// </summary>
    ~ShaderProgram()
    {
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    private void InitShaderProgram()
    {
        // Each stage is compiled on its own, and -1 means either empty source or a failed compile.
        int vsh = InitializeShader(ShaderType.VertexShader, GetVertexShaderCode());
        int gsh = InitializeShader(ShaderType.GeometryShader, GetGeometryShaderCode());
        int fsh = InitializeShader(ShaderType.FragmentShader, GetFragmentShaderCode());
        // Only the vertex and fragment results decide whether linking is attempted. A gsh of -1
        // just leaves the geometry stage unattached in CreateProgram.
        if (vsh != -1 && fsh != -1)
        {
            CreateProgram(vsh, gsh, fsh);
        }
        else
        {
            _program = -1;
        }
    }

    /// <summary>
    /// Reflects only the program handle, so warnings collected in GetErrors do not make this true.
    /// </summary>
    public bool HasErrors()
    {
        return _program == -1;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers see lines added later and can change
    /// its contents.
    /// </summary>
    public List<string> GetErrors()
    {
        return _errorList;
    }

    /// <summary>
    /// Binds this program as current, and the GL.Uniform calls in the setters act on the bound
    /// program, so call this before setting uniforms.
    /// </summary>
    public void Use()
    {
        GL.UseProgram(_program);
    }

    private int InitializeShader(ShaderType shaderType, string shaderCode)
    {
        int shader = -1;
        if (shaderCode.Length > 0)
        {
            shader = GL.CreateShader(shaderType);
            string[] sourceArr = [shaderCode];
            // Passes the string length explicitly so GL reads exactly that many characters instead
            // of looking for a terminator.
            int[] intArr = [sourceArr[0].Length];
            GL.ShaderSource(shader, 1, sourceArr, intArr);
            GL.CompileShader(shader);
            // On a failed compile the returned handle becomes -1, which InitShaderProgram treats
            // the same as an absent stage.
            shader = CheckShaderCompileStatus(shader, shaderType);
        }

        return shader;
    }

    private void CreateProgram(int vertexShader, int geomShader, int fragShader)
    {
        _program = GL.CreateProgram();
        GL.AttachShader(_program, vertexShader);
        // A geometry handle of -1 means no geometry stage, so only vertex and fragment are
        // attached before linking.
        if (geomShader != -1)
        {
            GL.AttachShader(_program, geomShader);
        }

        GL.AttachShader(_program, fragShader);
        GL.LinkProgram(_program);
        // After linking, the status check replaces _program with -1 if the link failed.
        _program = CheckProgramStatus(_program, GetProgramParameterName.LinkStatus);
    }

    /// <summary>
    /// A name the shader does not declare as an active input is not stored, and
    /// GetAttributeLocation then returns -1 for it.
    /// </summary>
    private void InitializeShaderAttributes()
    {
        AddAttribute("aVertex", _program);
        AddAttribute("aNormal", _program);
        AddAttribute("aTangent", _program);
        AddAttribute("aBiTangent", _program);
        AddAttribute("aTexCoord0", _program);
        AddAttribute("aTexCoord1", _program);
        AddAttribute("aWeight", _program);
        AddAttribute("aBoneIndex", _program);
        AddAttribute("aColor", _program);
    }

    /// <summary>
    /// All subclasses share this one list. Dictionary.Add throws on a duplicate key, so each name
    /// must appear only once here.
    /// </summary>
    private void InitializeShaderUniforms()
    {
        AddUniform("uProjectionMatrix", _program);
        AddUniform("uModelViewMatrix", _program);
        AddUniform("uModelViewProjectionMatrix", _program);
        AddUniform("uCameraPositionMC", _program);
        AddUniform("uDoLightCalculations", _program);
        AddUniform("uBlendColorAndTexture", _program);
        AddUniform("uLightDirectionMC", _program);
        AddUniform("uDiffuseLightStrength", _program);
        AddUniform("uAmbientLightStrength", _program);
        AddUniform("uAmbientColor", _program);
        AddUniform("uDiffuseColor", _program);
        AddUniform("uSpecularColor", _program);
        AddUniform("uSpecularPower", _program);
        AddUniform("uHasDiffuseTexture", _program);
        AddUniform("uDiffuseTexture", _program);
        AddUniform("uHasDetailTexture", _program);
        AddUniform("uDetailTexture", _program);
        AddUniform("uDetailTextureScale", _program);
        AddUniform("uHasNormalTexture", _program);
        AddUniform("uNormalTexture", _program);
        AddUniform("uNormalTextureScale", _program);
        AddUniform("uHasSpecularTexture", _program);
        AddUniform("uSpecularTexture", _program);
        AddUniform("uSpecularMapPowerScale", _program);
        AddUniform("uHasEnvTexture", _program);
        AddUniform("uEnvTexture", _program);
        AddUniform("uReflectionScale", _program);
        AddUniform("uBlendEnvironmentBySpecularAlpha", _program);
        AddUniform("uBlendEnvironmentByInverseBaseAlpha", _program);
        AddUniform("uEmissiveColor", _program);
        AddUniform("uDayNightSwitch", _program);
        AddUniform("uHasEmissiveTexture", _program);
        AddUniform("uEmissiveTexture", _program);
        AddUniform("uEmissiveMode", _program);
        AddUniform("uNightMode", _program);
        AddUniform("uHasFresnelTexture", _program);
        AddUniform("uFresnelTexture", _program);
        AddUniform("uFresnelDiffuse", _program);
        AddUniform("uFresnelSpecular", _program);
        AddUniform("uFresnelReflection", _program);
        AddUniform("uHasMetalSmoothAOTexture", _program);
        AddUniform("uMetalSmoothAOTexture", _program);
        AddUniform("uHasBehindWindowTexture", _program);
        AddUniform("uBehindWindowTexture", _program);
        AddUniform("uAlphaTestFunction", _program);
        AddUniform("uAlphaTestThreshold", _program);
        AddUniform("uAssumeVerticalNormal", _program);
        AddUniform("uDoubleSided", _program);
        AddUniform("uBlendDiffuseByBaseAlpha", _program);
        AddUniform("uBlendDiffuseByInverseSpecularAlpha", _program);
        AddUniform("uSetFinalAlpha", _program);
        AddUniform("uFinalAlphaValue", _program);
        AddUniform("uSkinnedMesh", _program);
        AddUniform("uBoneMatrix", _program);
        AddUniform("uActiveBone", _program);
        AddUniform("uBoneWeightInspectShader", _program);
        AddUniform("uTextureDistortionShader", _program);
        AddUniform("uNumSpotLight", _program);
        AddUniform("uSpotLightOuterCone", _program);
        AddUniform("uSpotLightInnerCone", _program);
        AddUniform("uSpotLightFalloffExponent", _program);
        AddUniform("uSpotLightDirMC", _program);
        AddUniform("uSpotLightPosMC", _program);
        AddUniform("uSpotLightColor", _program);
        AddUniform("uSpotLightRange", _program);
        AddUniform("uIsPBRMaterial", _program);
        AddUniform("uTextureLayoutStyle", _program);
        AddUniform("uMetallic", _program);
        AddUniform("uRoughness", _program);
        AddUniform("uMetallicHasOcclusion", _program);
        AddUniform("uAlbedoAlphaHasSmooth", _program);
        AddUniform("uAlphaMode", _program);
        AddUniform("uHasVertexColor", _program);
        AddUniform("uNodeIndex", _program);
        AddUniform("uRenderUV", _program);
    }

    private int CheckShaderCompileStatus(int shader, ShaderType shaderType)
    {
        GL.GetShader(shader, ShaderParameter.CompileStatus, out int isShaderCompiled);
        bool hasError = isShaderCompiled == 0;
        // Example: a successful compile with ShowShaderWarnings off skips the log entirely and
        // returns the handle unchanged.
        if (hasError || Renderer3DSettings.Default.ShowShaderWarnings)
        {
            GL.GetShader(shader, ShaderParameter.InfoLogLength, out int logLength);
            GL.GetShaderInfoLog(shader, out string log);
            int length = log.Length;
            // A successful compile usually has an empty info log, so only a non-empty log is
            // reported.
            if (length > 0)
            {
                PrintErrorLog(log, hasError, shaderType.ToString());
            }

            if (hasError)
            {
                shader = -1;
            }
        }

        return shader;
    }

    /// <summary>
    /// Follows the same pattern as CheckShaderCompileStatus for whichever program parameter is
    /// passed, and labels the log source "program".
    /// </summary>
    private int CheckProgramStatus(int program, GetProgramParameterName checkFor)
    {
        GL.GetProgram(program, checkFor, out int isProgramCompiled);
        bool hasError = isProgramCompiled == 0;
        if (hasError || Renderer3DSettings.Default.ShowShaderWarnings)
        {
            GL.GetProgram(program, GetProgramParameterName.InfoLogLength, out int logLength);
            GL.GetProgramInfoLog(program, out string log);
            int length = log.Length;
            if (length > 0)
            {
                PrintErrorLog(log, hasError, "program");
            }

            if (hasError)
            {
                program = -1;
            }
        }

        return program;
    }

    private void AddAttribute(string name, int program)
    {
        int attributeLoc = GL.GetAttribLocation(program, name);
        if (attributeLoc != -1)
        {
            _attributeLocs.Add(name, attributeLoc);
        }
    }

    public int GetAttributeLocation(string name)
    {
        // Returns -1 for an unknown name, matching the GL convention for an absent attribute.
        return _attributeLocs.GetValueOrDefault(name, -1);
    }

    private void AddUniform(string name, int program)
    {
        int uniformLocation = GL.GetUniformLocation(program, name);
        if (uniformLocation != -1)
        {
            _uniformLocs.Add(name, uniformLocation);
        }
    }

    public void SetUniformFloatValue(string name, double val)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            GL.Uniform1(uniformLocation, Convert.ToSingle(val));
        }
    }

    /// <summary>
    /// Uploads count floats, so values must hold at least count entries or indexing throws. A count
    /// of 0 uploads an empty array.
    /// </summary>
    public void SetUniformFloatValue(string name, int count, double[] values)
    {
        if (!_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            return;
        }

        float[] floats = new float[count];
        for (int i = 0; i < count; i++)
        {
            floats[i] = Convert.ToSingle(values[i]);
        }

        GL.Uniform1(uniformLocation, count, floats);
    }

    public void SetUniformFloat2Values(string name, double val1, double val2)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            GL.Uniform2(uniformLocation, Convert.ToSingle(val1), Convert.ToSingle(val2));
        }
    }

    public void SetUniformFloat3Values(string name, double val1, double val2, double val3)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            GL.Uniform3(uniformLocation, Convert.ToSingle(val1), Convert.ToSingle(val2), Convert.ToSingle(val3));
        }
    }

    public void SetUniformFloat3Values(string name, int count, double[] values)
    {
        if (!_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            return;
        }

        // Flattens count vec3 values from consecutive x, y, z triples. For example, count 2 reads
        // values[0..5] into six floats.
        float[] floats = new float[count * 3];
        for (int i = 0; i < count; i++)
        {
            floats[3 * i] = Convert.ToSingle(values[3 * i]);
            floats[3 * i + 1] = Convert.ToSingle(values[3 * i + 1]);
            floats[3 * i + 2] = Convert.ToSingle(values[3 * i + 2]);
        }

        GL.Uniform3(uniformLocation, count, floats);
    }

    public void SetUniformFloat4Values(string name, double val1, double val2, double val3, double val4)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            GL.Uniform4(uniformLocation, Convert.ToSingle(val1), Convert.ToSingle(val2), Convert.ToSingle(val3), Convert.ToSingle(val4));
        }
    }

    public void SetUniformFloat4Values(string name, int count, double[] values)
    {
        if (!_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            return;
        }

        // Same as the vec3 overload with four components each. For example, count 2 reads
        // values[0..7] into eight floats.
        float[] floats = new float[count * 4];
        for (int i = 0; i < count; i++)
        {
            floats[4 * i] = Convert.ToSingle(values[4 * i]);
            floats[4 * i + 1] = Convert.ToSingle(values[4 * i + 1]);
            floats[4 * i + 2] = Convert.ToSingle(values[4 * i + 2]);
            floats[4 * i + 3] = Convert.ToSingle(values[4 * i + 3]);
        }

        GL.Uniform4(uniformLocation, count, floats);
    }

    public void SetUniformIntValue(string name, int val)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            GL.Uniform1(uniformLocation, val);
        }
    }

    public void SetUniformBoolValue(string name, bool val)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            // The bool is sent as integer 1 or 0 through Uniform1.
            GL.Uniform1(uniformLocation, val ? 1 : 0);
        }
    }

    public void SetUniformMatrixValue(string name, float[] val, int count)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            // val holds count 4x4 matrices of 16 floats each, uploaded without transposing.
            GL.UniformMatrix4(uniformLocation, count, false, val);
        }
    }

    public void SetUniformMatrix3Value(string name, Matrix3 mat)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            GL.UniformMatrix3(uniformLocation, false, ref mat);
        }
    }

    public void SetUniformMatrix4Value(string name, Matrix4 mat)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            GL.UniformMatrix4(uniformLocation, false, ref mat);
        }
    }

    public void SetUniformMatrix4Value(string name, float[] mat)
    {
        if (_uniformLocs.TryGetValue(name, out int uniformLocation))
        {
            // Uploads exactly one 4x4 matrix from the first 16 floats of mat, without transposing.
            GL.UniformMatrix4(uniformLocation, 1, false, mat);
        }
    }

    private void PrintErrorLog(string log, bool error, string shaderType)
    {
        // The header naming the shader and stage is always raised at Error level, even when the
        // log is only warnings.
        RaiseLogEvent(GetShaderName() + " " + shaderType, EventLogLevel.Error);
        // Splitting on each newline character yields empty entries between a carriage return and a
        // line feed, which the check below drops. For example, "a\r\nb" gives "a", "", "b", and
        // two lines are reported.
        string[] strLog = log.Split(Environment.NewLine.ToCharArray());
        foreach (string str in strLog)
        {
            if (!string.IsNullOrEmpty(str))
            {
                RaiseLogEvent(str, error ? EventLogLevel.Error : EventLogLevel.Warning);
                // Every line is added here whether it is an error or a warning.
                _errorList.Add(str);
            }
        }
    }
}
