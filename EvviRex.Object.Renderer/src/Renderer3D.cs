/*
 * Renders an ObjectModel's scene graph into a WinForms OpenTK GLControl with GLSL shader programs,
 * and turns mouse and key input into camera zoom, rotation and pan. It also loads material
 * textures into GL and picks parts by colour id. SetObjectModel takes a new model and, depending
 * on the change level, resets the view, clears particle effects, reloads textures into textureDict
 * and recomputes tangents. Paint, or PaintToTextureImage for an off-screen image, clears and calls
 * RenderScene, which draws grid, normals, ground, shadows, then the opaque parts and then the
 * transparent parts of the active LOD. Every uniform and attribute call goes to the shared
 * activeShaderProgram field, and the shader programs must be built by Initialize with the context
 * current before any drawing; Paint and PaintToTextureImage do this on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Text;
using System.Windows.Forms;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.ParticleEffects;
using EvviRex.Texture.Object;
using OpenTK;
using OpenTK.GLControl;
using OpenTK.Graphics.OpenGL;
using BlendingFactor = OpenTK.Graphics.OpenGL.BlendingFactorSrc;

namespace EvviRex.Object.Renderer
{
    /// <summary>
    /// Implements the three event interfaces through the ProgressMessage, SelectedNodesChanged and
    /// EventLogMessages events declared at the end of the class. The constructor registers the
    /// instance with EventDistributor.Instance and the finalizer unregisters it.
    /// </summary>
    public class Renderer3D : ITransmitEventLogMessages, ITransmitProgressMessage, ITransmitSelectedNodesChanged
    {
        /// <summary>
        /// Length of the bone matrix uniform array. boneMatrices always holds 128 × 16 = 2048
        /// floats, SetCommonShaderUniforms uploads that many matrices, and a bone whose Index is
        /// 128 or more gets no slot: CalculateBoneMatrices logs an error for it and skips it on
        /// every frame.
        /// </summary>
        private const int maxNumBones = 128;

        /// <summary>
        /// Particle types drawn as a marker point instead of a billboard.
        /// </summary>
        private enum EParticleType
        {
            /// <summary>
            /// Value 0 of particle.Type. RenderParticle compares the integer type against these two
            /// members, draws both as a red 6-pixel point, and draws every other type value as a
            /// camera-facing quad.
            /// </summary>
            PositionMarker,
            VectorMarker
        }

        /// <summary>
        /// Maps a texture name as written in a material, or a lower-cased particle texture name, to
        /// the GL texture name from GenTextures; 2D textures and cube maps share this one map.
        /// ReadTexture and ReadTextureCube add the key before uploading, so a name stays mapped
        /// even when its image failed to load. Entries leave only through RemoveUnusedTextures or
        /// ClearTextureDict, which delete the GL texture as well.
        /// </summary>
        private readonly Dictionary<string, int> textureDict = new Dictionary<string, int>();

        /// <summary>
        /// Keeps one effect per scene graph node, read by FxReader the first time an
        /// AttachedEffect, CfgLight or CfgSmokeSystem is drawn, so an effect keeps its running
        /// state from frame to frame instead of starting over. SetSpotLights looks spot-light
        /// effects up here, so such a light only counts once its node has been drawn. The map is
        /// cleared when the geometry changes or the model is removed.
        /// </summary>
        private readonly Dictionary<SceneGraphNode, EffectComponent> particleEffectDict = new
            Dictionary<SceneGraphNode, EffectComponent>();

        /// <summary>
        /// True between a KeyPress of 's' and a KeyUp of S. It scales mouse rotate, pan and wheel
        /// sensitivity by 0.1 and lowers the key pan step from 0.25 to 0.025.
        /// </summary>
        private bool SensitiveMouseControl;

        /// <summary>
        /// Viewport width divided by height. SetupProjection refreshes it on every RenderScene from
        /// the clamped viewport size, and ResetView(bbox) uses the last value to fit the model
        /// horizontally.
        /// </summary>
        private float aspectRatio = 1f;

        /// <summary>
        /// When true, the next MouseMove takes the cursor position as the previous one, so the
        /// first offset is zero and the view does not jump by the distance the cursor moved while
        /// no button was held. MouseUp and ResetView set it; MouseDown and MouseMove clear it.
        /// </summary>
        private bool firstMouse = true;

        /// <summary>
        /// True while SetObjectModel runs. ReadTexture calls Application.DoEvents, which can
        /// dispatch Paint and input messages in the middle of a load; Paint then only clears, and a
        /// nested SetObjectModel call returns at once without applying its model.
        /// </summary>
        private bool loadingObject;

        /// <summary>
        /// Model being drawn; null means Paint only clears the screen. RenderScene and the methods
        /// it calls read it without a null check, so Paint and MouseDown check it before drawing.
        /// </summary>
        private ObjectModel mObject;

        /// <summary>
        /// Materials drawn in red with uBlendColorAndTexture set. SetColorsAndTextures finds them
        /// with List.Contains, so an entry must be the same Material instance the part carries, or
        /// one equal to it.
        /// </summary>
        private List<object> mHighlightedMaterials;

        /// <summary>
        /// Materials drawn in green; the red list wins when a material is in both.
        /// </summary>
        private List<object> mSecondaryHighlightedMaterials;

        /// <summary>
        /// Nodes drawn highlighted. Every entry must be a SceneGraphNode, because
        /// SetCommonShaderUniforms iterates the list with a SceneGraphNode loop variable and the
        /// implicit cast throws for anything else. RenderSceneGraphNode passes a highlight from a
        /// node to every node below it.
        /// </summary>
        private List<object> mHighlightedSceneGraphNodes;

        /// <summary>
        /// Material source and destination blend enums to GL factors. The destination factor is
        /// looked up in the same BlendingFactorSrc map and cast to BlendingFactorDest, which keeps
        /// the integer value; the listed factors carry the same GL constant in both enums.
        /// </summary>
        private readonly Dictionary<Material.EBlend, BlendingFactor> blendDict;

        /// <summary>
        /// Material alpha test enums to GL alpha functions. A material whose function is not in
        /// this map keeps whatever AlphaFunc was last set, which after
        /// RestoreOpenGLSettingsAfterDrawingModelPart is Always.
        /// </summary>
        private readonly Dictionary<Material.EAlphaTest, AlphaFunction> alphaTestDict;

        /// <summary>
        /// The control whose GL context all calls go to. Paint, SelectNode and CheckSimpleShader
        /// make it current, and its client size sets the viewport and the picking image size.
        /// </summary>
        private readonly GLControl glControl;

        /// <summary>
        /// Receives one ShaderException carrying every shader error from InitializeShaders; when it
        /// is null, only the two summary log messages report the failure.
        /// </summary>
        private readonly IErrorReporter _errorReporter;

        /// <summary>
        /// Supplies decoded texture images by name, model path and livery. ResetCounters runs
        /// before a load, every ReadTexture or ReadTextureCube call registers one use with
        /// AddCount, and RemoveUnused runs after loads and on texture reloads.
        /// </summary>
        private readonly ITextureCache _textureCache;

        /// <summary>
        /// Passed together with mTime to every node's GetTransformation in RenderSceneGraphNode.
        /// </summary>
        private readonly IRendererState _rendererState;

        private readonly IAllObjectReader _allObjectReader;

        private bool loadTextures = true;

        private readonly bool transmitMessages;

        /// <summary>
        /// Parts in the order the select pass drew them; part i is drawn in colour i + 1.
        /// </summary>
        private readonly List<SceneGraphNode> selectNodes = new List<SceneGraphNode>();

        /// <summary>
        /// Radius of the model's bounding box, set by SetObjectModel for a new object. It keeps the
        /// far plane at least 2 × objectSize away and sets the bone axis length to 0.1 × objectSize
        /// clamped to 0.05..1.
        /// </summary>
        private double objectSize;
        /// <summary>
        /// Animation time given to node, bone and light transformations; set through Time, and a
        /// change only appears at the next paint.
        /// </summary>
        private double mTime;
        /// <summary>
        /// Cursor position of the previous mouse event in client pixels; MouseMove works from the
        /// difference to it.
        /// </summary>
        private double lastX;
        private double lastY;
        /// <summary>
        /// Camera tilt about X and turn about Z, in degrees. MouseMove keeps them in -180..180 with
        /// one wrap per event, while ResetView and RotateObject can leave values such as 270
        /// outside that range; the rotations come out the same either way.
        /// </summary>
        private double rotx;
        private double rotz;

        /// <summary>
        /// Pan offset applied after the rotations, so the model point at -tran sits where the
        /// rotations pivot. ResetView(bbox) sets it to minus the box centre so the model turns
        /// about its own centre.
        /// </summary>
        private Vector3D tran = new Vector3D(0, 0, 0);
        /// <summary>
        /// Camera distance in the perspective view and visible height in the orthographic views; it
        /// also places both clip planes.
        /// </summary>
        private double zoom = 1000;
        /// <summary>
        /// Zoom at the last reset. UpdateZoom moves by a share of this value rather than of the
        /// current zoom, so all steps have one size: with zoom_orig 1000 and ZoomScale 1, one '='
        /// press goes from 1000 to 950 and the next to 900.
        /// </summary>
        private double zoom_orig = 1000;

        /// <summary>
        /// Bone matrices for the shader, 16 floats per bone at offset 16 × bone.Index. Rebuilt on
        /// every RenderScene from mTime; slots with no bone stay zero.
        /// </summary>
        private float[] boneMatrices;

        /// <summary>
        /// Light source point in model coordinates: the camera position when LightInCamera is set,
        /// otherwise a point 15000 units away in the direction given by azimuth and elevation.
        /// RenderShadows builds its projection from it.
        /// </summary>
        private Vector3D lightPosition;

        /// <summary>
        /// Normalised lightPosition, sent to every program as uLightDirectionMC.
        /// </summary>
        private Vector3D ligthDirectionMC;

        /// <summary>
        /// Camera position in model coordinates, found in RenderScene by mapping the eye origin
        /// through the inverted modelview matrix; sent as uCameraPositionMC.
        /// </summary>
        private Vector3D cameraPositionMC;

        /// <summary>
        /// Ground square that ConstructGroundPart rebuilds from the current settings each time
        /// ReloadSettings runs.
        /// </summary>
        private ModelPart groundPart;

        /// <summary>
        /// Representation drawn by the shadow pass; the other passes draw the active one.
        /// </summary>
        private NodeRepresentation shadowRepresentation;

        /// <summary>
        /// At most one effect sound plays at a time: TryPlayEffectSound does nothing while this is
        /// set, and only StopEffectSound, on a geometry change or model removal, disposes it and
        /// sets it to null.
        /// </summary>
        private SoundPlayer effectSoundPlayer;

        /// <summary>
        /// Set when the standard program fails to build; RenderScene then uses the simple program
        /// wherever it would pick the standard one. CheckSimpleShader clears it before a rebuild.
        /// </summary>
        private bool useSimpleShaderDueToError;

        /// <summary>
        /// The program that all uniform and attribute calls go to. RenderPoint and RenderLines
        /// switch to symbolsShaderProgram and call Use on this field again afterwards, so callers
        /// keep drawing with it; code that changes this field must call Use and
        /// SetCommonShaderUniforms before it draws.
        /// </summary>
        private ShaderProgram activeShaderProgram;

        /// <summary>
        /// Always built by InitializeShaders; with ForceSimpleShader the select, inspect,
        /// distortion and symbols fields all point at this same instance.
        /// </summary>
        private ShaderProgram simpleShaderProgram;

        private ShaderProgram standardShaderProgram;

        private ShaderProgram normalInspectShaderProgram;

        private ShaderProgram texMapInspectShaderProgram;

        private ShaderProgram boneWeightInspectShaderProgram;

        private ShaderProgram normalVisShaderProgram;

        private ShaderProgram symbolsShaderProgram;

        private ShaderProgram texDistortionShaderProgram;

        /// <summary>
        /// Flat-colour program for the select renderer; DrawModelPart writes each part's id colour
        /// to its uDiffuseColor.
        /// </summary>
        private ShaderProgram selectShaderProgram;

        /// <summary>
        /// Only a renderer made with transmitMessages sends log and progress messages, so those of
        /// the helper renderers are not sent twice.
        /// </summary>
        public Renderer3D(GLControl control, ITextureCache textureCache, IErrorReporter errorReporter,
            IRendererState rendererState, IAllObjectReader allObjectReader, bool transmitMessages)
        {
            // Each supported material enum value appears once in the two maps below;
            // Dictionary.Add throws on a repeated key, so a duplicated line would make
            // construction fail.
            this.blendDict = new Dictionary<Material.EBlend, BlendingFactor>();
            this.blendDict.Add(Material.EBlend.Zero, BlendingFactor.Zero);
            this.blendDict.Add(Material.EBlend.One, BlendingFactor.One);
            this.blendDict.Add(Material.EBlend.SrcColor, BlendingFactor.SrcColor);
            this.blendDict.Add(Material.EBlend.InvSrcColor, BlendingFactor.OneMinusSrcColor);
            this.blendDict.Add(Material.EBlend.SrcAlpha, BlendingFactor.SrcAlpha);
            this.blendDict.Add(Material.EBlend.InvSrcAlpha, BlendingFactor.OneMinusSrcAlpha);
            this.blendDict.Add(Material.EBlend.DestAlpha, BlendingFactor.DstAlpha);
            this.blendDict.Add(Material.EBlend.InvDestAlpha, BlendingFactor.OneMinusDstAlpha);
            this.blendDict.Add(Material.EBlend.DestColor, BlendingFactor.DstColor);
            this.blendDict.Add(Material.EBlend.InvDestColor, BlendingFactor.OneMinusDstColor);

            this.alphaTestDict = new Dictionary<Material.EAlphaTest, AlphaFunction>();
            this.alphaTestDict.Add(Material.EAlphaTest.Less, AlphaFunction.Less);
            this.alphaTestDict.Add(Material.EAlphaTest.Equal, AlphaFunction.Equal);
            this.alphaTestDict.Add(Material.EAlphaTest.LessEqual, AlphaFunction.Lequal);
            this.alphaTestDict.Add(Material.EAlphaTest.Greater, AlphaFunction.Greater);
            this.alphaTestDict.Add(Material.EAlphaTest.NotEqual, AlphaFunction.Notequal);
            this.alphaTestDict.Add(Material.EAlphaTest.GreaterEqual, AlphaFunction.Gequal);
            this.alphaTestDict.Add(Material.EAlphaTest.Never, AlphaFunction.Never);
            this.alphaTestDict.Add(Material.EAlphaTest.Always, AlphaFunction.Always);

            // The highlight lists start empty so the Contains and Count calls in the draw code
            // work before a caller sets any selection.
            this.mHighlightedMaterials = new List<object>();
            this.mHighlightedSceneGraphNodes = new List<object>();
            this.mSecondaryHighlightedMaterials = new List<object>();

            this.glControl = control;
            this._errorReporter = errorReporter;
            this._textureCache = textureCache;
            this._rendererState = rendererState;
            this._allObjectReader = allObjectReader;
            this.transmitMessages = transmitMessages;

            // Registers with the shared EventDistributor; the finalizer below removes the
            // registration.
            EventDistributor.Instance.RegisterComponent(this);
        }

        /// <summary>
        /// Runs when the garbage collector finalises the object and unregisters it from
        /// EventDistributor.
        /// </summary>
        ~Renderer3D()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// Rebuilds only the ground part, so colour, offset and up-axis changes in the settings
        /// appear at the next draw.
        /// </summary>
        public void ReloadSettings()
        {
            ConstructGroundPart();
        }

        /// <summary>
        /// Needs the GL context current because it builds the shader programs; Paint and
        /// PaintToTextureImage call it on first use. Initialized becomes true even when shaders
        /// failed, so the build is repeated only when CheckSimpleShader sees ForceSimpleShader
        /// change.
        /// </summary>
        public void Initialize()
        {
            UpdateAspectRatio(this.glControl.ClientRectangle.Width, this.glControl.ClientRectangle.Height);
            InitializeShaders();
            Initialized = true;
        }

        /// <summary>
        /// The setter stores the caller's list without copying it, so later changes to that list
        /// show at the next draw; the other two highlight properties work the same way.
        /// </summary>
        public List<object> HighlightedMaterials
        {
            get => this.mHighlightedMaterials;
            set
            {
                this.mHighlightedMaterials = value;
            }
        }

        public List<object> SecondaryHighlightedMaterials
        {
            get => this.mSecondaryHighlightedMaterials;
            set
            {
                this.mSecondaryHighlightedMaterials = value;
            }
        }

        public List<object> HighlightedNodes
        {
            get => this.mHighlightedSceneGraphNodes;
            set
            {
                this.mHighlightedSceneGraphNodes = value;
            }
        }

        /// <summary>
        /// True when any node is highlighted, including bones, CFG points and attached objects.
        /// </summary>
        public bool HasHighlightedNodes => this.mHighlightedSceneGraphNodes.Count > 0;

        /// <summary>
        /// Turns this instance into the picking renderer: it clears to black, draws with
        /// selectShaderProgram, skips grid, normals, ground and shadows, gives each drawn part an
        /// id colour, and MouseDown picks only on this renderer.
        /// </summary>
        public bool IsSelectRenderer { get; set; }

        /// <summary>
        /// Only InteractionMode.Select is checked, in MouseDown.
        /// </summary>
        public InteractionMode InteractionMode { get; set; }

        public InteractionSubMode InteractionSubMode { get; set; }

        /// <summary>
        /// Builds a 2000 × 2000 square of two triangles centred on the origin, lying 0.05 below
        /// GroundOffset on the plane normal to GroundUp. Axis.Z gives a plane of constant z, Axis.Y
        /// one of constant y, and any other axis one of constant x. Each triangle gets its vertex
        /// normal, and tangents are computed at the end so the part has every array DrawModelPart
        /// binds. With GroundOffset 0 and Z up the ground sits at z = -0.05, just below the z = 0
        /// plane RenderShadows projects onto.
        /// </summary>
        private void ConstructGroundPart()
        {
            this.groundPart = new ModelPart();
            // The ground part is handled as a MeshPart here and in DrawModelPart, so ModelPart
            // must derive from it. Setting colour bytes 0..255 become 0..1, e.g. 128 gives 0.502.
            this.groundPart.Material =
                new Material(
                    Renderer3DSettings.Default.GroundColor.R / 255.0,
                    Renderer3DSettings.Default.GroundColor.G / 255.0,
                    Renderer3DSettings.Default.GroundColor.B / 255.0);

            double groundOffset = Renderer3DSettings.Default.GroundOffset;
            if (Renderer3DSettings.Default.GroundUp == Axis.Z)
            {
                Triangle tri1 = new Triangle(
                    new Vertex(
                        -1000.0,
                        -1000.0,
                        groundOffset - 0.05),
                    new Vertex(
                        1000.0,
                        -1000.0,
                        groundOffset - 0.05),
                    new Vertex(
                        1000.0,
                        1000.0,
                        groundOffset - 0.05));

                tri1.SetVertexNormal();
                Triangle tri2 = new Triangle(
                    new Vertex(
                        -1000.0,
                        -1000.0,
                        groundOffset - 0.05),
                    new Vertex(
                        1000.0,
                        1000.0,
                        groundOffset - 0.05),
                    new Vertex(
                        -1000.0,
                        1000.0,
                        groundOffset - 0.05));

                tri2.SetVertexNormal();
                ((MeshPart)this.groundPart).AddTriangles(
                    new List<Triangle> { tri1, tri2 });
            }
            else if (Renderer3DSettings.Default.GroundUp == Axis.Y)
            {
                Triangle tri1 = new Triangle(
                    new Vertex(
                        -1000.0,
                        groundOffset - 0.05,
                        -1000.0),
                    new Vertex(
                        1000.0,
                        groundOffset - 0.05,
                        -1000.0),
                    new Vertex(
                        1000.0,
                        groundOffset - 0.05,
                        1000.0));

                tri1.SetVertexNormal();
                Triangle tri2 = new Triangle(
                    new Vertex(
                        -1000.0,
                        groundOffset - 0.05,
                        -1000.0),
                    new Vertex(
                        1000.0,
                        groundOffset - 0.05,
                        1000.0),
                    new Vertex(
                        -1000.0,
                        groundOffset - 0.05,
                        1000.0));

                tri2.SetVertexNormal();
                ((MeshPart)this.groundPart).AddTriangles(
                    new List<Triangle> { tri1, tri2 });
            }
            else
            {
                Triangle tri1 = new Triangle(
                    new Vertex(
                        groundOffset - 0.05,
                        -1000.0,
                        -1000.0),
                    new Vertex(
                        groundOffset - 0.05,
                        1000.0,
                        -1000.0),
                    new Vertex(
                        groundOffset - 0.05,
                        1000.0,
                        1000.0));

                tri1.SetVertexNormal();
                Triangle tri2 = new Triangle(
                    new Vertex(
                        groundOffset - 0.05,
                        -1000.0,
                        -1000.0),
                    new Vertex(
                        groundOffset - 0.05,
                        1000.0,
                        1000.0),
                    new Vertex(
                        groundOffset - 0.05,
                        -1000.0,
                        1000.0));

                tri2.SetVertexNormal();
                ((MeshPart)this.groundPart).AddTriangles(
                    new List<Triangle> { tri1, tri2 });
            }

            ((MeshPart)this.groundPart).CalculateTangents();
        }

        /// <summary>
        /// Draws a square grid of side GridSize with a line every GridStep, plus three coloured
        /// axis lines, all in one RenderLines call. The grid plane follows the view mode: XY for
        /// FreeRotate, Top and Bottom, YZ for Left and Right, XZ for the others.
        /// </summary>
        private void DrawGrid()
        {
            // Number of lines on each side of the origin. GridSize 100 and GridStep 10 give 100 /
            // 20 = 5; Convert.ToInt32 rounds to the nearest integer with ties to even, so GridSize
            // 100 and GridStep 8 give 6.25 → 6 and the grid ends at ±48.
            int gridNumSteps = Convert.ToInt32(Renderer3DSettings.Default.GridSize
                / (2.0 * Renderer3DSettings.Default.GridStep));
            // Grid positions from -gridNumSteps to +gridNumSteps; 5 steps give 11.
            int numLines = (2 * gridNumSteps) + 1;
            // Each grid position writes two lines of two vertices, 4 × 3 = 12 floats, and the
            // three axis lines add 6 vertices, 18 floats; 11 positions need 150 floats.
            float[] posArr = new float[(12 * numLines) + 18];
            float[] colArr = new float[(12 * numLines) + 18];

            float originR = Convert.ToSingle(Renderer3DSettings.Default.GridOriginColor.R / 255.0);
            float originG = Convert.ToSingle(Renderer3DSettings.Default.GridOriginColor.G / 255.0);
            float originB = Convert.ToSingle(Renderer3DSettings.Default.GridOriginColor.B / 255.0);

            ViewMode mViewMode = Renderer3DSettings.Default.ViewMode;

            // Half-length of every grid line and length of the axis lines; 5 steps of 10 give 50.
            float lastVal = Convert.ToSingle(gridNumSteps * Renderer3DSettings.Default.GridStep);
            for (int i = -gridNumSteps; i <= gridNumSteps; i++)
            {
                // Shifts i from -gridNumSteps..gridNumSteps to 0..2·gridNumSteps, so vertex slots
                // 4·index to 4·index + 3 belong to step i.
                int index = gridNumSteps + i;
                float curVal = Convert.ToSingle(i * Renderer3DSettings.Default.GridStep);

                if (mViewMode == ViewMode.FreeRotate || mViewMode == ViewMode.Top ||
                    mViewMode == ViewMode.Bottom)
                {
                    SetArrayData(posArr, 4 * index, curVal, -lastVal, 0.0);
                    // The centre lines (i == 0) stop at the origin, so only their negative half is
                    // drawn here in the origin colour and the positive half is left to the
                    // coloured axis lines.
                    SetArrayData(posArr, (4 * index) + 1, curVal, i == 0 ? 0.0f : lastVal, 0.0);
                    SetArrayData(posArr, (4 * index) + 2, -lastVal, curVal, 0.0);
                    SetArrayData(posArr, (4 * index) + 3, i == 0 ? 0.0 : lastVal, curVal, 0.0);
                }
                else if (mViewMode == ViewMode.Left || mViewMode == ViewMode.Right)
                {
                    SetArrayData(posArr, 4 * index, 0.0, curVal, -lastVal);
                    SetArrayData(posArr, (4 * index) + 1, 0.0, curVal, i == 0 ? 0.0 : lastVal);
                    SetArrayData(posArr, (4 * index) + 2, 0.0, -lastVal, curVal);
                    SetArrayData(posArr, (4 * index) + 3, 0.0, i == 0 ? 0.0 : lastVal, curVal);
                }
                else
                {
                    SetArrayData(posArr, 4 * index, curVal, 0.0, -lastVal);
                    SetArrayData(posArr, (4 * index) + 1, curVal, 0.0, i == 0 ? 0.0 : lastVal);
                    SetArrayData(posArr, (4 * index) + 2, -lastVal, 0.0, curVal);
                    SetArrayData(posArr, (4 * index) + 3, i == 0 ? 0.0 : lastVal, 0.0, curVal);
                }

                // Centre lines take GridOriginColor, all other lines white.
                if (i == 0)
                {
                    SetArrayData(colArr, 4 * index, originR, originG, originB);
                    SetArrayData(colArr, (4 * index) + 1, originR, originG, originB);
                    SetArrayData(colArr, (4 * index) + 2, originR, originG, originB);
                    SetArrayData(colArr, (4 * index) + 3, originR, originG, originB);
                }
                else
                {
                    SetArrayData(colArr, 4 * index, 1.0, 1.0, 1.0);
                    SetArrayData(colArr, (4 * index) + 1, 1.0, 1.0, 1.0);
                    SetArrayData(colArr, (4 * index) + 2, 1.0, 1.0, 1.0);
                    SetArrayData(colArr, (4 * index) + 3, 1.0, 1.0, 1.0);
                }
            }

            // The axis vertices follow the 4·numLines grid vertices. They always run from the
            // origin along +Z in blue, +Y in green and +X in red to lastVal, whatever the grid
            // plane.
            int displacement = 4 * numLines;
            SetArrayData(posArr, displacement, 0.0, 0.0, 0.0);
            SetArrayData(posArr, displacement + 1, 0.0, 0.0, lastVal);

            SetArrayData(posArr, displacement + 2, 0.0, 0.0, 0.0);
            SetArrayData(posArr, displacement + 3, 0.0, lastVal, 0.0);

            SetArrayData(posArr, displacement + 4, 0.0, 0.0, 0.0);
            SetArrayData(posArr, displacement + 5, lastVal, 0.0, 0.0);

            SetArrayData(colArr, displacement, 0.0, 0.0, 1.0);
            SetArrayData(colArr, displacement + 1, 0.0, 0.0, 1.0);
            SetArrayData(colArr, displacement + 2, 0.0, 1.0, 0.0);
            SetArrayData(colArr, displacement + 3, 0.0, 1.0, 0.0);
            SetArrayData(colArr, displacement + 4, 1.0, 0.0, 0.0);
            SetArrayData(colArr, displacement + 5, 1.0, 0.0, 0.0);

            this.RenderLines(posArr, colArr);
        }

        /// <summary>
        /// Uses List.Contains, so the same node instance, or one equal to it, must be in the
        /// highlight list.
        /// </summary>
        private bool CheckHighlightNode(SceneGraphNode node)
        {
            return this.mHighlightedSceneGraphNodes.Contains(node);
        }

        /// <summary>
        /// Draws one mesh part from client-side arrays: binds each vertex attribute straight from
        /// the part's arrays, issues one DrawElements over NumberOfTriangles × 3 indices, then
        /// disables the attributes again. useMaterial decides whether material uniforms and GL
        /// state are set and restored; the select renderer and the shadow pass replace the material
        /// with a flat colour.
        /// </summary>
        private void DrawModelPart(
            MeshPart mPart, Material mat, RenderNodes renderNodes, bool highlight, bool useMaterial)
        {
            Material mMaterial = mat;
            if (this.IsSelectRenderer)
            {
                // Each part gets its own flat colour, the number the click is read back as.
                this.selectNodes.Add(mPart);
                // The id is the part's 1-based position in selectNodes, so id 0, the black clear
                // colour, means no part; SelectNode turns the colour back into the id with
                // ColorToInt.
                double[] idColor = IntColorConversion.IntToColor(this.selectNodes.Count);
                this.activeShaderProgram.SetUniformFloat4Values("uDiffuseColor", idColor[0], idColor[1], idColor[2], 1.0);
                GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
                // Also skips RestoreOpenGLSettingsAfterDrawingModelPart at the end, since no
                // material state was set.
                useMaterial = false;
            }
            if (useMaterial)
            {
                if (renderNodes == RenderNodes.Shadow)
                {
                    // The shadow pass draws every part in one flat ShadowColor material instead of
                    // its own.
                    mMaterial = new
                        Material(
                            Renderer3DSettings.Default.ShadowColor.R / 255.0,
                            Renderer3DSettings.Default.ShadowColor.G / 255.0,
                            Renderer3DSettings.Default.ShadowColor.B / 255.0);
                    // Copying the part's skinning flag keeps the shadow deforming with the bones:
                    // both the uSkinnedMesh uniform and the weight binding below test the material
                    // being drawn, which here is the shadow material.
                    mMaterial.SkinnedMesh = mPart.HasBoneWeight;
                    SetColorsAndTextures(mMaterial, false, mPart.HasBoneWeight);
                    // Overrides the value SetColorsAndTextures set, so the shadow stays flat. The
                    // shadow branch also skips SetOpenGLStateBeforeDrawingModelPart and keeps the
                    // fill and no-culling state RenderShadows set.
                    this.activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);
                }
                else
                {
                    SetColorsAndTextures(mMaterial, highlight, mPart.HasBoneWeight);
                    SetOpenGLStateBeforeDrawingModelPart(mMaterial, highlight);
                }
            }

            // Locations are looked up by name on every draw because the active program can differ
            // from one part to the next.
            Int32 vertexAttr = this.activeShaderProgram.GetAttributeLocation("aVertex");
            Int32 normalAttr = this.activeShaderProgram.GetAttributeLocation("aNormal");
            Int32 texCoordAttr = this.activeShaderProgram.GetAttributeLocation("aTexCoord0");
            Int32 tangentAttr = this.activeShaderProgram.GetAttributeLocation("aTangent");
            Int32 biTangentAttr = this.activeShaderProgram.GetAttributeLocation("aBiTangent");
            Int32 weightAttr = this.activeShaderProgram.GetAttributeLocation("aWeight");
            Int32 indexAttr = this.activeShaderProgram.GetAttributeLocation("aBoneIndex");
            Int32 colorAttr = this.activeShaderProgram.GetAttributeLocation("aColor");

            GL.EnableVertexAttribArray(vertexAttr);
            GL.VertexAttribPointer<float>(vertexAttr, 3, VertexAttribPointerType.Float, false, 0, mPart.PositionArray);

            GL.EnableVertexAttribArray(normalAttr);
            GL.VertexAttribPointer<float>(normalAttr, 3, VertexAttribPointerType.Float, false, 0, mPart.NormalArray);

            GL.EnableVertexAttribArray(texCoordAttr);
            GL.VertexAttribPointer<float>(
                texCoordAttr,
                2,
                VertexAttribPointerType.Float,
                false,
                0,
                mPart.TextureCoordinateArray);

            GL.EnableVertexAttribArray(tangentAttr);
            GL.VertexAttribPointer<float>(tangentAttr, 3, VertexAttribPointerType.Float, false, 0, mPart.TangentArray);

            // Looked up even when the part has no second UV set, because it is disabled
            // unconditionally after the draw.
            Int32 texCoord1Attr = this.activeShaderProgram.GetAttributeLocation("aTexCoord1");
            if (mPart.HasTextureCoordinate2)
            {
                GL.EnableVertexAttribArray(texCoord1Attr);
                GL.VertexAttribPointer<float>(texCoord1Attr, 2, VertexAttribPointerType.Float, false, 0, mPart.TextureCoordinate2Array);
            }

            GL.EnableVertexAttribArray(biTangentAttr);
            GL.VertexAttribPointer<float>(
                biTangentAttr,
                3,
                VertexAttribPointerType.Float,
                false,
                0,
                mPart.BiTangentArray);

            // Weights go as 4 floats and bone indices as 4 integers through VertexAttribIPointer,
            // which hands them to the shader as integers instead of converting them to float.
            if (mPart.HasBoneWeight)
            {
                if (mMaterial.SkinnedMesh || mMaterial.IsPbrMaterial)
                {
                    GL.EnableVertexAttribArray(weightAttr);
                    GL.VertexAttribPointer<float>(weightAttr, 4, VertexAttribPointerType.Float, false, 0, mPart.WeightArray);

                    GL.EnableVertexAttribArray(indexAttr);
                    GL.VertexAttribIPointer<int>(indexAttr, 4, VertexAttribIntegerType.Int, 0, mPart.BoneIndexArray);
                }
            }

            // Tells the shader whether aColor carries per-vertex colour; without vertex colours
            // the aColor array stays disabled.
            if (mPart.HasColor)
            {
                this.activeShaderProgram.SetUniformIntValue("uHasVertexColor", 1);
                GL.EnableVertexAttribArray(colorAttr);
                GL.VertexAttribPointer<float>(colorAttr, 4, VertexAttribPointerType.Float, false, 0, mPart.ColorArray);
            }
            else
            {
                this.activeShaderProgram.SetUniformIntValue("uHasVertexColor", 0);
            }

            // Indices are 32-bit unsigned, three per triangle: 100 triangles draw 300 indices.
            GL.DrawElements<uint>(PrimitiveType.Triangles, mPart.NumberOfTriangles * 3, DrawElementsType.UnsignedInt,
                mPart.IndexArray);

            // Leaves none of these attribute arrays enabled, so a later draw that does not set one
            // of them cannot read this part's arrays.
            GL.DisableVertexAttribArray(vertexAttr);
            GL.DisableVertexAttribArray(normalAttr);
            GL.DisableVertexAttribArray(texCoordAttr);
            GL.DisableVertexAttribArray(tangentAttr);
            GL.DisableVertexAttribArray(biTangentAttr);
            GL.DisableVertexAttribArray(colorAttr);
            GL.DisableVertexAttribArray(texCoord1Attr);

            if (mPart.HasBoneWeight)
            {
                if (mMaterial.SkinnedMesh || mMaterial.IsPbrMaterial)
                {
                    GL.DisableVertexAttribArray(weightAttr);
                    GL.DisableVertexAttribArray(indexAttr);
                }
            }

            // Resets what SetOpenGLStateBeforeDrawingModelPart and the texture bindings changed.
            if (useMaterial)
            {
                RestoreOpenGLSettingsAfterDrawingModelPart();
            }
        }

        /// <summary>
        /// Sends one material to activeShaderProgram: flags, colours, PBR values and texture
        /// bindings. Samplers are fixed to units 0..7 (normal, diffuse, detail, specular,
        /// environment cube, emissive, fresnel, metal-smooth-AO) and each texture is bound to its
        /// unit here. Each texture name looked up must already be a textureDict key, because the
        /// indexer throws KeyNotFoundException otherwise; LoadTextures and
        /// SetupStateBeforeParticles put the names there. Highlighting changes only the diffuse
        /// colour and the colour/texture blend flag.
        /// </summary>
        private void SetColorsAndTextures(Material mMaterial, bool highlightPart, bool hasBoneWeights = false)
        {
            this.activeShaderProgram.SetUniformIntValue(
                "uNightMode", Renderer3DSettings.Default.RenderMode == RenderMode.Textured_Night ? 1 : 0);

            this.activeShaderProgram.SetUniformIntValue("uDoubleSided", mMaterial.DoubleSided ? 1 : 0);
            this.activeShaderProgram.SetUniformIntValue("uAssumeVerticalNormal", mMaterial.AssumeVerticalNormal ? 1 : 0);
            // Skinning in the shader is on only for parts with bone weights whose material is
            // skinned or PBR, the same test DrawModelPart uses to bind the weight arrays.
            this.activeShaderProgram.SetUniformIntValue(
                "uSkinnedMesh", hasBoneWeights && (mMaterial.SkinnedMesh || mMaterial.IsPbrMaterial) ? 1 : 0);
            this.activeShaderProgram.SetUniformIntValue(
                "uIsPbrMaterial", mMaterial.IsPbrMaterial ? 1 : 0);
            // Wireframe turns lighting off; DrawModelPart overrides this value again for shadows.
            this.activeShaderProgram.SetUniformIntValue(
                "uDoLightCalculations", Renderer3DSettings.Default.RenderMode == RenderMode.Wireframe ? 0 : 1);


            Color aColor = mMaterial.AmbientColor;
            this.activeShaderProgram.SetUniformFloat4Values(
                "uAmbientColor", aColor.r, aColor.g, aColor.b, aColor.a);

            // The red highlight wins over the green one; uBlendColorAndTexture asks the shader to
            // mix this colour with the texture rather than use the material colour.
            if (this.mHighlightedMaterials.Contains(mMaterial) || highlightPart)
            {
                this.activeShaderProgram.SetUniformFloat4Values("uDiffuseColor", 1.0, 0.0, 0.0, 1.0);
                this.activeShaderProgram.SetUniformIntValue("uBlendColorAndTexture", 1);
            }
            else if (this.mSecondaryHighlightedMaterials.Contains(mMaterial))
            {
                this.activeShaderProgram.SetUniformFloat4Values("uDiffuseColor", 0.0, 1.0, 0.0, 1.0);
                this.activeShaderProgram.SetUniformIntValue("uBlendColorAndTexture", 1);
            }
            else
            {
                Color bColor = mMaterial.DiffuseColor;
                this.activeShaderProgram.SetUniformFloat4Values(
                    "uDiffuseColor", bColor.r, bColor.g, bColor.b, bColor.a);
                this.activeShaderProgram.SetUniformIntValue("uBlendColorAndTexture", 0);
            }

            Color sColor = mMaterial.SpecularColor;
            this.activeShaderProgram.SetUniformFloat4Values(
                "uSpecularColor", sColor.r, sColor.g, sColor.b, sColor.a);
            this.activeShaderProgram.SetUniformFloatValue("uSpecularPower", mMaterial.SpecularPower);
            this.activeShaderProgram.SetUniformFloatValue("uMetallic", mMaterial.Metallic);
            this.activeShaderProgram.SetUniformFloatValue("uRoughness", mMaterial.Roughness);
            this.activeShaderProgram.SetUniformIntValue(
                "uMetallicHasOcclusion", mMaterial.MetallicHasOcclusion ? 1 : 0);
            this.activeShaderProgram.SetUniformIntValue(
                "uAlbedoAlphaHasSmooth",
                mMaterial.SmoothnessSource == Material.ESmoothnessSource.AlbedoAlpha
                    ? 1
                    : 0);
            this.activeShaderProgram.SetUniformIntValue(
                "uAlphaMode", Convert.ToInt32(mMaterial.AlphaMode));


            // Normal mapping is allowed in the Textured, Textured_Night, Colored and
            // Normal_Inspect modes, more modes than the other textures, which need Textured or
            // Textured_Night.
            bool textToDraw = mMaterial.NormalTexture != string.Empty &&
                              (Renderer3DSettings.Default.RenderMode == RenderMode.Textured ||
                               Renderer3DSettings.Default.RenderMode == RenderMode.Textured_Night ||
                               Renderer3DSettings.Default.RenderMode == RenderMode.Colored ||
                               Renderer3DSettings.Default.RenderMode == RenderMode.Normal_Inspect);

            // Connect textures to samplers
            this.activeShaderProgram.SetUniformIntValue("uNormalTexture", 0);
            this.activeShaderProgram.SetUniformIntValue("uDiffuseTexture", 1);
            this.activeShaderProgram.SetUniformIntValue("uDetailTexture", 2);
            this.activeShaderProgram.SetUniformIntValue("uSpecularTexture", 3);
            this.activeShaderProgram.SetUniformIntValue("uEnvTexture", 4);
            this.activeShaderProgram.SetUniformIntValue("uEmissiveTexture", 5);
            this.activeShaderProgram.SetUniformIntValue("uFresnelTexture", 6);
            this.activeShaderProgram.SetUniformIntValue("uMetalSmoothAOTexture", 7);
            this.activeShaderProgram.SetUniformIntValue("uBlendDiffuseByBaseAlpha", mMaterial.BlendDiffuseByDiffuseAlpha ? 1 : 0);
            this.activeShaderProgram.SetUniformIntValue("uBlendDiffuseByInverseSpecularAlpha", mMaterial.BlendDiffuseByInverseSpecularAlpha ? 1 : 0);
            if (textToDraw)
            {
                this.activeShaderProgram.SetUniformIntValue(
                    "uHasNormalTexture",
                    mMaterial.BumpTexture != string.Empty ? 1 : 0);
                if (mMaterial.BumpTexture != string.Empty)
                {
                    int textID = this.textureDict[mMaterial.BumpTexture];
                    GL.ActiveTexture(TextureUnit.Texture0);
                    GL.BindTexture(TextureTarget.Texture2D, textID);
                    // PBR materials scale the normal map separately along X and Y; the others use
                    // NormalScaleX for both.
                    if (mMaterial.IsPbrMaterial)
                    {
                        this.activeShaderProgram.SetUniformFloat2Values(
                            "uNormalTextureScale", mMaterial.NormalScaleX, mMaterial.NormalScaleY);
                    }
                    else
                    {
                        this.activeShaderProgram.SetUniformFloat2Values(
                            "uNormalTextureScale", mMaterial.NormalScaleX, mMaterial.NormalScaleX);
                    }
                }
            }
            else
            {
                this.activeShaderProgram.SetUniformIntValue("uHasNormalTexture", 0);
            }

            // All other textures need HasTextures and a textured render mode; otherwise the else
            // branch sets every uHas flag to 0, so the shader does not sample whatever the
            // previous part left bound.
            if (mMaterial.HasTextures() &&
                (Renderer3DSettings.Default.RenderMode == RenderMode.Textured ||
                 Renderer3DSettings.Default.RenderMode == RenderMode.Textured_Night))
            {
                this.activeShaderProgram.SetUniformIntValue(
                    "uHasDiffuseTexture",
                    mMaterial.DiffuseTexture != string.Empty ? 1 : 0);
                if (mMaterial.DiffuseTexture != string.Empty)
                {
                    int textID = this.textureDict[mMaterial.DiffuseTexture];
                    GL.ActiveTexture(TextureUnit.Texture1);
                    GL.BindTexture(TextureTarget.Texture2D, textID);
                    // The wrap mode is set on the texture object each time it is bound, so
                    // ForceTextureClamp of the current material decides it even when several
                    // materials share the texture.
                    GL.TexParameter(
                        TextureTarget.Texture2D,
                        TextureParameterName.TextureWrapS,
                        mMaterial.ForceTextureClamp ? (int)TextureWrapMode.ClampToEdge : (int)TextureWrapMode.Repeat);
                    GL.TexParameter(
                        TextureTarget.Texture2D,
                        TextureParameterName.TextureWrapT,
                        mMaterial.ForceTextureClamp ? (int)TextureWrapMode.ClampToEdge : (int)TextureWrapMode.Repeat);
                }

                this.activeShaderProgram.SetUniformIntValue(
                    "uHasDetailTexture",
                    mMaterial.DetailTexture != string.Empty ? 1 : 0);
                if (mMaterial.DetailTexture != string.Empty)
                {
                    int textID = this.textureDict[mMaterial.DetailTexture];
                    GL.ActiveTexture(TextureUnit.Texture2);
                    GL.BindTexture(TextureTarget.Texture2D, textID);
                    if (mMaterial.IsPbrMaterial)
                    {
                        this.activeShaderProgram.SetUniformFloat2Values(
                            "uDetailTextureScale", mMaterial.DetailScaleX, mMaterial.DetailScaleY);
                    }
                    else
                    {
                        this.activeShaderProgram.SetUniformFloat2Values(
                            "uDetailTextureScale", mMaterial.DetailScaleX, mMaterial.DetailScaleX);
                    }
                }

                this.activeShaderProgram.SetUniformIntValue(
                    "uHasSpecularTexture",
                    mMaterial.SpecularTexture != string.Empty ? 1 : 0);
                if (mMaterial.SpecularTexture != string.Empty)
                {
                    int textID = this.textureDict[mMaterial.SpecularTexture];
                    GL.ActiveTexture(TextureUnit.Texture3);
                    GL.BindTexture(TextureTarget.Texture2D, textID);
                    this.activeShaderProgram.SetUniformFloatValue(
                        "uSpecularMapPowerScale", mMaterial.SpecularMapPowerScale);
                }

                // A material with UseGlobalEnvironmentMap uses the fixed key "GlobalEnvTest.dds",
                // which LoadTextures reads as a cube map for such materials; this global map takes
                // precedence over the material's own environment texture.
                bool envTextToDraw = mMaterial.EnvironmentTexture != string.Empty
                                     || mMaterial.UseGlobalEnvironmentMap;

                this.activeShaderProgram.SetUniformIntValue("uHasEnvTexture", envTextToDraw ? 1 : 0);
                if (envTextToDraw)
                {
                    int textID;
                    if (mMaterial.UseGlobalEnvironmentMap)
                    {
                        textID = this.textureDict["GlobalEnvTest.dds"];
                    }
                    else
                    {
                        textID = this.textureDict[mMaterial.EnvironmentTexture];
                    }
                    GL.ActiveTexture(TextureUnit.Texture4);
                    // Bound as a cube map on unit 4, matching how ReadTextureCube created it.
                    GL.BindTexture(TextureTarget.TextureCubeMap, textID);
                    this.activeShaderProgram.SetUniformIntValue(
                        "uBlendEnvironmentBySpecularAlpha", mMaterial.BlendEnvironmentBySpecularAlpha ? 1 : 0);
                    this.activeShaderProgram.SetUniformFloatValue(
                        "uReflectionScale", mMaterial.ReflectionScale);
                }

                this.activeShaderProgram.SetUniformIntValue(
                    "uBlendEnvironmentByInverseBaseAlpha", mMaterial.BlendEnvironmentByInverseDiffuseAlpha ? 1 : 0);

                this.activeShaderProgram.SetUniformIntValue(
                    "uHasEmissiveTexture",
                    mMaterial.EmissiveTexture != string.Empty ? 1 : 0);
                // This lookup checks ContainsKey first, so an emissive name that is not in
                // textureDict leaves unit 5 as it was instead of throwing.
                if (mMaterial.EmissiveTexture != string.Empty && this.textureDict.ContainsKey(mMaterial.EmissiveTexture))
                {
                    int textID = this.textureDict[mMaterial.EmissiveTexture];
                    GL.ActiveTexture(TextureUnit.Texture5);
                    GL.BindTexture(TextureTarget.Texture2D, textID);
                    // PBR materials take the emissive mode from EmissiveModePbr, the others from
                    // EmissiveMode; both enums are sent as their integer value.
                    if (mMaterial.IsPbrMaterial)
                    {
                        this.activeShaderProgram.SetUniformIntValue(
                            "uEmissiveMode", Convert.ToInt32(mMaterial.EmissiveModePbr));
                    }
                    else
                    {
                        this.activeShaderProgram.SetUniformIntValue(
                            "uEmissiveMode", Convert.ToInt32(mMaterial.EmissiveMode));
                    }
                }

                this.activeShaderProgram.SetUniformIntValue(
                    "uHasFresnelTexture",
                    mMaterial.FresnelTexture != string.Empty ? 1 : 0);
                if (mMaterial.FresnelTexture != string.Empty)
                {
                    int textID = this.textureDict[mMaterial.FresnelTexture];
                    GL.ActiveTexture(TextureUnit.Texture6);
                    GL.BindTexture(TextureTarget.Texture2D, textID);
                    this.activeShaderProgram.SetUniformIntValue(
                        "uFresnelDiffuse", mMaterial.FresnelDiffuse ? 1 : 0);
                    this.activeShaderProgram.SetUniformIntValue(
                        "uFresnelSpecular", mMaterial.FresnelSpecular ? 1 : 0);
                    this.activeShaderProgram.SetUniformIntValue(
                        "uFresnelReflection", mMaterial.FresnelReflection ? 1 : 0);
                }

                this.activeShaderProgram.SetUniformIntValue(
                    "uHasMetalSmoothAOTexture",
                    mMaterial.MetallicSmoothAoTexture != string.Empty ? 1 : 0);
                if (mMaterial.MetallicSmoothAoTexture != string.Empty)
                {
                    int textID = this.textureDict[mMaterial.MetallicSmoothAoTexture];
                    GL.ActiveTexture(TextureUnit.Texture7);
                    GL.BindTexture(TextureTarget.Texture2D, textID);
                }
            }
            else
            {
                this.activeShaderProgram.SetUniformIntValue("uHasDiffuseTexture", 0);
                this.activeShaderProgram.SetUniformIntValue("uHasDetailTexture", 0);
                this.activeShaderProgram.SetUniformIntValue("uHasSpecularTexture", 0);
                this.activeShaderProgram.SetUniformIntValue("uHasEmissiveTexture", 0);
                this.activeShaderProgram.SetUniformIntValue("uHasFresnelTexture", 0);
                this.activeShaderProgram.SetUniformIntValue("uHasEnvTexture", 0);
                this.activeShaderProgram.SetUniformIntValue("uHasMetalSmoothAOTexture", 0);
            }
        }

        /// <summary>
        /// Sets the per-part GL state before a draw; RestoreOpenGLSettingsAfterDrawingModelPart
        /// undoes it. Alpha-to-coverage replaces both the alpha test and the blend setup. Otherwise
        /// the alpha test threshold is a 0..255 value scaled to 0..1, e.g. 128 gives 0.502; PBR
        /// materials that are not opaque blend with source alpha, and other materials use their own
        /// blend pair only when both factors are in blendDict.
        /// </summary>
        private void SetOpenGLStateBeforeDrawingModelPart(Material mMaterial, bool highlight)
        {
            if (mMaterial.AlphaToCoverage)
            {
                GL.Enable(EnableCap.SampleAlphaToCoverage);
                GL.Enable(EnableCap.SampleCoverage);
            }
            else
            {
                if (mMaterial.ZTestAlpha && this.alphaTestDict.ContainsKey(mMaterial.AlphaTestFunction))
                {
                    GL.AlphaFunc(this.alphaTestDict[mMaterial.AlphaTestFunction], (float)(mMaterial.AlphaTestThreshold / 255.0));
                }
                if (mMaterial.IsPbrMaterial && mMaterial.AlphaMode != Material.EAlphaMode.Opaque)
                {
                    GL.BlendFunc(BlendingFactor.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
                }
                else
                {
                    if (this.blendDict.ContainsKey(mMaterial.SourceBlend) &&
                        this.blendDict.ContainsKey(mMaterial.DestinationBlend))
                    {
                        GL.BlendFunc(
                            this.blendDict[mMaterial.SourceBlend], (BlendingFactorDest)this.blendDict[mMaterial.DestinationBlend]);
                    }
                }
            }

            // Wireframe overrides fill and culling for every material; a highlighted part gets the
            // wider highlight line width.
            if (Renderer3DSettings.Default.RenderMode == RenderMode.Wireframe)
            {
                GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Line);
                GL.Disable(EnableCap.CullFace);
                if (highlight)
                {
                    GL.LineWidth(Renderer3DSettings.Default.WireframeLineWidthHighlight);
                }
                else
                {
                    GL.LineWidth(Renderer3DSettings.Default.WireframeLineWidth);
                }
            }
            else
            {
                // Single-sided materials fill only front faces and cull the back faces, since
                // SetupGLOptions sets CullFace to Back.
                if (mMaterial.DoubleSided)
                {
                    GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
                    GL.Disable(EnableCap.CullFace);
                }
                else
                {
                    GL.PolygonMode(MaterialFace.Front, PolygonMode.Fill);
                    GL.Enable(EnableCap.CullFace);
                }
            }

            // A positive ZBias pulls the part towards the camera by that factor and unit count,
            // e.g. 2 gives PolygonOffset(-2, -2), so it wins the depth test against faces lying in
            // the same plane.
            if (mMaterial.ZBias > 0.0)
            {
                float bias = (float)mMaterial.ZBias;
                GL.Enable(EnableCap.PolygonOffsetFill);
                GL.PolygonOffset(-bias, -bias);
            }
        }

        /// <summary>
        /// Unbinds units 7 down to 0, so unit 0 is the active unit afterwards and later BindTexture
        /// calls, such as those in ReadTexture and PaintToTextureImage, go to it. Blend, alpha
        /// test, depth mask, polygon offset, coverage and line width go back to the values the next
        /// part expects.
        /// </summary>
        private void RestoreOpenGLSettingsAfterDrawingModelPart()
        {
            GL.ActiveTexture(TextureUnit.Texture7);
            GL.BindTexture(TextureTarget.Texture2D, -1);

            GL.ActiveTexture(TextureUnit.Texture6);
            GL.BindTexture(TextureTarget.Texture2D, -1);

            GL.ActiveTexture(TextureUnit.Texture5);
            GL.BindTexture(TextureTarget.Texture2D, -1);

            GL.ActiveTexture(TextureUnit.Texture4);
            GL.BindTexture(TextureTarget.TextureCubeMap, -1);

            GL.ActiveTexture(TextureUnit.Texture3);
            GL.BindTexture(TextureTarget.Texture2D, -1);

            GL.ActiveTexture(TextureUnit.Texture2);
            GL.BindTexture(TextureTarget.Texture2D, -1);
            GL.Disable(EnableCap.Texture2D);

            GL.ActiveTexture(TextureUnit.Texture1);
            GL.BindTexture(TextureTarget.Texture2D, -1);
            GL.Disable(EnableCap.Texture2D);

            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, -1);
            GL.Disable(EnableCap.Texture2D);

            GL.AlphaFunc(AlphaFunction.Always, 0);
            GL.BlendFunc(BlendingFactor.One, BlendingFactorDest.Zero);
            GL.DepthMask(true);

            GL.Disable(EnableCap.PolygonOffsetFill);
            GL.Disable(EnableCap.ColorMaterial);
            GL.Disable(EnableCap.SampleAlphaToCoverage);
            GL.Disable(EnableCap.SampleCoverage);
            GL.LineWidth(1.0f);
        }

        /// <summary>
        /// Steps by a share of zoom_orig: zoom_orig 500, ZoomScale 2 and delta -0.05 subtract 50.
        /// Negative deltas bring the camera closer.
        /// </summary>
        private void UpdateZoom(double delta)
        {
            this.zoom += this.zoom_orig * Renderer3DSettings.Default.ZoomScale * delta;
        }

        /// <summary>
        /// '=' zooms in and '-' zooms out by 5% of zoom_orig × ZoomScale per press; 's' starts fine
        /// control until the KeyUp of S. Paint runs with the given sender, which must be non-null
        /// for anything beyond a clear to be drawn.
        /// </summary>
        public void KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == '=')
            {
                UpdateZoom(-0.05);
                Paint(sender, null);
            }
            else if (e.KeyChar == '-')
            {
                UpdateZoom(0.05);
                Paint(sender, null);
            }
            else if (e.KeyChar == 's')
            {
                SensitiveMouseControl = true;
            }
        }

        /// <summary>
        /// Arrow keys pan and PageUp/PageDown move along world Z, one step per key release. The pan
        /// axes come only from rotz, so arrows slide the model along the ground plane whatever the
        /// tilt.
        /// </summary>
        public void KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.S)
            {
                SensitiveMouseControl = false;
            }
            else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
                // Set up basic axis for panning
                Transformation trans = new Transformation();
                // Rows 0 and 1 of this Z-only rotation are the turned X and Y axes, used as pan
                // directions.
                trans.SetRotation(0.0, 0.0, rotz, AxisRotationOrder.ZYX_Intrinsic);
                Vector3D xRotAxis = new Vector3D(
                    trans.Matrix.Data[0, 0], trans.Matrix.Data[0, 1], trans.Matrix.Data[0, 2]);
                Vector3D yRotAxis = new Vector3D(
                    trans.Matrix.Data[1, 0], trans.Matrix.Data[1, 1], trans.Matrix.Data[1, 2]);

                // Right gives -1 and Left +1; one key per event, so at most one of the two factors
                // is non-zero.
                double horizFactor =
                    (Convert.ToDouble(e.KeyCode == Keys.Right) * -1.0) +
                    (Convert.ToDouble(e.KeyCode == Keys.Left) * 1.0);

                double vertFactor =
                    (Convert.ToDouble(e.KeyCode == Keys.Up) * 1.0) +
                    (Convert.ToDouble(e.KeyCode == Keys.Down) * -1.0);

                // Step per key: 0.25 × PanScale, or 0.025 × PanScale with fine control. With
                // PanScale 4, one Left press moves tran by 1 along the turned X axis.
                double pfactor = this.SensitiveMouseControl ? 0.025 : 0.25;

                this.tran += pfactor *
                    Renderer3DSettings.Default.PanScale *
                    ((horizFactor * xRotAxis) + (-vertFactor * yRotAxis));

                Paint(sender, null);
            }
            else if (e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown)
            {
                double pfactor = this.SensitiveMouseControl ? 0.025 : 0.25;

                // PageUp moves tran by -0.25 × PanScale along Z and PageDown by +0.25 × PanScale.
                double zFactor = 1.0;
                if (e.KeyCode == Keys.PageUp)
                {
                    zFactor *= -1.0;
                }

                this.tran += new Vector3D(0, 0,
                    zFactor * pfactor * Renderer3DSettings.Default.PanScale);
                Paint(sender, null);
            }
        }

        /// <summary>
        /// Walks the materials, records every texture name they use, reads each one into
        /// textureDict (ReadTexture skips names already there but still counts the use), reports
        /// progress, then deletes the textures no material uses any more. Particle textures loaded
        /// while drawing are not in this list, so they are deleted here and read again at their
        /// next draw.
        /// </summary>
        private void LoadTextures()
        {
            this._textureCache.ResetCounters();

            List<string> usedTextures = new List<string>();

            foreach (Material mat in this.mObject.MaterialList)
            {
                // IndexOf returns the first position, so a material listed twice reports the
                // earlier progress. Material 3 of 8 reports 0.375, and 1.0 is sent after the loop.
                int curTextIndex = this.mObject.MaterialList.IndexOf(mat);
                if (curTextIndex != -1)
                {
                    double progress = Convert.ToDouble(curTextIndex) / Convert.ToDouble(this.mObject.MaterialList.Count);
                    RaiseProgressMessage(progress);
                }

                if (mat != null)
                {
                    if (mat.HasTextures())
                    {
                        // Update list of used textures
                        if (!usedTextures.Contains(mat.DiffuseTexture))
                        {
                            usedTextures.Add(mat.DiffuseTexture);
                        }
                        if (mat.EmissiveTexture != string.Empty
                            && !usedTextures.Contains(mat.EmissiveTexture))
                        {
                            usedTextures.Add(mat.EmissiveTexture);
                        }
                        if (mat.DetailTexture != string.Empty
                            && !usedTextures.Contains(mat.DetailTexture))
                        {
                            usedTextures.Add(mat.DetailTexture);
                        }
                        if (mat.BumpTexture != string.Empty
                            && !usedTextures.Contains(mat.BumpTexture))
                        {
                            usedTextures.Add(mat.BumpTexture);
                        }
                        if (mat.SpecularTexture != string.Empty
                            && !usedTextures.Contains(mat.SpecularTexture))
                        {
                            usedTextures.Add(mat.SpecularTexture);
                        }
                        if (mat.EnvironmentTexture != string.Empty
                            && !usedTextures.Contains(mat.EnvironmentTexture))
                        {
                            usedTextures.Add(mat.EnvironmentTexture);
                        }
                        if (mat.FresnelTexture != string.Empty
                            && !usedTextures.Contains(mat.FresnelTexture))
                        {
                            usedTextures.Add(mat.FresnelTexture);
                        }

                        // The global environment map is kept under one fixed name, so every
                        // material that uses it shares one cube texture.
                        if (mat.UseGlobalEnvironmentMap && !usedTextures.Contains("GlobalEnvTest.dds"))
                        {
                            usedTextures.Add("GlobalEnvTest.dds");
                        }

                        if (mat.MetallicSmoothAoTexture != string.Empty && !usedTextures.Contains(mat.MetallicSmoothAoTexture)) 
                        {
                            usedTextures.Add(mat.MetallicSmoothAoTexture);
                        }

                        // Read texture to OpenTK if it isn't already loaded
                        if (mat.DiffuseTexture != string.Empty)
                        {
                            ReadTexture(mat.DiffuseTexture);
                        }
                        if (mat.EmissiveTexture != string.Empty)
                        {
                            ReadTexture(mat.EmissiveTexture);
                        }
                        if (mat.DetailTexture != string.Empty)
                        {
                            ReadTexture(mat.DetailTexture);
                        }
                        if (mat.BumpTexture != string.Empty)
                        {
                            ReadTexture(mat.BumpTexture);
                        }
                        if (mat.SpecularTexture != string.Empty)
                        {
                            ReadTexture(mat.SpecularTexture);
                        }
                        // Environment textures are read as six-face cube maps; all other kinds as
                        // 2D textures.
                        if (mat.EnvironmentTexture != string.Empty)
                        {
                            ReadTextureCube(mat.EnvironmentTexture);
                        }
                        if (mat.FresnelTexture != string.Empty)
                        {
                            ReadTexture(mat.FresnelTexture);
                        }
                        if (mat.UseGlobalEnvironmentMap)
                        {
                            ReadTextureCube("GlobalEnvTest.dds");
                        }
                        if (mat.MetallicSmoothAoTexture != string.Empty)
                        {
                            ReadTexture(mat.MetallicSmoothAoTexture);
                        }
                    }
                }
            }

            RaiseProgressMessage(1.0);

            RemoveUnusedTextures(usedTextures);
        }

        /// <summary>
        /// Keys are collected first and removed after the loop, because removing from a Dictionary
        /// while enumerating it throws InvalidOperationException.
        /// </summary>
        private void RemoveUnusedTextures(List<string> usedTextures)
        {
            this._textureCache.RemoveUnused();

            List<string> unusedTextures = new List<string>();
            foreach (KeyValuePair<string, int> entry in this.textureDict)
            {
                if (!usedTextures.Contains(entry.Key))
                {
                    GL.DeleteTextures(1, new int[] { entry.Value });
                    unusedTextures.Add(entry.Key);
                }
            }
            foreach (string key in unusedTextures)
            {
                this.textureDict.Remove(key);
            }
        }

        /// <summary>
        /// Deletes every GL texture and empties the map; the GL context must be current.
        /// </summary>
        private void ClearTextureDict()
        {
            foreach (KeyValuePair<string, int> entry in this.textureDict)
            {
                GL.DeleteTextures(1, new int[] { entry.Value });
            }
            this.textureDict.Clear();
        }

        /// <summary>
        /// Makes sure a 2D GL texture exists for the name and counts one use of it in the cache.
        /// Application.DoEvents keeps the window responding during long loads, which is why
        /// SetObjectModel guards itself with loadingObject. A name the cache cannot deliver still
        /// gets a texture, a checkerboard made from the file name, so the shader has something to
        /// sample.
        /// </summary>
        private void ReadTexture(string texture)
        {
            Application.DoEvents();
            int[] textID = { -1 };
            if (!this.textureDict.ContainsKey(texture))
            {
                GL.GenTextures(1, textID);
                // The key is added before the image is read, so even a failed name maps to an id
                // and the direct textureDict lookups in SetColorsAndTextures find it.
                this.textureDict.Add(texture, textID[0]);

                // A name that starts with "$" and has no file extension only gets a warning when
                // it cannot be loaded, not an error.
                bool isVCTexture = texture.StartsWith("$") && Path.GetExtension(texture) == "";
                bool validTexture = true;
                ITextureImage texImg = this._textureCache.GetTextureImage(texture, this.mObject.FilePath, this.mObject.ActiveLivery);
                if (texImg == null)
                {
                    texImg = TextureImage.CreateCheckerBoard(Path.GetFileName(texture));
                    validTexture = false;
                }
                GL.BindTexture(TextureTarget.Texture2D, this.textureDict[texture]);
                // Uploads level 0 only, as RGBA storage from BGRA bytes.
                GL.TexImage2D(
                    TextureTarget.Texture2D,
                    0,
                    PixelInternalFormat.Rgba,
                    texImg.Width,
                    texImg.Height,
                    0,
                    PixelFormat.Bgra,
                    PixelType.UnsignedByte,
                    texImg.Data);
                if (validTexture)
                {
                    RaiseLogEvent("Loaded texture: " + texImg.Path);
                    // Only images that loaded are checked; a 300 × 256 image logs the error, a 256
                    // × 512 one does not.
                    if (!new TextureSize(texImg).IsPowerOfTwo())
                    {
                        RaiseLogEvent(
                            string.Format("The size of {0} is not a power of 2, this is required by FS", texture),
                            EventLogLevel.Error);
                    }
                }
                else
                {
                    if (isVCTexture)
                    {
                        RaiseLogEvent(texture + " is a dynamic VC texture and will not be shown", EventLogLevel.Warning);
                    }
                    else
                    {
                        RaiseLogEvent("Failed to load texture: " + texture, EventLogLevel.Error);
                    }
                }
                // The default minification filter expects mipmaps, which are never uploaded;
                // without the Linear setting the texture would be incomplete and sample as black.
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            }
            // Counted on every call, also when the name was already loaded.
            this._textureCache.AddCount(texture);
        }

        /// <summary>
        /// Like ReadTexture, but for a six-face cube map. The id is registered before loading, so a
        /// failed or wrongly sized cube still has a key, with no image data behind it.
        /// </summary>
        private void ReadTextureCube(string texture)
        {
            Application.DoEvents();
            int[] textID = { -1 };
            if (!this.textureDict.ContainsKey(texture))
            {
                GL.GenTextures(1, textID);
                this.textureDict.Add(texture, textID[0]);

                List<ITextureImage> texImgList = this._textureCache.GetTextureImageCube(texture, this.mObject.FilePath, this.mObject.ActiveLivery);
                if (texImgList != null)
                {
                    // Anything other than exactly six images is logged as an error and nothing is
                    // uploaded.
                    if (texImgList.Count != 6)
                    {
                        RaiseLogEvent(
                            "Texture is not a valid cube map: " + texture,
                            EventLogLevel.Error);
                    }
                    else
                    {
                        GL.BindTexture(TextureTarget.TextureCubeMap, this.textureDict[texture]);
                        GL.TexParameter(
                            TextureTarget.TextureCubeMap,
                            TextureParameterName.TextureMinFilter,
                            (int)TextureMinFilter.Linear);
                        GL.TexParameter(
                            TextureTarget.TextureCubeMap,
                            TextureParameterName.TextureMagFilter,
                            (int)TextureMagFilter.Linear);
                        GL.TexParameter(
                            TextureTarget.TextureCubeMap,
                            TextureParameterName.TextureWrapS,
                            (int)TextureWrapMode.ClampToEdge);
                        GL.TexParameter(
                            TextureTarget.TextureCubeMap,
                            TextureParameterName.TextureWrapT,
                            (int)TextureWrapMode.ClampToEdge);
                        GL.TexParameter(
                            TextureTarget.TextureCubeMap,
                            TextureParameterName.TextureWrapR,
                            (int)TextureWrapMode.ClampToEdge);

                        // Faces are uploaded in the order +X, -X, +Y, -Y, +Z, -Z by adding i to
                        // TextureCubeMapPositiveX, whose five successors have consecutive GL
                        // values; texImgList must be in that order.
                        for (int i = 0; i < 6; i++)
                        {
                            GL.TexImage2D(
                                (TextureTarget)((int)TextureTarget.TextureCubeMapPositiveX + i),
                                0,
                                PixelInternalFormat.Rgba,
                                texImgList[i].Width,
                                texImgList[i].Height,
                                0,
                                PixelFormat.Bgra,
                                PixelType.UnsignedByte,
                                texImgList[i].Data);
                        }

                        RaiseLogEvent("Loaded texture: " + texImgList[0].Path);
                    }
                }
                else
                {
                    RaiseLogEvent("Failed to load texture: " + texture, EventLogLevel.Error);
                }
            }
            this._textureCache.AddCount(texture);
        }

        #region Mouse functions
        /// <summary>
        /// Left drag in FreeRotate rotates, right drag pans in any view mode, and moves without a
        /// button only update the remembered position. The position comes from Cursor.Position
        /// mapped to client coordinates, the same space as the e.X and e.Y MouseDown stores. A null
        /// sender returns at once, which also keeps Paint from being called with null.
        /// </summary>
        public void MouseMove(object sender, MouseEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            double x = this.glControl.PointToClient(Cursor.Position).X;
            double y = this.glControl.PointToClient(Cursor.Position).Y;
            if (this.firstMouse)
            {
                this.lastX = x;
                this.lastY = y;
            }

            double xoffset = x - this.lastX;
            double yoffset = y - this.lastY;
            this.lastX = x;
            this.lastY = y;

            this.firstMouse = false;

            // 0.25 per pixel, doubled below to 0.5 degrees of rotation per pixel of drag, or 0.05
            // degrees with fine control.
            float sensitivity = 0.25f;
            if (this.SensitiveMouseControl)
            {
                sensitivity *= 0.1f;
            }
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left &&
                Renderer3DSettings.Default.ViewMode == ViewMode.FreeRotate)
            {
                this.rotx += 2.0f * sensitivity * yoffset;
                this.rotz += 2.0f * sensitivity * xoffset;
                // One wrap per bound: rotz 179 plus a 4-degree step gives 183, which becomes -177.
                if (this.rotx > 180)
                {
                    this.rotx -= 360;
                }

                if (this.rotx < -180)
                {
                    this.rotx += 360;
                }

                if (this.rotz > 180)
                {
                    this.rotz -= 360;
                }

                if (this.rotz < -180)
                {
                    this.rotz += 360;
                }

                Paint(sender, null);
            }
            else if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
            {
                Transformation trans = new Transformation();
                // These pan axes follow the full camera rotation, so dragging moves the model in
                // the screen plane.
                trans.SetRotation(this.rotx, 0.0, this.rotz, AxisRotationOrder.YXZ_Intrinsic);

                // Set up basic axis for panning
                Vector3D xRotAxis = new Vector3D(
                    trans.Matrix.Data[0, 0], trans.Matrix.Data[0, 1], trans.Matrix.Data[0, 2]);
                Vector3D yRotAxis = new Vector3D(
                    trans.Matrix.Data[1, 0], trans.Matrix.Data[1, 1], trans.Matrix.Data[1, 2]);

                // Screen y grows downwards, hence -yoffset. Dragging 10 pixels right with PanScale
                // 1 moves tran by 2.5 along the turned X axis.
                tran = tran + (sensitivity * Renderer3DSettings.Default.PanScale) * ((xoffset * xRotAxis) + (-yoffset * yRotAxis));
                Paint(sender, null);
            }
        }

        public void MouseWheel(object sender, MouseEventArgs e)
        {
            // One wheel notch reports Delta 120, giving -0.05, so a notch towards the screen zooms
            // in by 5% of zoom_orig × ZoomScale; fine control makes it 0.5%.
            float sensitivity = 0.05f;
            if (this.SensitiveMouseControl)
            {
                sensitivity *= 0.1f;
            }

            UpdateZoom(-sensitivity * (double)e.Delta / 120.0);

            Paint(sender, null);
        }

        /// <summary>
        /// A press starts a drag from the pressed point. In select mode a left click on the select
        /// renderer picks the part under the cursor.
        /// </summary>
        public void MouseDown(object sender, MouseEventArgs e)
        {
            // The press point becomes the previous position and firstMouse is cleared, so the
            // first MouseMove of the drag measures from here.
            this.lastX = e.X;
            this.lastY = e.Y;
            this.firstMouse = false;

            // Picking also needs a model, because PaintToTextureImage renders mObject without
            // checking it.
            if (this.IsSelectRenderer && this.InteractionMode == InteractionMode.Select &&
                e.Button == MouseButtons.Left && this.mObject != null)
            {
                SelectNode(e.X, e.Y);
            }
        }

        /// <summary>
        /// Draws the active LOD off-screen with one colour per part and sends the part under the
        /// cursor as the selected node; a click beside the model clears the selection.
        /// </summary>
        private void SelectNode(int x, int y)
        {
            // The picking image has the control's size, at least 1 × 1, so pixel coordinates map
            // one to one onto the control.
            int width = Math.Max(1, this.glControl.ClientSize.Width);
            int height = Math.Max(1, this.glControl.ClientSize.Height);
            // The off-screen render must use this control's context.
            this.glControl.MakeCurrent();
            ITextureImage image = PaintToTextureImage(width, height);
            // GL images start at the bottom row while mouse y starts at the top, so the row is
            // height - 1 - y: a click at y = 0 in a 600-pixel-high control reads row 599.
            image.GetPixel(height - 1 - y, x, out byte r, out byte g, out byte b, out byte a);
            int id = IntColorConversion.ColorToInt(r, g, b);
            List<object> nodes = new List<object>();
            // 0 is the black background and ids above the number of drawn parts are ignored, so a
            // click beside the model sends an empty list.
            if (id > 0 && id <= this.selectNodes.Count)
            {
                nodes.Add(this.selectNodes[id - 1]);
            }
            // Sends the list, whether it holds a node, and this renderer as the source.
            SelectedNodesChanged?.Invoke(nodes, nodes.Count > 0, this);
        }

        public void MouseUp(object sender, MouseEventArgs e)
        {
            this.firstMouse = true;
        }
        #endregion

        /// <summary>
        /// Builds every shader program and reports their errors together. The standard program is
        /// built only without ForceSimpleShader, and on errors the renderer falls back to the
        /// simple one; a failing simple program is fatal. The GPU version, vendor and renderer
        /// strings head the report so it shows which driver produced the errors.
        /// </summary>
        private void InitializeShaders()
        {
            bool fatalErrors = false;
            bool anyErrors = false;

            StringBuilder errorText = new StringBuilder();

            errorText.AppendLine("Graphics card:");
            errorText.AppendLine(string.Format("  version: {0}", GL.GetString(StringName.Version)));
            errorText.AppendLine(string.Format("  vendor: {0}", GL.GetString(StringName.Vendor)));
            errorText.AppendLine(string.Format("  renderer: {0}", GL.GetString(StringName.Renderer)));

            if (!Renderer3DSettings.Default.ForceSimpleShader)
            {
                this.standardShaderProgram = new StandardShaderProgram();
                if (this.standardShaderProgram.HasErrors())
                {
                    this.useSimpleShaderDueToError = true;
                    anyErrors = true;
                    errorText.AppendLine("Standard shader:");
                    foreach (string error in this.standardShaderProgram.GetErrors())
                    {
                        errorText.AppendLine(error);
                    }
                }
            }

            this.simpleShaderProgram = new SimpleShaderProgram();
            if (this.simpleShaderProgram.HasErrors())
            {
                anyErrors = true;
                fatalErrors = true;
                errorText.AppendLine("Simple shader:");
                foreach (string error in this.simpleShaderProgram.GetErrors())
                {
                    errorText.AppendLine(error);
                }

                // Logs the fatal case; RaiseLogEvent sends it only from a renderer that transmits
                // messages.
                RaiseLogEvent(
                    "The preview is not working due to shader errors. Please use version 1.4 until " +
                    "these issues have been fixed.", EventLogLevel.Error);
            }
            else if (anyErrors)
            {
                RaiseLogEvent(
                    "The preview is working with limited functionality due to shader errors.", EventLogLevel.Error);
            }

            // With ForceSimpleShader, the inspect modes are routed to the simple shader.
            // normalVisShaderProgram is not created in this case, and symbolsShaderProgram uses the
            // simple shader.
            if (Renderer3DSettings.Default.ForceSimpleShader)
            {
                // Make all shaders the same simple shader
                this.texDistortionShaderProgram = this.simpleShaderProgram;
                // These fields all refer to one program object, so uniforms set through any of
                // them change that same program.
                this.selectShaderProgram = this.simpleShaderProgram;
                this.normalInspectShaderProgram = this.simpleShaderProgram;
                this.texMapInspectShaderProgram = this.simpleShaderProgram;
                this.boneWeightInspectShaderProgram = this.simpleShaderProgram;
                this.symbolsShaderProgram = this.simpleShaderProgram;
            }
            else
            {
                this.normalInspectShaderProgram = new NormalInspectShaderProgram();
                if (this.normalInspectShaderProgram.HasErrors())
                {
                    anyErrors = true;
                    errorText.AppendLine("Normal inspect shader:");
                    foreach (string error in this.normalInspectShaderProgram.GetErrors())
                    {
                        errorText.AppendLine(error);
                    }
                }

                this.texDistortionShaderProgram = new TexDistortionShaderProgram();
                this.selectShaderProgram = new SelectShaderProgram();
                this.texMapInspectShaderProgram = new TexMapInspectShaderProgram();
                if (this.texMapInspectShaderProgram.HasErrors())
                {
                    anyErrors = true;
                    errorText.AppendLine("Texture mapping inspect shader:");
                    foreach (string error in this.texMapInspectShaderProgram.GetErrors())
                    {
                        errorText.AppendLine(error);
                    }
                }

                this.boneWeightInspectShaderProgram = new BoneWeightInspectShaderProgram();
                if (this.boneWeightInspectShaderProgram.HasErrors())
                {
                    anyErrors = true;
                    errorText.AppendLine("Bone weight inspect shader:");
                    foreach (string error in this.boneWeightInspectShaderProgram.GetErrors())
                    {
                        errorText.AppendLine(error);
                    }
                }

                this.normalVisShaderProgram = new NormalVisShaderProgram();
                if (this.normalVisShaderProgram.HasErrors())
                {
                    anyErrors = true;
                    errorText.AppendLine("Normal visualisation shader:");
                    foreach (string error in this.normalVisShaderProgram.GetErrors())
                    {
                        errorText.AppendLine(error);
                    }
                }

                this.symbolsShaderProgram = new SymbolsShaderProgram();
                if (this.symbolsShaderProgram.HasErrors())
                {
                    anyErrors = true;
                    errorText.AppendLine("Symbols shader:");
                    foreach (string error in this.symbolsShaderProgram.GetErrors())
                    {
                        errorText.AppendLine(error);
                    }
                }
            }

            // One exception carries the whole report, marked fatal when the simple program failed.
            if (anyErrors && this._errorReporter != null)
            {
                ShaderException exception = new ShaderException(errorText.ToString(), fatalErrors);
                this._errorReporter.ReportError(exception);
            }
        }

        private void ShaderErrorsToEventLog(List<string> errors)
        {
            foreach (string error in errors)
            {
                RaiseLogEvent(error, EventLogLevel.Error);
            }
        }

        /// <summary>
        /// Builds the shaders again when ForceSimpleShader changed since they were built, so a
        /// render mode switch uses the programs the settings ask for.
        /// </summary>
        public void CheckSimpleShader()
        {
            // standardShaderProgram is null exactly when the last build ran with
            // ForceSimpleShader, so comparing that with the setting detects a change: switching
            // the setting on while the standard program exists gives true != false and rebuilds.
            // Before Initialize nothing is rebuilt.
            if (this.Initialized && Renderer3DSettings.Default.ForceSimpleShader != (this.standardShaderProgram == null))
            {
                this.glControl.MakeCurrent();
                this.standardShaderProgram = null;
                // Cleared so a rebuild without ForceSimpleShader tries the standard program again.
                this.useSimpleShaderDueToError = false;
                InitializeShaders();
            }
        }

        /// <summary>
        /// 800 × 600 gives 1.333. RenderScene clamps both sizes to at least 1 before this runs
        /// through SetupProjection.
        /// </summary>
        public void UpdateAspectRatio(int width, int height)
        {
            this.aspectRatio = (Convert.ToSingle(width) / Convert.ToSingle(height));
        }

        /// <summary>
        /// Adds degrees to the turn about Z without wrapping; the next paint shows the change.
        /// </summary>
        public void RotateObject(double deltaRot)
        {
            rotz += deltaRot;
        }

        /// <summary>
        /// Renders one frame off-screen into a temporary framebuffer with an RGB colour texture and
        /// a depth renderbuffer of the given size, copies the texture back into a new TextureImage
        /// as BGRA bytes, then deletes all three objects and binds framebuffer 0 again so the next
        /// Paint draws to the window. The GL context must be current, and mObject must be set
        /// because RenderScene reads it.
        /// </summary>
        public ITextureImage PaintToTextureImage(int width, int height)
        {
            GL.Enable(EnableCap.Texture2D);

            int[] framebuffer = new int[1];
            GL.GenFramebuffers(1, framebuffer);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, framebuffer[0]);

            int[] texture = new int[1];
            GL.GenTextures(1, texture);
            GL.BindTexture(TextureTarget.Texture2D, texture[0]);
            TextureImage textureImage = new TextureImage(width, height);
            GL.TexImage2D(
                TextureTarget.Texture2D,
                0,
                PixelInternalFormat.Rgb,
                width,
                height,
                0,
                PixelFormat.Bgra,
                PixelType.UnsignedByte,
                textureImage.Data);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);

            int[] rboDepth = new int[1];
            GL.GenRenderbuffers(1, rboDepth);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, rboDepth[0]);
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer,
                                   RenderbufferStorage.DepthComponent,
                                   width,
                                   height);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer,
                                       FramebufferAttachment.DepthAttachment,
                                       RenderbufferTarget.Renderbuffer,
                                       rboDepth[0]);

            GL.FramebufferTexture2D(
                FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, TextureTarget.Texture2D, texture[0], 0);

            DrawBuffersEnum[] drawBuffers = new DrawBuffersEnum[]
            {
                    DrawBuffersEnum.ColorAttachment0
            };
            GL.DrawBuffers(1, drawBuffers);

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, framebuffer[0]);
            if (!Initialized)
            {
                Initialize();
            }
            // Clears the off-screen buffers, not the window; for the select renderer the colour is
            // black, id 0.
            ClearScreen();
            RenderScene(width, height);

            GL.BindTexture(TextureTarget.Texture2D, texture[0]);
            TextureImage textureImageToBitmap = new TextureImage(width, height);
            // The colour texture stores RGB only, so every alpha byte read back is 255.
            GL.GetTexImage(
                TextureTarget.Texture2D, 0, PixelFormat.Bgra, PixelType.UnsignedByte, textureImageToBitmap.Data);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
            GL.DeleteFramebuffers(1, framebuffer);
            GL.DeleteRenderbuffers(1, rboDepth);
            GL.DeleteTextures(1, texture);

            return textureImageToBitmap;
        }

        /// <summary>
        /// The select renderer clears to black, which SelectNode reads as id 0, no part; otherwise
        /// the day or night background colour from the settings, scaled from 0..255 to 0..1.
        /// </summary>
        private void ClearScreen()
        {
            float r, g, b;
            if (this.IsSelectRenderer)
            {
                r = g = b = 0f;
            }
            else if (Renderer3DSettings.Default.RenderMode == RenderMode.Textured_Night)
            {
                r = Renderer3DSettings.Default.BackgroundColorNight.R / 255.0f;
                g = Renderer3DSettings.Default.BackgroundColorNight.G / 255.0f;
                b = Renderer3DSettings.Default.BackgroundColorNight.B / 255.0f;
            }
            else
            {
                r = Renderer3DSettings.Default.BackgroundColorDay.R / 255.0f;
                g = Renderer3DSettings.Default.BackgroundColorDay.G / 255.0f;
                b = Renderer3DSettings.Default.BackgroundColorDay.B / 255.0f;
            }
            GL.ClearColor(r, g, b, 0.0f);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
        }

        /// <summary>
        /// Draws one frame to the window: initialises on first use, clears, renders only when
        /// sender is non-null, a model is set and no load is running, and swaps buffers in every
        /// case so an empty view still shows the cleared frame.
        /// </summary>
        public void Paint(object sender, PaintEventArgs e)
        {
            if (!this.Initialized)
            {
                Initialize();
            }

            this.glControl.MakeCurrent();
            ClearScreen();
            if (!(sender == null || this.mObject == null || this.loadingObject))
            {
                RenderScene(this.glControl.ClientRectangle.Width, this.glControl.ClientRectangle.Height);
            }
            this.glControl.SwapBuffers();
        }

        /// <summary>
        /// Sends one message with source "ObjectRenderer" and the current local time, only from a
        /// renderer made with transmitMessages.
        /// </summary>
        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            if (this.transmitMessages) EventLogMessages?.Invoke([new EventLogMessage(message, "ObjectRenderer", System.DateTime.Now, level, string.Empty)]);
        }

        /// <summary>
        /// Messages without a level, including "Loaded texture", go out as warnings.
        /// </summary>
        private void RaiseLogEvent(string message)
        {
            RaiseLogEvent(message, EventLogLevel.Warning);
        }

        /// <summary>
        /// Progress from 0 to 1 under the fixed label "Loading textures", sent only from a
        /// transmitting renderer that has a subscriber.
        /// </summary>
        private void RaiseProgressMessage(double progress)
        {
            if (ProgressMessage != null && this.transmitMessages)
            {
                ProgressMessage(progress, "Loading textures");
            }
        }

        private void SetupProjection(int clientWidth, int clientHeight)
        {
            // Loads a fresh projection and leaves the projection stack current, so the camera
            // translate and rotations RenderScene applies next land on this matrix. FreeRotate
            // uses a 45-degree vertical perspective with near plane zoom / 64 (at least 0.001) and
            // far plane the larger of 2 × objectSize and 10 × zoom: zoom 1000 gives near 15.625
            // and far at least 10000. Fixed views use an orthographic box zoom high, aspectRatio ×
            // zoom wide and 4 × zoom deep.
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();

            UpdateAspectRatio(clientWidth, clientHeight);

            if (Renderer3DSettings.Default.ViewMode == ViewMode.FreeRotate)
            {
                Matrix4 projection = Matrix4.CreatePerspectiveFieldOfView(
                    Convert.ToSingle(45 * Math.PI / 180), this.aspectRatio,
                    Convert.ToSingle(Math.Max(0.001, zoom / 64.0)),
                    Convert.ToSingle(Math.Max(2.0 * this.objectSize, 10.0 * zoom)));
                GL.LoadMatrix(ref projection);
            }
            else
            {
                GL.Ortho(-0.5 * this.aspectRatio * zoom, 0.5 * this.aspectRatio * zoom, -0.5 * zoom, 0.5 * zoom,
                    -2 * zoom, 2 * zoom);
            }
        }

        /// <summary>
        /// Draws one frame into the current framebuffer in a fixed order: bone matrices, viewport
        /// and projection, camera position and light, grid and normals with their own programs,
        /// then ground, shadows, opaque parts, transparent parts and finally the spot light
        /// uniforms. Sizes below 1 become 1 so the viewport and aspect ratio stay valid.
        /// </summary>
        private void RenderScene(int clientWidth, int clientHeight)
        {
            if (clientWidth <= 0)
            {
                clientWidth = 1;
            }
            if (clientHeight <= 0)
            {
                clientHeight = 1;
            }

            // Bone matrices must be ready before any program receives its common uniforms.
            CalculateBoneMatrices();

            GL.Viewport(0, 0, clientWidth, clientHeight);
            SetupProjection(clientWidth, clientHeight);
            SetupGLOptions();

            // Translate away from camera
            GL.Translate(0, 0, -zoom);

            // Rotate
            GL.Rotate(this.rotx, 1.0f, 0.0f, 0.0f);
            GL.Rotate(this.rotz, 0.0f, 0.0f, 1.0f);
            GL.Translate(this.tran.X, this.tran.Y, this.tran.Z);

            //
            // Modelview matrix from here
            //
            GL.MatrixMode(MatrixMode.Modelview);
            // The modelview gets the same camera transforms only so the camera position in model
            // coordinates can be read from it below.
            GL.LoadIdentity();

            // Translate away from camera
            GL.Translate(0, 0, -zoom);

            // Rotate
            GL.Rotate(this.rotx, 1.0f, 0.0f, 0.0f);
            GL.Rotate(this.rotz, 0.0f, 0.0f, 1.0f);
            GL.Translate(this.tran.X, this.tran.Y, this.tran.Z);

            Matrix4 viewMatrix;
            // Inverting the camera transform and mapping the eye origin (0, 0, 0, 1) through it
            // gives the camera position in model coordinates.
            GL.GetFloat(GetPName.ModelviewMatrix, out viewMatrix);
            viewMatrix.Invert();

            Vector4 camerapos = new Vector4(0, 0, 0, 1);
            camerapos = Vector4.Transform(camerapos, viewMatrix);

            this.cameraPositionMC = new Vector3D(camerapos.X, camerapos.Y, camerapos.Z);

            // Rotate and translate light
            GL.LoadIdentity();
            // The modelview was reset to identity just before this push, so node transforms
            // multiply onto identity while the camera transform stays on the projection stack; the
            // PopMatrix at the end of the method matches this push.
            GL.PushMatrix();

            // With LightInCamera the light sits at the camera. Otherwise it is a sun point at
            // radius 15000: azimuth turns in the XY plane from +X and elevation lifts towards +Z,
            // so azimuth 0 and elevation 90 give (0, 0, 15000) and azimuth 90 with elevation 0
            // gives (0, 15000, 0).
            if (Renderer3DSettings.Default.LightInCamera)
            {
                // Light becomes ligth source
                lightPosition = cameraPositionMC;
            }
            else
            {
                // Make sun rays...
                lightPosition = new Vector3D();
                lightPosition.X = 15000.0 *
                                  Math.Cos(Renderer3DSettings.Default.LightAzimuth * Math.PI / 180.0) *
                                  Math.Cos(Renderer3DSettings.Default.LightElevation * Math.PI / 180.0);
                lightPosition.Y = 15000.0 *
                                  Math.Sin(Renderer3DSettings.Default.LightAzimuth * Math.PI / 180.0) *
                                  Math.Cos(Renderer3DSettings.Default.LightElevation * Math.PI / 180.0);
                lightPosition.Z = 15000.0 * Math.Sin(Renderer3DSettings.Default.LightElevation * Math.PI / 180.0);
            }

            this.ligthDirectionMC = lightPosition.Normalize();

            // Draw symbols
            this.activeShaderProgram = this.symbolsShaderProgram;
            // The symbols program gets its common uniforms and matrices first because the grid,
            // points and lines are drawn with it.
            this.activeShaderProgram.Use();
            SetCommonShaderUniforms();
            SetVertexShaderMatrices(this.activeShaderProgram);
            if (Renderer3DSettings.Default.ShowGrid && !this.IsSelectRenderer)
            {
                DrawGrid();
            }

            // Normal visualisation
            if (Renderer3DSettings.Default.ShowNormals && !this.IsSelectRenderer)
            {
                // The normals overlay uses its own program and is drawn with RenderNodes.Shadow
                // and renderMaterial false, so material uniforms are skipped and parts are chosen
                // by the filter in RenderModelPartShadow rather than by transparency. The previous
                // program is made active again afterwards.
                ShaderProgram tempShader = this.activeShaderProgram;
                this.activeShaderProgram = this.normalVisShaderProgram;
                this.activeShaderProgram.Use();
                SetCommonShaderUniforms();
                this.activeShaderProgram.SetUniformFloat4Values(
                    "uDiffuseColor",
                    Renderer3DSettings.Default.NormalColor.R / 255.0,
                    Renderer3DSettings.Default.NormalColor.G / 255.0,
                    Renderer3DSettings.Default.NormalColor.B / 255.0,
                    Renderer3DSettings.Default.NormalColor.A / 255.0);
                // Skinning is on for the overlay whenever the model has any bone.
                this.activeShaderProgram.SetUniformIntValue("uSkinnedMesh", this.mObject.BoneList.Count > 0 ? 1 : 0);
                RenderSceneGraphNode(this.mObject.RootNode, RenderNodes.Shadow, this.mObject.ActiveLod, false, false);
                this.activeShaderProgram = tempShader;
                this.activeShaderProgram.Use();
                SetCommonShaderUniforms();
            }

            // Draw object
            if (Renderer3DSettings.Default.RenderMode == RenderMode.Normal_Inspect)
            {
                // Inspect and distortion modes pick their own program first; otherwise the simple
                // program replaces the standard one when ComplexShader is off, ForceSimpleShader
                // is on or the standard program failed.
                this.activeShaderProgram = this.normalInspectShaderProgram;
            }
            else if (Renderer3DSettings.Default.RenderMode == RenderMode.TexMap_Inspect)
            {
                this.activeShaderProgram = this.texMapInspectShaderProgram;
            }
            else if (Renderer3DSettings.Default.RenderMode == RenderMode.BoneWeight_Inspect)
            {
                this.activeShaderProgram = this.boneWeightInspectShaderProgram;
            }
            else if (Renderer3DSettings.Default.RenderMode == RenderMode.TexDistortion)
            {
                this.activeShaderProgram = this.texDistortionShaderProgram;
            }
            else if (!Renderer3DSettings.Default.ComplexShader ||
                Renderer3DSettings.Default.ForceSimpleShader ||
                this.useSimpleShaderDueToError)
            {
                this.activeShaderProgram = this.simpleShaderProgram;
            }
            else
            {
                this.activeShaderProgram = this.standardShaderProgram;
            }
            if (this.IsSelectRenderer)
            {
                // The select renderer overrides every mode; selectNodes is emptied here so ids
                // restart at 1 in this frame's draw order.
                this.activeShaderProgram = this.selectShaderProgram;
                this.selectNodes.Clear();
            }
            this.activeShaderProgram.Use();

            // Every program switch needs SetCommonShaderUniforms and the matrices again, because
            // uniform values belong to one program.
            SetCommonShaderUniforms();
            SetVertexShaderMatrices(this.activeShaderProgram);

            if (Renderer3DSettings.Default.ShowGround && !this.IsSelectRenderer)
            {
                // LOD -1 makes RenderModelPart skip the representation check; the ground is drawn
                // only if its part's Lod equals -1.
                RenderModelPart(this.groundPart, this.groundPart.Material,
                    RenderNodes.NonAlpha, -1, false, true);
            }

            if (Renderer3DSettings.Default.ShowShadows && !this.IsSelectRenderer)
            {
                // Shadows are drawn before any part of the model.
                RenderShadows();
            }

            // Opaque parts go first and transparent ones after, so transparent surfaces blend over
            // the colour and depth already in the buffers.
            RenderSceneGraphNode(this.mObject.RootNode, RenderNodes.NonAlpha, this.mObject.ActiveLod, false, true);
            RenderSceneGraphNode(this.mObject.RootNode, RenderNodes.Alpha, this.mObject.ActiveLod, false, true);

            // Send spot light data to shaders
            SetSpotLights();

            // Matches the PushMatrix after the identity reset above.
            GL.PopMatrix();
        }

        /// <summary>
        /// A light whose ShowDuringDay is false is hidden in the Textured mode. A flashing light is
        /// shown during the first half of each FlashDuration period, measured in seconds since the
        /// start of the current minute: with FlashDuration 1, 12.3 s shows it and 12.7 s hides it.
        /// That time restarts every minute, so a period that does not divide 60 jumps in phase
        /// there.
        /// </summary>
        private bool CheckSpotLightShown(AttachedLight spot)
        {
            bool shown = true;

            if (!spot.ShowDuringDay && Renderer3DSettings.Default.RenderMode == RenderMode.Textured)
            {
                return false;
            }
            if (spot.FlashDuration > 0.0)
            {
                double curTime = Convert.ToDouble(DateTime.Now.Second) +
                                 Convert.ToDouble(DateTime.Now.Millisecond) / 1000.0;
                shown = (curTime % spot.FlashDuration) < (0.5 * spot.FlashDuration);
            }

            return shown;
        }

        /// <summary>
        /// Collects every spot light that is shown, both spot-light particle effects and
        /// AttachedLights of type Spot, into parallel arrays and sends them to the active program.
        /// Cone angles go as cosines (30 degrees gives 0.866), the direction is the light's world Y
        /// axis, the colour's fourth value is Strength / 255, and every array has numSpotLights
        /// entries. With ShowSpotLights off the count is 0.
        /// </summary>
        private void SetSpotLights()
        {
            int numSpotLights = 0;
            List<double> outerCone = new List<double>();
            List<double> innerCone = new List<double>();
            List<double> falloff = new List<double>();
            List<double> directions = new List<double>();
            List<double> positions = new List<double>();
            List<double> colors = new List<double>();
            List<double> ranges = new List<double>();

            if (Renderer3DSettings.Default.ShowSpotLights)
            {
                foreach (AttachedObject ao in this.mObject.AttachedObjectList)
                {
                    // An effect counts only after its node has been drawn once, because
                    // RenderAttachedObject is what puts it into particleEffectDict.
                    if (ao is AttachedEffect && this.particleEffectDict.ContainsKey(ao))
                    {
                        EffectComponent eComp = this.particleEffectDict[ao];
                        if (eComp.IsSpotLight())
                        {
                            AttachedLight light = eComp.GetSpotLight();
                            if (CheckSpotLightShown(light))
                            {
                                // Find global transform
                                Transformation totTrans = this.mObject.RootNode.GetTotalTransformation(
                                    ao, this.mTime, false, false);
                                // The light position is the translation of its total
                                // transformation at mTime.
                                Vector3D pos = totTrans.GetTranslation();

                                numSpotLights++;
                                outerCone.Add(Math.Cos(light.OuterConeAngle * Math.PI / 180.0));
                                innerCone.Add(Math.Cos(light.InnerConeAngle * Math.PI / 180.0));
                                falloff.Add(light.FalloffExponent);
                                directions.Add(totTrans.Matrix.Data[0, 1]); // Spot light direction is
                                directions.Add(totTrans.Matrix.Data[1, 1]); // along Y axis
                                directions.Add(totTrans.Matrix.Data[2, 1]);
                                positions.Add(pos.X);
                                positions.Add(pos.Y);
                                positions.Add(pos.Z);
                                colors.Add(light.Color.r);
                                colors.Add(light.Color.g);
                                colors.Add(light.Color.b);
                                colors.Add(light.Strength / 255.0);
                                ranges.Add((double)light.Range);
                            }
                        }
                    }
                    else if (ao is AttachedLight)
                    {
                        AttachedLight light = ao as AttachedLight;
                        if (light.Type == LightType.Spot && CheckSpotLightShown(light))
                        {
                            // Find global transform
                            Transformation totTrans = this.mObject.RootNode.GetTotalTransformation(
                                ao, this.mTime, false, false);
                            Vector3D pos = totTrans.GetTranslation();

                            numSpotLights++;
                            outerCone.Add(Math.Cos(light.OuterConeAngle * Math.PI / 180.0));
                            innerCone.Add(Math.Cos(light.InnerConeAngle * Math.PI / 180.0));
                            falloff.Add(light.FalloffExponent);
                            directions.Add(totTrans.Matrix.Data[0, 1]); // Spot light direction is
                            directions.Add(totTrans.Matrix.Data[1, 1]); // along Y axis
                            directions.Add(totTrans.Matrix.Data[2, 1]);
                            positions.Add(pos.X);
                            positions.Add(pos.Y);
                            positions.Add(pos.Z);
                            colors.Add(light.Color.r);
                            colors.Add(light.Color.g);
                            colors.Add(light.Color.b);
                            colors.Add(light.Strength / 255.0);
                            ranges.Add((double)light.Range);
                        }
                    }
                }
            }

            // The arrays go to whichever program is active once the draws are done, the one
            // RenderScene selected for the model.
            this.activeShaderProgram.SetUniformIntValue("uNumSpotLight", numSpotLights);
            this.activeShaderProgram.SetUniformFloatValue("uSpotLightOuterCone", numSpotLights, outerCone.ToArray());
            this.activeShaderProgram.SetUniformFloatValue("uSpotLightInnerCone", numSpotLights, innerCone.ToArray());
            this.activeShaderProgram.SetUniformFloatValue("uSpotLightFalloffExponent", numSpotLights, falloff.ToArray());
            this.activeShaderProgram.SetUniformFloat3Values("uSpotLightDirMC", numSpotLights, directions.ToArray());
            this.activeShaderProgram.SetUniformFloat3Values("uSpotLightPosMC", numSpotLights, positions.ToArray());
            this.activeShaderProgram.SetUniformFloat4Values("uSpotLightColor", numSpotLights, colors.ToArray());
            this.activeShaderProgram.SetUniformFloatValue("uSpotLightRange", numSpotLights, ranges.ToArray());
        }

        /// <summary>
        /// Flattens the model onto the plane z = 0 by a planar projection from lightPosition L.
        /// Read as rows acting on the column vector (x, y, z, 1), it gives x' = Lz·x - Lx·z, y' =
        /// Lz·y - Ly·z, z' = 0 and w' = Lz - z; with L = (0, 0, 100) the point (10, 0, 50) lands at
        /// x = 1000 / 50 = 20. The push keeps the matrix to this pass.
        /// </summary>
        private void RenderShadows()
        {
            GL.PushMatrix();
            double[,] lsMat = new double[4, 4];
            lsMat[0, 0] = lightPosition.Z;
            lsMat[0, 1] = 0.0;
            lsMat[0, 2] = -lightPosition.X;
            lsMat[0, 3] = 0.0;
            lsMat[1, 0] = 0.0;
            lsMat[1, 1] = lightPosition.Z;
            lsMat[1, 2] = -lightPosition.Y;
            lsMat[1, 3] = 0.0;
            lsMat[2, 0] = 0.0;
            lsMat[2, 1] = 0.0;
            lsMat[2, 2] = 0.0;
            lsMat[2, 3] = 0.0;
            lsMat[3, 0] = 0.0;
            lsMat[3, 1] = 0.0;
            lsMat[3, 2] = -1.0;
            lsMat[3, 3] = lightPosition.Z;
            Transformation lightspace = new Transformation();
            lightspace.Matrix = new Matrix(lsMat);
            float[] lsOpenGLMat = lightspace.GetOpenGlMatrix();

            GL.MultMatrix(lsOpenGLMat);

            // Fill and no culling, so faces turned away from the light still cast a shadow.
            GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
            GL.Disable(EnableCap.CullFace);

            // Have to set the matrix again since the current matrix has
            // changed
            SetVertexShaderMatrices(this.activeShaderProgram);

            // A dedicated shadow representation, if present, replaces the visible geometry for this pass.
            this.shadowRepresentation = this.mObject.HasRepresentation(NodeRepresentation.Shadow)
                ? NodeRepresentation.Shadow
                : this.mObject.ActiveRepresentation;
            // shadowRepresentation selects the parts RenderModelPartShadow draws: the Shadow
            // representation when the model has one, else the active one. It is set back
            // afterwards so later Shadow-mode draws, such as the normals overlay, use the active
            // representation.
            RenderSceneGraphNode(this.mObject.RootNode, RenderNodes.Shadow,
                this.mObject.ActiveLod, false, true);
            this.shadowRepresentation = this.mObject.ActiveRepresentation;

            GL.PopMatrix();
        }

        /// <summary>
        /// Fills a new array each frame with each bone's total transformation at mTime, in GL
        /// matrix order, at slot bone.Index. Bones with an Index of 128 or more are logged on every
        /// frame and left out.
        /// </summary>
        private void CalculateBoneMatrices()
        {
            this.boneMatrices = new float[maxNumBones * 16];
            foreach (Bone bone in this.mObject.BoneList)
            {
                int boneIndex = bone.Index;
                if (boneIndex >= maxNumBones)
                {
                    RaiseLogEvent(
                        "A maximum of " + maxNumBones.ToString() + " are supported per model",
                        EventLogLevel.Error);
                    continue;
                }

                Transformation tr = this.mObject.RootNode.GetTotalTransformation(bone, this.mTime);

                float[] boneMatrices = tr.GetOpenGlMatrix();
                for (int i = 0; i < 16; i++)
                {
                    this.boneMatrices[(16 * boneIndex) + i] = boneMatrices[i];
                }
            }
        }

        /// <summary>
        /// Sets the uniforms every program needs: light direction, camera position, light
        /// strengths, bone data and UV settings. It writes to activeShaderProgram only, so it must
        /// run after every change of that field.
        /// </summary>
        private void SetCommonShaderUniforms()
        {
            this.activeShaderProgram.SetUniformFloat3Values(
                "uLightDirectionMC",
                this.ligthDirectionMC.X,
                this.ligthDirectionMC.Y,
                this.ligthDirectionMC.Z);

            this.activeShaderProgram.SetUniformFloat3Values(
                "uCameraPositionMC",
                this.cameraPositionMC.X,
                this.cameraPositionMC.Y,
                this.cameraPositionMC.Z);

            this.activeShaderProgram.SetUniformFloatValue(
                "uDiffuseLightStrength", Renderer3DSettings.Default.DiffuseLightStrength);
            this.activeShaderProgram.SetUniformFloatValue(
                "uAmbientLightStrength", Renderer3DSettings.Default.AmbientLightStrength);

            this.activeShaderProgram.SetUniformIntValue(
                "uBoneWeightInspectShader",
                this.activeShaderProgram is BoneWeightInspectShaderProgram ? 1 : 0);

            // -1 means no active bone; when several bones are highlighted the last one in the list
            // wins.
            this.activeShaderProgram.SetUniformIntValue("uActiveBone", -1);
            foreach (SceneGraphNode node in this.mHighlightedSceneGraphNodes)
            {
                if (node is Bone)
                {
                    Bone bone = node as Bone;
                    this.activeShaderProgram.SetUniformIntValue("uActiveBone", bone.Index);
                }
            }

            // Bone matrices are uploaded only for models with bones, always all 128 slots.
            if (this.mObject.BoneList.Count > 0)
            {
                this.activeShaderProgram.SetUniformMatrixValue("uBoneMatrix", this.boneMatrices, maxNumBones);
            }

            this.activeShaderProgram.SetUniformIntValue(
                "uTextureLayoutStyle", Convert.ToInt32(mObject.TextureLayoutStyle));
            this.activeShaderProgram.SetUniformIntValue("uRenderUV", Renderer3DSettings.Default.RenderUV);
        }

        /// <summary>
        /// Copies the current fixed-function matrices into the program's uniforms. OpenTK's Matrix4
        /// uses row vectors, so modelView * projection applies the modelview first. Any change to
        /// the matrix stack needs a new call before drawing, which is why nodes, the shadow pass,
        /// billboards, points and lines all call it.
        /// </summary>
        private void SetVertexShaderMatrices(ShaderProgram program)
        {
            Matrix4 modelView;
            GL.GetFloat(GetPName.ModelviewMatrix, out modelView);

            Matrix4 projection;
            GL.GetFloat(GetPName.ProjectionMatrix, out projection);

            Matrix4 modelViewProjection = modelView * projection;

            program.SetUniformMatrix4Value("uModelViewProjectionMatrix", modelViewProjection);
            program.SetUniformMatrix4Value("uModelViewMatrix", modelView);
        }

        /// <summary>
        /// Draws one node and its subtree: pushes the matrix, multiplies the node's local transform
        /// at mTime, draws the node according to its type, recurses into the children with the same
        /// pass and pops. A highlighted node highlights everything below it.
        /// </summary>
        private void RenderSceneGraphNode(SceneGraphNode sn, RenderNodes renderNodes,
            int activeLOD, bool highlightParent, bool renderMaterial)
        {
            GL.PushMatrix();

            GL.MultMatrix(sn.GetTransformation(this.mTime, false, this._rendererState).GetOpenGlMatrix());

            bool highlight = CheckHighlightNode(sn) || highlightParent;
            SetVertexShaderMatrices(this.activeShaderProgram);

            if (sn is ModelPart)
            {
                ModelPart mp = sn as ModelPart;
                if (renderNodes == RenderNodes.Shadow)
                {
                    RenderModelPartShadow(renderNodes, activeLOD, renderMaterial, mp);
                }
                else
                {
                    RenderModelPart(mp, mp.Material, renderNodes, activeLOD, highlight, renderMaterial);
                }
            }
            else if (sn is CollisionPart)
            {
                // Collision parts draw only with ShowCrashBoxes, as wireframe in CrashBoxColor.
                // The global RenderMode setting is switched to Wireframe for the draw so
                // SetColorsAndTextures and SetOpenGLStateBeforeDrawingModelPart see it, then set
                // back.
                if (Renderer3DSettings.Default.ShowCrashBoxes)
                {
                    RenderMode oldMode = Renderer3DSettings.Default.RenderMode;

                    Renderer3DSettings.Default.RenderMode = RenderMode.Wireframe;
                    CollisionPart cp = sn as CollisionPart;

                    Material mat = new Material(
                        Renderer3DSettings.Default.CrashBoxColor.R / 255.0,
                        Renderer3DSettings.Default.CrashBoxColor.G / 255.0,
                        Renderer3DSettings.Default.CrashBoxColor.B / 255.0);
                    RenderModelPart(cp, mat, renderNodes, activeLOD, highlight, renderMaterial);

                    Renderer3DSettings.Default.RenderMode = oldMode;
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
            else if (sn is CfgPoint)
            {
                RenderCFGPoint(sn as CfgPoint, renderNodes);
            }

            foreach (SceneGraphNode child in sn.Children)
            {
                RenderSceneGraphNode(child, renderNodes, activeLOD, highlight, renderMaterial);
            }

            GL.PopMatrix();
        }


        /// <summary>
        /// Shadow filter: only parts of the active LOD, whose material is not NoShadow, in
        /// shadowRepresentation. Transparency is not checked and no bounding box is drawn here.
        /// </summary>
        private void RenderModelPartShadow(
            RenderNodes renderNodes, int activeLOD, bool renderMaterial, ModelPart mp)
        {
            if (mp.Lod == activeLOD && !mp.Material.NoShadow && mp.Representation == this.shadowRepresentation)
            {
                DrawModelPart(mp, mp.Material, renderNodes, false, renderMaterial);
            }
        }

        /// <summary>
        /// Picks the symbol colour for a CFG point type from the settings, with alpha 0.5; types
        /// not listed get (1, 0.8, 0). The first type check that matches decides.
        /// </summary>
        private Material SelectCFGPointColor(CfgPoint cfgPoint)
        {
            if (cfgPoint is CfgExit)
            {
                return new Material(
                    Renderer3DSettings.Default.CFGExitColor.R / 255.0,
                    Renderer3DSettings.Default.CFGExitColor.G / 255.0,
                    Renderer3DSettings.Default.CFGExitColor.B / 255.0,
                    0.5);
            }
            else if (cfgPoint is CfgLight)
            {
                return new Material(
                    Renderer3DSettings.Default.CFGLightColor.R / 255.0,
                    Renderer3DSettings.Default.CFGLightColor.G / 255.0,
                    Renderer3DSettings.Default.CFGLightColor.B / 255.0,
                    0.5);
            }
            else if (cfgPoint is CfgContactPoint)
            {
                return new Material(
                    Renderer3DSettings.Default.CFGContactPointColor.R / 255.0,
                    Renderer3DSettings.Default.CFGContactPointColor.G / 255.0,
                    Renderer3DSettings.Default.CFGContactPointColor.B / 255.0,
                    0.5);
            }
            else if (cfgPoint is CfgEngine)
            {
                return new Material(
                    Renderer3DSettings.Default.CFGEngineColor.R / 255.0,
                    Renderer3DSettings.Default.CFGEngineColor.G / 255.0,
                    Renderer3DSettings.Default.CFGEngineColor.B / 255.0,
                    0.5);
            }
            else if (cfgPoint is CfgFuelTank)
            {
                return new Material(
                    Renderer3DSettings.Default.CFGFuelTankColor.R / 255.0,
                    Renderer3DSettings.Default.CFGFuelTankColor.G / 255.0,
                    Renderer3DSettings.Default.CFGFuelTankColor.B / 255.0,
                    0.5);
            }
            else if (cfgPoint is CfgSmokeSystem)
            {
                return new Material(
                    Renderer3DSettings.Default.CFGSmokeSystemColor.R / 255.0,
                    Renderer3DSettings.Default.CFGSmokeSystemColor.G / 255.0,
                    Renderer3DSettings.Default.CFGSmokeSystemColor.B / 255.0,
                    0.5);
            }
            else if (cfgPoint is CfgSecondaryRotor || cfgPoint is CfgMainRotor)
            {
                return new Material(
                    Renderer3DSettings.Default.CFGRotorColor.R / 255.0,
                    Renderer3DSettings.Default.CFGRotorColor.G / 255.0,
                    Renderer3DSettings.Default.CFGRotorColor.B / 255.0,
                    0.5);
            }
            else if (cfgPoint is CfgStationLoad)
            {
                return new Material(
                    Renderer3DSettings.Default.CFGStationLoadColor.R / 255.0,
                    Renderer3DSettings.Default.CFGStationLoadColor.G / 255.0,
                    Renderer3DSettings.Default.CFGStationLoadColor.B / 255.0,
                    0.5);
            }
            else if (cfgPoint is CfgCameraDefinition)
            {
                return new Material(
                    Renderer3DSettings.Default.CFGCameraDefinitionColor.R / 255.0,
                    Renderer3DSettings.Default.CFGCameraDefinitionColor.G / 255.0,
                    Renderer3DSettings.Default.CFGCameraDefinitionColor.B / 255.0,
                    0.5);
            }

            return new Material(
                1.0,
                0.8,
                0.0,
                0.5);               
        }

        /// <summary>
        /// Draws only in the NonAlpha pass, so each point appears once per frame: a 6-pixel point
        /// in its type colour, red when highlighted, plus a unit line along local +Z for camera
        /// definitions. CfgLight and CfgSmokeSystem also draw their particle effect, read once per
        /// node from the model file's folder.
        /// </summary>
        private void RenderCFGPoint(CfgPoint cfgPoint, RenderNodes renderNodes)
        {
            if (Renderer3DSettings.Default.ShowCFGPoints && renderNodes == RenderNodes.NonAlpha)
            {
                Material mat = SelectCFGPointColor(cfgPoint);

                float r = Convert.ToSingle(mat.DiffuseColor.r);
                float g = Convert.ToSingle(mat.DiffuseColor.g);
                float b = Convert.ToSingle(mat.DiffuseColor.b);

                if (this.mHighlightedSceneGraphNodes.Contains(cfgPoint))
                {
                    r = 1.0f;
                    g = 0.0f;
                    b = 0.0f;
                }

                RenderPoint(0.0f, 0.0f, 0.0f, 6.0f, r, g, b);

                if (cfgPoint is CfgCameraDefinition)
                {
                    float[] cPos = new float[] { 0f, 0f, 0f, 0f, 0f, 1f };
                    float[] cCol = new float[] { r, g, b, r, g, b };
                    this.RenderLines(cPos, cCol);
                }
            }
            if (cfgPoint is CfgLight && Renderer3DSettings.Default.ShowParticleEffects && renderNodes == RenderNodes.NonAlpha)
            {
                CfgLight cfgLight = cfgPoint as CfgLight;
                if (!this.particleEffectDict.ContainsKey(cfgLight))
                {
                    FxReader fxReader = new FxReader();
                    particleEffectDict.Add(
                        cfgLight,
                        fxReader.Read(
                            cfgLight.EffectName, Path.GetDirectoryName(this.mObject.FilePath)));
                }
                RenderSpecialEffect(this.particleEffectDict[cfgLight]);
            }
            else if (cfgPoint is CfgSmokeSystem && Renderer3DSettings.Default.ShowParticleEffects && renderNodes == RenderNodes.NonAlpha)
            {
                CfgSmokeSystem cfgSmoke = cfgPoint as CfgSmokeSystem;
                if (!this.particleEffectDict.ContainsKey(cfgSmoke))
                {
                    FxReader fxReader = new FxReader();
                    particleEffectDict.Add(
                        cfgSmoke, fxReader.Read(
                            cfgSmoke.EffectName, Path.GetDirectoryName(this.mObject.FilePath)));
                }
                RenderSpecialEffect(this.particleEffectDict[cfgSmoke]);
            }
        }

        /// <summary>
        /// Bone symbols use DepthFunc Always so they show through the mesh; Lequal is set back at
        /// the end, matching SetupGLOptions. The NonAlpha pass draws three axes in the bone colour,
        /// the Alpha pass a point, and both passes draw lines to child bones.
        /// </summary>
        private void RenderBone(Bone bone, RenderNodes renderNodes)
        {
            if (Renderer3DSettings.Default.ShowBones)
            {
                GL.DepthFunc(DepthFunction.Always);
                float r = Convert.ToSingle(Renderer3DSettings.Default.BoneColor.R / 255.0);
                float g = Convert.ToSingle(Renderer3DSettings.Default.BoneColor.G / 255.0);
                float b = Convert.ToSingle(Renderer3DSettings.Default.BoneColor.B / 255.0);

                if (this.mHighlightedSceneGraphNodes.Contains(bone))
                {
                    r = 1.0f;
                    g = 0.0f;
                    b = 0.0f;
                }

                if (renderNodes == RenderNodes.NonAlpha)
                {
                    // Draw coordinate system
                    float symSize = Convert.ToSingle(Math.Max(Math.Min(0.1 * this.objectSize, 1.0), 0.05));

                    // Axis length is 0.1 × objectSize clamped to 0.05..1: objectSize 4 gives 0.4,
                    // 50 gives 1 and 0.2 gives 0.05.
                    float[] cPos = new float[] {
                    0f,      0f,      0f,     symSize, 0f,       0f,
                    0f,      0f,      0f,     0f,      symSize,  0f,
                    0f,      0f,      0f,     0f,      0f,       symSize};
                    float[] cCol = new float[] { r, g, b, r, g, b, r, g, b, r, g, b, r, g, b, r, g, b };
                    this.RenderLines(cPos, cCol);
                }
                else if (renderNodes == RenderNodes.Alpha)
                {
                    // Draw point
                    RenderPoint(0.0f, 0.0f, 0.0f, 6.0f, r, g, b);
                }

                // Draw lines to children
                foreach (SceneGraphNode child in bone.Children)
                {
                    if (child is Bone)
                    {
                        // Child line ends come from the child's local transform at time 0, while
                        // the bone itself is placed at mTime.
                        Vector3D childPos = child.GetTransformation(0.0, false).GetTranslation();
                        float[] cPos = new float[] {
                        0f,                                 0f,                                   0f,
                        (float) childPos.X,                 (float) childPos.Y,                   (float) childPos.Z};
                        float[] cCol = new float[] { r, g, b, r, g, b };
                        this.RenderLines(cPos, cCol);
                    }
                }


                GL.DepthFunc(DepthFunction.Lequal);
            }
        }

        /// <summary>
        /// Appends the spot cone to the attached object's axis symbol. Array.Resize keeps the first
        /// 18 floats, the six axis vertices, and each step adds 12 floats: two lines from the apex
        /// to the outer and inner circle at distance Range along local Y. SpotLightStep 30 gives 12
        /// steps and 162 floats.
        /// </summary>
        private void AddSpotLightToArray(AttachedLight light, ref float[] position, ref float[] color)
        {
            double step = Renderer3DSettings.Default.SpotLightStep;
            int numSteps = Convert.ToInt32(360.0 / Renderer3DSettings.Default.SpotLightStep);
            Array.Resize(ref position, 18 + numSteps * 12);
            Array.Resize(ref color, 18 + numSteps * 12);

            float r = Convert.ToSingle(0.5 * light.Color.r);
            float g = Convert.ToSingle(0.5 * light.Color.g);
            float b = Convert.ToSingle(0.5 * light.Color.b);

            // Circle radius at distance Range: a 30-degree cone with Range 10 gives tan 30° × 10 ≈
            // 5.77.
            double outerR = Math.Tan(light.OuterConeAngle * Math.PI / 180.0) * light.Range;
            double innerR = Math.Tan(light.InnerConeAngle * Math.PI / 180.0) * light.Range;

            for (int i = 0; i < numSteps; i++)
            {
                double angle = i * step;
                SetArrayData(position, 6 + i * 4, 0, 0, 0);
                SetArrayData(position, 6 + i * 4 + 1, outerR * Math.Cos(angle * Math.PI / 180.0), light.Range, outerR * Math.Sin(angle * Math.PI / 180.0));
                SetArrayData(position, 6 + i * 4 + 2, 0, 0, 0);
                SetArrayData(position, 6 + i * 4 + 3, innerR * Math.Cos(angle * Math.PI / 180.0), light.Range, innerR * Math.Sin(angle * Math.PI / 180.0));

                // Outer lines use half the light colour, inner lines the full colour.
                SetArrayData(color, 6 + i * 4, r, g, b);
                SetArrayData(color, 6 + i * 4 + 1, r, g, b);
                SetArrayData(color, 6 + i * 4 + 2, 2 * r, 2 * g, 2 * b);
                SetArrayData(color, 6 + i * 4 + 3, 2 * r, 2 * g, 2 * b);
            }
        }

        /// <summary>
        /// With ShowAttachedObjects, the NonAlpha pass draws a point and unit axes (blue Z, green
        /// Y, red X), plus the cone for spot lights, and the Alpha pass draws platforms as model
        /// parts; highlighted objects use SelectedAttachPointColor. Particle effects are drawn
        /// whether or not ShowAttachedObjects is set.
        /// </summary>
        private void RenderAttachedObject(AttachedObject ao, RenderNodes renderNodes)
        {
            if (Renderer3DSettings.Default.ShowAttachedObjects)
            {
                float r = Convert.ToSingle(Renderer3DSettings.Default.AttachPointColor.R / 255.0);
                float g = Convert.ToSingle(Renderer3DSettings.Default.AttachPointColor.G / 255.0);
                float b = Convert.ToSingle(Renderer3DSettings.Default.AttachPointColor.B / 255.0);

                if (this.mHighlightedSceneGraphNodes.Contains(ao))
                {
                    r = Convert.ToSingle(Renderer3DSettings.Default.SelectedAttachPointColor.R / 255.0);
                    g = Convert.ToSingle(Renderer3DSettings.Default.SelectedAttachPointColor.G / 255.0);
                    b = Convert.ToSingle(Renderer3DSettings.Default.SelectedAttachPointColor.B / 255.0);
                }

                if (renderNodes == RenderNodes.NonAlpha)
                {
                    RenderPoint(0.0f, 0.0f, 0.0f, 6.0f, r, g, b);

                    // Render symbol
                    float[] cPos = new float[] {
                    0f, 0f, 0f,      0f, 0f, 1f,
                    0f, 0f, 0f,      0f, 1f, 0f,
                    0f, 0f, 0f,      1f, 0f, 0f};
                    float[] cCol = new float[] { 0f, 0f, 1f, 0f, 0f, 1f, 0f, 1f, 0f, 0f, 1f, 0f, 1f, 0f, 0f, 1f, 0f, 0f };

                    if (ao is AttachedLight)
                    {
                        // With OnlyShowSelectedSpotLight, only highlighted spot lights show their
                        // cone.
                        if (!Renderer3DSettings.Default.OnlyShowSelectedSpotLight || this.mHighlightedSceneGraphNodes.Contains(ao))
                        {
                            AttachedLight al = ao as AttachedLight;
                            if (al.Type == LightType.Spot)
                            {
                                AddSpotLightToArray(al, ref cPos, ref cCol);
                            }
                        }
                    }

                    this.RenderLines(cPos, cCol);
                }
                else if (renderNodes == RenderNodes.Alpha && ao is AttachedPlatform)
                {
                    ModelPart platformPart = (ao as AttachedPlatform).AsModelPart(r, g, b);
                    // LOD -1 skips the representation check in RenderModelPart; the platform part
                    // is drawn only if its Lod is -1 and its material counts as transparent.
                    RenderModelPart(platformPart, platformPart.Material, RenderNodes.Alpha, -1, false, true);
                }
            }

            if (ao is AttachedEffect && Renderer3DSettings.Default.ShowParticleEffects && renderNodes == RenderNodes.NonAlpha)
            {
                AttachedEffect ae = ao as AttachedEffect;
                if (!this.particleEffectDict.ContainsKey(ae))
                {
                    FxReader fxReader = new FxReader();
                    particleEffectDict.Add(
                        ae,
                        fxReader.Read(
                            ae.EffectName, Path.GetDirectoryName(this.mObject.FilePath)));
                }
                RenderSpecialEffect(this.particleEffectDict[ae]);
            }
        }

        /// <summary>
        /// Lower-casing makes the key independent of the case in the effect file, and a texture is
        /// read the first time an emitter uses it. The temporary material drives the diffuse
        /// binding, which SetColorsAndTextures makes only in textured modes. BlendMode 0 replaces,
        /// 1 alpha-blends, and 2 or any other value adds. Depth testing is off, so particles draw
        /// over everything.
        /// </summary>
        private void SetupStateBeforeParticles(ParticleEmitter emitter)
        {
            if (!this.textureDict.ContainsKey(emitter.Texture.ToLower()))
            {
                ReadTexture(emitter.Texture.ToLower());
            }
            Material tempMat = new Material();
            tempMat.DiffuseTexture = emitter.Texture.ToLower();
            SetColorsAndTextures(tempMat, false);
            this.activeShaderProgram.SetUniformIntValue("uBlendColorAndTexture", 1);

            if (emitter.BlendMode == 0)
            {
                GL.BlendFunc(BlendingFactor.One, BlendingFactorDest.Zero);
            }
            else if (emitter.BlendMode == 1)
            {
                GL.BlendFunc(BlendingFactor.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            }
            else if (emitter.BlendMode == 2)
            {
                GL.BlendFunc(BlendingFactor.SrcAlpha, BlendingFactorDest.One);
            }
            else
            {
                GL.BlendFunc(BlendingFactor.SrcAlpha, BlendingFactorDest.One);
            }

            GL.Disable(EnableCap.DepthTest);
        }

        /// <summary>
        /// Returns to opaque blending and depth testing for the next draw.
        /// </summary>
        private void SetupStateAfterParticles()
        {
            GL.BindTexture(TextureTarget.Texture2D, -1);
            GL.Disable(EnableCap.Texture2D);
            GL.BlendFunc(BlendingFactor.One, BlendingFactorDest.Zero);
            GL.Enable(EnableCap.DepthTest);
        }

        /// <summary>
        /// Works when no player exists; setting the field to null lets TryPlayEffectSound start
        /// another sound.
        /// </summary>
        private void StopEffectSound()
        {
            if (this.effectSoundPlayer != null)
            {
                this.effectSoundPlayer.Stop();
                this.effectSoundPlayer.Dispose();
            }
            this.effectSoundPlayer = null;
        }

        /// <summary>
        /// Plays only when PlaySounds is on, no sound is held and the file exists. Load reads the
        /// whole file before playback starts. A non-looping sound stays held after it ends, so no
        /// other sound starts until StopEffectSound.
        /// </summary>
        private void TryPlayEffectSound(string filename, bool looping)
        {
            if (Renderer3DSettings.Default.PlaySounds && this.effectSoundPlayer == null && File.Exists(filename))
            {
                this.effectSoundPlayer = new SoundPlayer(filename);
                this.effectSoundPlayer.Load();
                if (looping)
                {
                    this.effectSoundPlayer.PlayLooping();
                }
                else
                {
                    this.effectSoundPlayer.Play();
                }
            }
        }

        /// <summary>
        /// Advances and draws one effect. Spot-light effects are skipped here and lit through
        /// SetSpotLights. Update runs on every draw of the effect. Controllers recurse into their
        /// active sub-effects; particle effects move to their position and draw each emitter with
        /// its own blend state.
        /// </summary>
        private void RenderSpecialEffect(EffectComponent specialEffect)
        {
            if (specialEffect.IsSpotLight())
            {
                // This is rendered separatly
                return;
            }

            specialEffect.Update();

            if (specialEffect is EffectController)
            {
                EffectController controller = specialEffect as EffectController;

                List<EffectComponent> effectComp = controller.GetActiveSubEffects();
                foreach (EffectComponent eC in effectComp)
                {
                    RenderSpecialEffect(eC);
                }
            }
            else if (specialEffect is ParticleEffect)
            {
                ParticleEffect effect = specialEffect as ParticleEffect;

                if (effect.SoundFile != null)
                {
                    TryPlayEffectSound(effect.SoundFile, effect.SoundLooping);
                }

                GL.PushMatrix();
                GL.Translate(effect.Position.X, effect.Position.Y, effect.Position.Z);

                foreach (ParticleEmitter pe in effect.GetEmitters())
                {
                    GL.PushMatrix();
                    SetupStateBeforeParticles(pe);
                    foreach (Particle particle in pe.Particles)
                    {
                        RenderParticle(particle, Renderer3DSettings.Default.FadeParticles);
                    }
                    SetupStateAfterParticles();
                    GL.PopMatrix();
                }

                GL.PopMatrix();
            }
        }

        /// <summary>
        /// Keeps the translation of the current modelview and replaces its upper-left 3 × 3 with
        /// that of the inverted projection matrix. Since RenderScene puts the camera rotations on
        /// the projection stack, this turns the following quad towards the viewer and drops the
        /// node's own rotation and scale.
        /// </summary>
        private void SetBillboardMatrix()
        {
            float[] mat = new float[16];
            GL.GetFloat(GetPName.ModelviewMatrix, mat);
            Matrix4 view;
            GL.GetFloat(GetPName.ProjectionMatrix, out view);
            view.Invert();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    mat[i * 4 + j] = view[i, j];
                }
            }
            GL.LoadMatrix(mat);
        }

        /// <summary>
        /// Draws one quad of side 1 centred at the origin in the local XY plane as two triangles,
        /// with lighting off and the particle colour as both diffuse and ambient. Texture corners
        /// run from Uv1 to Uv2. The int indices have the same 32-bit layout as the unsigned type
        /// named in DrawElements.
        /// </summary>
        private void DrawParticle(Particle particle, bool fade)
        {
            Color mColor = particle.Color(fade);

            this.activeShaderProgram.SetUniformFloat4Values(
                    "uDiffuseColor", mColor.r, mColor.g, mColor.b, mColor.a);
            this.activeShaderProgram.SetUniformFloat4Values(
                    "uAmbientColor", mColor.r, mColor.g, mColor.b, mColor.a);
            this.activeShaderProgram.SetUniformIntValue("uDoLightCalculations", 0);

            // Create vertex data
            float[] vertices = new float[]
            {
                    -0.5f, -0.5f,  0f,
                    0.5f, -0.5f,  0f,
                    0.5f,  0.5f,  0f,
                    -0.5f,  0.5f,  0f
            };
            float[] normals = new float[]
            {
                    0f, 0f, 1f,
                    0f, 0f, 1f,
                    0f, 0f, 1f,
                    0f, 0f, 1f
            };
            float[] tangents = new float[]
            {
                    0f, 1f, 0f,
                    0f, 1f, 0f,
                    0f, 1f, 0f,
                    0f, 1f, 0f
            };
            float[] biTangents = new float[]
            {
                    1f, 0f, 0f,
                    1f, 0f, 0f,
                    1f, 0f, 0f,
                    1f, 0f, 0f
            };
            float[] textureCoords = new float[]
            {
                    Convert.ToSingle(particle.Uv1.X), Convert.ToSingle(particle.Uv1.Y),
                    Convert.ToSingle(particle.Uv2.X), Convert.ToSingle(particle.Uv1.Y),
                    Convert.ToSingle(particle.Uv2.X), Convert.ToSingle(particle.Uv2.Y),
                    Convert.ToSingle(particle.Uv1.X), Convert.ToSingle(particle.Uv2.Y)
            };
            int[] indices = new int[]
            {
                    0, 1, 2, 0, 2, 3
            };

            Int32 vertexAttr = this.activeShaderProgram.GetAttributeLocation("aVertex");
            Int32 normalAttr = this.activeShaderProgram.GetAttributeLocation("aNormal");
            Int32 texCoordAttr = this.activeShaderProgram.GetAttributeLocation("aTexCoord0");
            Int32 tangentAttr = this.activeShaderProgram.GetAttributeLocation("aTangent");
            Int32 biTangentAttr = this.activeShaderProgram.GetAttributeLocation("aBiTangent");

            GL.EnableVertexAttribArray(vertexAttr);
            GL.VertexAttribPointer<float>(vertexAttr, 3, VertexAttribPointerType.Float, false, 0, vertices);

            GL.EnableVertexAttribArray(normalAttr);
            GL.VertexAttribPointer<float>(normalAttr, 3, VertexAttribPointerType.Float, false, 0, normals);

            GL.EnableVertexAttribArray(texCoordAttr);
            GL.VertexAttribPointer<float>(texCoordAttr, 2, VertexAttribPointerType.Float, false, 0, textureCoords);

            GL.EnableVertexAttribArray(tangentAttr);
            GL.VertexAttribPointer<float>(tangentAttr, 3, VertexAttribPointerType.Float, false, 0, tangents);

            GL.EnableVertexAttribArray(biTangentAttr);
            GL.VertexAttribPointer<float>(biTangentAttr, 3, VertexAttribPointerType.Float, false, 0, biTangents);

            GL.DrawElements<int>(PrimitiveType.Triangles, 6, DrawElementsType.UnsignedInt, indices);

            GL.DisableVertexAttribArray(vertexAttr);
            GL.DisableVertexAttribArray(normalAttr);
            GL.DisableVertexAttribArray(texCoordAttr);
            GL.DisableVertexAttribArray(tangentAttr);
            GL.DisableVertexAttribArray(biTangentAttr);
        }

        /// <summary>
        /// Particle types 0 and 1 draw as red 6-pixel points; every other type as a billboard quad.
        /// </summary>
        private void RenderParticle(Particle particle, bool fade)
        {
            GL.PushMatrix();

            // Position
            GL.Translate(particle.Position.X, particle.Position.Y, particle.Position.Z);

            // Render common for all particle types
            if (particle.Type == (int)EParticleType.PositionMarker)
            {
                RenderPoint(0f, 0f, 0f, 6f, 1f, 0f, 0f);
            }
            else if (particle.Type == (int)EParticleType.VectorMarker)
            {
                RenderPoint(0f, 0f, 0f, 6f, 1f, 0f, 0f);
            }
            else
            {
                RenderBillboardParticle(particle, fade);
            }

            GL.PopMatrix();
        }

        /// <summary>
        /// Ground-aligned particles keep the effect's orientation; all others face the camera.
        /// Scaling comes after the billboard matrix, so the quad grows along the screen-facing
        /// axes.
        /// </summary>
        private void RenderBillboardParticle(Particle particle, bool fade)
        {
            // Common for all billboard particle types
            if (!particle.GroundNormal)
            {
                //
                // Update model-view matrix for the effect,
                // remove translation and make it look at the camera
                //
                SetBillboardMatrix();
            }

            // Scaling
            GL.Scale(particle.Scale.X, particle.Scale.Z, particle.Scale.Y); // Note the coordinate system used in particles...
            // The billboard and the scale changed the matrix, so the program needs it again before
            // the draw.
            SetVertexShaderMatrices(this.activeShaderProgram);

            DrawParticle(particle, fade);
        }

        /// <summary>
        /// index counts vertices, not floats: index 2 writes elements 6, 7 and 8, so the array must
        /// hold 3 × (index + 1) floats.
        /// </summary>
        private void SetArrayData(float[] position, int index, double x, double y, double z)
        {
            position[3 * index] = Convert.ToSingle(x);
            position[3 * index + 1] = Convert.ToSingle(y);
            position[3 * index + 2] = Convert.ToSingle(z);
        }

        /// <summary>
        /// Draws the 12 edges as 24 vertices: four edges along X and Y at min Z, four at max Z, and
        /// four along Z joining them.
        /// </summary>
        private void RenderBoundingBox(BoundingBox bbox, double r, double g, double b)
        {
            Material mat = new Material(r, g, b);
            float[] pos = new float[72];
            SetArrayData(pos, 0, bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
            SetArrayData(pos, 1, bbox.Max.X, bbox.Min.Y, bbox.Min.Z);

            SetArrayData(pos, 2, bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
            SetArrayData(pos, 3, bbox.Min.X, bbox.Max.Y, bbox.Min.Z);

            SetArrayData(pos, 4, bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
            SetArrayData(pos, 5, bbox.Max.X, bbox.Min.Y, bbox.Min.Z);

            SetArrayData(pos, 6, bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
            SetArrayData(pos, 7, bbox.Min.X, bbox.Max.Y, bbox.Min.Z);

            SetArrayData(pos, 8, bbox.Min.X, bbox.Min.Y, bbox.Max.Z);
            SetArrayData(pos, 9, bbox.Max.X, bbox.Min.Y, bbox.Max.Z);

            SetArrayData(pos, 10, bbox.Min.X, bbox.Min.Y, bbox.Max.Z);
            SetArrayData(pos, 11, bbox.Min.X, bbox.Max.Y, bbox.Max.Z);

            SetArrayData(pos, 12, bbox.Max.X, bbox.Max.Y, bbox.Max.Z);
            SetArrayData(pos, 13, bbox.Max.X, bbox.Min.Y, bbox.Max.Z);

            SetArrayData(pos, 14, bbox.Max.X, bbox.Max.Y, bbox.Max.Z);
            SetArrayData(pos, 15, bbox.Min.X, bbox.Max.Y, bbox.Max.Z);

            SetArrayData(pos, 16, bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
            SetArrayData(pos, 17, bbox.Min.X, bbox.Min.Y, bbox.Max.Z);

            SetArrayData(pos, 18, bbox.Min.X, bbox.Max.Y, bbox.Min.Z);
            SetArrayData(pos, 19, bbox.Min.X, bbox.Max.Y, bbox.Max.Z);

            SetArrayData(pos, 20, bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
            SetArrayData(pos, 21, bbox.Max.X, bbox.Min.Y, bbox.Max.Z);

            SetArrayData(pos, 22, bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
            SetArrayData(pos, 23, bbox.Max.X, bbox.Max.Y, bbox.Max.Z);

            float[] col = new float[72];
            for (int i = 0; i < 24; i++)
            {
                col[3 * i] = Convert.ToSingle(r);
                col[3 * i + 1] = Convert.ToSingle(g);
                col[3 * i + 2] = Convert.ToSingle(b);
            }

            this.RenderLines(pos, col);
        }

        /// <summary>
        /// Draws one point of the given pixel size with the symbols program, then calls Use on
        /// activeShaderProgram again so the caller keeps drawing with its own program.
        /// </summary>
        private void RenderPoint(float x, float y, float z, float size, float r, float g, float b)
        {
            this.symbolsShaderProgram.Use();
            SetVertexShaderMatrices(this.symbolsShaderProgram);

            float[] vertices = new float[] { x, y, z };
            float[] colors = new float[] { r, g, b };

            Int32 vertexAttr = this.symbolsShaderProgram.GetAttributeLocation("aVertex");
            Int32 colorAttr = this.symbolsShaderProgram.GetAttributeLocation("aColor");
            GL.EnableVertexAttribArray(vertexAttr);
            GL.VertexAttribPointer<float>(vertexAttr, 3, VertexAttribPointerType.Float, false, 0, vertices);

            GL.EnableVertexAttribArray(colorAttr);
            GL.VertexAttribPointer<float>(colorAttr, 3, VertexAttribPointerType.Float, false, 0, colors);

            GL.PointSize(size);
            GL.DrawArrays(PrimitiveType.Points, 0, vertices.Length / 3);
            GL.DisableVertexAttribArray(vertexAttr);
            GL.DisableVertexAttribArray(colorAttr);

            this.activeShaderProgram.Use();
        }

        /// <summary>
        /// Draws segments from consecutive vertex pairs: position needs 6 floats per line, and
        /// color at least as many floats as position.
        /// </summary>
        private void RenderLines(float[] position, float[] color)
        {
            this.symbolsShaderProgram.Use();
            SetVertexShaderMatrices(this.symbolsShaderProgram);

            Int32 vertexAttr = this.symbolsShaderProgram.GetAttributeLocation("aVertex");
            Int32 colorAttr = this.symbolsShaderProgram.GetAttributeLocation("aColor");
            GL.EnableVertexAttribArray(vertexAttr);
            GL.VertexAttribPointer<float>(
                vertexAttr, 3, VertexAttribPointerType.Float, false, 0, position);

            GL.EnableVertexAttribArray(colorAttr);
            GL.VertexAttribPointer<float>(
                colorAttr, 3, VertexAttribPointerType.Float, false, 0, color);

            GL.DrawArrays(PrimitiveType.Lines, 0, position.Length / 3);
            GL.DisableVertexAttribArray(vertexAttr);
            GL.DisableVertexAttribArray(colorAttr);

            this.activeShaderProgram.Use();
        }

        /// <summary>
        /// Draws a part only in the pass that matches it: transparent materials in Alpha, the
        /// others in NonAlpha, and all in Shadow. The part must be in the active LOD, not an empty
        /// LOD, and, unless activeLOD is -1, in the active representation. With ShowBoundingBox the
        /// box is red when highlighted and yellow otherwise.
        /// </summary>
        private void RenderModelPart(MeshPart p, Material mat, RenderNodes renderNodes, int activeLOD, bool highlight, bool useMaterial)
        {
            if (p.Lod == activeLOD && !p.EmptyLod && (activeLOD == -1 || p.Representation == this.mObject.ActiveRepresentation))
            {
                if ((mat.HasTransparency() && renderNodes == RenderNodes.Alpha) ||
                    ((!mat.HasTransparency() && renderNodes == RenderNodes.NonAlpha) ||
                    renderNodes == RenderNodes.Shadow))
                {
                    DrawModelPart(p, mat, renderNodes, highlight, useMaterial);
                    if (renderNodes != RenderNodes.Shadow && Renderer3DSettings.Default.ShowBoundingBox)
                    {
                        if (highlight)
                        {
                            RenderBoundingBox(p.GetBoundingBox(0d, false, false), 1.0, 0.0, 0.0);
                        }
                        else
                        {
                            RenderBoundingBox(p.GetBoundingBox(0d, false, false), 1.0, 1.0, 0.0);
                        }
                    }
                }
            }
        }

        private void SetupGLOptions()
        {
            // OpenGL settings
            GL.CullFace(CullFaceMode.Back);
            // Reset every frame: back-face culling with counter-clockwise front faces, depth test
            // with Lequal, and blending and alpha testing enabled; with the One/Zero blend
            // function the restore code leaves, blending still writes opaque colour.
            GL.FrontFace(FrontFaceDirection.Ccw);
            GL.Disable(EnableCap.Texture2D);
            GL.ShadeModel(ShadingModel.Smooth);

            GL.Enable(EnableCap.DepthTest);
            GL.DepthFunc(DepthFunction.Lequal);

            GL.Enable(EnableCap.Normalize);
            GL.Enable(EnableCap.Blend);
            GL.Enable(EnableCap.AlphaTest);
        }

        /// <summary>
        /// Resets zoom to 1000, pan to zero and the rotations to the view mode's preset; FreeRotate
        /// uses DefaultRotationX for the tilt and DefaultRotationY for the turn about Z. Top keeps
        /// both at 0, Bottom tilts 180 degrees about X, and the side views tilt 270 degrees about X
        /// and then turn about Z.
        /// </summary>
        public void ResetView()
        {
            this.zoom = 1000.0;
            this.zoom_orig = this.zoom;
            this.tran.X = 0.0;
            this.tran.Y = 0.0;
            this.tran.Z = 0.0;
            this.firstMouse = true;

            switch (Renderer3DSettings.Default.ViewMode)
            {
                case ViewMode.FreeRotate:
                    rotx = Renderer3DSettings.Default.DefaultRotationX;
                    rotz = Renderer3DSettings.Default.DefaultRotationY;
                    break;

                case ViewMode.Left:
                    rotx = 270.0;
                    rotz = 90.0;
                    break;

                case ViewMode.Right:
                    rotx = 270.0;
                    rotz = 270.0;
                    break;

                case ViewMode.Front:
                    rotx = 270.0;
                    rotz = 180.0;
                    break;

                case ViewMode.Back:
                    rotx = 270.0;
                    rotz = 0.0;
                    break;

                case ViewMode.Top:
                    rotx = 0.0;
                    rotz = 0.0;
                    break;

                case ViewMode.Bottom:
                    rotx = 180.0;
                    rotz = 0.0;
                    break;
            }
        }

        /// <summary>
        /// Fits the box in view: estimates its screen width and height under the preset rotation,
        /// takes the distance at which each fits the 45-degree field of view, adds 25% and keeps at
        /// least 5. A top view (rotx 0, rotz 0) of a box sized (10, 20, 4) at aspect 1 gives width
        /// 20 and height 4, z1 = 2 / tan 22.5° ≈ 4.83, z2 ≈ 24.14 and zoom ≈ 30.2.
        /// </summary>
        public void ResetView(BoundingBox bbox)
        {
            ReloadSettings();
            ResetView();

            // Zoom
            double actualSizeX = Math.Abs(
                Math.Sin(this.rotx * Math.PI / 180.0) * bbox.Size.X) +
                Math.Abs(Math.Cos(this.rotx * Math.PI / 180.0) * bbox.Size.Y) +
                Math.Abs(Math.Sin(this.rotz * Math.PI / 180.0) * bbox.Size.Z);
            double actualSizeY = Math.Abs(Math.Cos(this.rotz * Math.PI / 180.0) * bbox.Size.Z) +
                Math.Abs(Math.Sin(this.rotz * Math.PI / 180.0) *
                         Math.Cos(this.rotx * Math.PI / 180.0) * bbox.Size.X) +
                Math.Abs(Math.Sin(this.rotz * Math.PI / 180.0) *
                         Math.Sin(this.rotx * Math.PI / 180.0) * bbox.Size.Y);
            double z1 = 0.5 * actualSizeY / Math.Tan(0.5 * 45.0 * Math.PI / 180.0);
            double z2 = 0.5 * actualSizeX / (this.aspectRatio * Math.Tan(0.5 * 45.0 * Math.PI / 180.0));
            this.zoom = Math.Max(5.0, 1.25 * Math.Max(z1, z2));
            this.zoom_orig = this.zoom;

            // Translate
            this.tran = -1.0 * bbox.Center;
        }

        /// <summary>
        /// Takes a new model and redoes only as much as level asks for. Each check uses &lt;=, so a
        /// level runs every block whose threshold is at or above it: new-object levels reset the
        /// view, geometry levels clear effects and sound, texture-reload levels empty textureDict,
        /// and material levels reload textures when loadTextures is set and recompute tangents. A
        /// null model clears textures, effects and sound and resets the view.
        /// </summary>
        public void SetObjectModel(ObjectModel newObj, ObjectChangeLevel level, bool loadTextures)
        {
            if (this.loadingObject)
            {
                return;
            }

            this.loadingObject = true;
            this.mObject = newObj;
            this.loadTextures = loadTextures;
            ReloadSettings();

            if (this.mObject == null)
            {
                ClearTextureDict();
                particleEffectDict.Clear();
                StopEffectSound();

                ResetView();
            }
            else
            {
                if (level <= ObjectChangeLevel.NewObjectKeepTextureCache)
                {
                    BoundingBox bbox = newObj.GetBoundingBox(0d, true);
                    if (bbox.Radius == 0.0)
                    {
                        // Set a 20x20x20 box if the bounding box is null
                        bbox = new BoundingBox();
                        // A box of radius 0 becomes a 20 × 20 × 20 box around the origin, so the
                        // view fit and the clip planes get a usable size.
                        bbox.Min = new Vector3D(-10, -10, -10);
                        bbox.Max = new Vector3D(10, 10, 10);
                    }
                    ResetView(bbox);
                    this.objectSize = bbox.Radius;
                }

                if (level <= ObjectChangeLevel.GeometryChanged)
                {
                    particleEffectDict.Clear();
                    StopEffectSound();
                }

                if (level <= ObjectChangeLevel.MaterialChangedTextureReload)
                {
                    ClearTextureDict();
                    this._textureCache.RemoveUnused();
                    this._textureCache.ResetCounters();
                }

                if (level <= ObjectChangeLevel.MaterialChanged)
                {
                    if (loadTextures)
                    {
                        LoadTextures();
                    }
                    foreach (SceneGraphNode sn in this.mObject.NodeList)
                    {
                        if (sn is MeshPart)
                        {
                            (sn as MeshPart).CalculateTangents();
                        }
                    }
                }
            }

            this.loadingObject = false;
        }

        /// <summary>
        /// Works on the texture cache only; GL textures already in textureDict stay until a later
        /// SetObjectModel at a texture-reload level.
        /// </summary>
        public void ForceTextureReload()
        {
            this._textureCache.ResetCounters();
            this._textureCache.RemoveUnused();
        }

        /// <summary>
        /// Animation time for node, bone and light transformations; setting it does not repaint.
        /// </summary>
        public double Time
        {
            get
            {
                return this.mTime;
            }
            set
            {
                this.mTime = value;
            }
        }

        public event ProgressMessage ProgressMessage;

        public event SelectedNodesChanged SelectedNodesChanged;

        public event EventLogMessages EventLogMessages;
        /// <summary>
        /// Set by Initialize; setting it to false makes the next Paint or PaintToTextureImage build
        /// the shaders again.
        /// </summary>
        public bool Initialized
        {
            get; set;
        }

    }
}
