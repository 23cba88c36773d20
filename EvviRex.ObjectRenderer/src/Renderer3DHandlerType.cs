/*
 * Renders a loaded 3D object model into an OpenGL control through a fixed set of shader programs,
 * and turns keyboard and mouse input into camera rotation, pan and zoom. SetObjectModel loads a
 * model in stages: it fits the view to the bounding box, flattens every model part's triangles
 * into shared vertex arrays addressed through mPartIndex, and uploads the textures the materials
 * name into textureDict. OpenGLStarted must run first to obtain the GL handle and build the
 * shaders; Paint then clears, calls RenderScene and swaps buffers. RenderScene walks the scene
 * graph recursively in an opaque pass and then a transparent pass, setting shader uniforms per
 * material through SetColorsAndTextures and restoring GL state after each part, and also draws
 * ground, grid, shadows, crash boxes, bones, attach points, config points and particle effects as
 * the settings enable them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Media;
using EvviRex.ObjectModel3D;
using EvviRex.Interfaces;
using EvviRex.TextureObject;
using EvviRex.TextureWriter;
using EvviRex.ParticleEffects;
using EvviRex.ErrorHandler;

namespace EvviRex.ObjectRenderer
{
    /// <summary>
    /// Implements both transmit interfaces by raising EventLogMessage and ProgressMessage; the
    /// constructor registers the instance with EventDistributor.Instance and the finalizer
    /// unregisters it. All drawing goes through the gl handle set in OpenGLStarted, so every render
    /// method assumes that call has already succeeded.
    /// </summary>
    public class Renderer3DHandlerType : TransmitEventLogMessage, TransmitProgressMessage
    {
        // OpenGL enumerants
        private const int GL_POINTS = 0;
        private const int GL_LINES = 1;
        private const int GL_TRIANGLES = 4;
        private const int GL_QUADS = 7;
        private const int GL_POLYGON = 9;
        private const int GL_ZERO = 0;
        private const int GL_ONE = 1;
        private const int GL_SRC_COLOR = 768;
        private const int GL_ONE_MINUS_SRC_COLOR = 769;
        private const int GL_SRC_ALPHA = 770;
        private const int GL_ONE_MINUS_SRC_ALPHA = 771;
        private const int GL_DST_ALPHA = 772;
        private const int GL_ONE_MINUS_DST_ALPHA = 773;
        private const int GL_DST_COLOR = 774;
        private const int GL_ONE_MINUS_DST_COLOR = 775;
        private const int GL_NEVER = 512;
        private const int GL_LESS = 513;
        private const int GL_EQUAL = 514;
        private const int GL_LEQUAL = 515;
        private const int GL_GREATER = 516;
        private const int GL_NOTEQUAL = 517;
        private const int GL_GEQUAL = 518;
        private const int GL_ALWAYS = 519;
        private const byte GL_FALSE = 0;
        private const byte GL_TRUE = 1;
        private const int GL_DEPTH_BUFFER_BIT = 256;
        private const int GL_COLOR_BUFFER_BIT = 16384;
        private const int GL_FRONT = 1028;
        private const int GL_BACK = 1029;
        private const int GL_FRONT_AND_BACK = 1032;
        private const int GL_NO_ERROR = 0;
        private const int GL_INVALID_ENUM = 1280;
        private const int GL_INVALID_VALUE = 1281;
        private const int GL_INVALID_OPERATION = 1282;
        private const int GL_STACK_OVERFLOW = 1283;
        private const int GL_STACK_UNDERFLOW = 1284;
        private const int GL_OUT_OF_MEMORY = 1285;
        private const int GL_INVALID_FRAMEBUFFER_OPERATION = 1286;
        private const int GL_CCW = 2305;
        private const int GL_CULL_FACE = 2884;
        private const int GL_COLOR_MATERIAL = 2903;
        private const int GL_DEPTH_TEST = 2929;
        private const int GL_NORMALIZE = 2977;
        private const int GL_MODELVIEW_MATRIX = 2982;
        private const int GL_ALPHA_TEST = 3008;
        private const int GL_BLEND = 3042;
        private const int GL_TEXTURE_2D = 3553;
        private const int GL_UNSIGNED_BYTE = 5121;
        private const int GL_DOUBLE = 5130;
        private const int GL_MODELVIEW = 5888;
        private const int GL_PROJECTION = 5889;
        private const int GL_DEPTH_COMPONENT = 6402;
        private const int GL_RGB = 6407;
        private const int GL_RGBA = 6408;
        private const int GL_LINE = 6913;
        private const int GL_FILL = 6914;
        private const int GL_SMOOTH = 7425;
        private const int GL_VENDOR = 7936;
        private const int GL_RENDERER = 7937;
        private const int GL_VERSION = 7938;
        private const int GL_LINEAR = 9729;
        private const int GL_TEXTURE_MAG_FILTER = 10240;
        private const int GL_TEXTURE_MIN_FILTER = 10241;
        private const int GL_TEXTURE_WRAP_S = 10242;
        private const int GL_TEXTURE_WRAP_T = 10243;
        private const int GL_REPEAT = 10497;
        private const int GL_POLYGON_OFFSET_FILL = 32823;
        private const int GL_TEXTURE_WRAP_R = 32882;
        private const int GL_VERTEX_ARRAY = 32884;
        private const int GL_NORMAL_ARRAY = 32885;
        private const int GL_COLOR_ARRAY = 32886;
        private const int GL_TEXTURE_COORD_ARRAY = 32888;
        private const int GL_BGRA = 32993;
        private const int GL_CLAMP_TO_EDGE = 33071;
        private const int GL_SECONDARY_COLOR_ARRAY = 33886;
        private const int GL_TEXTURE0 = 33984;
        private const int GL_TEXTURE1 = 33985;
        private const int GL_TEXTURE2 = 33986;
        private const int GL_TEXTURE3 = 33987;
        private const int GL_TEXTURE4 = 33988;
        private const int GL_TEXTURE5 = 33989;
        private const int GL_TEXTURE6 = 33990;
        private const int GL_TEXTURE_CUBE_MAP = 34067;
        private const int GL_TEXTURE_CUBE_MAP_POSITIVE_X = 34069;
        private const int GL_COLOR_ATTACHMENT0_EXT = 36064;
        private const int GL_DEPTH_ATTACHMENT_EXT = 36096;
        private const int GL_FRAMEBUFFER_EXT = 36160;
        private const int GL_RENDERBUFFER_EXT = 36161;

        /// <summary>
        /// Maps a texture name, as written in a material or lowercased for particle emitters, to
        /// its OpenGL texture id. ReadTexture and ReadTextureCube add the entry before loading the
        /// image, so a name that failed to load still has an id, which keeps the unchecked lookups
        /// in SetColorsAndTextures from throwing.
        /// </summary>
        private Dictionary<string, int> textureDict = new Dictionary<string, int>();
        /// <summary>
        /// Caches the effect read by FXReader for each config point or attached effect node, so
        /// each effect file is read once and its particle state carries over between frames;
        /// SetSpotLights also finds effect spot lights here. SetObjectModel clears it when particle
        /// effects are reloaded.
        /// </summary>
        private Dictionary<SceneGraphNode, EffectComponent> particleEffectDict = new Dictionary<SceneGraphNode, EffectComponent>();
        /// <summary>
        /// Replaced with a fresh Renderer3DSetting by ClearScreen on every frame, by
        /// ResetView(bbox) and by SetObjectModel, so settings are read anew at those points rather
        /// than held from construction.
        /// </summary>
        private Renderer3DSetting setting = new Renderer3DSetting();
        /// <summary>
        /// True until the first MouseMove after construction or ResetView; that move only records
        /// the cursor position, so the view does not jump by the distance the cursor travelled
        /// while no move was tracked.
        /// </summary>
        private bool firstMouse = true;
        private double aspectRatio = 1.0;
        /// <summary>
        /// Pan offset in model units, applied as the last camera translation so it moves the model
        /// before the rotations; ResetView(bbox) sets it to minus the box centre to put the object
        /// at the pivot.
        /// </summary>
        private Vector3d tran = new Vector3d(0, 0, 0);
        /// <summary>
        /// In the perspective view this is the camera distance along -Z; in the orthographic views
        /// it is the visible height, with width zoom times aspectRatio and depth from -2 times zoom
        /// to 2 times zoom.
        /// </summary>
        private double zoom = 1000;
        /// <summary>
        /// The zoom fitted by the last ResetView; keyboard and wheel steps are fractions of this
        /// value rather than of the current zoom, so every step moves by the same amount. With
        /// zoom_orig 1000 and ZoomScale 1, one '=' press subtracts 50.
        /// </summary>
        private double zoom_orig = 1000;
        /// <summary>
        /// Bounding radius of the loaded object, used only to scale the bone axes in RenderBone.
        /// </summary>
        private double objectSize;
        /// <summary>
        /// Animation time passed to every GetTransformation and GetTotalBoneTransform call; set
        /// through the Time property.
        /// </summary>
        private double mTime;
        private double lastX;
        private double lastY;
        /// <summary>
        /// Camera rotations in degrees, about X and then about Z; mouse rotation keeps them near
        /// -180..180, while ResetView presets and RotateObject can leave them outside that range.
        /// </summary>
        private double rotx = 0;
        private double rotz = 0;
        private Vector3d lightPosition;
        /// <summary>
        /// Unit light direction rotated into eye coordinates each frame and sent to the shader as
        /// uLightDirectionEC; lightPosition keeps the unrotated position for the shadow projection.
        /// </summary>
        private Vector3d ligthDirectionEC;
        /// <summary>
        /// Flattened per-vertex buffers shared by all model parts and the shadow model, filled by
        /// FillArrayObjects; each part occupies a contiguous run of vertices starting at its
        /// mPartIndex entry. They are handed to GL as client-side arrays on every draw.
        /// </summary>
        private double[] mVertexArray;
        private double[] mNormalArray;
        private double[] mTextureCoordinateArray;
        private double[] mDrawNormalVerticesArray;
        private double[] mWeightArray;
        private double[] mBoneIndexArray;
        /// <summary>
        /// First vertex of each model part in the shared arrays, counted in vertices, not triangles
        /// or doubles. A part at vertex 6 starts at double 18 of mVertexArray and at point 12 of
        /// mDrawNormalVerticesArray.
        /// </summary>
        private Dictionary<ModelPart, int> mPartIndex;
        /// <summary>
        /// At most one effect sound plays at a time; while this is non-null TryPlayEffectSound
        /// starts nothing new, and only StopEffectSound clears it.
        /// </summary>
        private SoundPlayer effectSoundPlayer;
        /// <summary>
        /// Set when the standard shader fails to compile; RenderScene then picks the simple shader
        /// for every ordinary render mode.
        /// </summary>
        private bool useSimpleShaderDueToError = false;
        // Rendering settings, shaders and controls
        private ShaderProgram activeShaderProgram;
        private ShaderProgram simpleShaderProgram;
        private ShaderProgram standardShaderProgram;
        private ShaderProgram normalInspectShaderProgram;
        private ShaderProgram texMapInspectShaderProgram;
        private ShaderProgram boneWeightInspectShaderProgram;
        /// <summary>
        /// Null until OpenGLStarted; if the control returns no GL, shaders are never built and
        /// every render method would throw.
        /// </summary>
        private CSGL12.GL gl;
        private CSGL12.CSGL12Control grControl;
        /// <summary>
        /// True while the 's' key is held; cuts mouse, wheel and keyboard pan step sizes to a
        /// tenth.
        /// </summary>
        private bool SensitiveMouseControl = false;
        /// <summary>
        /// Set for the duration of SetObjectModel. It rejects a nested SetObjectModel and makes
        /// Paint skip the scene, which matters because ReadTexture calls Application.DoEvents and
        /// can therefore dispatch paint messages in the middle of a load.
        /// </summary>
        private bool loadingObject = false;
        /// <summary>
        /// Upper limit of bone matrices uploaded per model part; GetBoneMatrices allocates 16 times
        /// 64, that is 1024 floats, and skips any local bone index from 64 upward.
        /// </summary>
        private const int maxNumBones = 64;
        private ObjectModel mObject;
        private List<Material> mHighlightedMaterials;
        private List<Material> mSecondaryHighlightedMaterials;
        private List<SceneGraphNode> mHighlightedSceneGraphNodes;
        /// <summary>
        /// Translate material blend and alpha test enums into GL constants;
        /// SetOpenGLStateBeforeDrawingModelPart checks membership first, so an unmapped value
        /// leaves the previous GL function in place.
        /// </summary>
        private readonly Dictionary<Material.EBlend, int> blendDict;
        private readonly Dictionary<Material.EAlphaTest, int> alphaTestDict;
        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        public Renderer3DHandlerType()
        {
            // Both tables are filled here once and stay unchanged afterwards. Each enum value is
            // added exactly once; a second Add with the same key would throw ArgumentException.
            this.blendDict = new Dictionary<Material.EBlend,int>();
            this.blendDict.Add(Material.EBlend.Zero, GL_ZERO);
            this.blendDict.Add(Material.EBlend.One, GL_ONE);
            this.blendDict.Add(Material.EBlend.SRCColor, GL_SRC_COLOR);
            this.blendDict.Add(Material.EBlend.SRCInverseColor, GL_ONE_MINUS_SRC_COLOR);
            this.blendDict.Add(Material.EBlend.SRCAlpha, GL_SRC_ALPHA);
            this.blendDict.Add(Material.EBlend.SRCAlphaInverse, GL_ONE_MINUS_SRC_ALPHA);
            this.blendDict.Add(Material.EBlend.DSTAlpha, GL_DST_ALPHA);
            this.blendDict.Add(Material.EBlend.DSTAlphaInverse, GL_ONE_MINUS_DST_ALPHA);
            this.blendDict.Add(Material.EBlend.DSTColor, GL_DST_COLOR);
            this.blendDict.Add(Material.EBlend.DSTInverseColor, GL_ONE_MINUS_DST_COLOR);

            this.alphaTestDict = new Dictionary<Material.EAlphaTest, int>();
            this.alphaTestDict.Add(Material.EAlphaTest.AlwaysFail, GL_NEVER);
            this.alphaTestDict.Add(Material.EAlphaTest.AlwaysPass, GL_ALWAYS);
            this.alphaTestDict.Add(Material.EAlphaTest.CompareGL, GL_EQUAL);
            this.alphaTestDict.Add(Material.EAlphaTest.CompareGEQ, GL_GEQUAL);
            this.alphaTestDict.Add(Material.EAlphaTest.CompareGreater, GL_GREATER);
            this.alphaTestDict.Add(Material.EAlphaTest.CompareLEQ, GL_LEQUAL);
            this.alphaTestDict.Add(Material.EAlphaTest.CompareLess, GL_LESS);
            this.alphaTestDict.Add(Material.EAlphaTest.NotEqual, GL_NOTEQUAL);

            // The highlight lists start empty so the Contains calls made during rendering work
            // before any setter has been used.
            this.mHighlightedMaterials = new List<Material>();
            this.mHighlightedSceneGraphNodes = new List<SceneGraphNode>();
            this.mSecondaryHighlightedMaterials = new List<Material>();

            // Registration lets EventDistributor route this instance's log and progress events.
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~Renderer3DHandlerType()
        {
            // Unregistration happens in the finalizer, so it takes place whenever the garbage
            // collector finalizes the object, not at a predictable point.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// The setters replace the lists wholesale and keep the caller's list, so later changes to
        /// it show on the next paint. Passing null makes the next render throw on Contains.
        /// </summary>
        public List<Material> HighlightedMaterials
        {
            set { mHighlightedMaterials = value; }
        }

        /// <summary>
        /// Materials here draw with a green diffuse colour unless they are also in the primary
        /// list, whose red highlight wins.
        /// </summary>
        public List<Material> SecondaryHightlightedMaterials
        {
            set { mSecondaryHighlightedMaterials = value; }
        }

        /// <summary>
        /// Nodes here are highlighted together with their whole subtree, because
        /// RenderSceneGraphNode passes the flag down; the last Bone in the list also becomes
        /// uActiveBone.
        /// </summary>
        public List<SceneGraphNode> HighlightedSceneGraphNodes
        {
            set { mHighlightedSceneGraphNodes = value; }
        }

        /// <summary>
        /// Draws the ground if activated
        /// </summary>
        private void DrawGround()
        {
            // Converts the 0..255 ground colour to 0..1, so 128 becomes about 0.502. Lighting is
            // then switched on explicitly, overriding the wireframe choice made in
            // SetColorsAndTextures, so the ground is always lit.
            Material mat = new Material(setting.GroundColor.R / 255.0, setting.GroundColor.G / 255.0, setting.GroundColor.B / 255.0);
            SetColorsAndTextures(mat, false);
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 1);
            gl.glBegin(GL_POLYGON);
            if (setting.GroundUp == Axis.X)
            {
                // A 2000 by 2000 square perpendicular to the chosen up axis, placed 0.05 units
                // below GroundOffset along that axis.
                gl.glVertex3d(setting.GroundOffset - 0.05, -1000.0, -1000.0);
                gl.glVertex3d(setting.GroundOffset - 0.05, 1000.0, -1000.0);
                gl.glVertex3d(setting.GroundOffset - 0.05, 1000.0, 1000.0);
                gl.glVertex3d(setting.GroundOffset - 0.05, -1000.0, 1000.0);
            }
            else if (setting.GroundUp == Axis.Y)
            {
                gl.glVertex3d(-1000.0, setting.GroundOffset - 0.05, -1000.0);
                gl.glVertex3d(1000.0, setting.GroundOffset - 0.05, -1000.0);
                gl.glVertex3d(1000.0, setting.GroundOffset - 0.05, 1000.0);
                gl.glVertex3d(-1000.0, setting.GroundOffset - 0.05, 1000.0);
            }
            else
            {
                gl.glVertex3d(-1000.0, -1000.0, setting.GroundOffset - 0.05);
                gl.glVertex3d(1000.0, -1000.0, setting.GroundOffset - 0.05);
                gl.glVertex3d(1000.0, 1000.0, setting.GroundOffset - 0.05);
                gl.glVertex3d(-1000.0, 1000.0, setting.GroundOffset - 0.05);
            }
            gl.glEnd();
        }

        /// <summary>
        /// Draws the ground grid if activated
        /// </summary>
        private void DrawGrid()
        {
            // Lines run from minus half to plus half in GridStep increments. With GridSize 10 and
            // GridStep 1, i takes -5 to 5 and ten lines per direction are drawn; the lines through
            // i = 0 are left to DrawGridOrigin, which colours them per axis.
            double gridHalfSize = setting.GridSize / 2.0;
            Material mat = new Material(setting.GridColor.R / 255.0, setting.GridColor.G / 255.0, setting.GridColor.B / 255.0);
            SetColorsAndTextures(mat, false);
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
            gl.glBegin(GL_LINES);
            for (double i = -gridHalfSize; i <= gridHalfSize; i += setting.GridStep)
            {
                if (i != 0)
                {
                    // The grid plane follows the view: XY for free rotation, top and bottom, YZ
                    // for left and right, and XZ for front and back.
                    if (setting.ViewMode == ViewMode.FreeRotate || setting.ViewMode == ViewMode.Top || setting.ViewMode == ViewMode.Bottom)
                    {
                        gl.glVertex3d(i, -gridHalfSize, 0);
                        gl.glVertex3d(i, gridHalfSize,  0);
                        gl.glVertex3d(-gridHalfSize, i, 0);
                        gl.glVertex3d(gridHalfSize,  i,  0);
                    }
                    else if (setting.ViewMode == ViewMode.Left || setting.ViewMode == ViewMode.Right)
                    {
                        gl.glVertex3d(0, i, -gridHalfSize);
                        gl.glVertex3d(0, i, gridHalfSize );
                        gl.glVertex3d(0, -gridHalfSize, i);
                        gl.glVertex3d(0, gridHalfSize,  i);
                    }
                    else
                    {
                        gl.glVertex3d(i, 0, -gridHalfSize);
                        gl.glVertex3d(i, 0, gridHalfSize );
                        gl.glVertex3d(-gridHalfSize, 0, i); 
                        gl.glVertex3d(gridHalfSize,  0, i); 
                    }
                }
            }
            gl.glEnd();
            // Called inside DrawGrid so the origin lines appear only when the grid does.
            DrawGridOrigin();
        }

        /// <summary>
        /// Draws xyz to the grid if activated
        /// </summary>
        private void DrawGridOrigin()
        {
            // The negative half of each in-plane axis is drawn in GridOriginColor; the positive
            // halves follow in fixed colours, blue for +Z, red for +X and 0.9 green for +Y,
            // identical in every view mode.
            double gridHalfSize = setting.GridSize / 2.0;
            Material mat = new Material(setting.GridOriginColor.R / 255.0, setting.GridOriginColor.G / 255.0, setting.GridOriginColor.B / 255.0);
            SetColorsAndTextures(mat, false);
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
            gl.glBegin(GL_LINES);
            if (setting.ViewMode == ViewMode.FreeRotate || setting.ViewMode == ViewMode.Top || setting.ViewMode == ViewMode.Bottom)
            {
                gl.glVertex3d(0, -gridHalfSize, 0);
                gl.glVertex3d(0, 0            , 0);
                gl.glVertex3d(-gridHalfSize, 0, 0);
                gl.glVertex3d(0            , 0, 0);
            }
            else if (setting.ViewMode == ViewMode.Left || setting.ViewMode == ViewMode.Right)
            {
                gl.glVertex3d(0, 0, -gridHalfSize);
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(0, -gridHalfSize, 0);
                gl.glVertex3d(0, 0            , 0);
            }
            else
            {
                gl.glVertex3d(0, 0, -gridHalfSize);
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(-gridHalfSize, 0, 0);
                gl.glVertex3d(0            , 0, 0);
            }
            gl.glEnd();

            // Each fixed-colour segment needs its own SetColorsAndTextures call because the colour
            // is a shader uniform and cannot change between glBegin and glEnd.
            mat = new Material(0, 0, 1);
            SetColorsAndTextures(mat, false);
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
            gl.glBegin(GL_LINES);
            if (setting.ViewMode == ViewMode.FreeRotate || setting.ViewMode == ViewMode.Top || setting.ViewMode == ViewMode.Bottom)
            {
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(0, 0, gridHalfSize);
            }
            else if (setting.ViewMode == ViewMode.Left || setting.ViewMode == ViewMode.Right)
            {
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(0, 0, gridHalfSize);
            }
            else
            {
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(0, 0, gridHalfSize);
            }
            gl.glEnd();

            mat = new Material(1, 0, 0);
            SetColorsAndTextures(mat, false);
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
            gl.glBegin(GL_LINES);
            if (setting.ViewMode == ViewMode.FreeRotate || setting.ViewMode == ViewMode.Top || setting.ViewMode == ViewMode.Bottom)
            {
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(gridHalfSize, 0, 0);
            }
            else if (setting.ViewMode == ViewMode.Left || setting.ViewMode == ViewMode.Right)
            {
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(gridHalfSize, 0, 0);
            }
            else
            {
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(gridHalfSize, 0, 0);
            }
            gl.glEnd();

            mat = new Material(0, 0.9, 0);
            SetColorsAndTextures(mat, false);
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
            gl.glBegin(GL_LINES);
            if (setting.ViewMode == ViewMode.FreeRotate || setting.ViewMode == ViewMode.Top || setting.ViewMode == ViewMode.Bottom)
            {
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(0           , gridHalfSize, 0);
            }
            else if (setting.ViewMode == ViewMode.Left || setting.ViewMode == ViewMode.Right)
            {
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(0           , gridHalfSize, 0);
            }
            else
            {
                gl.glVertex3d(0, 0, 0);
                gl.glVertex3d(0           , gridHalfSize, 0);
            }
            gl.glEnd();
        }

        /// <summary>
        /// Draws the normals of a model part if activated
        /// </summary>
        /// <param name="p"></param>
        private void DrawNormals(ModelPart p)
        {
            // Normal lines come from mDrawNormalVerticesArray, which stores two points per vertex:
            // the vertex itself and the vertex plus its normal.
            Material mat = new Material(setting.NormalColor.R / 255.0, setting.NormalColor.G / 255.0, setting.NormalColor.B / 255.0);
            SetColorsAndTextures(mat, false);
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
            gl.glEnableClientState(GL_VERTEX_ARRAY);
            gl.glVertexPointer(3, GL_DOUBLE, 0, mDrawNormalVerticesArray);
            // Offset and count are doubled because each vertex owns two points. A part starting at
            // vertex 30 with 4 triangles draws points 60 to 83, that is 24 points forming 12
            // lines.
            gl.glDrawArrays(GL_LINES, mPartIndex[p] * 2, p.TriangleList.Count * 3 * 2);
            gl.glDisableClientState(GL_VERTEX_ARRAY);
        }

        /// <summary>
        /// Checks if the node shall be highlighted
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool CheckHighlightNode(SceneGraphNode node)
        {
            // Only direct membership counts here; inheritance from highlighted parents is added by
            // the caller.
            return mHighlightedSceneGraphNodes.Contains(node);
        }

        /// <summary>
        /// Draws a model part
        /// </summary>
        /// <param name="mPart"></param>
        /// <param name="renderNodes"></param>
        /// <param name="highlight"></param>
        private void DrawModelPart(ModelPart mPart, RenderNodes renderNodes, bool highlight)
        {
            // The shadow pass replaces the material with a flat ShadowColor material and skips the
            // per-material GL state, so the fill and no-cull state set by RenderShadows stays in
            // force.
            Material mMaterial = mPart.Material;

            // Set basic material properties for OpenGL
            if (renderNodes == RenderNodes.Shadow)
            {
                Material shadowColorMaterial = new Material(setting.ShadowColor.R / 255.0, setting.ShadowColor.G / 255.0, setting.ShadowColor.B / 255.0);
                SetColorsAndTextures(shadowColorMaterial, false);
                activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
            }
            else
            {
                SetColorsAndTextures(mMaterial, highlight);
                SetOpenGLStateBeforeDrawingModelPart(mMaterial, highlight);
            }

            // The shared arrays are bound from their start and glDrawArrays picks out this part
            // through its first vertex, so the pointers must be set before the draw and every
            // array must hold data for all parts.
            gl.glEnableClientState(GL_VERTEX_ARRAY);
            gl.glVertexPointer(3, GL_DOUBLE, 0, mVertexArray);
            gl.glEnableClientState(GL_NORMAL_ARRAY);
            gl.glNormalPointer(GL_DOUBLE, 0, mNormalArray);
            gl.glEnableClientState(GL_TEXTURE_COORD_ARRAY);
            gl.glTexCoordPointer(2, GL_DOUBLE, 0, mTextureCoordinateArray);
            // Skinning data travels through the fixed-function colour slots: four weights as the
            // primary colour and four local bone indices as the secondary colour, four doubles per
            // vertex each.
            if (mMaterial.SkinnedMesh || mMaterial.IsPBRMaterial)
            {
                gl.glEnableClientState(GL_COLOR_ARRAY);
                gl.glColorPointer(4, GL_DOUBLE, 0, mWeightArray);
                gl.glEnableClientState(GL_SECONDARY_COLOR_ARRAY);
                gl.glSecondaryColorPointer(4, GL_DOUBLE, 0, mBoneIndexArray);
            }

            // Draws TriangleList.Count times 3 vertices from the part's first vertex; 10 triangles
            // starting at vertex 90 cover vertices 90 to 119.
            gl.glDrawArrays(GL_TRIANGLES, mPartIndex[mPart], mPart.TriangleList.Count * 3);

            gl.glDisableClientState(GL_VERTEX_ARRAY);
            gl.glDisableClientState(GL_NORMAL_ARRAY);
            gl.glDisableClientState(GL_TEXTURE_COORD_ARRAY);
            if (mMaterial.SkinnedMesh || mMaterial.IsPBRMaterial)
            {
                gl.glDisableClientState(GL_COLOR_ARRAY);
                gl.glDisableClientState(GL_SECONDARY_COLOR_ARRAY);
            }

            // Runs in every pass, shadow included, returning texture units, blending, alpha test,
            // depth mask and line width to defaults before the next part.
            RestoreOpenGLSettingsAfterDrawingModelPart();
        }

        /// <summary>
        /// Setup the shader program to handle the colors and the textures
        /// </summary>
        /// <param name="mMaterial"></param>
        private void SetColorsAndTextures(Material mMaterial, bool highlightPart)
        {
            // Only sets uniforms and binds textures on whatever program activeShaderProgram holds,
            // so it must follow the Use call in RenderScene. Many callers overwrite
            // uDoLightCalculations straight after it.
            activeShaderProgram.SetUniformIntValue("uNightMode", (setting.RenderMode == RenderMode.Textured_Night ? 1: 0));
            activeShaderProgram.SetUniformIntValue("uDoubleSided", (mMaterial.DoubleSided ? 1 : 0));
            activeShaderProgram.SetUniformIntValue("uAssumeVerticalNormal", (mMaterial.AssumeVerticalNormal ? 1 : 0));
            activeShaderProgram.SetUniformIntValue("uSkinnedMesh", (mMaterial.SkinnedMesh || mMaterial.IsPBRMaterial ? 1 : 0));
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", setting.RenderMode == RenderMode.Wireframe ? 0 : 1);

            // Ambient color
            Color ambientColor = mMaterial.AmbientColor;
            activeShaderProgram.SetUniformFloat4Values("uAmbientColor", ambientColor.r, ambientColor.g, ambientColor.b, ambientColor.a);

            // Diffuse color
            if (mHighlightedMaterials.Contains(mMaterial) | highlightPart)
            {
                activeShaderProgram.SetUniformFloat4Values("uDiffuseColor", 1.0, 0.0, 0.0, 1.0);
                activeShaderProgram.SetUniformIntValue("uBlendColorAndTexture", 1);
            }
            else if (mSecondaryHighlightedMaterials.Contains(mMaterial))
            {
                activeShaderProgram.SetUniformFloat4Values("uDiffuseColor", 0.0, 1.0, 0.0, 1.0);
                activeShaderProgram.SetUniformIntValue("uBlendColorAndTexture", 1);
            }
            else
            {
                Color diffuseColor = mMaterial.DiffuseColor;
                activeShaderProgram.SetUniformFloat4Values("uDiffuseColor", diffuseColor.r, diffuseColor.g, diffuseColor.b, diffuseColor.a);
                activeShaderProgram.SetUniformIntValue("uBlendColorAndTexture", 0);
            }

            // Specular color
            Color specularColor = mMaterial.SpecularColor;
            activeShaderProgram.SetUniformFloat4Values("uSpecularColor", specularColor.r, specularColor.g, specularColor.b, specularColor.a);
            activeShaderProgram.SetUniformFloatValue("uSpecularPower", mMaterial.SpecularPower);

            // Bump maps are also used in Colored mode, while the diffuse map and the other maps
            // below need one of the textured modes.
            bool hasTextures = mMaterial.HasTextures() && (setting.RenderMode == RenderMode.Textured || setting.RenderMode == RenderMode.Textured_Night || setting.RenderMode == RenderMode.Colored);

            // Samplers are tied to fixed units: bump 0, diffuse 1, detail 2, specular 3,
            // environment cube 4, emissive 5, fresnel 6. The glActiveTexture calls below must use
            // the same units, and RestoreOpenGLSettingsAfterDrawingModelPart clears all seven.
            activeShaderProgram.SetUniformIntValue("uBumpTexture",       0);
            activeShaderProgram.SetUniformIntValue("uDiffuseTexture",    1);
            activeShaderProgram.SetUniformIntValue("uDetailTexture",     2);
            activeShaderProgram.SetUniformIntValue("uSpecularTexture",   3);
            activeShaderProgram.SetUniformIntValue("uEnvTexture",        4);
            activeShaderProgram.SetUniformIntValue("uEmissiveTexture",   5);
            activeShaderProgram.SetUniformIntValue("uFresnelTexture",    6);

            activeShaderProgram.SetUniformIntValue("uBlendDiffuseByBaseAlpha", mMaterial.BlendDiffuseByDiffuseAlpha ? 1 : 0);
            activeShaderProgram.SetUniformIntValue("uBlendDiffuseByInverseSpecularAlpha", mMaterial.BlendDiffuseByInverseSpecularAlpha ? 1 : 0);

            if (hasTextures)
            {
                activeShaderProgram.SetUniformIntValue("uHasBumpTexture", mMaterial.BumpTexture != string.Empty ? 1 : 0);
                if (mMaterial.BumpTexture != string.Empty)
                {
                    // Direct indexing throws KeyNotFoundException for a name LoadTextures never
                    // read, so textures must be loaded before any material that uses them is
                    // drawn.
                    int bumpTextureID = textureDict[mMaterial.BumpTexture];
                    gl.glActiveTexture(GL_TEXTURE0);
                    gl.glBindTexture(GL_TEXTURE_2D, bumpTextureID);
                    activeShaderProgram.SetUniformFloatValue("uBumpTextureScale", mMaterial.BumpMapScale);
                }
            }
            else
            {
                activeShaderProgram.SetUniformIntValue("uHasBumpTexture", 0);
            }

            if (mMaterial.HasTextures() && (setting.RenderMode == RenderMode.Textured || setting.RenderMode == RenderMode.Textured_Night))
            {
                int DiffuseTextureID = textureDict[mMaterial.DiffuseTexture];
                gl.glActiveTexture(GL_TEXTURE1);
                gl.glBindTexture(GL_TEXTURE_2D, DiffuseTextureID);
                // The wrap mode is written to the texture object itself, so it applies to every
                // material sharing this texture until another material rebinds it with a different
                // setting.
                gl.glTexParameterf(GL_TEXTURE_2D, GL_TEXTURE_WRAP_S, (float)(mMaterial.ForceTextureClamp ? GL_CLAMP_TO_EDGE : GL_REPEAT));
                gl.glTexParameterf(GL_TEXTURE_2D, GL_TEXTURE_WRAP_T, (float)(mMaterial.ForceTextureClamp ? GL_CLAMP_TO_EDGE : GL_REPEAT));
                activeShaderProgram.SetUniformIntValue("uHasDiffuseTexture", 1);

                activeShaderProgram.SetUniformIntValue("uHasDetailTexture", mMaterial.DetailTexture != string.Empty ? 1 : 0);
                if (mMaterial.DetailTexture != string.Empty)
                {
                    int DetailTextureID = textureDict[mMaterial.DetailTexture];
                    gl.glActiveTexture(GL_TEXTURE2);
                    gl.glBindTexture(GL_TEXTURE_2D, DetailTextureID);
                    activeShaderProgram.SetUniformFloatValue("uDetailTextureScale", mMaterial.DetailMapScale);
                }

                activeShaderProgram.SetUniformIntValue("uHasSpecularTexture", mMaterial.SpecularTexture != string.Empty ? 1 : 0);
                if (mMaterial.SpecularTexture != string.Empty)
                {
                    int SpecularTextureID = textureDict[mMaterial.SpecularTexture];
                    gl.glActiveTexture(GL_TEXTURE3);
                    gl.glBindTexture(GL_TEXTURE_2D, SpecularTextureID);
                    activeShaderProgram.SetUniformFloatValue("uSpecularMapPowerScale", mMaterial.SpecularMapPowerScale);
                }

                // The global environment map uses the fixed key GlobalEnvTest.dds, which
                // LoadTextures reads as a cube map when a material sets UseGlobalEnvironmentMap;
                // it takes precedence over the material's own environment texture.
                bool useEnvironmentTexture = mMaterial.EnvironmentTexture != string.Empty || mMaterial.UseGlobalEnvironmentMap;
                activeShaderProgram.SetUniformIntValue("uHasEnvTexture", useEnvironmentTexture ? 1 : 0);
                if (useEnvironmentTexture)
                {
                    int EnvironmentTextureID;
                    if (mMaterial.UseGlobalEnvironmentMap)
                    {
                        EnvironmentTextureID = textureDict["GlobalEnvTest.dds"];
                    }
                    else
                    {
                        EnvironmentTextureID = textureDict[mMaterial.EnvironmentTexture];
                    }
                    gl.glActiveTexture(GL_TEXTURE4);
                    gl.glBindTexture(GL_TEXTURE_CUBE_MAP, EnvironmentTextureID);
                    activeShaderProgram.SetUniformIntValue("uBlendEnvironmentBySpecularAlpha", mMaterial.BlendEnvironmentBySpecularAlpha ? 1 : 0);
                    activeShaderProgram.SetUniformFloatValue("uReflectionScale", mMaterial.ReflectionScale);
                }
                activeShaderProgram.SetUniformIntValue("uBlendEnvironmentByInverseBaseAlpha", mMaterial.BlendEnvironmentByInverseDiffuseAlpha ? 1 : 0);

                activeShaderProgram.SetUniformIntValue("uHasEmissiveTexture", mMaterial.EmissiveTexture != string.Empty ? 1 : 0);
                // Only the emissive lookup checks the dictionary first, so a missing emissive key
                // skips the bind instead of throwing.
                if (mMaterial.EmissiveTexture != string.Empty && textureDict.ContainsKey(mMaterial.EmissiveTexture))
                {
                    int EmissiveTextureID = textureDict[mMaterial.EmissiveTexture];
                    gl.glActiveTexture(GL_TEXTURE5);
                    gl.glBindTexture(GL_TEXTURE_2D, EmissiveTextureID);
                    activeShaderProgram.SetUniformIntValue("uEmissiveMode", Convert.ToInt32(mMaterial.EmissiveMode));
                }

                activeShaderProgram.SetUniformIntValue("uHasFresnelTexture", mMaterial.FresnelTexture != string.Empty ? 1 : 0);
                if (mMaterial.FresnelTexture != string.Empty)
                {
                    int FresnelTextureID = textureDict[mMaterial.FresnelTexture];
                    gl.glActiveTexture(GL_TEXTURE6);
                    gl.glBindTexture(GL_TEXTURE_2D, FresnelTextureID);
                    activeShaderProgram.SetUniformIntValue("uFresnelDiffuse", mMaterial.FresnelDiffuse ? 1 : 0);
                    activeShaderProgram.SetUniformIntValue("uFresnelSpecular", mMaterial.FresnelSpecular ? 1 : 0);
                    activeShaderProgram.SetUniformIntValue("uFresnelReflection", mMaterial.FresnelReflection ? 1 : 0);
                }
            }
            else
            {
                // All has-texture flags are cleared so no sampler left bound by an earlier part is
                // read.
                activeShaderProgram.SetUniformIntValue("uHasDiffuseTexture",   0);
                activeShaderProgram.SetUniformIntValue("uHasDetailTexture",    0);
                activeShaderProgram.SetUniformIntValue("uHasSpecularTexture",  0);
                activeShaderProgram.SetUniformIntValue("uHasEmissiveTexture",  0);
                activeShaderProgram.SetUniformIntValue("uHasFresnelTexture",   0);
                activeShaderProgram.SetUniformIntValue("uHasEnvTexture",       0);
            }
        }

        /// <summary>Set the suitable OpenGl state before drawing a model part.</summary>
        /// <param name="mMaterial">Material data</param>
        /// <param name="highlight">If this model part is highlighted</param>
        private void SetOpenGLStateBeforeDrawingModelPart(Material mMaterial, bool highlight)
        {
            // The alpha threshold is stored as 0..255 while glAlphaFunc expects 0..1: a threshold
            // of 128 becomes about 0.502. An unmapped test function keeps the GL_ALWAYS set by the
            // previous restore.
            if (mMaterial.ZTestAlpha)
            {
                if (alphaTestDict.ContainsKey(mMaterial.AlphaTestFunction))
                {
                    gl.glAlphaFunc(alphaTestDict[mMaterial.AlphaTestFunction], (float)(mMaterial.AlphaTestThreshold / 255.0));
                }

            }
            else
            {
                gl.glAlphaFunc(GL_ALWAYS, 0.0f);
            }

            // Blend factors are set only when both ends are mapped; otherwise the ONE, ZERO
            // replace mode from the previous restore stays.
            if (blendDict.ContainsKey(mMaterial.SourceBlend) && blendDict.ContainsKey(mMaterial.DestinationBlend))
            {
                gl.glBlendFunc(this.blendDict[mMaterial.SourceBlend], this.blendDict[mMaterial.DestinationBlend]);
            }
            // Depth writes stay off until the restore after the draw turns them back on.
            if (mMaterial.NoZWrite)
            {
                gl.glDepthMask(GL_FALSE);
            }
            // Wireframe overrides the material: both faces as lines with culling off so back edges
            // show. Otherwise double-sided materials fill both faces unculled, and other materials
            // fill front faces with the GL_BACK culling set in SetupGLOptions.
            if (setting.RenderMode == RenderMode.Wireframe)
            {
                gl.glPolygonMode(GL_FRONT_AND_BACK, GL_LINE);
                gl.glDisable(GL_CULL_FACE);
                if (highlight)
                {
                    gl.glLineWidth(setting.WireframeLineWidthHighlight);
                }
                else
                {
                    gl.glLineWidth(setting.WireframeLineWidth);
                }
            }
            else if (mMaterial.DoubleSided)
            {
                gl.glPolygonMode(GL_FRONT_AND_BACK, GL_FILL);
                gl.glDisable(GL_CULL_FACE);
            }
            else
            {
                gl.glPolygonMode(GL_FRONT, GL_FILL);
                gl.glEnable(GL_CULL_FACE);
            }

            // A positive ZBias pulls the part toward the camera through a negative polygon offset:
            // ZBias 2 gives glPolygonOffset(-2, -2). The restore disables the offset again.
            if (mMaterial.ZBias > 0)
            {
                float zBias = (float) mMaterial.ZBias;
                gl.glEnable(GL_POLYGON_OFFSET_FILL);
                gl.glPolygonOffset(-zBias, -zBias);
            }
        }

        /// <summary>
        /// Walks the units from 6 down to 0 so unit 0 is left active for later binds that do not
        /// select a unit, such as those in ReadTexture.
        /// </summary>
        private void RestoreOpenGLSettingsAfterDrawingModelPart()
        {
            gl.glActiveTexture(GL_TEXTURE6);
            gl.glBindTexture(GL_TEXTURE_2D, -1);

            gl.glActiveTexture(GL_TEXTURE5);
            gl.glBindTexture(GL_TEXTURE_2D, -1);

            gl.glActiveTexture(GL_TEXTURE4);
            gl.glBindTexture(GL_TEXTURE_CUBE_MAP, -1);

            gl.glActiveTexture(GL_TEXTURE3);
            gl.glBindTexture(GL_TEXTURE_2D, -1);

            gl.glActiveTexture(GL_TEXTURE2);
            gl.glBindTexture(GL_TEXTURE_2D, -1);
            gl.glDisable(GL_TEXTURE_2D);

            gl.glActiveTexture(GL_TEXTURE1);
            gl.glBindTexture(GL_TEXTURE_2D, -1);
            gl.glDisable(GL_TEXTURE_2D);

            gl.glActiveTexture(GL_TEXTURE0);
            gl.glBindTexture(GL_TEXTURE_2D, -1);
            gl.glDisable(GL_TEXTURE_2D);

            // Resets every piece of state SetOpenGLStateBeforeDrawingModelPart can change except
            // polygon mode and culling, which the next part or RenderShadows sets anew.
            gl.glAlphaFunc(GL_ALWAYS, 0.0f);
            gl.glBlendFunc(GL_ONE, GL_ZERO);
            gl.glDepthMask(GL_TRUE);
            gl.glDisable(GL_POLYGON_OFFSET_FILL);
            gl.glDisable(GL_COLOR_MATERIAL);
            gl.glLineWidth(1f);
        }

        /// <summary>
        /// '=' zooms in and '-' zooms out by 5% of zoom_orig times ZoomScale and repaint at once;
        /// 's' starts sensitive mode, which KeyUp ends. Zoom has no lower bound here, so repeated
        /// presses can drive it to zero or below.
        /// </summary>
        public void KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '=')
            {
                zoom -= zoom_orig * (setting.ZoomScale * 0.05f);
                Paint(sender, null);
            }
            else if (e.KeyChar == '-')
            {
                zoom += zoom_orig * (setting.ZoomScale * 0.05f);
                Paint(sender, null);
            }
            else if (e.KeyChar == 's')
            {
                this.SensitiveMouseControl = true;
            }
        }

        /// <summary>
        /// Panning happens on key release, one step per release, and uses only rotz, so the arrow
        /// keys move within the turned ground plane regardless of tilt.
        /// </summary>
        public void KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.S)
            {
                this.SensitiveMouseControl = false;
            }
            if (e.KeyCode == Keys.Up    || 
                e.KeyCode == Keys.Down  || 
                e.KeyCode == Keys.Left  || 
                e.KeyCode == Keys.Right )
            {
                Transformation trans = new Transformation();
                trans.SetRotation(0, 0, rotz, AxisRotationOrder.XYZ);
                // The first two rows of the Z rotation matrix serve as the pan directions.
                Vector3d up = new Vector3d(trans.Matrix.Data[0, 0], trans.Matrix.Data[0, 1], trans.Matrix.Data[0, 2]);
                Vector3d right = new Vector3d(trans.Matrix.Data[1, 0], trans.Matrix.Data[1, 1], trans.Matrix.Data[1, 2]);
                // Right gives dx -1, Left +1, Up gives dy +1, Down -1. With PanScale 1 and normal
                // sensitivity, Up moves tran by -0.25 times the right vector.
                double dx = (Convert.ToDouble(e.KeyCode == Keys.Right) * -1.0) + (Convert.ToDouble(e.KeyCode == Keys.Left) * 1.0);
                double dy = (Convert.ToDouble(e.KeyCode == Keys.Up) *  1.0)    + (Convert.ToDouble(e.KeyCode == Keys.Down) * -1.0);
                double scale = SensitiveMouseControl ? 0.025 : 0.25;
                tran += (scale * setting.PanScale * (up * dx - right * dy));
                Paint(sender, null);
            }
            // Page Up moves tran by -0.25 times PanScale along Z and Page Down by +0.25, or a
            // tenth of that in sensitive mode.
            if (e.KeyCode == Keys.Prior ||
                e.KeyCode == Keys.Next)
            {
                double scale = SensitiveMouseControl ? 0.025 : 0.25;
                double dz = 1;
                if (e.KeyCode == Keys.Prior)
                {
                    dz *= -1;
                }
                tran += new Vector3d(0.0, 0.0, dz * scale * setting.PanScale);
                Paint(sender, null);
            }
        }

        /// <summary>
        /// Progress is the material's index over the material count, so 4 materials report 0, 0.25,
        /// 0.5 and 0.75 before the final 1.0. IndexOf returns the first match, so a repeated
        /// material reports its first position again.
        /// </summary>
        private void LoadTextures()
        {
            mObject.ResetTextureCount();
            List<string> usedTextures = new List<string>();
            foreach (Material m in mObject.MaterialList)
            {
                int i = mObject.MaterialList.IndexOf(m);
                if (i != -1)
                {
                    double progress = Convert.ToDouble(i) / Convert.ToDouble(mObject.MaterialList.Count);
                    RaiseProgressMessage(progress);
                }
                // Names go into usedTextures as well as being read; only names in that list
                // survive the cleanup at the end, so a texture loaded earlier for a particle
                // emitter is dropped here and read again on demand by SetupStateBeforeParticles.
                if (m != null && m.HasTextures())
                {
                    if (!usedTextures.Contains(m.DiffuseTexture)) usedTextures.Add(m.DiffuseTexture);
                    if (m.EmissiveTexture != string.Empty && !usedTextures.Contains(m.EmissiveTexture)) usedTextures.Add(m.EmissiveTexture);
                    if (m.DetailTexture != string.Empty && !usedTextures.Contains(m.DetailTexture)) usedTextures.Add(m.DetailTexture);
                    if (m.BumpTexture != string.Empty && !usedTextures.Contains(m.BumpTexture)) usedTextures.Add(m.BumpTexture);
                    if (m.SpecularTexture != string.Empty && !usedTextures.Contains(m.SpecularTexture)) usedTextures.Add(m.SpecularTexture);
                    if (m.EnvironmentTexture != string.Empty && !usedTextures.Contains(m.EnvironmentTexture)) usedTextures.Add(m.EnvironmentTexture);
                    if (m.FresnelTexture != string.Empty && !usedTextures.Contains(m.FresnelTexture)) usedTextures.Add(m.FresnelTexture);
                    if (m.UseGlobalEnvironmentMap && !usedTextures.Contains("GlobalEnvTest.dds")) usedTextures.Add("GlobalEnvTest.dds");

                    // ReadTexture skips names already in textureDict but still counts each use on
                    // the object. Environment maps go through ReadTextureCube because they are
                    // bound as cube maps.
                    ReadTexture(m.DiffuseTexture);
                    if (m.EmissiveTexture != string.Empty)    ReadTexture(m.EmissiveTexture);
                    if (m.DetailTexture != string.Empty)    ReadTexture(m.DetailTexture);
                    if (m.BumpTexture != string.Empty)      ReadTexture(m.BumpTexture);
                    if (m.SpecularTexture != string.Empty)  ReadTexture(m.SpecularTexture);
                    if (m.EnvironmentTexture != string.Empty) ReadTextureCube(m.EnvironmentTexture);
                    if (m.FresnelTexture != string.Empty) ReadTexture(m.FresnelTexture);
                    if (m.UseGlobalEnvironmentMap) ReadTextureCube("GlobalEnvTest.dds");
                }
            }
            RaiseProgressMessage(1.0);
            // Cleanup textures
            RemoveUnusedTextures(usedTextures);
        }

        /// <summary>
        /// Deletes the GL texture and dictionary entry of every loaded name missing from
        /// usedTextures, after the object has removed its own unused textures.
        /// </summary>
        private void RemoveUnusedTextures(List<string> usedTextures)
        {
            // Remove unused textures from object
            mObject.RemoveUnusedTextures();
            // Remove unused textures from render textures
            List<string> removedTextures = new List<string>();
            foreach (KeyValuePair<string, int> kvp in textureDict)
            {
                if (!usedTextures.Contains(kvp.Key))
                {
                    // glDeleteTextures takes an array, so the single id is wrapped in a
                    // one-element array.
                    int[] texture = new int[1] { kvp.Value };
                    gl.glDeleteTextures(1, texture);
                    removedTextures.Add(kvp.Key);
                }
            }
            // Remove from dictionary in second loop, otherwise it messes up the loop
            foreach (string texture in removedTextures)
            {
                textureDict.Remove(texture);
            }
        }

        /// <summary>
        /// Frees every GL texture and empties the dictionary, so the next LoadTextures reads all
        /// images again instead of reusing loaded ones.
        /// </summary>
        private void ClearTextureDict()
        {
            foreach (KeyValuePair<string, int> kvp in textureDict)
            {
                int[] texture = new int[1] { kvp.Value };
                gl.glDeleteTextures(1, texture);
            }
            textureDict.Clear();
        }

        private void ReadTexture(string texture)
        {
            // Application.DoEvents lets the window process pending messages between textures
            // during a long load; Paint checks loadingObject so such messages do not render a
            // half-loaded model.
            Application.DoEvents();
            int[] textureID = new int[1] { -1 };
            if (!textureDict.ContainsKey(texture))
            {
                // The id is registered before the image is fetched, so even a failed load leaves
                // an entry and later lookups find a texture.
                gl.glGenTextures(1, textureID);
                textureDict.Add(texture, textureID[0]);
                bool isVCTexture    = Material.IsVCTexture(texture);
                bool usingRealImage = true;
                TextureImage tImage = mObject.GetTextureImage(texture);
                if (tImage == null)
                {
                    // A missing image is replaced by a 128 by 128 checkerboard so materials still
                    // sample something visible.
                    tImage = new TextureImage(128, 128);
                    tImage.CreateCheckerBoard(16);
                    usingRealImage = false;
                }
                gl.glBindTexture(GL_TEXTURE_2D, textureDict[texture]);
                // The image bytes are supplied in BGRA order and stored as RGBA; the binding goes
                // to whichever texture unit is active at the time.
                gl.glTexImage2D(GL_TEXTURE_2D, 0, GL_RGBA, tImage.Size.Width, tImage.Size.Height, 0, GL_BGRA, GL_UNSIGNED_BYTE, tImage.Data);
                if (usingRealImage == true)
                {
                    RaiseLogEvent("Loaded texture: " + tImage.Path);
                    if(tImage.Size.IsSizePowerOfTwo() == false)
                    {
                        RaiseLogEvent(string.Format("The size of {0} is not a power of 2, this is required by FS", texture), EventLogLevel.Warning);
                    }
                }
                else
                {
                    if (isVCTexture)
                    {
                        RaiseLogEvent(texture + " is a dynamic VC texture and will not be shown", EventLogLevel.Information);
                    }
                    else
                    {
                        RaiseLogEvent("Failed to load texture: " + texture, EventLogLevel.Warning);
                    }
                }
                // A non-mipmap minification filter is needed here: the GL default filter expects
                // mipmaps, and without them the texture would be incomplete and sample as black.
                gl.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MIN_FILTER, GL_LINEAR); // Linear Filtering
                gl.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MAG_FILTER, GL_LINEAR); // Linear Filtering
            }
            // Counted on every request, repeats included, so the object tracks how often each
            // texture is referenced.
            mObject.CountTexture(texture);
        }

        private void ReadTextureCube(string texture)
        {
            // Same registration scheme as ReadTexture, but a failed or malformed cube map gets no
            // image data and no fallback image, only a warning.
            Application.DoEvents();
            int[] textureID = new int[1] { -1 };
            if (!textureDict.ContainsKey(texture))
            {
                gl.glGenTextures(1, textureID);
                textureDict.Add(texture, textureID[0]);
                List<TextureImage> images = mObject.GetTextureImageCube(texture);
                if (images != null)
                {
                    // A cube map needs exactly six faces; any other count is rejected with a
                    // warning.
                    if (images.Count!=6)
                    {
                        RaiseLogEvent("Texture is not a valid cube map: " + texture, EventLogLevel.Warning);
                    }
                    else
                    {
                        gl.glBindTexture(GL_TEXTURE_CUBE_MAP, textureDict[texture]); 
                        gl.glTexParameteri(GL_TEXTURE_CUBE_MAP, GL_TEXTURE_MAG_FILTER, GL_LINEAR); 
                        gl.glTexParameteri(GL_TEXTURE_CUBE_MAP, GL_TEXTURE_MIN_FILTER, GL_LINEAR); 
                        gl.glTexParameteri(GL_TEXTURE_CUBE_MAP, GL_TEXTURE_WRAP_S, GL_CLAMP_TO_EDGE); 
                        gl.glTexParameteri(GL_TEXTURE_CUBE_MAP, GL_TEXTURE_WRAP_T, GL_CLAMP_TO_EDGE); 
                        gl.glTexParameteri(GL_TEXTURE_CUBE_MAP, GL_TEXTURE_WRAP_R, GL_CLAMP_TO_EDGE); 
                        for (int i = 0; i < 6; i++)
                        {
                            // Faces are uploaded in list order to consecutive targets starting at
                            // GL_TEXTURE_CUBE_MAP_POSITIVE_X, which the GL enumerant order makes
                            // +X, -X, +Y, -Y, +Z, -Z.
                            gl.glTexImage2D(GL_TEXTURE_CUBE_MAP_POSITIVE_X + i, 0, GL_RGBA, images[i].Size.Width, images[i].Size.Height, 0, GL_BGRA, GL_UNSIGNED_BYTE, images[i].Data); 
                        }
                        RaiseLogEvent("Loaded texture: " + images[0].Path);
                    }
                }
                else
                {
                    RaiseLogEvent("Failed to load texture: "+texture, EventLogLevel.Warning);
                }                
            }
            mObject.CountTexture(texture);
        }

        public void MouseMove(object sender, MouseEventArgs e)
        {
            // Reads the cursor position directly and works from the change since the previous
            // move, so the event's own coordinates are not used. A null or non-control sender is
            // ignored.
            if (sender == null)
            {
                return;
            }
            if (!(sender is CSGL12.CSGL12Control))
            {
                return;
            }

            CSGL12.CSGL12Control c = (CSGL12.CSGL12Control)sender;
            double xpos = c.PointToClient(Cursor.Position).X;
            double ypos = c.PointToClient(Cursor.Position).Y;
            if (firstMouse)
            {
                lastX = xpos;
                lastY = ypos;
            }
            double xoffset = -lastX + xpos;
            double yoffset = -lastY + ypos;
            lastX = xpos;
            lastY = ypos;

            firstMouse = false;

            // Left drag rotates by 2 times 0.25, that is 0.5 degrees per pixel, or 0.05 in
            // sensitive mode. Rotation applies only in FreeRotate; in the fixed views the left
            // button does nothing and only the right button pans.
            float scale = 0.25f;
            if (SensitiveMouseControl)
            {
                scale *= 0.1f;
            }
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && setting.ViewMode == ViewMode.FreeRotate)
            {
                rotx += 2 * scale * yoffset;
                rotz += 2 * scale * xoffset;
                // A single wrap step keeps moderate jumps in range: rotz 179 plus 3 pixels at 0.5
                // degrees gives 180.5, which becomes -179.5.
                if (rotx > 180) rotx -= 360;
                if (rotx < -180) rotx += 360;
                if (rotz > 180) rotz -= 360;
                if (rotz < -180) rotz += 360;
                Paint(sender, null);
            }
            else if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
            {
                Transformation trans = new Transformation();
                // Right-drag pan directions come from the full camera rotation, so the model
                // follows the cursor whatever the tilt.
                trans.SetRotation(rotx, 0.0, rotz, AxisRotationOrder.ZXY);
                Vector3d up = new Vector3d(trans.Matrix.Data[0, 0], trans.Matrix.Data[0, 1], trans.Matrix.Data[0, 2]);
                Vector3d right = new Vector3d(trans.Matrix.Data[1, 0], trans.Matrix.Data[1, 1], trans.Matrix.Data[1, 2]);
                tran += ((scale * setting.PanScale) * (up * xoffset - right * yoffset));
                Paint(sender, null);
            }
        }

        public void MouseWheel(object sender, MouseEventArgs e)
        {
            // One wheel notch reports Delta 120, so each notch moves zoom by 5% of zoom_orig times
            // ZoomScale; 1000 and 1 give 50 per notch, and a positive delta zooms in.
            float scale = 0.05f;
            if (SensitiveMouseControl)
            {
                scale *= 0.1f;
            }
            zoom -= zoom_orig * (setting.ZoomScale * scale * e.Delta / 120f);
            Paint(sender, null);
        }

        private void InitializeShaders()
        {
            // The error dialog for standard and inspect shader errors appears at most once per
            // executable build: the executable's write time is compared with the saved
            // LastShaderErrorDate, and on a mismatch the new date is saved and the dialog flagged.
            var shaderErrorForm = new ShaderErrorForm();
            bool showErrorForm = false;

            var softwareUI = new FileInfo(Application.ExecutablePath);
            DateTime currentDate = softwareUI.LastWriteTime;
            string currentDateString = string.Format("{0} {1}", currentDate.ToLongDateString(), currentDate.ToLongTimeString());
            string lastShaderErrorString = string.Format("{0} {1}", setting.LastShaderErrorDate.ToLongDateString(), setting.LastShaderErrorDate.ToLongTimeString());

            // Add graphics card data
            var cardInfoErrors = new List<string>();
            // Driver version, vendor and renderer strings are added first, so any dialog shown
            // includes them.
            cardInfoErrors.Add(gl.glGetString(GL_VERSION));
            cardInfoErrors.Add(gl.glGetString(GL_VENDOR));
            cardInfoErrors.Add(gl.glGetString(GL_RENDERER));
            shaderErrorForm.AddErrors("Graphics card:", cardInfoErrors);

            if (!setting.ForceSimpleShader)
            {
                standardShaderProgram = new StandardShaderProgram(gl);
                if (standardShaderProgram.HasErrors())
                {
                    if (currentDateString != lastShaderErrorString)
                    {
                        setting.LastShaderErrorDate = currentDate;
                        setting.Save();
                        showErrorForm = true;

                    }
                    shaderErrorForm.AddErrors("standard", standardShaderProgram.GetErrors());
                    // A failing standard shader is marked for fallback even when the dialog is
                    // suppressed because this build has already reported it.
                    useSimpleShaderDueToError = true;
                }
            }
            // The simple shader is always built; its failure forces the dialog regardless of the
            // saved date, since no shader is then usable.
            simpleShaderProgram = new SimpleShaderProgram(gl);
            if (simpleShaderProgram.HasErrors())
            {
                shaderErrorForm.AddErrors("simple", simpleShaderProgram.GetErrors());
                shaderErrorForm.ShowNoShader();
                RaiseLogEvent("The preview is not working due to shader errors. Please use version 1.3 until these issues have been fixed.", EventLogLevel.Warning);
                showErrorForm = true;
            }
            else if (showErrorForm)
            {
                shaderErrorForm.ShowLimitedShader();
                RaiseLogEvent("The preview is working with limited functionality due to shader errors.", EventLogLevel.Warning);
            }

            // With ForceSimpleShader the inspect modes share the simple program and
            // standardShaderProgram is never created; while that setting stays on, RenderScene's
            // selection never reaches it. Inspect shader errors are reported but, unlike standard
            // shader errors, do not set the fallback flag.
            if (setting.ForceSimpleShader)
            {
                normalInspectShaderProgram = simpleShaderProgram;
                texMapInspectShaderProgram = simpleShaderProgram;
                boneWeightInspectShaderProgram = simpleShaderProgram;
            }
            else
            {
                normalInspectShaderProgram = new NormalInspectShaderProgram(gl);
                if (normalInspectShaderProgram.HasErrors())
                {
                    if (currentDateString != lastShaderErrorString)
                    {
                        setting.LastShaderErrorDate = currentDate;
                        setting.Save();
                        showErrorForm = true;
                    }
                    shaderErrorForm.AddErrors("normalInspect", normalInspectShaderProgram.GetErrors());
                }
                
                texMapInspectShaderProgram = new TexMapInspectShaderProgram(gl);
                if (texMapInspectShaderProgram.HasErrors())
                {
                    if (currentDateString != lastShaderErrorString)
                    {
                        setting.LastShaderErrorDate = currentDate;
                        setting.Save();
                        showErrorForm = true;
                    }
                    shaderErrorForm.AddErrors("texMapInspect", texMapInspectShaderProgram.GetErrors());
                }

                boneWeightInspectShaderProgram = new BoneWeightInspectShaderProgram(gl);
                if (boneWeightInspectShaderProgram.HasErrors())
                {
                    if (currentDateString != lastShaderErrorString)
                    {
                        setting.LastShaderErrorDate = currentDate;
                        setting.Save();
                        showErrorForm = true;
                    }
                    shaderErrorForm.AddErrors("boneWeightInspect", boneWeightInspectShaderProgram.GetErrors());
                }
            }
            if (showErrorForm)
            {
                shaderErrorForm.ShowDialog();
            }
        }

        public void UpdateAspectRatio(int width, int height)
        {
            // Width over height as doubles: 800 by 600 gives about 1.333. A zero height gives
            // infinity or NaN, which is why RenderScene raises sizes to at least 1 before calling
            // it.
            aspectRatio = Convert.ToDouble(width) / Convert.ToDouble(height);
        }

        public void OpenGLStarted(CSGL12.CSGL12Control grControl)
        {
            // Must run before any paint: it stores the control and GL handle and builds the shader
            // programs. The aspect ratio is taken even when GL is unavailable.
            this.grControl = grControl;
            gl = grControl.GetGL();
            UpdateAspectRatio(grControl.ClientRectangle.Width, grControl.ClientRectangle.Height);
            if (gl == null)
            {
                return;
            }
            InitializeShaders();
        }

        public void RotateObject(double deltaRot)
        {
            // Adds to rotz without wrapping or repainting; the caller triggers the next paint.
            rotz += deltaRot;
        }

        public TextureImage PaintToTextureImage(int width, int height)
        {
           
            // Renders one frame into an offscreen framebuffer of the given size and reads its
            // colour back, leaving the on-screen view untouched. It calls RenderScene directly,
            // without Paint's checks, so a model must be loaded and OpenGLStarted done.
            gl.glEnable(GL_TEXTURE_2D);
            int[] fboID = new int[1];
            gl.glGenFramebuffersEXT(1, fboID);
            gl.glBindFramebufferEXT(GL_FRAMEBUFFER_EXT, fboID[0]);

            int[] textureID = new int[1];
            gl.glGenTextures(1, textureID);
            gl.glBindTexture(GL_TEXTURE_2D, textureID[0]);
            TextureImage textureImage = new TextureImage(width, height);

            gl.glTexImage2D(GL_TEXTURE_2D, 0, GL_RGB, width, height, 0, GL_BGRA, GL_UNSIGNED_BYTE, textureImage.Data);
            gl.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MAG_FILTER, GL_LINEAR);
            gl.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MIN_FILTER, GL_LINEAR);

            int[] rboID = new int[1];
            gl.glGenRenderbuffersEXT(1, rboID);
            gl.glBindRenderbufferEXT(GL_RENDERBUFFER_EXT, rboID[0]);

            // A depth renderbuffer is attached alongside the colour texture so depth testing works
            // offscreen as it does on screen.
            gl.glRenderbufferStorageEXT(GL_RENDERBUFFER_EXT, GL_DEPTH_COMPONENT, width, height);
            gl.glFramebufferRenderbufferEXT(GL_FRAMEBUFFER_EXT, GL_DEPTH_ATTACHMENT_EXT, GL_RENDERBUFFER_EXT, rboID[0]);
            gl.glFramebufferTexture2DEXT(GL_FRAMEBUFFER_EXT, GL_COLOR_ATTACHMENT0_EXT, GL_TEXTURE_2D, textureID[0], 0);

            int[] drawBuffer = new int[1] { GL_COLOR_ATTACHMENT0_EXT };
            gl.glDrawBuffers(1, drawBuffer);

            gl.glBindFramebufferEXT(GL_FRAMEBUFFER_EXT, fboID[0]);

            ClearScreen();
            RenderScene(width, height);
            
            gl.glBindTexture(GL_TEXTURE_2D, textureID[0]);
            TextureImage resultImage = new TextureImage(width, height);
            // The colour texture is read back as BGRA bytes into a fresh image; then the default
            // framebuffer is rebound and all three temporary objects are deleted.
            gl.glGetTexImage(GL_TEXTURE_2D, 0, GL_BGRA, GL_UNSIGNED_BYTE, resultImage.Data);
            gl.glBindFramebufferEXT(GL_FRAMEBUFFER_EXT, 0);
            gl.glBindTexture(GL_TEXTURE_2D, 0);
            gl.glBindRenderbufferEXT(GL_RENDERBUFFER_EXT, 0);
            gl.glDeleteFramebuffersEXT(1, fboID);
            gl.glDeleteRenderbuffersEXT(1, rboID);
            gl.glDeleteTextures(1, textureID);
            return resultImage;
        }

        private void ClearScreen()
        {
            // Fetches a new settings object before clearing, so the background colour and the rest
            // of the frame, which reads setting, use the values Renderer3DSetting provides at this
            // moment. Night mode selects the night background.
            setting = new Renderer3DSetting();
            float r, g, b;
            if (setting.RenderMode == RenderMode.Textured_Night)
            {
                r = setting.BackgroundColorNight.R / 255f;
                g = setting.BackgroundColorNight.G / 255f;
                b = setting.BackgroundColorNight.B / 255f;
            }
            else
            {
                r = setting.BackgroundColorDay.R / 255f;
                g = setting.BackgroundColorDay.G / 255f;
                b = setting.BackgroundColorDay.B / 255f;
            }
            gl.glClearColor(r, g, b, 0.0f);
            // Colour and depth are both cleared so depth testing starts fresh each frame.
            gl.glClear(GL_COLOR_BUFFER_BIT | GL_DEPTH_BUFFER_BIT);
        }

        public void Paint(object sender, PaintEventArgs e)
        {
            // The screen is always cleared and swapped, so without a model or during loading an
            // empty background shows. grControl from OpenGLStarted is used for size and device
            // context whatever the sender is.
            ClearScreen();
            if (sender != null && sender is CSGL12.CSGL12Control && mObject != null && loadingObject == false)
            {
                RenderScene(grControl.ClientRectangle.Width, grControl.ClientRectangle.Height);
            }
            gl.wglSwapBuffers(grControl.GetHDC());
        }

        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            // Does nothing when no handler is subscribed; the source is always ObjectRenderer and
            // the timestamp is local time.
            if (EventLogMessage != null)
            {
                EventLogMessage(message, "ObjectRenderer", DateTime.Now, level);
            }
        }

        private void RaiseLogEvent(string message)
        {
            RaiseLogEvent(message, EventLogLevel.Information);
        }

        private void RaiseProgressMessage(double progress)
        {
            // The label is fixed, so this progress report only describes the texture loading in
            // LoadTextures.
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Loading textures");
            }
        }

        private void SetupProjection(int clientWidth, int clientHeight)
        {
            // Free rotation uses a 45 degree perspective with near plane 0.1 and far plane 64000.
            // The fixed views use an orthographic box: with zoom 1000 and aspect 1.5 it spans x
            // ±750, y ±500 and z from -2000 to 2000.
            gl.glMatrixMode(GL_PROJECTION);
            gl.glLoadIdentity();
            UpdateAspectRatio(clientWidth, clientHeight);
            
            if (setting.ViewMode == ViewMode.FreeRotate)
            {
                gl.gluPerspective(45, aspectRatio, 0.1, 64000.0);
            }
            else
            {
                gl.glOrtho(-0.5 * aspectRatio * zoom, 0.5 * aspectRatio * zoom, -0.5 * zoom, 0.5 * zoom, -2 * zoom, 2 * zoom);
            }
        }

        /// <summary>
        /// Renders the 3D-scene
        /// </summary>
        private void RenderScene(int clientWidth, int clientHeight)
        {
            // Sizes below 1 are raised to 1 so the aspect ratio and viewport stay defined while
            // the control is minimised or collapsed.
            if (clientWidth <= 0) clientWidth = 1;
            if (clientHeight <= 0) clientHeight = 1;
            gl.glViewport(0, 0, clientWidth, clientHeight);

            SetupProjection(clientWidth, clientHeight);
            SetupGLOptions();

            gl.glMatrixMode(GL_MODELVIEW);

            // Setup Camera
            gl.glLoadIdentity();
            // Camera: step back by zoom, tilt by rotx about X, turn by rotz about Z, then pan;
            // vertices therefore meet the pan first, in model space, before the rotations.
            gl.glPushMatrix();
            gl.glTranslated(0.0, 0.0, -zoom);
            gl.glRotated(rotx, 1, 0, 0);
            gl.glRotated(rotz, 0, 0, 1);
            gl.glTranslated(tran.x, tran.y, tran.z);

            Transformation trans = new Transformation();
            trans.SetRotation(rotx, 0, 0, AxisRotationOrder.XYZ);
            Transformation trans2 = new Transformation();
            trans2.SetRotation(0.0, 0, rotz, AxisRotationOrder.XYZ);

            // Light at 15000 units along azimuth and elevation given in degrees: azimuth 0 and
            // elevation 45 gives about (10607, 0, 10607). The shadow projection uses this
            // position.
            lightPosition = new Vector3d();
            lightPosition.x = 15000 * Math.Cos(setting.LightAzimuth * Math.PI / 180) * Math.Cos(setting.LightElevation * Math.PI / 180);
            lightPosition.y = 15000 * Math.Sin(setting.LightAzimuth * Math.PI / 180) * Math.Cos(setting.LightElevation * Math.PI / 180);
            lightPosition.z = 15000 * Math.Sin(setting.LightElevation * Math.PI / 180);
            ligthDirectionEC = lightPosition.Normalize();
            // Convert to eye coordinates
            ligthDirectionEC = trans2.Apply(ligthDirectionEC);
            // The rotz rotation is applied and then the rotx rotation, the order in which the
            // camera rotations act on vertices, so the direction ends up in eye coordinates;
            // translation has no effect on a direction.
            ligthDirectionEC = trans.Apply(ligthDirectionEC);

            // Inspect modes win over the shader preference; otherwise the simple program is used
            // when complex shading is off, forced, or the standard shader failed.
            if (setting.RenderMode == RenderMode.Normal_Inspect)
            {
                activeShaderProgram = normalInspectShaderProgram;
            }
            else if (setting.RenderMode == RenderMode.TexMap_Inspect)
            {
                activeShaderProgram = texMapInspectShaderProgram;
            }
            else if (setting.RenderMode == RenderMode.BoneWeight_Inspect)
            {
                activeShaderProgram = boneWeightInspectShaderProgram;
            }
            else if (setting.ComplexShader == false || setting.ForceSimpleShader == true || useSimpleShaderDueToError == true)
            {
                activeShaderProgram = simpleShaderProgram;
            }
            else
            {
                activeShaderProgram = standardShaderProgram;
            }
            activeShaderProgram.Use();
            activeShaderProgram.SetUniformFloat3Values("uLightDirectionEC", ligthDirectionEC.x, ligthDirectionEC.y, ligthDirectionEC.z);

            // -1 means no active bone; when several bones are highlighted, the last one in the
            // list wins.
            activeShaderProgram.SetUniformIntValue("uActiveBone", -1);
            foreach (SceneGraphNode node in mHighlightedSceneGraphNodes)
            {
                if (node is Bone)
                {
                    Bone b = node as Bone;
                    activeShaderProgram.SetUniformIntValue("uActiveBone", b.Index);
                }
            }

            // Draw Ground
            if (setting.ShowGround)
            {
                DrawGround();
            }

            // Shadow Rendering
            RenderShadows();

            // Draw Ground Grid
            if (setting.ShowGrid)
            {
                DrawGrid();
            }

            // Drawing order: ground, projected shadows, grid and crash boxes first, then opaque
            // parts, then transparent parts so they blend over what is already in the colour and
            // depth buffers.
            if (mObject.CrashTree != null)
            {
                RenderCrashTree(mObject.CrashTree as CrashTree);
            }

            // Rendering all ModelParts and special nodes
            RenderSceneGraphNode(mObject.RootNode, RenderNodes.NonAlpha, mObject.ActiveLOD, false);
            RenderSceneGraphNode(mObject.RootNode, RenderNodes.Alpha, mObject.ActiveLOD, false);
            // Spot light uniforms are sent after both passes, still inside the camera matrix push.
            SetSpotLights();
            gl.glPopMatrix();

            // Unbinding the program returns GL to fixed-function state for the swap and any
            // drawing outside RenderScene.
            gl.glUseProgram(0);
        }

        /// <summary> Check if a spot should be shown. </summary>
        /// <param name="spot">Checked spot.</param>
        /// <returns>True if the spot should be shown.</returns>
        private bool CheckSpotLightShown(AttachedSpotLight spot)
        {
            // Lights not marked ShowDuringDay are hidden only in plain Textured mode; night and
            // the other modes show them.
            if (spot.ShowDuringDay == false && setting.RenderMode == RenderMode.Textured)
            {
                return false;
            }
            else
            {
                if (spot.BlinkDuration > 0)
                {
                    // Time within the current minute, from 0 to under 60 seconds. The light is on
                    // in the first half of each period: with BlinkDuration 2 at 13.4 seconds, 13.4
                    // % 2 = 1.4 is not below 1, so it is off. Periods that do not divide 60
                    // restart at each minute.
                    double now = Convert.ToDouble(DateTime.Now.Second) + Convert.ToDouble(DateTime.Now.Millisecond) / 1000.0;
                    return now % spot.BlinkDuration < 0.5 * spot.BlinkDuration;
                }
                return true;
            }
        }

        /// <summary> Send uniform values about spot lights to the shader</summary>
        private void SetSpotLights()
        {
            // Builds parallel flat arrays with one entry per visible light, three values each for
            // direction and position and four for colour, and sends them together with the count
            // num. When spot lights are hidden, num is 0 and empty arrays are sent.
            int num = 0;
            List<double> cosOuter = new List<double>();
            List<double> cosInner = new List<double>();
            List<double> falloff = new List<double>();
            List<double> dirMC = new List<double>();
            List<double> posMC = new List<double>();
            List<double> color = new List<double>();
            List<double> range = new List<double>();

            if (setting.ShowSpotLights)
            {
                foreach (AttachedObject node in mObject.AttachedObjectList)
                {
                    // An effect qualifies only once RenderAttachedObject has read it into
                    // particleEffectDict during a render pass.
                    if (node is AttachedEffect && particleEffectDict.ContainsKey(node))
                    {
                        EffectComponent component = particleEffectDict[node];
                        if (component.IsSpotLight())
                        {
                            AttachedSpotLight spot = component.GetSpotLight();
                            if (CheckSpotLightShown(spot))
                            {
                                Transformation total = mObject.RootNode.GetTotalTransformation(node, mTime);
                                Vector3d pos = total.GetTranslation();

                                ++num;
                                // Cone angles in degrees become cosines for the shader: a 30
                                // degree outer cone gives about 0.866.
                                cosOuter.Add(Math.Cos(spot.OuterConeAngle * Math.PI / 180));
                                cosInner.Add(Math.Cos(spot.InnerConeAngle * Math.PI / 180));
                                falloff.Add(spot.FalloffExponent);
                                dirMC.Add(total.Matrix.Data[0, 1]);  // In local coordinate system the up/green axis is the spot direction
                                dirMC.Add(total.Matrix.Data[1, 1]);
                                dirMC.Add(total.Matrix.Data[2, 1]);
                                posMC.Add(pos.x);
                                posMC.Add(pos.y);
                                posMC.Add(pos.z);
                                color.Add(spot.Color.r);
                                color.Add(spot.Color.g);
                                color.Add(spot.Color.b);
                                // Strength 0..255 travels in the fourth colour component scaled to
                                // 0..1, so 255 gives 1.0.
                                color.Add(spot.Strength / 255.0);
                                range.Add(spot.Range);
                            }
                        }
                    }
                    else if (node is AttachedSpotLight)
                    {
                        AttachedSpotLight spot = node as AttachedSpotLight;
                        if (CheckSpotLightShown(spot))
                        {
                            Transformation total = mObject.RootNode.GetTotalTransformation(node, mTime);
                            Vector3d pos = total.GetTranslation();

                            ++num;
                            cosOuter.Add(Math.Cos(spot.OuterConeAngle * Math.PI / 180));
                            cosInner.Add(Math.Cos(spot.InnerConeAngle * Math.PI / 180));
                            falloff.Add(spot.FalloffExponent);
                            dirMC.Add(total.Matrix.Data[0, 1]);  // In local coordinate system the up/green axis is the spot direction
                            dirMC.Add(total.Matrix.Data[1, 1]);
                            dirMC.Add(total.Matrix.Data[2, 1]);
                            posMC.Add(pos.x);
                            posMC.Add(pos.y);
                            posMC.Add(pos.z);
                            color.Add(spot.Color.r);
                            color.Add(spot.Color.g);
                            color.Add(spot.Color.b);
                            color.Add(spot.Strength / 255.0);
                            range.Add(spot.Range);
                        }
                    }
                }
            }
            activeShaderProgram.SetUniformIntValue("uNumSpotLight", num);
            activeShaderProgram.SetUniformFloatValue("uSpotLightOuterCone", num, cosOuter.ToArray());
            activeShaderProgram.SetUniformFloatValue("uSpotLightInnerCone", num, cosInner.ToArray());
            activeShaderProgram.SetUniformFloatValue("uSpotLightFalloffExponent", num, falloff.ToArray());
            activeShaderProgram.SetUniformFloat3Values("uSpotLightDirMC", num, dirMC.ToArray());
            activeShaderProgram.SetUniformFloat3Values("uSpotLightPosMC", num, posMC.ToArray());
            activeShaderProgram.SetUniformFloat4Values("uSpotLightColor", num, color.ToArray());
            activeShaderProgram.SetUniformFloatValue("uSpotLightRange", num, range.ToArray());
        }

        /// <summary>
        /// Renders the shadows of an object
        /// </summary>
        private void RenderShadows()
        {
            // Runs only when ShowShadows is on; fill mode and disabled culling are set once here
            // and stay in force because DrawModelPart skips the per-material state in this pass.
            if (setting.ShowShadows)
            {
                gl.glPushMatrix();
                // Planar projection built from the light position L. Reading each row as applied
                // to (x, y, z, 1) gives x' = Lz·x − Lx·z, y' = Lz·y − Ly·z, z' = 0 and w = Lz − z,
                // which flattens the model onto the z = 0 plane along lines from the light. With L
                // = (0, 0, 15000), the point (1, 2, 3) lands at about (1.0002, 2.0004, 0).
                double[,] data = new double[4, 4];
                data[0, 0] = lightPosition.z;
                data[0, 1] = 0;
                data[0, 2] = -lightPosition.x;
                data[0, 3] = 0;
                data[1, 0] = 0;
                data[1, 1] = lightPosition.z;
                data[1, 2] = -lightPosition.y;
                data[1, 3] = 0;
                data[2, 0] = 0;
                data[2, 1] = 0;
                data[2, 2] = 0;
                data[2, 3] = 0;
                data[3, 0] = 0;
                data[3, 1] = 0;
                data[3, 2] = -1;
                data[3, 3] = lightPosition.z;
                Transformation animation = new Transformation();
                animation.Matrix = new Matrix(data);
                gl.glMultMatrixf(animation.GetOpenGLMatrix());
                gl.glPolygonMode(GL_FRONT_AND_BACK, GL_FILL);
                gl.glDisable(GL_CULL_FACE);
                // A separate shadow model, when present, replaces the visible model for the
                // shadow; its parts are in the shared arrays because CreateArrayObjects and
                // FillArrayObjects include them.
                if (mObject.ShadowModel == null)
                {
                    RenderSceneGraphNode(mObject.RootNode, RenderNodes.Shadow, mObject.ActiveLOD, false);
                }
                else
                {
                    RenderSceneGraphNode(mObject.ShadowModel.RootNode, RenderNodes.Shadow, mObject.ActiveLOD, false);
                }
                gl.glPopMatrix();
            }
        }

        private void RenderCrashTree(CrashTree crash)
        {
            // Draws every crash box under the crash tree's own transform at the current time, in
            // CrashBoxColor.
            if (setting.ShowCrashBoxes)
            {
                gl.glPushMatrix();
                gl.glMultMatrixf(crash.GetTransformation(mTime).GetOpenGLMatrix());

                foreach (BoundingBox boundingBox in crash.GetCrashBoxes())
                {
                    RenderBoundingBox(boundingBox, setting.CrashBoxColor.R / 255.0, setting.CrashBoxColor.G / 255.0, setting.CrashBoxColor.B / 255.0);
                }
                gl.glPopMatrix();
            }
        }

        /// <summary> Get the pose matrices as a openGL usable array.
        /// If the array doesn't have enough space (or bones are missing) 
        /// then the matrices are transforms to identity matrices. </summary>
        /// <param name="boneList">Local bones</param>
        /// <returns>OpenGL matrix array.</returns>
        private float[] GetBoneMatrices(List<int> boneList)
        {
            // Sixteen floats per slot, the slot number being the bone's position in the part's
            // bone list; slots with no matching bone stay zero-filled. A bone listed at position 2
            // fills floats 32 to 47.
            float[] retValue = new float[16 * maxNumBones];

            foreach (Bone bone in mObject.BoneList)
            {
                int boneIndex = bone.Index;
                if (boneList.Contains(boneIndex))
                {
                    int localTransformIndex = boneList.IndexOf(boneIndex);
                    // Positions from 64 upward do not fit the uniform array; each such bone logs
                    // an error and is skipped for this frame.
                    if (localTransformIndex >= maxNumBones)
                    {
                        RaiseLogEvent("A maximum of " + maxNumBones.ToString() + " are supported per model part", EventLogLevel.Error);
                        continue;
                    }
                    float[] array = bone.GetTotalBoneTransform(mObject.RootNode, mTime).GetOpenGLMatrix();
                    for (int i = 0; i < 16; ++i)
                    {
                        retValue[16 * localTransformIndex + i] = (float)array[i];
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Recursively renders the sceneraphnodes
        /// </summary>
        /// <param name="sn">SceneGraphNode to render</param>
        private void RenderSceneGraphNode(SceneGraphNode sn, RenderNodes renderNodes, int activeLOD, bool highlightParent)
        {
            // Push, multiply by the node's transform at mTime, recurse, pop: children inherit the
            // parent's transform and siblings never see each other's.
            gl.glPushMatrix();
            gl.glMultMatrixf(sn.GetTransformation(mTime).GetOpenGLMatrix());
            // Highlight is inherited, so a highlighted node marks all of its descendants.
            bool highlight = CheckHighlightNode(sn) | highlightParent;
            if (sn is ModelPart)
            {
                ModelPart mPart = sn as ModelPart;
                if (renderNodes == RenderNodes.Shadow)
                {
                    // In the shadow pass only parts of the active LOD whose material casts shadows
                    // are drawn, straight through DrawModelPart.
                    if (mPart.LOD == activeLOD && mPart.Material.NoShadow==false)
                    {
                        DrawModelPart(mPart, renderNodes, false);
                    }
                }
                else
                {
                    RenderModelPart(mPart, renderNodes, activeLOD, highlight);
                }
            }
            else if (sn is AttachedObject)
            {
                RenderAttachedObject(sn as AttachedObject, renderNodes);
            }
            else if (sn is Bone)
            {
               RenderBone(sn as Bone, renderNodes);
            }
            else if (sn is CFGPoint)
            {
                RenderCFGPoint(sn as CFGPoint, renderNodes);
            }
            foreach (SceneGraphNode child in sn.Children)
            {
                RenderSceneGraphNode(child, renderNodes, activeLOD, highlight);
            }
            gl.glPopMatrix();
        }

        /// <summary> Define color for different types of CFG points.</summary>
        /// <param name="cfgPoint">CFG point</param>
        private Material SelectCFGPointColor(CFGPoint cfgPoint)
        {
            // The first matching type wins, so if one config point type derives from another the
            // earlier test decides. All colours carry alpha 0.5; unlisted types get a fixed
            // fallback colour.
            if (cfgPoint is CFGExit)
            {
                return new Material(setting.CFGExitColor.R / 255.0, setting.CFGExitColor.G / 255.0, setting.CFGExitColor.B / 255.0, 0.5);
            }
            else if (cfgPoint is CFGLight)
            {
                return new Material(setting.CFGLightColor.R / 255.0, setting.CFGLightColor.G / 255.0, setting.CFGLightColor.B / 255.0, 0.5);
            }
            else if (cfgPoint is CFGContactPoint)
            {
                return new Material(setting.CFGContactPointColor.R / 255.0, setting.CFGContactPointColor.G / 255.0, setting.CFGContactPointColor.B / 255.0, 0.5);
            }
            else if (cfgPoint is CFGEngine)
            {
                return new Material(setting.CFGEngineColor.R / 255.0, setting.CFGEngineColor.G / 255.0, setting.CFGEngineColor.B / 255.0, 0.5);
            }
            else if (cfgPoint is CFGFuelTank)
            {
                return new Material(setting.CFGFuelTankColor.R / 255.0, setting.CFGFuelTankColor.G / 255.0, setting.CFGFuelTankColor.B / 255.0, 0.5);
            }
            else if (cfgPoint is CFGSmokeSystem)
            {
                return new Material(setting.CFGSmokeSystemColor.R / 255.0, setting.CFGSmokeSystemColor.G / 255.0, setting.CFGSmokeSystemColor.B / 255.0, 0.5);
            }
            else if (cfgPoint is CFGSecondaryRotor || cfgPoint is CFGMainRotor)
            {
                return new Material(setting.CFGRotorColor.R / 255.0, setting.CFGRotorColor.G / 255.0, setting.CFGRotorColor.B / 255.0, 0.5);
            }
            else if (cfgPoint is CFGStationLoad)
            {
                return new Material(setting.CFGStationLoadColor.R / 255.0, setting.CFGStationLoadColor.G / 255.0, setting.CFGStationLoadColor.B / 255.0, 0.5);
            }
            else if (cfgPoint is CFGCameraDefinition)
            {
                return new Material(setting.CFGCameraDefinitionColor.R / 255.0, setting.CFGCameraDefinitionColor.G / 255.0, setting.CFGCameraDefinitionColor.B / 255.0, 0.5);
            }
            return new Material(1.0, 0.8, 0.0, 0.5);
        }

        private void RenderCFGPoint(CFGPoint cfgPoint, RenderNodes renderNodes)
        {
            // Markers draw only in the opaque pass, as a 6 pixel unlit point at the node origin;
            // camera definitions add a one-unit line along local +Z.
            if (setting.ShowCFGPoints && renderNodes == RenderNodes.NonAlpha)
            {
                Material color = SelectCFGPointColor(cfgPoint);
                bool highlight = mHighlightedSceneGraphNodes.Contains(cfgPoint);
                SetColorsAndTextures(color, highlight);

                // Draw the point
                activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                gl.glPointSize(6);
                gl.glBegin(GL_POINTS);
                gl.glVertex3d(0.0, 0.0, 0.0);
                gl.glEnd();

                // Draw a direction line for camera definitions
                if (cfgPoint is CFGCameraDefinition)
                {
                    gl.glBegin(GL_LINES);
                    gl.glVertex3d(0.0, 0.0, 0.0);
                    gl.glVertex3d(0.0, 0.0, 1.0);
                    gl.glEnd();
                }
            }

            if (cfgPoint is CFGLight && setting.ShowParticleEffects && renderNodes == RenderNodes.NonAlpha)
            {
                CFGLight light = cfgPoint as CFGLight;
                // The effect is read once per node and cached, its file looked up relative to the
                // directory of the object file; later frames reuse the cached effect and its
                // particle state.
                if (!particleEffectDict.ContainsKey(light))
                {
                    FXReader reader = new FXReader();
                    particleEffectDict.Add(light, reader.Read(light.EffectName, Path.GetDirectoryName(mObject.FilePath)));
                }
                RenderSpecialEffect(particleEffectDict[light]);
            }
            else if (cfgPoint is CFGSmokeSystem && setting.ShowParticleEffects && renderNodes == RenderNodes.NonAlpha)
            {
                CFGSmokeSystem smoke = cfgPoint as CFGSmokeSystem;
                if (!particleEffectDict.ContainsKey(smoke))
                {
                    FXReader reader = new FXReader();
                    particleEffectDict.Add(smoke, reader.Read(smoke.EffectName, Path.GetDirectoryName(mObject.FilePath)));
                }
                RenderSpecialEffect(particleEffectDict[smoke]);
            }
        }

        private void RenderBone(Bone bone, RenderNodes renderNodes)
        {
            if (setting.ShowBones)
            {
                // Axis length is 10% of the object radius clamped to 0.05..1: radius 30 gives 1,
                // radius 0.2 gives 0.05.
                double boneSize = Math.Max(Math.Min(0.1 * objectSize, 1.0), 0.05);
                // GL_ALWAYS makes bones draw over the model; the LEQUAL set at the end matches
                // SetupGLOptions.
                gl.glDepthFunc(GL_ALWAYS);
                Material color = new Material(setting.BoneColor.R / 255.0, setting.BoneColor.G / 255.0, setting.BoneColor.B / 255.0, 0.5);
                bool highlight = mHighlightedSceneGraphNodes.Contains(bone);

                // Axes are drawn in the opaque pass and an origin point in the transparent pass.
                if (renderNodes == RenderNodes.NonAlpha)
                {
                    // x-axis
                    SetColorsAndTextures(color, highlight);
                    activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                    gl.glBegin(GL_LINES);
                    gl.glVertex3d(0, 0, 0);
                    gl.glVertex3d(boneSize, 0, 0);
                    // y-axis
                    gl.glVertex3d(0, 0, 0);
                    gl.glVertex3d(0, boneSize, 0);
                    // z-axis
                    gl.glVertex3d(0, 0, 0);
                    gl.glVertex3d(0, 0, boneSize);
                    gl.glEnd();
                }
                else if(renderNodes == RenderNodes.Alpha)
                {
                    // origin
                    SetColorsAndTextures(color, highlight);
                    activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                    gl.glPointSize(6);
                    gl.glBegin(GL_POINTS);
                    gl.glVertex3d(0, 0, 0);
                    gl.glEnd();
                }


                // Then draw a line to connecting to the children
                foreach (SceneGraphNode sn in bone.Children)
                {
                    // Lines to child bones use the child's transform from the no-argument overload
                    // and are drawn in every pass this method is called for.
                    if (sn is Bone)
                    {
                        Vector3d boneTranslation = sn.GetTransformation().GetTranslation();
                        SetColorsAndTextures(color, false);
                        activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                        gl.glBegin(GL_LINES);
                        gl.glVertex3d(0, 0, 0);
                        gl.glVertex3d(boneTranslation.x, boneTranslation.y, boneTranslation.z);
                        gl.glEnd();
                    }
                }
                gl.glDepthFunc(GL_LEQUAL);
            }
        }

        private void RenderAttachedObject(AttachedObject ao, RenderNodes renderNodes)
        {
            // Unit axes, blue for Z, green for Y and red for X, are drawn in the opaque pass.
            if (setting.ShowAttachedObjects)
            {
                if (renderNodes == RenderNodes.NonAlpha)
                {
                    // Draw three axes
                    Material color = new Material(0.0, 0.0, 1.0);
                    SetColorsAndTextures(color, false);
                    activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                    gl.glBegin(GL_LINES);
                    gl.glVertex3d(0.0, 0.0, 0.0);
                    gl.glVertex3d(0.0, 0.0, 1.0);
                    gl.glEnd();

                    color = new Material(0.0, 1.0, 0.0);
                    SetColorsAndTextures(color, false);
                    activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                    gl.glBegin(GL_LINES);
                    gl.glVertex3d(0.0, 0.0, 0.0);
                    gl.glVertex3d(0.0, 1.0, 0.0);
                    gl.glEnd();

                    color = new Material(1.0, 0.0, 0.0);
                    SetColorsAndTextures(color, false);
                    activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                    gl.glBegin(GL_LINES);
                    gl.glVertex3d(0.0, 0.0, 0.0);
                    gl.glVertex3d(1.0, 0.0, 0.0);
                    gl.glEnd();

                    // Draw spotlight cones
                    if (ao is AttachedSpotLight)
                    {
                        if (setting.OnlyShowSelectedSpotLight == false || mHighlightedSceneGraphNodes.Contains(ao))
                        {
                            AttachedSpotLight spot = ao as AttachedSpotLight;

                            color = new Material(0.5 * spot.Color.r, 0.5 * spot.Color.g, 0.5 * spot.Color.b);
                            SetColorsAndTextures(color, false);
                            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                            // Cone radius at distance Range is tan(angle) times Range; 45 degrees
                            // with Range 10 gives 10. Lines run from the origin to a circle in the
                            // XZ plane at y = Range, one every SpotLightStep degrees, so a step of
                            // 30 gives 12 lines. The outer cone uses half the light colour, the
                            // inner cone the full colour.
                            double radius = Math.Tan(spot.OuterConeAngle * Math.PI / 180) * spot.Range;
                            gl.glBegin(GL_LINES);
                            for (double i = 0; i < 360; i += setting.SpotLightStep)
                            {
                                gl.glVertex3d(0.0, 0.0, 0.0);
                                gl.glVertex3d(radius * Math.Cos(i * Math.PI / 180), spot.Range, radius * Math.Sin(i * Math.PI / 180));
                            }
                            gl.glEnd();

                            color = new Material(spot.Color.r, spot.Color.g, spot.Color.b);
                            SetColorsAndTextures(color, false);
                            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                            radius = Math.Tan(spot.InnerConeAngle * Math.PI / 180) * spot.Range;
                            gl.glBegin(GL_LINES);
                            for (double i = 0; i < 360; i += setting.SpotLightStep)
                            {
                                gl.glVertex3d(0.0, 0.0, 0.0);
                                gl.glVertex3d(radius * Math.Cos(i * Math.PI / 180), spot.Range, radius * Math.Sin(i * Math.PI / 180));
                            }
                            gl.glEnd();
                        }
                    }
                }

                // Draw small sphere at the attach points
                Material sphereColor;
                if (mHighlightedSceneGraphNodes.Contains(ao))
                {
                    sphereColor = new Material(setting.SelectedAttachPointColor.R / 255.0, setting.SelectedAttachPointColor.G / 255.0, setting.SelectedAttachPointColor.B / 255.0, 0.5);
                }
                else
                {
                    sphereColor = new Material(setting.AttachPointColor.R / 255.0, setting.AttachPointColor.G / 255.0, setting.AttachPointColor.B / 255.0, 0.5);
                }
                SetColorsAndTextures(sphereColor, false);
                activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                // In the transparent pass platforms are drawn as alpha-blended triangles pulled
                // forward by a polygon offset of -5; in the other passes the attach point is a 6
                // pixel point.
                if (renderNodes == RenderNodes.Alpha)
                {
                    // Render the attach platform if possible
                    if (ao is AttachedPlatform)
                    {
                        AttachedPlatform ap = ao as AttachedPlatform;
                        gl.glBlendFunc(GL_SRC_ALPHA, GL_ONE_MINUS_SRC_ALPHA);
                        gl.glEnable(GL_POLYGON_OFFSET_FILL);
                        gl.glPolygonOffset(-5, -5);
                        gl.glBegin(GL_TRIANGLES);
                        foreach (Triangle triangle in ap.TriangleList)
                        {
                            gl.glVertex3d(triangle.Vertices[0].Coor.x, triangle.Vertices[0].Coor.y, triangle.Vertices[0].Coor.z);
                            gl.glVertex3d(triangle.Vertices[1].Coor.x, triangle.Vertices[1].Coor.y, triangle.Vertices[1].Coor.z);
                            gl.glVertex3d(triangle.Vertices[2].Coor.x, triangle.Vertices[2].Coor.y, triangle.Vertices[2].Coor.z);
                        }
                        gl.glEnd();
                        // Blend and offset are reset by hand here because no restore call follows
                        // this drawing.
                        gl.glBlendFunc(GL_ONE, GL_ZERO);
                        gl.glDisable(GL_POLYGON_OFFSET_FILL);
                    }
                }
                else
                {
                    gl.glPointSize(6);
                    gl.glBegin(GL_POINTS);
                    gl.glVertex3d(0.0, 0.0, 0.0);
                    gl.glEnd();
                }
            }

            // Effects are read even when only spot lights are shown, because SetSpotLights finds
            // effect spot lights through particleEffectDict; RenderSpecialEffect draws nothing for
            // spot-light effects.
            if (ao is AttachedEffect)
            {
                if (setting.ShowParticleEffects || setting.ShowSpotLights)
                {
                    if (renderNodes == RenderNodes.NonAlpha)
                    {
                        AttachedEffect effect = ao as AttachedEffect;
                        if (!particleEffectDict.ContainsKey(effect))
                        {
                            FXReader reader = new FXReader();
                            particleEffectDict.Add(effect, reader.Read(effect.EffectName, Path.GetDirectoryName(mObject.FilePath)));
                        }
                        RenderSpecialEffect(particleEffectDict[effect]);
                    }
                }
            }
        }

        private void SetupStateBeforeParticles(ParticleEmitter emitter)
        {
            // Emitter texture names are lowercased for both lookup and storage and read on first
            // use, so they may be loaded after LoadTextures and dropped by its next cleanup.
            if (!textureDict.ContainsKey(emitter.Texture.ToLower()))
            {
                ReadTexture(emitter.Texture.ToLower());
            }
            // A throwaway material carrying only the diffuse texture reuses the normal texture
            // binding path; uBlendColorAndTexture is then forced on so particle colours tint the
            // texture.
            Material tempMat = new Material();
            tempMat.DiffuseTexture = emitter.Texture.ToLower();
            SetColorsAndTextures(tempMat, false);
            activeShaderProgram.SetUniformIntValue("uBlendColorAndTexture", 1);
            // Blend mode 0 replaces, 1 blends by source alpha, and 2 or any other value adds
            // colour weighted by source alpha.
            if (emitter.BlendMode == 0)
            {
                gl.glBlendFunc(GL_ONE, GL_ZERO);
            }
            else if (emitter.BlendMode == 1)
            {
                gl.glBlendFunc(GL_SRC_ALPHA, GL_ONE_MINUS_SRC_ALPHA);
            }
            else if (emitter.BlendMode == 2)
            {
                gl.glBlendFunc(GL_SRC_ALPHA, GL_ONE);
            }
            else
            {
                gl.glBlendFunc(GL_SRC_ALPHA, GL_ONE);
            }
            // Depth testing is off while particles draw, so they show through geometry;
            // SetupStateAfterParticles turns it back on.
            gl.glDisable(GL_DEPTH_TEST);
        }

        private void SetupStateAfterParticles()
        {
            // Returns texture, blend and depth state to what the model parts expect after an
            // emitter.
            gl.glBindTexture(GL_TEXTURE_2D, -1);
            gl.glDisable(GL_TEXTURE_2D);
            gl.glBlendFunc(GL_ONE, GL_ZERO);
            gl.glEnable(GL_DEPTH_TEST);
        }

        private void StopEffectSound()
        {
            // Stops and disposes the player and clears the field, which lets TryPlayEffectSound
            // start a new sound.
            if (effectSoundPlayer != null)
            {
                effectSoundPlayer.Stop();
                effectSoundPlayer.Dispose();
            }
            effectSoundPlayer = null;
        }

        private void TryPlayEffectSound(string filename, bool looping)
        {
            // Starts a sound only when sounds are on, none is already held and the file exists;
            // since the player stays held, even a non-looping sound blocks later effect sounds
            // until StopEffectSound. Load reads the file synchronously on the calling thread.
            if (setting.PlaySounds)
            {
                if (effectSoundPlayer == null && File.Exists(filename))
                {
                    effectSoundPlayer = new SoundPlayer(filename);
                    effectSoundPlayer.Load();
                    if (looping)
                    {
                        effectSoundPlayer.PlayLooping();
                    }
                    else
                    {
                        effectSoundPlayer.Play();
                    }
                }
            }
        }

        private void RenderSpecialEffect(EffectComponent specialEffect)
        {
            // Spot-light effects draw nothing here; their light goes through SetSpotLights. Update
            // advances the effect once per call, so effect speed follows the repaint rate.
            if (specialEffect.IsSpotLight())
            {
                return;
            }
            specialEffect.Update();
            if (specialEffect is EffectController)
            {
                EffectController effect = specialEffect as EffectController;
                // Controllers render only their currently active sub-effects, recursing so nested
                // controllers work.
                foreach (var subEffects in effect.GetActiveSubEffects())
                {
                    RenderSpecialEffect(subEffects);
                }
            }
            else if (specialEffect is ParticleEffect)
            {
                ParticleEffect effect = specialEffect as ParticleEffect;
                if (effect.SoundFile != null)
                {
                    TryPlayEffectSound(effect.SoundFile, effect.SoundLooping);
                }
                // Particles are placed relative to the effect position, and each emitter's state
                // changes are scoped by its own push and pop.
                gl.glPushMatrix();
                gl.glTranslated(effect.Position.x, effect.Position.y, effect.Position.z);
                foreach (ParticleEmitter emitter in effect.GetEmitters())
                {
                    gl.glPushMatrix();
                    SetupStateBeforeParticles(emitter);
                    foreach (Particle particle in emitter.Particles)
                    {
                        RenderParticle(particle, setting.FadeParticles);
                    }
                    SetupStateAfterParticles();
                    gl.glPopMatrix();
                }
                gl.glPopMatrix();
            }
        }

        private void SetBillboardMatrix()
        {
            // Overwrites the rotation part of the current modelview with identity while keeping
            // its translation, so the quad drawn next faces the viewer at the particle's position.
            float[] modelview = new float[16];
            gl.glGetFloatv(GL_MODELVIEW_MATRIX, modelview);

            // undo all rotations
            // beware all scaling is lost as well 
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (i == j)
                    {
                        // Index i*4+j in column-major order; the loops cover only the upper-left 3
                        // by 3, leaving elements 12 to 14, the translation, intact.
                        modelview[i * 4 + j] = 1.0f;
                    }
                    else
                    {
                        modelview[i * 4 + j] = 0.0f;
                    }
                }
            }
            gl.glLoadMatrixf(modelview);
        }

        /// <summary>
        /// A method to draw the particle.
        /// Sets the shader options for and quad (particle).
        /// </summary>
        /// <param name="particle"></param>
        /// <param name="fade"></param>
        private void DrawParticle(Particle particle, bool fade)
        {
            // The particle colour, faded when requested, goes to both ambient and diffuse with
            // lighting off, so it shows exactly as given.
            Color c = particle.Color(fade);
            activeShaderProgram.SetUniformFloat4Values("uDiffuseColor", c.r, c.g, c.b, c.a);
            activeShaderProgram.SetUniformFloat4Values("uAmbientColor", c.r, c.g, c.b, c.a);
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
            // A unit quad centred on the origin with texture corners from UV1 to UV2; its size
            // comes from the scale applied by the caller.
            gl.glBegin(GL_QUADS);
            gl.glTexCoord2d(particle.UV1.x, particle.UV1.y);
            gl.glVertex3d(-0.5, -0.5, 0);
            gl.glTexCoord2d(particle.UV2.x, particle.UV1.y);
            gl.glVertex3d(+0.5, -0.5, 0);
            gl.glTexCoord2d(particle.UV2.x, particle.UV2.y);
            gl.glVertex3d(+0.5, +0.5, 0);
            gl.glTexCoord2d(particle.UV1.x, particle.UV2.y);
            gl.glVertex3d(-0.5, +0.5, 0);
            gl.glEnd();
        }

        /// <summary>
        /// Renders the particle as a billboard.
        /// Sets the correct model view matrix and scale
        /// before the drawing the particle (quad/billboard).
        /// </summary>
        /// <param name="particle"></param>
        /// <param name="fade"></param>
        private void RenderParticle(Particle particle, bool fade)
        {
            // Spline and static nodes show as red 6 pixel points; every other particle type is
            // drawn as a textured quad.
            gl.glPushMatrix();
            gl.glTranslated(particle.Position.x, particle.Position.y, particle.Position.z);
            if (particle.Type == EvviRex.ParticleEffects.Particle.EEffectParticleType.SplineNode)
            {
                Material mMaterial = new Material(1, 0, 0);
                SetColorsAndTextures(mMaterial, false);
                activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                gl.glPointSize(6);
                gl.glBegin(GL_POINTS);
                gl.glVertex3d(0, 0, 0);
                gl.glEnd();
            }
            else if (particle.Type == EvviRex.ParticleEffects.Particle.EEffectParticleType.StaticNode)
            {
                Material mMaterial = new Material(1, 0, 0);
                SetColorsAndTextures(mMaterial, false);
                activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                gl.glPointSize(6);
                gl.glBegin(GL_POINTS);
                gl.glVertex3d(0, 0, 0);
                gl.glEnd();
            }
            else
            {
                RenderBillboardParticle(particle, fade);
            }
            gl.glPopMatrix();

        }

        /// <summary>
        /// Part of rendering the particle. 
        /// Sets the correct model view matrix and scale factors.
        /// </summary>
        /// <param name="particle"></param>
        /// <param name="fade"></param>
        private void RenderBillboardParticle(Particle particle, bool fade)
        {
            // Ground-aligned particles keep the current rotation so they lie in the local XY
            // plane; all others face the viewer.
            if (!particle.GroundNormal)
            {
                SetBillboardMatrix();
            }
            // Scale is applied as x, z, y, so the particle's z scale sets the quad's height along
            // Y.
            gl.glScaled(particle.Scale.x, particle.Scale.z, particle.Scale.y);
            DrawParticle(particle, fade);
        }

        /// <summary>
        /// Note: The bounding box coordinates should be unchanged.
        /// </summary>
        /// <param name="bbox"></param>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        private void RenderBoundingBox(BoundingBox bbox, double r, double g, double b)
        {
            // Twelve box edges as 24 line vertices: four on the min-z face, four on the max-z face
            // and four joining them along z.
            Material mMaterial = new Material(r, g, b);
            SetColorsAndTextures(mMaterial, false);
            activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
            gl.glBegin(GL_LINES);
            gl.glVertex3d(bbox.min.x, bbox.min.y, bbox.min.z);
            gl.glVertex3d(bbox.max.x, bbox.min.y, bbox.min.z);
            gl.glVertex3d(bbox.min.x, bbox.min.y, bbox.min.z);
            gl.glVertex3d(bbox.min.x, bbox.max.y, bbox.min.z);
            gl.glVertex3d(bbox.max.x, bbox.max.y, bbox.min.z);
            gl.glVertex3d(bbox.max.x, bbox.min.y, bbox.min.z);
            gl.glVertex3d(bbox.max.x, bbox.max.y, bbox.min.z);
            gl.glVertex3d(bbox.min.x, bbox.max.y, bbox.min.z);
            gl.glVertex3d(bbox.min.x, bbox.min.y, bbox.max.z);
            gl.glVertex3d(bbox.max.x, bbox.min.y, bbox.max.z);
            gl.glVertex3d(bbox.min.x, bbox.min.y, bbox.max.z);
            gl.glVertex3d(bbox.min.x, bbox.max.y, bbox.max.z);
            gl.glVertex3d(bbox.max.x, bbox.max.y, bbox.max.z);
            gl.glVertex3d(bbox.max.x, bbox.min.y, bbox.max.z);
            gl.glVertex3d(bbox.max.x, bbox.max.y, bbox.max.z);
            gl.glVertex3d(bbox.min.x, bbox.max.y, bbox.max.z);
            gl.glVertex3d(bbox.min.x, bbox.min.y, bbox.min.z);
            gl.glVertex3d(bbox.min.x, bbox.min.y, bbox.max.z);
            gl.glVertex3d(bbox.min.x, bbox.max.y, bbox.min.z);
            gl.glVertex3d(bbox.min.x, bbox.max.y, bbox.max.z);
            gl.glVertex3d(bbox.max.x, bbox.min.y, bbox.min.z);
            gl.glVertex3d(bbox.max.x, bbox.min.y, bbox.max.z);
            gl.glVertex3d(bbox.max.x, bbox.max.y, bbox.min.z);
            gl.glVertex3d(bbox.max.x, bbox.max.y, bbox.max.z);
            gl.glEnd();
        }

        /// <summary>
        /// Draws a model part.
        /// </summary>
        /// <param name="p">ModelPart that shall be drawn</param>
        private void RenderModelPart(ModelPart p, RenderNodes renderNodes, int activeLOD, bool highlight)
        {
            // Parts of other LODs and parts flagged EmptyLOD are skipped; of the rest, transparent
            // materials draw in the Alpha pass and opaque ones in the NonAlpha pass.
            if (p.LOD == activeLOD && p.EmptyLOD == false)
            {
                if ((p.Material.HasTransparency() && renderNodes == RenderNodes.Alpha) ||
                    (!p.Material.HasTransparency() && renderNodes == RenderNodes.NonAlpha) || 
                    (renderNodes == RenderNodes.Shadow))
                {
                    // Bone matrices are uploaded before the draw because the shader skins vertices
                    // by the local indices stored in the secondary colour array.
                    if (p.Material.SkinnedMesh || p.Material.IsPBRMaterial)
                    {
                        float[] matrices = GetBoneMatrices(p.GetBones());
                        activeShaderProgram.SetUniformMatrixValue("uBoneMatrix", matrices, maxNumBones);
                    }

                    DrawModelPart(p, renderNodes, highlight);

                    if (renderNodes != RenderNodes.Shadow)
                    {
                        if (setting.ShowNormals)
                        {
                            DrawNormals(p);
                        }

                        // Bounding boxes are red for highlighted parts and yellow otherwise.
                        if (setting.ShowBoundingBox)
                        {
                            if (highlight)
                            {
                                RenderBoundingBox(p.GetBoundingBox(false, false), 1, 0, 0);
                            }
                            else
                            {
                                RenderBoundingBox(p.GetBoundingBox(false, false), 1, 1, 0);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Setup OpenGL depth, cull face and blending options
        /// </summary>
        private void SetupGLOptions()
        {
            // Reapplied every frame since part drawing and particles change depth, blend and
            // culling state: counter-clockwise front faces, back faces culled when culling is
            // enabled, depth test with LEQUAL, blending and alpha test on.
            gl.glCullFace(GL_BACK);
            gl.glFrontFace(GL_CCW);
            gl.glDisable(GL_TEXTURE_2D);
            gl.glShadeModel(GL_SMOOTH);
            gl.glEnable(GL_DEPTH_TEST);
            gl.glDepthFunc(GL_LEQUAL);
            gl.glEnable(GL_NORMALIZE);
            gl.glEnable(GL_BLEND);
            gl.glEnable(GL_ALPHA_TEST);
        }

        /// <summary>
        /// Resets the view to reasonable defaults
        /// </summary>
        public void ResetView()
        {
            // Restores zoom, pan and mouse tracking, then sets the rotation preset for the view
            // mode in degrees; free rotation takes the configured defaults, with rotz taken from
            // DefaultRotationY.
            zoom = 1000;
            zoom_orig = zoom;
            tran.x = 0;
            tran.y = 0;
            tran.z = 0;
            firstMouse = true;
            switch (setting.ViewMode)
            {
                case ViewMode.FreeRotate : rotx = setting.DefaultRotationX; rotz = setting.DefaultRotationY; break;
                case ViewMode.Left       : rotx = 270; rotz = 90; break;
                case ViewMode.Right      : rotx = 270; rotz = 270; break;
                case ViewMode.Front      : rotx = 270; rotz = 180; break;
                case ViewMode.Back       : rotx = 270; rotz = 0; break;
                case ViewMode.Top        : rotx = 0; rotz = 0; break;
                case ViewMode.Bottom     : rotx = 180; rotz = 0; break;
            }
        }

        public void ResetView(BoundingBox bbox)
        {
            // Reloads the settings so the view mode and presets are current, then fits the box to
            // the view.
            setting = new Renderer3DSetting();
            ResetView();
            // Screen extents of the box after the preset rotations, computed as sums of box sizes
            // weighted by the absolute sines and cosines of rotx and rotz.
            double orthoWidth = Math.Abs(Math.Sin(rotx * Math.PI / 180.0) * bbox.Size.x) +
                                Math.Abs(Math.Cos(rotx * Math.PI / 180.0) * bbox.Size.y) +
                                Math.Abs(Math.Sin(rotz * Math.PI / 180.0) * bbox.Size.z);
            double orthoHeight = Math.Abs(Math.Cos(rotz * Math.PI / 180.0) * bbox.Size.z) +
                                 Math.Abs(Math.Sin(rotz * Math.PI / 180.0) * Math.Cos(rotx * Math.PI / 180.0) * bbox.Size.x) +
                                 Math.Abs(Math.Sin(rotz * Math.PI / 180.0) * Math.Sin(rotx * Math.PI / 180.0) * bbox.Size.y);
            // Distance at which that extent fills a 45 degree view: tan(22.5°) ≈ 0.414, so a
            // height of 10 needs 5 / 0.414 ≈ 12.07. With width 10 and aspect 1 the horizontal
            // value matches, and zoom becomes max(5, 1.25 × 12.07) ≈ 15.09.
            double zoomVertical = 0.5 * orthoHeight / Math.Tan(45.0 * Math.PI / 180.0 / 2.0);
            double zoomHorisontal = 0.5 * orthoWidth / (aspectRatio * Math.Tan(45.0 * Math.PI / 180.0 / 2.0));
            zoom = Math.Max(5.0, 1.25 * Math.Max(zoomVertical, zoomHorisontal)); //1.25 - to make full zoom work
            zoom_orig = zoom;
            // Moving by minus the centre puts the box centre at the rotation pivot.
            tran = -1.0 * bbox.Center;
        }

        public void SetObjectModel(ObjectModel newObj, ObjectChangeLevel level)
        {
            // The level is compared with <=, so each stage also runs every stage after it: a level
            // at or below AddOrRemoveModelParts refits the view, rebuilds arrays and reloads all
            // textures, while MaterialChange only reloads textures. This depends on the enum being
            // ordered from most to least work.
            if (loadingObject)
            {
                return;
            }
            loadingObject = true;
            mObject = newObj;
            setting = new Renderer3DSetting();
            if (mObject != null)
            {
                if (level <= ObjectChangeLevel.AddOrRemoveModelParts)
                {
                    BoundingBox bbox = newObj.GetBoundingBox(true);
                    // A zero-radius box is replaced by a 20-unit cube around the origin so the fit
                    // still yields a usable zoom.
                    if (bbox.Radius == 0)
                    {
                        bbox = new BoundingBox();
                        bbox.min = new Vector3d(-10, -10, -10);
                        bbox.max = new Vector3d(10, 10, 10);
                    }
                    ResetView(bbox);
                    objectSize = bbox.Radius;
                }
                if (level <= ObjectChangeLevel.ReloadParticleEffects)
                {
                    // Cached effects and any playing sound belong to the old object, so they are
                    // dropped before the arrays are rebuilt.
                    particleEffectDict.Clear();
                    StopEffectSound();
                    GenerateArrays();
                }
                if (level <= ObjectChangeLevel.ReloadTextures)
                {
                    // Clearing textureDict makes the following LoadTextures read every image again
                    // instead of reusing loaded ones.
                    ClearTextureDict();
                    mObject.RemoveUnusedTextures();
                    mObject.ResetTextureCount();
                }
                if (level <= ObjectChangeLevel.MaterialChange)
                {
                    LoadTextures();
                }
            }
            else
            {
                // With no object, everything loaded is freed and the view returns to defaults.
                ClearTextureDict();
                particleEffectDict.Clear();
                StopEffectSound();
                ResetView();
            }
            // Cleared only at the end; an exception in any stage would leave it set, so later
            // SetObjectModel calls would return immediately and Paint would show only the
            // background.
            loadingObject = false;
        }

        public void ForceTextureReload()
        {
            // Affects only the object's counts and texture list; textureDict and the GL textures
            // are untouched, and mObject must not be null.
            mObject.ResetTextureCount();
            mObject.RemoveUnusedTextures();
        }

        private void CheckGLError(string location)
        {
            int error;
            // glGetError returns one queued error per call, so the loop drains them all and prints
            // each to the console with the caller's label.
            while ((error = gl.glGetError()) != GL_NO_ERROR)
            {
                Console.WriteLine("GL error found from caller {0}", location);
                switch (error)
                {
                    case GL_INVALID_ENUM:                  /**<Enum Argument Out of Range.*/
                        Console.WriteLine("Invalid enum");
                        break;
                    case GL_INVALID_VALUE:                 /**<A Numeric Argument Is Out Of Range.*/
                        Console.WriteLine("Invalid value");
                        break;
                    case GL_INVALID_OPERATION:             /**<Operation Illegal In Current State.*/
                        Console.WriteLine("Invalid operation");
                        break;
                    case GL_STACK_OVERFLOW:                /**<Operation Would Cause a Stack Overflow.*/
                        Console.WriteLine("Stack overflow");
                        break;
                    case GL_STACK_UNDERFLOW:               /**<Operation Would Cause a Stack Underflow.*/
                        Console.WriteLine("Stack underflow");
                        break;
                    case GL_OUT_OF_MEMORY:                 /**<Not Enough Memory To Execute Command.*/
                        Console.WriteLine("Out of memory");
                        break;
                    case GL_INVALID_FRAMEBUFFER_OPERATION: /**<Framebuffer Object is not complete.*/
                        Console.WriteLine("Invalid framebuffer operation");
                        break;
                    default:
                        Console.WriteLine("Unknown GL error {0}", error);
                        break;
                }
            }
        }

        private void CreateArrayObjects()
        {
            // Sizes are per triangle vertex, shadow model parts included: 100 triangles give 300
            // vertices, so 900 doubles each for positions and normals, 1800 for normal lines, 600
            // for texture coordinates and 1200 each for weights and bone indices. FillArrayObjects
            // must walk the parts in the same order.
            int numTriangles = 0;
            foreach (ModelPart mPart in mObject.ModelPartList) numTriangles += mPart.TriangleList.Count;
            if (mObject.ShadowModel != null) foreach (ModelPart mPart in mObject.ShadowModel.ModelPartList) numTriangles += mPart.TriangleList.Count;
            mPartIndex = new Dictionary<ModelPart, int>();
            mVertexArray = new double[numTriangles * 3 * 3];
            mNormalArray = new double[numTriangles * 3 * 3];
            mDrawNormalVerticesArray = new double[numTriangles * 3 * 3 * 2];
            mTextureCoordinateArray = new double[numTriangles * 3 * 2];
            mWeightArray = new double[numTriangles * 3 * 4];
            mBoneIndexArray = new double[numTriangles * 3 * 4];
        }

        private void AddTriangleToArray(int arrayPointer, Triangle t, int i, List<int> partBoneList)
        {
            // arrayPointer counts vertices, so this vertex lands at arrayPointer times 3, 2, 6 and
            // 4 in the respective arrays.
            mVertexArray[arrayPointer * 3 + 0] = t.Vertices[i].Coor.x;
            mVertexArray[arrayPointer * 3 + 1] = t.Vertices[i].Coor.y;
            mVertexArray[arrayPointer * 3 + 2] = t.Vertices[i].Coor.z;
            mNormalArray[arrayPointer * 3 + 0] = t.Vertices[i].Normal.x;
            mNormalArray[arrayPointer * 3 + 1] = t.Vertices[i].Normal.y;
            mNormalArray[arrayPointer * 3 + 2] = t.Vertices[i].Normal.z;
            mTextureCoordinateArray[arrayPointer * 2 + 0] = t.Vertices[i].TexCoor.x;
            mTextureCoordinateArray[arrayPointer * 2 + 1] = t.Vertices[i].TexCoor.y;
            // Each normal line runs from the vertex to the vertex plus its normal, so the line is
            // as long as the normal.
            mDrawNormalVerticesArray[arrayPointer * 6 + 0] = t.Vertices[i].Coor.x;
            mDrawNormalVerticesArray[arrayPointer * 6 + 1] = t.Vertices[i].Coor.y;
            mDrawNormalVerticesArray[arrayPointer * 6 + 2] = t.Vertices[i].Coor.z;
            mDrawNormalVerticesArray[arrayPointer * 6 + 3] = t.Vertices[i].Coor.x + t.Vertices[i].Normal.x;
            mDrawNormalVerticesArray[arrayPointer * 6 + 4] = t.Vertices[i].Coor.y + t.Vertices[i].Normal.y;
            mDrawNormalVerticesArray[arrayPointer * 6 + 5] = t.Vertices[i].Coor.z + t.Vertices[i].Normal.z;
            mWeightArray[arrayPointer * 4 + 0] = t.Vertices[i].Weight[0];
            mWeightArray[arrayPointer * 4 + 1] = t.Vertices[i].Weight[1];
            mWeightArray[arrayPointer * 4 + 2] = t.Vertices[i].Weight[2];
            mWeightArray[arrayPointer * 4 + 3] = t.Vertices[i].Weight[3];
            // Bone indices are stored as positions in the part's bone list, matching the slots
            // GetBoneMatrices fills.
            mBoneIndexArray[arrayPointer * 4 + 0] = GetLocalBoneIndex(partBoneList, t.Vertices[i].BoneIndex[0]);
            mBoneIndexArray[arrayPointer * 4 + 1] = GetLocalBoneIndex(partBoneList, t.Vertices[i].BoneIndex[1]);
            mBoneIndexArray[arrayPointer * 4 + 2] = GetLocalBoneIndex(partBoneList, t.Vertices[i].BoneIndex[2]);
            mBoneIndexArray[arrayPointer * 4 + 3] = GetLocalBoneIndex(partBoneList, t.Vertices[i].BoneIndex[3]);
        }

        /// <summary> Get the local bone index from the global bone index.</summary>
        /// <param name="partBoneList"></param>
        /// <param name="boneIndex"></param>
        /// <returns>local bone index</returns>
        private int GetLocalBoneIndex(List<int> partBoneList, int boneIndex)
        {
            // With a list of 7, 3, 12, bone 12 maps to 2; a bone not in the list maps to 0, the
            // first local slot.
            if (!partBoneList.Contains(boneIndex))
            {
                return 0;
            }
            return partBoneList.IndexOf(boneIndex);
        }

        private void FillArrayObjects()
        {
            // Parts are packed back to back: a first part with 2 triangles takes vertices 0 to 5
            // and the next part starts at 6. A ModelPart present twice would throw in
            // mPartIndex.Add.
            int arrayPointer = 0;
            foreach (ModelPart mPart in mObject.ModelPartList)
            {
                List<int> partBoneList = mPart.GetBones();
                mPartIndex.Add(mPart, arrayPointer);
                foreach (Triangle t in mPart.TriangleList)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        AddTriangleToArray(arrayPointer, t, i, partBoneList);
                        ++arrayPointer;
                    }
                }
            }
            if (mObject.ShadowModel != null)
            {
                foreach (ModelPart mPart in mObject.ShadowModel.ModelPartList)
                {
                    List<int> partBoneList = mPart.GetBones();
                    mPartIndex.Add(mPart, arrayPointer);
                    foreach (Triangle t in mPart.TriangleList)
                    {
                        for (int i = 0; i < 3; ++i)
                        {
                            AddTriangleToArray(arrayPointer, t, i, partBoneList);
                            ++arrayPointer;
                        }
                    }
                }
            }
        }



        private static Dictionary<Vector3d, Color> GeneratePerformanceColours(ModelPart p)
        {
            // Groups vertices that share a position and records the distinct normals and texture
            // coordinates they carry, then colours each position by how much it is split.
            Dictionary<Vector3d, List<Vector3d>> vertices = new Dictionary<Vector3d, List<Vector3d>>();
            Dictionary<Vector3d, List<Vector3d>> texcoords = new Dictionary<Vector3d, List<Vector3d>>();

            // Group similar vertices 
            foreach (Triangle triangle in p.TriangleList )
            {
                foreach (Vertex vertex in triangle.Vertices)
                {
                    if (!vertices.ContainsKey(vertex.Coor))
                    {
                        vertices.Add(vertex.Coor, new List<Vector3d>());
                        vertices[vertex.Coor].Add(vertex.Normal);
                        texcoords.Add(vertex.Coor, new List<Vector3d>());
                        texcoords[vertex.Coor].Add(vertex.TexCoor);
                    }
                    else
                    {
                        List<Vector3d> normals = vertices[vertex.Coor];
                        if (!normals.Contains(vertex.Normal))
                        {
                            normals.Add(vertex.Normal);
                        }
                        List<Vector3d> texs = texcoords[vertex.Coor];
                        if (!texs.Contains(vertex.TexCoor))
                        {
                            texs.Add(vertex.TexCoor);
                        }
                    }
                }
            }

            Dictionary<Vector3d, Color> colors = new Dictionary<Vector3d, Color>();
            foreach (KeyValuePair<Vector3d, List<Vector3d>> pair in vertices)
            {
                // Counts are capped at 3 and reduced by one, giving 0 to 2 extra variants. A
                // position with 2 normals and 1 texture coordinate gets normalCount 1, texCount 0,
                // total 1: red 0.5, green 0.5, blue 1. No split at all gives white.
                int normalCount = Math.Min(3, pair.Value.Count) - 1;
                int texCount = Math.Min(3, texcoords[pair.Key].Count) - 1;

                int totalCount = Math.Min(2, normalCount + texCount);

                // Red falls only when the split is purely in normals, blue only when it is purely
                // in texture coordinates, and green falls with any split.
                double red = 1.0;
                if (texCount == 0)
                {
                    red = 1.0 - (Convert.ToDouble(normalCount) / 2.0);
                }
                double green = 1.0 - (Convert.ToDouble(totalCount) / 2.0);
                double blue = 1.0;
                if (normalCount == 0)
                {
                    blue = 1.0 - (Convert.ToDouble(texCount) / 2.0);
                }
                Color color = new Color(red, green, blue, 1.0);
                colors.Add(pair.Key, color);
            }
            return colors;
        }

        /// <summary>Generate arrays used for faster rendering.</summary>
        private void GenerateArrays()
        {
            // With no model parts the arrays and mPartIndex are not rebuilt.
            RaiseLogEvent("Starting generating OpenGL arrays...");
            if (mObject.ModelPartList.Count>0)
            {
                CreateArrayObjects();
                FillArrayObjects();
            }
            RaiseLogEvent("Finished generating OpenGL arrays");
        }

        public double Time
        {
            // Changing Time does not repaint; the next Paint uses it for every animated transform.
            get { return mTime; }
            set { mTime = value; }
        }
    }
}
