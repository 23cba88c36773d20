using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using EvviRex.Interfaces;

namespace EvviRex.ObjectRenderer
{
 /// <summary>
 /// Compiles and links in the constructor, so a derived class must return its code without relying
 /// on its own fields, which are not yet initialized then.
 /// </summary>
 public abstract class ShaderProgram:TransmitEventLogMessage
{
private readonly Dictionary<string , int> uniformLocs;
private readonly Dictionary<string , int> attributeLocs;

private int program;
private readonly List<string> errorList;

/// <summary>
/// Returns the vertex shader code
/// </summary>
/// <returns></returns>
public abstract string GetVertexShaderCode();
/// <summary>
/// Returns the geometry shader code code
/// </summary>
/// <returns></returns>
public abstract string GetGeometryShaderCode();
/// <summary>
/// Returns the fragebt shader code
/// </summary>
/// <returns></returns>
public abstract string GetFragmentShaderCode();
/// <summary>
/// Returns a name of shader for information and logging purposes
/// </summary>
/// <returns></returns>
public abstract string GetShaderName();

/// <summary>
/// occurs whenever error lof message occurs
/// </summary>
public event EventLogMessage EventLogMessage;

/// <summary>
/// Raises log evet
/// </summary>
/// <param name="message"></param>
private void RaiseLogEvent(string message , EventLogLevel level)
{
if (EventLogMessage != null)
{
EventLogMessage(message , nameof(ShaderProgram) , DateTime.Now , level);
}
}
/// <summary>
/// Initializes a new instance of the <see cref="ShaderProgram"/> class.
/// </summary>
public ShaderProgram()
{
uniformLocs = new Dictionary<string , int>();
attributeLocs = new Dictionary<string , int>();
errorList = new List<string>();

// Registers before compiling so that compile and link messages raised below can reach the event
// log.
EventDistributor.Instance.RegisterComponent(this);

int vertexShader = InitializeShader(ShaderType.VertexShader , GetVertexShaderCode());
// Empty geometry code yields -1 here, which Createprogram treats as no geometry stage.
int geomShader = InitializeShader(ShaderType.GeometryShader , GetGeometryShaderCode());
int fragShader = InitializeShader(ShaderType.FragmentShader , GetFragmentShaderCode());

// if root shader are compiled correctly, validate program
if (vertexShader != -1 & fragShader != -1)
{
Createprogram(vertexShader , geomShader , fragShader);
}
else
{
// -1 marks the failed state that HasErrors reports; the lookups below then find no locations.
program = -1;
}
// Locations are looked up once here; names not active in the linked program are never stored, so
// setters for them do nothing.
InitializeShaderUniforms();
InitializeShaderAttributes();
}
~ShaderProgram()
{
EventDistributor.Instance.UnRegisterComponent(this);
}

/// <summary>
/// returns true if shader has errors
/// </summary>
/// <returns></returns>
public bool HasErrors()
{
// Only link or vertex/fragment compile failure sets -1; warnings alone leave this false.
return program==-1;
}

/// <summary>
/// returns all shader compile and validatiion errors as string
/// </summary>
/// <returns></returns>
public List<string> GetErrors()
{
// Returns the live list, holding warnings as well as errors when warnings are shown.
return errorList;
}

/// <summary>
/// Use shader program for rendering
/// </summary>
public void Use()
{
// With a failed program this passes -1 to the driver.
GL.UseProgram(program);
}

/// <summary>
/// compile shader
/// </summary>
/// <param name="shaderType"></param>
/// <param name="shaderCode"></param>
/// <returns></returns>
private int InitializeShader(ShaderType shaderType , string shaderCode)
{
int shaderHandle = -1;
// Empty code means the stage is absent and -1 is returned without creating a shader object.
if (shaderCode.Length > 0)
{
// Create shader
shaderHandle = GL.CreateShader(shaderType);

// Associate shader source with shader object. count is always 1 becaue there is one shader
GL.ShaderSource(shaderHandle , 1 , new string [] { shaderCode } , new int [] { shaderCode.Length });

// Compile shader
GL.CompileShader(shaderHandle);

// Check for compile errors
shaderHandle = CheckShaderCompileStatus(shaderHandle , shaderType);
}
return shaderHandle;
}

/// <summary>
/// Create and initialize the program.
/// </summary>
/// <param name="vertexShader"></param>
/// <param name="geomShader"></param>
/// <param name="fragShader"></param>
private void Createprogram(int vertexShader , int geomShader , int fragShader)
{
// Create program
program = GL.CreateProgram();

// attach shaders to program
GL.AttachShader(program , vertexShader);
if (geomShader != -1) GL.AttachShader(program , geomShader);
GL.AttachShader(program , fragShader);

// linking program
GL.LinkProgram(program);
// Replaces the handle with -1 when linking fails.
program = CheckprogramStatus(program , GetProgramParameterName.LinkStatus);
}

/// <summary>
/// Initialize the attributes
/// </summary>
private void InitializeShaderAttributes()
{
AddAttribute("aVertex" , program);
AddAttribute("aNormal" , program);
AddAttribute("aTangent" , program);
AddAttribute("aBiTangent" , program);
AddAttribute("aTexCoord0" , program);
AddAttribute("aWeight" , program);
AddAttribute("aBoneIndex" , program);
AddAttribute("aColor" , program);
}

/// <summary>
/// Initialize all uniform parameters
/// </summary>
private void InitializeShaderUniforms()
{
// Transform matrix
AddUniform("uModelViewProjectionMatrix" , program);
AddUniform("uModelViewMatrix", program);
AddUniform("uCameraPositionMC" , program);


// Light parameters
AddUniform("uDoLightCalculations" , program);
AddUniform("uBlendColorAndTexture", program);
AddUniform("uLightDirectionMC" , program);
AddUniform("uAmbientColor" , program);
AddUniform("uDiffuseColor" , program);
AddUniform("uSpecularColor" , program);
AddUniform("uSpecularPower" , program);

AddUniform("uHasDiffuseTexture" , program);
AddUniform("uDiffuseTexture" , program);
AddUniform("uHasDetailTexture", program);
AddUniform("uDetailTexture", program);
AddUniform("uDetailTextureScale", program);

AddUniform("uHasNormalTexture" , program);
AddUniform("uNormalTexture" , program);
AddUniform("uNormalTextureScale" , program);

AddUniform("uHasSpecularTexture" , program);
AddUniform("uSpecularTexture" , program);
AddUniform("uSpecularMapPowerScale" , program);

AddUniform("uHasEnvTexture" , program);
AddUniform("uEnvTexture" , program);
AddUniform("uReflectionScale" , program);
AddUniform("uBlendEnvironmentBySpecularAlpha" , program);
AddUniform("uBlendEnvironmentByInverseBaseAlpha" , program);


AddUniform("uHasEmissiveTexture" , program);
AddUniform("uEmissiveTexture" , program);
AddUniform("uEmissiveMode" , program);
AddUniform("uNightMode" , program);

AddUniform("uHasFresnelTexture" , program);
AddUniform("uFresnelTexture" , program);
AddUniform("uFresnelDiffuse" , program);
AddUniform("uFresnelSpecular" , program);
AddUniform("uFresnelReflection" , program);

AddUniform("uHasMetalSmoothAOTexture" , program);
AddUniform("uMetalSmoothAOTexture" , program);
AddUniform("uAssumeVerticalNormal" , program);
AddUniform("uDoubleSided" , program);
AddUniform("uBlendDiffuseByBaseAlpha" , program);
AddUniform("uBlendDiffuseByInverseSpecularAlpha" , program);


// bone 
AddUniform("uSkinnedMesh" , program);
AddUniform("uBoneMatrix" , program);
AddUniform("uActiveBone" , program);
AddUniform("uBoneWeightInspectShader" , program);

// spot light
AddUniform("uNumSpotLight" , program);
AddUniform("uSpotLightOuterCone" , program);
AddUniform("uSpotLightInnerCone" , program);
AddUniform("uSpotLightFalloffExponent" , program);
AddUniform("uSpotLightDirMC" , program);
AddUniform("uSpotLightPosMC" , program);
AddUniform("uSpotLightColor" , program);
AddUniform("uSpotLightRange" , program);

// PBR stuff
AddUniform("uIsPBRMaterial" , program);
AddUniform("uPBRLayoutStyle" , program);
AddUniform("uMetallic" , program);
AddUniform("uRoughness" , program);
AddUniform("uMetallicHasOcclusion" , program);
AddUniform("uAlbedoAlphaHasSmooth" , program);
AddUniform("uAlphaMode" , program);
AddUniform("uHasVertexColor" , program);

}

/// <summary>
/// Check program and log for compile erros
/// </summary>
/// <param name="shader"></param>
/// <returns></returns>
private int CheckShaderCompileStatus(int shader , ShaderType shaderType)
{
// get info
GL.GetShader(shader , ShaderParameter.CompileStatus , out int status);
bool isError = status == 0;

// The log is read on every failure, and on success only when warnings are enabled in settings.
if (isError || Renderer3DSettings.Default.ShowShaderWarnings)
{
// log status
GL.GetShader(shader , ShaderParameter.InfoLogLength , out int logLength);
GL.GetShaderInfoLog(shader , logLength , out int length , out string log);
// Drivers may report an empty log, so nothing is printed then.
if (length > 0)
{
PrintErrorLog(log , isError , shaderType.ToString());
}

if (isError)
{
// reutrn -1 if compiling failed.
shader = -1;
}
}


return shader;
}

/// <summary>
/// Check program status
/// </summary>
/// <param name="program"></param>
/// <param name="checkFor"></param>
/// <returns></returns>
private int CheckprogramStatus(int program , GetProgramParameterName checkFor)
{
// get info
GL.GetProgram(program , checkFor , out int status);
bool isError = status == 0;

if (isError || Renderer3DSettings.Default.ShowShaderWarnings)
{
// log
GL.GetProgram(program , GetProgramParameterName.InfoLogLength , out int logLength);
GL.GetProgramInfoLog(program , logLength , out int length , out string log);
if (length > 0)
{
PrintErrorLog(log , isError , "program");
}

if (isError)
{
// reutrn -1 if link failed.
program = -1;
}
}
return program;
}

/// <summary>
/// Add attribute
/// </summary>
/// <param name="name"></param>
/// <param name="program"></param>
private void AddAttribute(string name , int program)
{
int loc = GL.GetAttribLocation(program , name);
// Inactive or unknown attributes give -1 and are not stored, so GetAttributeLocation returns -1
// for them.
if (loc != -1)
{
// Add throws on a duplicate name, so each name must be listed once.
attributeLocs.Add(name , loc);
}
}
public int GetAttributeLocation(string name)
{
if (attributeLocs.ContainsKey(name)) return attributeLocs[name];
return -1;
}
private void AddUniform(string name , int program)
{
int loc = GL.GetUniformLocation(program , name);
if (loc != -1)
{
// As with attributes, each uniform name must appear only once.
uniformLocs.Add(name , loc);
}
}




public void SetUniformFloatValue(string name , double val)
{
if (uniformLocs.ContainsKey(name))
GL.Uniform1(uniformLocs [name] , Convert.ToSingle(val));
}
/// <summary>
/// values must hold at least count entries.
/// </summary>
public void SetUniformFloatValue(string name , int count , double[] values)
{
if (uniformLocs.ContainsKey(name))
{
float [] vals = new float [count];
for (int i = 0; i < count; i++)
{
vals [i] = Convert.ToSingle(values [i]);
}
GL.Uniform1(uniformLocs [name] , count , vals);
}
}
public void SetUniformFloat2Values(string name , double val1 , double val2)
{
if (uniformLocs.ContainsKey(name))
GL.Uniform2(uniformLocs [name] , Convert.ToSingle(val1) , Convert.ToSingle(val2));
}
public void SetUniformFloat3Values(string name , double val1 , double val2 , double val3)
{
if (uniformLocs.ContainsKey(name))
GL.Uniform3(uniformLocs [name] , Convert.ToSingle(val1) , Convert.ToSingle(val2) , Convert.ToSingle(val3));
}
/// <summary>
/// values must hold count*3 entries; count 2 reads six doubles.
/// </summary>
public void SetUniformFloat3Values(string name , int count , double[] values)
{
if (uniformLocs.ContainsKey(name))
{
float [] vals = new float [count * 3];
for (int i = 0; i < count; i++)
{
vals [3 * i] = Convert.ToSingle(values [3 * i]);
vals [3 * i + 1] = Convert.ToSingle(values [3 * i + 1]);
vals [3 * i + 2] = Convert.ToSingle(values [3 * i + 2]);
}
GL.Uniform3(uniformLocs [name] , count , vals);
}
}
public void SetUniformFloat4Values(string name , double val1 , double val2 , double val3, double val4)
{
if (uniformLocs.ContainsKey(name))
GL.Uniform4(uniformLocs [name] , Convert.ToSingle(val1) , Convert.ToSingle(val2) , Convert.ToSingle(val3), Convert.ToSingle(val4));
}
/// <summary>
/// values must hold count*4 entries; count 2 reads eight doubles.
/// </summary>
public void SetUniformFloat4Values(string name , int count , double[] values)
{
if (uniformLocs.ContainsKey(name))
{
float [] vals = new float [count * 4];
for (int i = 0; i < count; i++)
{
vals [4 * i] = Convert.ToSingle(values [4 * i]);
vals [4 * i + 1] = Convert.ToSingle(values [4 * i + 1]);
vals [4 * i + 2] = Convert.ToSingle(values [4 * i + 2]);
vals [4 * i + 3] = Convert.ToSingle(values [4 * i + 3]);
}
GL.Uniform4(uniformLocs [name] , count , vals);
}
}
public void SetUniformIntValue(string name , int val)
{
if (uniformLocs.ContainsKey(name))
GL.Uniform1(uniformLocs [name] , val);
}

/// <summary>
/// val must hold 16 floats per matrix, e.g. count 3 needs 48.
/// </summary>
public void SetUniformMatrixValue(string name , float [] val , int count)
{
if (uniformLocs.ContainsKey(name))
GL.UniformMatrix4(uniformLocs[name] , count , false , val);
}
public void SetUniformMatrix3Value(string name , Matrix3 mat)
{
if (uniformLocs.ContainsKey(name))
GL.UniformMatrix3(uniformLocs [name] , false , ref mat);
}
public void SetUniformMatrix4Value(string name , Matrix4 mat)
{
if (uniformLocs.ContainsKey(name))
GL.UniformMatrix4(uniformLocs [name] , false , ref mat);
}
public void SetUniformMatrix4Value(string name , float[] mat)
{
if (uniformLocs.ContainsKey(name))
GL.UniformMatrix4(uniformLocs [name],1, false , mat);
}
/// <summary>
/// Print shader log
/// </summary>
/// <param name="log"></param>
/// <param name="error"></param>
/// <param name="shaderType"></param>
private void PrintErrorLog(string log , bool error , string shaderType)
{
RaiseLogEvent($"{GetShaderName()} {shaderType}" , EventLogLevel.Critical);
// Splitting on each newline char leaves empty entries between CR and LF, which the length check
// below skips.
string [] lines = log.Split(Environment.NewLine.ToCharArray());

foreach (string line in lines)
{
if (line.Length > 0)
{
if (error)
{
RaiseLogEvent(line , EventLogLevel.Critical);
}
else
{
RaiseLogEvent(line , EventLogLevel.Warning);
}
// Every nonempty line is kept, warnings included.
errorList.Add(line);
}
}
}
}

}
