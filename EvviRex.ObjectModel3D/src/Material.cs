/*
 * Holds the render settings of one model material for several simulator targets, as one mutable
 * object that loaders, exporters and a property grid all read and write through its properties.
 * Scalar settings live in private fields or auto properties, colors are Color objects wrapped by
 * System.Drawing.Color properties for editing, and fifteen texture names share one array that the
 * named texture setters fill with a normalized, lower-case file name. The parameterless
 * constructor, which every other constructor chains to, sets the defaults the rest of the class
 * depends on, most of all non-null color objects and empty rather than null texture slots. The ==
 * operator, Clone and DetailedCompare each walk nearly every setting, so a new setting has to be
 * added to all three to keep copies comparing equal. ReplaceTexture and ReplaceInTextureName write
 * slots directly, so they are the only paths that can store a name that has not been normalized.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.IO;
using EvviRex.Utils;
using System.Linq;
using EvviRex.FSUtils;

namespace EvviRex.ObjectModel3D
{
	/// <summary>
	/// Material for one 3D model with settings for several simulator targets. SupportedViewMode and
	/// MSFSMaterialType on each property decide which view and MSFS material type the property grid
	/// shows it in. Several properties are aliases over one field, so the same value can appear
	/// under different names in different views.
	/// </summary>
	public sealed class Material : IEquatable<Material>
	{
		/// <summary>
		/// Sorts by DisplayName, so the order depends on the UseMaterialName setting and on the
		/// diffuse texture. Two materials with the same diffuse file stem compare equal.
		/// </summary>
		public static Comparison<Material> MaterialComparison = (Material m1, Material m2) => m1.DisplayName.CompareTo(m2.DisplayName);

		/// <summary>
		/// Members start at 1, so default(EBlend) is 0 and matches no member; that is why both
		/// blend fields get explicit initializers, source One and destination Zero. HasTransparency
		/// treats only that One/Zero pair as blending-free, and SetDefaultTransparent switches the
		/// pair to SrcAlpha and InvSrcAlpha.
		/// </summary>
		public enum EBlend
		{
			Zero = 1,
			One = 2,
			SrcColor = 3,
			InvSrcColor = 4,
			SrcAlpha = 5,
			InvSrcAlpha = 6,
			DestAlpha = 7,
			InvDestAlpha = 8,
			DestColor = 9,
			InvDestColor = 10
		}

		/// <summary>
		/// Also numbered from 1, with Never as the starting value of the field. Besides the
		/// AlphaTestFunction property, the AlphaMode setter and SetDefaultTransparent write the
		/// test: Mask and the transparent preset choose Greater, and every other alpha mode resets
		/// it to Never.
		/// </summary>
		public enum EAlphaTest
		{
			Never = 1,
			Less = 2,
			Equal = 3,
			LessEqual = 4,
			Greater = 5,
			NotEqual = 6,
			GreaterEqual = 7,
			Always = 8
		}

		/// <summary>
		/// Numbered from 0, so Additive is default(EEmissiveMode), yet the field starts at
		/// AdditiveNightOnly. DayNightSwitch and EmissiveModePbr each only see whether the value is
		/// AdditiveNightOnly; for example Blend reads as switch off and as PBR Additive, and
		/// writing through either view replaces Blend.
		/// </summary>
		public enum EEmissiveMode
		{
			Additive,
			AdditiveUserControlled,
			AdditiveNightOnly,
			AdditiveNightOnlyUserControlled,
			Blend,
			BlendUserControlled,
			MultiplyBlend,
			MultiplyBlendUserControlled
		}

		/// <summary>
		/// DetailBlendMode has no initializer and the constructor does not set it, so a new
		/// material starts at Multiply, the member with value 0.
		/// </summary>
		public enum EDetailBlend
		{
			Multiply,
			Blend
		}

		/// <summary>
		/// Never stored on its own. RenderMode maps it to and from EAlphaMode: Masked to Mask,
		/// Translucent to Blend, and Opaque to Opaque.
		/// </summary>
		public enum ERenderMode
		{
			Opaque,
			Masked,
			Translucent
		}

		/// <summary>
		/// Opaque is member 0 and the backing field has no initializer, so a new material is
		/// Opaque; with the One/Zero blend defaults this makes HasTransparency return false for a
		/// freshly built material.
		/// </summary>
		public enum EAlphaMode
		{
			Opaque,
			Mask,
			Blend,
			Dither
		}

		/// <summary>
		/// A two-value view over EEmissiveMode, read and written only through EmissiveModePbr; no
		/// field holds it.
		/// </summary>
		public enum EEmissiveModePbr
		{
			Additive,
			AdditiveNightOnly
		}

		/// <summary>
		/// The constructor sets MetallicAlpha, so AlbedoAlpha, the enum's zero value, only appears
		/// when it is assigned explicitly.
		/// </summary>
		public enum ESmoothnessSource
		{
			AlbedoAlpha,
			MetallicAlpha
		}

		/// <summary>
		/// The only bloom flag that starts true; NoSpecularBloom and AllowEmissiveBloom start
		/// false.
		/// </summary>
		private bool m_allow_bloom = true;

		private bool m_no_specular_bloom;

		private bool m_allow_emissive_bloom;

		/// <summary>
		/// Starts at Never. A later write to AlphaMode overwrites whatever AlphaTestFunction stored
		/// here, because the AlphaMode setter assigns this field as well.
		/// </summary>
		private EAlphaTest m_alpha_test_function = EAlphaTest.Never;

		/// <summary>
		/// Starts at 1.0; the property setter takes any double and does not clamp to the 0.0–1.0
		/// range the description gives.
		/// </summary>
		private double m_alpha_final_multiply = 1.0;

		/// <summary>
		/// Backs both AlphaTestThreshold and MaskedThreshold. SetDefaultTransparent writes it
		/// clamped to 0–128, while the two property setters store any value as given.
		/// </summary>
		private double m_alpha_test_threshold;

		private double m_ambient_light_scale = 1.0;

		private bool m_apply_precipitation_offset;

		private bool m_assume_vertical_normal;

		private bool m_blend_constant;

		/// <summary>
		/// Backs BumpMapScale and NormalScaleX, so one tiling factor serves both the legacy bump
		/// map and the PBR normal X scale; starts at 1.0.
		/// </summary>
		private double m_bump_map_scale = 1.0;

		/// <summary>
		/// Starts at Zero, the destination half of the One/Zero pair that HasTransparency reads as
		/// no blending.
		/// </summary>
		private EBlend m_destination_blend = EBlend.Zero;

		/// <summary>
		/// Backs DetailMapScale and DetailScaleX; starts at 1.0, which by the description's
		/// definition tiles the detail texture once over the UVs.
		/// </summary>
		private double m_detail_map_scale = 1.0;

		private bool m_double_sided;

		/// <summary>
		/// Read and written by EmissiveMode, DayNightSwitch and EmissiveModePbr. Starting at
		/// AdditiveNightOnly means a new material reads DayNightSwitch as true and EmissiveModePbr
		/// as AdditiveNightOnly.
		/// </summary>
		private EEmissiveMode m_emissive_mode = EEmissiveMode.AdditiveNightOnly;

		private bool m_force_texture_clamp;

		private bool m_force_texture_wrap;

		/// <summary>
		/// Holds the opposite sense of NoBaseMaterialSpecular, the only property that exposes it;
		/// == and Clone compare and copy this raw field, not the property.
		/// </summary>
		private bool m_is_specular = true;

		private bool m_no_shadow;

		private bool m_no_z_write;

		private bool m_precipitation;

		private double m_precipitation_offset;

		private bool m_prelit_vertices;

		private double m_reflection_scale = 1.0;

		private bool m_set_final_alpha_render;

		private bool m_skinned_mesh;

		/// <summary>
		/// Starts at One; together with destination Zero this is the pairing HasTransparency reads
		/// as opaque blending.
		/// </summary>
		private EBlend m_source_blend = EBlend.One;

		private double m_specular_bloom_floor = 0.9;

		/// <summary>
		/// Starts at 64, the same starting value as m_specular_map_power_scale, but the two are
		/// separate fields shown as Specular Level and Specular Map Power Scale.
		/// </summary>
		private double m_specular_power = 64.0;

		private bool m_use_global_environment_map;

		private bool m_volume_shadow;

		private bool m_z_test_alpha;

		private bool m_z_write_alpha;

		private bool m_blend_diffuse_by_diffuse_alpha;

		private bool m_blend_diffuse_by_inverse_specular_alpha;

		private bool m_blend_environment_by_inverse_diffuse_alpha;

		private bool m_blend_environment_by_specular_alpha;

		private bool m_bloom_material_by_copying;

		private bool m_bloom_material_modulating_by_alpha;

		private bool m_fresnel_diffuse;

		private bool m_fresnel_reflection;

		private bool m_fresnel_specular;

		/// <summary>
		/// Written only through ZBias and CheckZBiasSign. Assignment stores any sign; the sign is
		/// brought in line with a target only when CheckZBiasSign runs.
		/// </summary>
		private double m_zbias;

		private double m_specular_map_power_scale = 64.0;

		/// <summary>
		/// Starts as an empty string rather than null; the Script setter then stores whatever it is
		/// given.
		/// </summary>
		private string m_script = string.Empty;

		/// <summary>
		/// Starts at 1.0; the [0.0, 10.0] range in the description is not checked by the setter.
		/// </summary>
		private double m_temperature_scale = 1.0;

		private double m_detail_offset_u;

		private double m_detail_offset_v;

		private double m_detail_rotation;

		/// <summary>
		/// Backs DetailScaleV and DetailScaleY; starts at 1.0 like the X scale held in
		/// m_detail_map_scale.
		/// </summary>
		private double m_detail_scale_v = 1.0;

		private double m_detail_blend_weight = 1.0;

		/// <summary>
		/// Written through the AlphaMode setter, which RenderMode's setter and Clone also go
		/// through, and directly by SetDefaultTransparent; RenderMode and HasTransparency read it.
		/// </summary>
		private EAlphaMode m_alpha_mode;

		/// <summary>
		/// Fifteen texture slots indexed by position. The index of each named property must match
		/// the TextureType value used by GetTexture. Slots are never null after construction,
		/// because the constructor fills them with "" and setters route through
		/// TrimTextureFilename.
		/// </summary>
		private readonly string[] textures = new string[15];

		/// <summary>
		/// May be null: nothing initializes it, ClearName sets null, and ReplaceTexture can rewrite
		/// it in upper case. == compares it with case-sensitive string equality, while
		/// DetailedCompare skips it, so two materials that differ only in Name are unequal under ==
		/// yet give an empty difference list.
		/// </summary>
		[Description("The name of the material. Not all formats store the material name, so this field can be empty.")]
		[Category("General")]
		[DisplayName("Name")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.XPlane,
			MaterialViewMode.Generic,
			MaterialViewMode.AeroFly,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
		{
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.Decal,
			MaterialType.EnvironmentOccluder,
			MaterialType.FakeTerrain,
			MaterialType.FresnelFade,
			MaterialType.GeoDecalFrosted,
			MaterialType.Glass,
			MaterialType.Hair,
			MaterialType.Invisible,
			MaterialType.ParallaxWindow,
			MaterialType.Porthole,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield
		})]
		public string Name { get; set; }

		[Description("Allow bloom on this material. This will allow specular bloom is no other options are selected.")]
		[Category("Bloom")]
		[DisplayName("Allow Bloom")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool AllowBloom
		{
			get
			{
				return m_allow_bloom;
			}
			set
			{
				m_allow_bloom = value;
			}
		}

		[Description("This will turn off specular bloom on this material.")]
		[Category("Bloom")]
		[DisplayName("No Specular Bloom")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool NoSpecularBloom
		{
			get
			{
				return m_no_specular_bloom;
			}
			set
			{
				m_no_specular_bloom = value;
			}
		}

		[Description("This allows the night texture to bloom instead of using the diffuse texture values. This will only work in conjuction with Bloom material by copying or with Bloom material by modulating alpha.")]
		[Category("Bloom")]
		[DisplayName("Allow Emissive Bloom")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool AllowEmissiveBloom
		{
			get
			{
				return m_allow_emissive_bloom;
			}
			set
			{
				m_allow_emissive_bloom = value;
			}
		}

		/// <summary>
		/// A value set here does not survive a later AlphaMode write: for example Less followed by
		/// AlphaMode = Opaque leaves Never, and Less followed by Mask leaves Greater.
		/// </summary>
		[Description("This determines the comparison against the Alpha Test Level.")]
		[Category("Alpha Test")]
		[DisplayName("Alpha Test Function")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public EAlphaTest AlphaTestFunction
		{
			get
			{
				return m_alpha_test_function;
			}
			set
			{
				m_alpha_test_function = value;
			}
		}

		[Description("The value that the final alpha is set at render time. A value of 0.0 is pure transparent. A value of 1.0 is pure opaque.")]
		[Category("Final Alpha Blend")]
		[DisplayName("Final Alpha Multiply")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public double AlphaFinalMultiply
		{
			get
			{
				return m_alpha_final_multiply;
			}
			set
			{
				m_alpha_final_multiply = value;
			}
		}

		/// <summary>
		/// Same storage as MaskedThreshold, so the legacy alpha test level and the PBR mask
		/// threshold can never hold different values.
		/// </summary>
		[Description("If Z-test alpha is enabled, this will determine the alpha value threshold at which it renders in front of or behind another object in the scene.")]
		[Category("Alpha Test")]
		[DisplayName("Alpha Test Level")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.XPlane
		})]
		public double AlphaTestThreshold
		{
			get
			{
				return m_alpha_test_threshold;
			}
			set
			{
				m_alpha_test_threshold = value;
			}
		}

		/// <summary>
		/// Hidden from the grid; DetailColorDrawing edits it. The constructor sets a white Color,
		/// and the Drawing wrapper dereferences it, so a null here makes that wrapper throw
		/// NullReferenceException.
		/// </summary>
		[Browsable(false)]
		public Color DetailColor { get; set; }

		/// <summary>
		/// Converts through the Color object's DrawingColor property. The setter writes into the
		/// Color instance already held rather than replacing it; Color is a reference type, so any
		/// other holder of that same instance sees the change.
		/// </summary>
		[Description("Detail color of the material (Prepar3D v4 only)")]
		[Category("Prepar3D v4")]
		[DisplayName("Detail color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public System.Drawing.Color DetailColorDrawing
		{
			get
			{
				return DetailColor.DrawingColor;
			}
			set
			{
				DetailColor.DrawingColor = value;
			}
		}

		/// <summary>
		/// White by default. The public setter stores the given instance without cloning, unlike
		/// the constructors that take colors, so after such an assignment the caller and the
		/// material share one Color.
		/// </summary>
		[Browsable(false)]
		public Color AmbientColor { get; set; }

		[Description("Ambient color of the material")]
		[Category("Colors")]
		[DisplayName("Ambient color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.Generic,
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.XPlane
		})]
		public System.Drawing.Color AmbientColorDrawing
		{
			get
			{
				return AmbientColor.DrawingColor;
			}
			set
			{
				AmbientColor.DrawingColor = value;
			}
		}

		[Description("This is the brightness of the ambient light on this material. A value of 1.0 will mean the ambient light affects this material as it affects everything else in the world. The lower the value, the darker the ambient light appears to be on this material.")]
		[Category("Bloom")]
		[DisplayName("Ambient Light Scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public double AmbientLightScale
		{
			get
			{
				return m_ambient_light_scale;
			}
			set
			{
				m_ambient_light_scale = value;
			}
		}

		[Description("Apply an offset to the precipitation effect. This will delay the precipitation effect and offset it over time, so it doesn't appear as soon as it starts to rain.")]
		[Category("Precipitation")]
		[DisplayName("Apply offset to start")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool ApplyPrecipitationOffset
		{
			get
			{
				return m_apply_precipitation_offset;
			}
			set
			{
				m_apply_precipitation_offset = value;
			}
		}

		[Description("This assumes that the object has a vertical normal, which basically means that it is flat shaded. This is used for objects like cross trees or objects that are flat on the ground.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Assume vertical normal")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
		})]
		public bool AssumeVerticalNormal
		{
			get
			{
				return m_assume_vertical_normal;
			}
			set
			{
				m_assume_vertical_normal = value;
			}
		}

		[Description("")]
		[Category("Enhanced Parameters")]
		[DisplayName("Blend Constant")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool BlendConstant
		{
			get
			{
				return m_blend_constant;
			}
			set
			{
				m_blend_constant = value;
			}
		}

		[Description("Blend the diffuse texture by the diffuse texture alpha channel. This is used in conjuction with Blend environment by inverse of diffuse alpha to create chrome or mirror effects.")]
		[Category("Special Functionality")]
		[DisplayName("Blend diffuse by diffuse alpha")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool BlendDiffuseByDiffuseAlpha
		{
			get
			{
				return m_blend_diffuse_by_diffuse_alpha;
			}
			set
			{
				m_blend_diffuse_by_diffuse_alpha = value;
			}
		}

		[Description("Blend the diffuse texture by the inverse of the specular texture alpha channel. Used in conjuction with Blend environment by specular map alpha to create chrome or mirror effects.")]
		[Category("Special Functionality")]
		[DisplayName("Blend diffuse by inverse specular alpha")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool BlendDiffuseByInverseSpecularAlpha
		{
			get
			{
				return m_blend_diffuse_by_inverse_specular_alpha;
			}
			set
			{
				m_blend_diffuse_by_inverse_specular_alpha = value;
			}
		}

		[Description("This will blend the reflection texture or environment map by the inverse of the diffuse alpha.")]
		[Category("Special Functionality")]
		[DisplayName("Blend environment by inverse diffuse alpha")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool BlendEnvironmentByInverseDiffuseAlpha
		{
			get
			{
				return m_blend_environment_by_inverse_diffuse_alpha;
			}
			set
			{
				m_blend_environment_by_inverse_diffuse_alpha = value;
			}
		}

		[Description("Blend the reflection texture or environment map by the specular texture alpha channel.")]
		[Category("Special Functionality")]
		[DisplayName("Blend environment by specular alpha")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool BlendEnvironmentBySpecularAlpha
		{
			get
			{
				return m_blend_environment_by_specular_alpha;
			}
			set
			{
				m_blend_environment_by_specular_alpha = value;
			}
		}

		[Description("This will bloom the material by copying the material into the bloom buffer. If allow emissive bloom is checked, then it will copy the night texture into the bloom buffer.")]
		[Category("Bloom")]
		[DisplayName("Bloom material by copying")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool BloomMaterialByCopying
		{
			get
			{
				return m_bloom_material_by_copying;
			}
			set
			{
				m_bloom_material_by_copying = value;
			}
		}

		[Description("This will bloom the material by copying the alpha value from the diffuse texture into the bloom buffer. The brighter the value, the larger the bloom effect. If Allow emissive bloom is checked, it will use the night texture's alpha channel.")]
		[Category("Bloom")]
		[DisplayName("Bloom material modulating by copying")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool BloomMaterialModulatingByAlpha
		{
			get
			{
				return m_bloom_material_modulating_by_alpha;
			}
			set
			{
				m_bloom_material_modulating_by_alpha = value;
			}
		}

		/// <summary>
		/// Shares m_bump_map_scale with NormalScaleX, so changing it in the FSX, P3D or MSFS view
		/// also changes the P3D PBR normal X scale.
		/// </summary>
		[Description("The bump scale is the number of times the bump or normal texture is tiled over the IVs of the object. It behaves just like the detail scale.")]
		[Category("Other texture info")]
		[DisplayName("Bump scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
		})]
		public double BumpMapScale
		{
			get
			{
				return m_bump_map_scale;
			}
			set
			{
				m_bump_map_scale = value;
			}
		}

		/// <summary>
		/// Slot 2, also written through NormalTexture. GetTextures lists it third, after the
		/// diffuse and specular textures.
		/// </summary>
		[Description("Bump texture of the material. For PBR materials this is called the normal texture.")]
		[Category("Textures")]
		[DisplayName("Bump texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.Generic,
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.XPlane,
			MaterialViewMode.AeroFly
		})]
		public string BumpTexture
		{
			get
			{
				return textures[2];
			}
			set
			{
				// Reading back gives the normalized form, not the text assigned; an upper-case
				// name, for example, comes back lower-case and without surrounding quotes.
				textures[2] = TrimTextureFilename(value);
			}
		}

		[Description("Normal texture of the material.")]
		[Category("Textures")]
		[DisplayName("Normal texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public string NormalTexture
		{
			// Alias of the bump slot; both names read and write index 2.
			get
			{
				return BumpTexture;
			}
			set
			{
				BumpTexture = value;
			}
		}

		/// <summary>
		/// Slot 4; GetTextures lists it after the fresnel texture and before the metallic texture.
		/// </summary>
		[Description("Environment texture of the material")]
		[Category("Textures")]
		[DisplayName("Environment texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public string EnvironmentTexture
		{
			get
			{
				return textures[4];
			}
			set
			{
				textures[4] = TrimTextureFilename(value);
			}
		}

		[Description("The destination color (what is behind the material in the scene) gets blended by this value.")]
		[Category("Framebuffer Blend")]
		[DisplayName("Destination Blend")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public EBlend DestinationBlend
		{
			get
			{
				return m_destination_blend;
			}
			set
			{
				m_destination_blend = value;
			}
		}

		/// <summary>
		/// Editing it in the FSX, P3D or MSFS view also moves the P3D PBR Detail scale X, because
		/// both properties store into m_detail_map_scale.
		/// </summary>
		[Description("Detail scale is the number of times the detail texture is tiled on the UVs of the object. A scale of 64 means the detail texture is tiled 64 times over the UVs.")]
		[Category("Detail texture")]
		[DisplayName("Detail Scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			 MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
			})]
		public double DetailMapScale
		{
			get
			{
				return m_detail_map_scale;
			}
			set
			{
				m_detail_map_scale = value;
			}
		}

		/// <summary>
		/// Slot 6; GetTextures lists it fourth, after the bump texture.
		/// </summary>
		[Description("Detail texture of the material")]
		[Category("Detail texture")]
		[DisplayName("Detail texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
			})]
		public string DetailTexture
		{
			get
			{
				return textures[6];
			}
			set
			{
				textures[6] = TrimTextureFilename(value);
			}
		}

		/// <summary>
		/// Slot 8. Slots 8 through 14 are never returned by GetTextures, though HasTextures,
		/// GetTexture, ReplaceTexture, ReplaceInTextureName and RemoveTextures all cover them.
		/// </summary>
		[Description("Detail normal texture")]
		[Category("Detail texture")]
		[DisplayName("Detail normal texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
			})]
		public string DetailNormalTexture
		{
			get
			{
				return textures[8];
			}
			set
			{
				textures[8] = TrimTextureFilename(value);
			}
		}

		/// <summary>
		/// Slot 9, one of the slots GetTextures leaves out.
		/// </summary>
		[Description("Detail metallic roughness AO texture")]
		[Category("Detail texture")]
		[DisplayName("Detail MetalRoughAO texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
			})]
		public string DetailMetalRoughAOTexture
		{
			get
			{
				return textures[9];
			}
			set
			{
				textures[9] = TrimTextureFilename(value);
			}
		}

		/// <summary>
		/// Slot 10, one of the slots GetTextures leaves out.
		/// </summary>
		[Description("Detail blend mask texture")]
		[Category("Detail texture")]
		[DisplayName("Detail blend mask texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
			})]
		public string DetailBlendMaskTexture
		{
			get
			{
				return textures[10];
			}
			set
			{
				textures[10] = TrimTextureFilename(value);
			}
		}

		/// <summary>
		/// Slot 11, one of the slots GetTextures leaves out.
		/// </summary>
		[Description("Anisotropic direction texture")]
		[Category("Anisotropic")]
		[DisplayName("Anisotropic direction texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Anisotropic,
			MaterialType.Hair
			})]
		public string AnisotropicDirectionTexture
		{
			get
			{
				return textures[11];
			}
			set
			{
				textures[11] = TrimTextureFilename(value);
			}
		}

		/// <summary>
		/// Slot 12, one of the slots GetTextures leaves out.
		/// </summary>
		[Description("Clear coat texture")]
		[Category("Clear coat")]
		[DisplayName("Clear coat texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.ClearCoat
		})]
		public string ClearCoatTexture
		{
			get
			{
				return textures[12];
			}
			set
			{
				textures[12] = TrimTextureFilename(value);
			}
		}

		/// <summary>
		/// Slot 13, one of the slots GetTextures leaves out.
		/// </summary>
		[Description("Behind window texture")]
		[Category("Parallax")]
		[DisplayName("Behind window texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.ParallaxWindow
		})]
		public string BehindWindowTexture
		{
			get
			{
				return textures[13];
			}
			set
			{
				textures[13] = TrimTextureFilename(value);
			}
		}

		/// <summary>
		/// Slot 7, the last slot that GetTextures lists.
		/// </summary>
		[Description("Metallic/smoothness/AO texture of the material")]
		[Category("Textures")]
		[DisplayName("Metallic texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
		})]
		public string MetalSmoothAOTexture
		{
			get
			{
				return textures[7];
			}
			set
			{
				textures[7] = TrimTextureFilename(value);
			}
		}

		/// <summary>
		/// White by default. It feeds GetHashCode and, when there is no usable name or diffuse
		/// texture, the hex DisplayName; both DiffuseColorDrawing and AlbedoColorDrawing edit this
		/// one object.
		/// </summary>
		[Browsable(false)]
		public Color DiffuseColor { get; set; }

		[Description("Diffuse color of the material.")]
		[Category("Colors")]
		[DisplayName("Diffuse color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.Generic,
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.XPlane
		})]
		public System.Drawing.Color DiffuseColorDrawing
		{
			get
			{
				return DiffuseColor.DrawingColor;
			}
			set
			{
				DiffuseColor.DrawingColor = value;
			}
		}

		[Description("Albedo color of the material.")]
		[Category("Colors")]
		[DisplayName("Albedo color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
		})]
		public System.Drawing.Color AlbedoColorDrawing
		{
			// Same backing color as DiffuseColorDrawing.
			get
			{
				return DiffuseColor.DrawingColor;
			}
			set
			{
				DiffuseColor.DrawingColor = value;
			}
		}

		/// <summary>
		/// White by default. Neither == nor Clone includes it, so a clone carries the constructor's
		/// white rather than the source's SSS color and still compares equal; DetailedCompare does
		/// report the difference.
		/// </summary>
		[Browsable(false)]
		public Color SSSColor { get; set; }

		[Description("SSS color of the material.")]
		[Category("SSS")]
		[DisplayName("SSS color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.SSS,
			MaterialType.Hair
			})]
		public System.Drawing.Color SSSColorDrawing
		{
			get
			{
				return SSSColor.DrawingColor;
			}
			set
			{
				SSSColor.DrawingColor = value;
			}
		}

		/// <summary>
		/// Slot 0, also reachable as AlbedoTexture. It drives DisplayName, GetHashCode, the
		/// instance IsVCTexture, SuffixTexture and, through DisplayName, MaterialComparison.
		/// </summary>
		[Description("Diffuse texture of the material.")]
		[Category("Textures")]
		[DisplayName("Diffuse texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.XPlane,
			MaterialViewMode.Generic,
			MaterialViewMode.AeroFly,
			MaterialViewMode.P3Dv4
		})]
		public string DiffuseTexture
		{
			get
			{
				return textures[0];
			}
			set
			{
				textures[0] = TrimTextureFilename(value);
			}
		}

		[Description("Albedo texture of the material.")]
		[Category("Textures")]
		[DisplayName("Albedo texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
		{
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield
		})]
		public string AlbedoTexture
		{
			// Alias of the diffuse slot, index 0.
			get
			{
				return DiffuseTexture;
			}
			set
			{
				DiffuseTexture = value;
			}
		}

		/// <summary>
		/// Slot 5; GetTextures lists it after the emissive texture.
		/// </summary>
		[Description("Fresnel texture of the material")]
		[Category("Textures")]
		[DisplayName("Fresnel texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public string FresnelTexture
		{
			get
			{
				return textures[5];
			}
			set
			{
				textures[5] = TrimTextureFilename(value);
			}
		}

		/// <summary>
		/// Not an editable grid property; the zz_ignore category is used to keep it out of normal
		/// grouping. It is derived, never stored.
		/// </summary>
		[Category("zz_ignore")]
		public string DisplayName
		{
			get
			{
				// Order of preference: the material name when the setting allows it, then the
				// diffuse texture stem, then a hex of the packed diffuse color. Two untextured,
				// unnamed materials with the same color therefore get the same display name.
				if (ObjectModel3DSettings.Default.UseMaterialName && !string.IsNullOrEmpty(Name))
				{
					// Name is used only when the setting is on and Name is non-empty; a name made
					// only of spaces is not empty and is still returned.
					return Name;
				}
				// DiffuseTexture is never null here, since all slots start as "".
				if (DiffuseTexture != string.Empty)
				{
					// For example "textures\\wall.dds" gives "wall".
					return Path.GetFileNameWithoutExtension(DiffuseTexture);
				}
				// ToString("X") prints upper-case hex with no leading zeros, so a packed value of
				// 255 would show as "colorFF".
				return "color" + DiffuseColor.PackedColor().ToString("X");
			}
		}

		[Description("This will cause the material to be visible from both sides regardless of the normal. This is useful for flat transparent objects like railings and wires. Be careful of using this on objects that already have two-sided geometry.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Double sided")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.Generic,
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.XPlane,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public bool DoubleSided
		{
			get
			{
				return m_double_sided;
			}
			set
			{
				m_double_sided = value;
			}
		}

		[Browsable(false)]
		public Color EmissiveColor { get; set; }

		[Description("Emissive color of the material")]
		[Category("Colors")]
		[DisplayName("Emissive color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.Generic,
			MaterialViewMode.FS2004,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public System.Drawing.Color EmissiveColorDrawing
		{
			get
			{
				return EmissiveColor.DrawingColor;
			}
			set
			{
				EmissiveColor.DrawingColor = value;
			}
		}

		/// <summary>
		/// Its type default is 0, but the constructor sets 1.0, so a new material starts with the
		/// emissive color unscaled.
		/// </summary>
		[Description("MSFS allows emissive colors that are outside of the range 0 to 1. By setting this factor you can scale the emissive color to achieve that effect.")]
		[Category("Colors")]
		[DisplayName("Emissive factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public double EmissiveFactor { get; set; }

		[Description("This determines how the night texture is rendered. Blend is the standard method (FS2004), additive is added onto the day texture (neon signs, etc.).")]
		[Category("Emissive Properties")]
		[DisplayName("Emissive Mode")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public EEmissiveMode EmissiveMode
		{
			get
			{
				return m_emissive_mode;
			}
			set
			{
				m_emissive_mode = value;
			}
		}

		/// <summary>
		/// Independent of ForceTextureWrap; nothing in this class clears one flag when the other is
		/// set, so both can be true at once.
		/// </summary>
		[Description("This forces the texture to clamp if the UVs are above 1.0 or below 0.0. This means hte edge pixel color will be stretched as opposed to tiling the texture.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Force Texture Address Clamp")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool ForceTextureClamp
		{
			get
			{
				return m_force_texture_clamp;
			}
			set
			{
				m_force_texture_clamp = value;
			}
		}

		[Description("This forces the texture to tile if the UVs are above 1.0 or below 0.0. This is also the default texture address method.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Force Texture Address Wrap")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool ForceTextureWrap
		{
			get
			{
				return m_force_texture_wrap;
			}
			set
			{
				m_force_texture_wrap = value;
			}
		}

		[Description("Fresnel affects the diffuse texture. Based on angle of view, the color of the fresnel ramp will affect the diffuse texture. Black in the fresnel ramp makes the diffuse texture black. Red will tint it red.")]
		[Category("Fresnel Ramp")]
		[DisplayName("Diffuse")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool FresnelDiffuse
		{
			get
			{
				return m_fresnel_diffuse;
			}
			set
			{
				m_fresnel_diffuse = value;
			}
		}

		[Description("Fresnel affects reflection texture.")]
		[Category("Fresnel Ramp")]
		[DisplayName("Reflection")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool FresnelReflection
		{
			get
			{
				return m_fresnel_reflection;
			}
			set
			{
				m_fresnel_reflection = value;
			}
		}

		[Description("Fresnel affects specular texture.")]
		[Category("Fresnel Ramp")]
		[DisplayName("Specular")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool FresnelSpecular
		{
			get
			{
				return m_fresnel_specular;
			}
			set
			{
				m_fresnel_specular = value;
			}
		}

		[Description("This turns off any base material specular on this object. Objects with this set will appear completely flat with no specular highlight.")]
		[Category("Enhanced Parameters")]
		[DisplayName("No base material specular")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool NoBaseMaterialSpecular
		{
			// Stored inverted as m_is_specular, which defaults to true, so this reads false by
			// default.
			get
			{
				return !m_is_specular;
			}
			set
			{
				m_is_specular = !value;
			}
		}

		/// <summary>
		/// Slot 3; GetTextures lists it fifth, after the detail texture.
		/// </summary>
		[Description("Emissive texture of the material")]
		[Category("Textures")]
		[DisplayName("Emissive texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield
		})]
		public string EmissiveTexture
		{
			get
			{
				return textures[3];
			}
			set
			{
				textures[3] = TrimTextureFilename(value);
			}
		}

		[Description("This will completely turn off the shadow for this material. Note, if there is no volume shadow and this is not checked, then the shadow will be FS2004 type ground shadow.")]
		[Category("Enhanced Parameters")]
		[DisplayName("No shadow")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.XPlane,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
		})]
		public bool NoShadow
		{
			get
			{
				return m_no_shadow;
			}
			set
			{
				m_no_shadow = value;
			}
		}

		/// <summary>
		/// A separate flag from ZWriteAlpha; neither setter touches the other field.
		/// </summary>
		[Description("This disables the z-writing of this material. It will not be sorted against other objects in the scene.")]
		[Category("Enhanced Parameters")]
		[DisplayName("No Z Write")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool NoZWrite
		{
			get
			{
				return m_no_z_write;
			}
			set
			{
				m_no_z_write = value;
			}
		}

		[Description("This will cause the reflection and specular values of the material to show up only when there is precipitation. This is how the runways and taxiways were created in Flight Simulator X.")]
		[Category("Precipitation")]
		[DisplayName("Take into account")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool Precipitation
		{
			get
			{
				return m_precipitation;
			}
			set
			{
				m_precipitation = value;
			}
		}

		/// <summary>
		/// Stored whatever ApplyPrecipitationOffset holds; the two fields are independent in this
		/// class.
		/// </summary>
		[Description("This is the offset amount to be applied to the precipitation effect. This is only effective when the Apply offset to start is checked.")]
		[Category("Precipitation")]
		[DisplayName("Offset")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public double PrecipitationOffset
		{
			get
			{
				return m_precipitation_offset;
			}
			set
			{
				m_precipitation_offset = value;
			}
		}

		[Description("This assumes that vertices have been pre-lit. This is mostly used for materials generated in code as prelighting vertices in Max or GMax is not supported.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Prelit vertices")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR
		})]
		public bool PrelitVertices
		{
			get
			{
				return m_prelit_vertices;
			}
			set
			{
				m_prelit_vertices = value;
			}
		}

		[Description("This is a multiplier that effects the strength of the environment map. The higher the number, the brighter the environment map.")]
		[Category("Special Functionality")]
		[DisplayName("Reflection Scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public double ReflectionScale
		{
			get
			{
				return m_reflection_scale;
			}
			set
			{
				m_reflection_scale = value;
			}
		}

		[Description("This enables the entire aplha of the whole material to be set at render time. Use this to make an entire material semi-transparent.")]
		[Category("Final Alpha Blend")]
		[DisplayName("Set final alpha value at render time")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool SetFinalAlphaRender
		{
			get
			{
				return m_set_final_alpha_render;
			}
			set
			{
				m_set_final_alpha_render = value;
			}
		}

		[Description("This enables skin and bones animation. This must be checked in order to get skinned animation on an object. This supports Max bones as well as Character Studio. There can only be 22 bones per object. However, the model can be divided into multiple objects to support more bones.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Skinned mesh")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool SkinnedMesh
		{
			get
			{
				return m_skinned_mesh;
			}
			set
			{
				m_skinned_mesh = value;
			}
		}

		/// <summary>
		/// Starts at One. Any other value makes HasTransparency true even when the alpha mode is
		/// Opaque and the destination is Zero.
		/// </summary>
		[Description("The source color (or this material) will be blended by this value.")]
		[Category("Framebuffer Blend")]
		[DisplayName("Source Blend")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public EBlend SourceBlend
		{
			get
			{
				return m_source_blend;
			}
			set
			{
				m_source_blend = value;
			}
		}

		[Description("This is the value above which the specular component will bloom. A value of 1.0 is pure white, which results in almost no specular bloom. A value of 0.5 will result in bloom of any specular above a mid-grey.")]
		[Category("Bloom")]
		[DisplayName("Specular Bloom Floor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public double SpecularBloomFloor
		{
			get
			{
				return m_specular_bloom_floor;
			}
			set
			{
				m_specular_bloom_floor = value;
			}
		}

		/// <summary>
		/// Black by default, and like the other colors replaced as a whole object by the setter
		/// without cloning.
		/// </summary>
		[Browsable(false)]
		public Color SpecularColor { get; set; }

		[Description("Specular color of the material")]
		[Category("Colors")]
		[DisplayName("Specular color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.Generic,
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.XPlane
		})]
		public System.Drawing.Color SpecularColorDrawing
		{
			get
			{
				return SpecularColor.DrawingColor;
			}
			set
			{
				SpecularColor.DrawingColor = value;
			}
		}

		[Description("The specular level determines the specular power term (or glossines) of the material when no specular map is present. The higher the number, the smaller the specular hotspot.")]
		[Category("Specular Highlights")]
		[DisplayName("Specular Level")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.Generic,
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.XPlane
		})]
		public double SpecularPower
		{
			get
			{
				return m_specular_power;
			}
			set
			{
				m_specular_power = value;
			}
		}

		/// <summary>
		/// Slot 1; GetTextures lists it second, after the diffuse texture.
		/// </summary>
		[Description("Specular texture of the material")]
		[Category("Textures")]
		[DisplayName("Specular texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.Generic,
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.XPlane,
			MaterialViewMode.AeroFly
		})]
		public string SpecularTexture
		{
			get
			{
				return textures[1];
			}
			set
			{
				textures[1] = TrimTextureFilename(value);
			}
		}

		[Description("This enables the global reflection texture or environment map. If this is unchecked and a custom environment map is used (in the environment texture slot), then that will be used for reflection.")]
		[Category("Special Functionality")]
		[DisplayName("Use gloabel environment map as reflection")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool UseGlobalEnvironmentMap
		{
			get
			{
				return m_use_global_environment_map;
			}
			set
			{
				m_use_global_environment_map = value;
			}
		}

		[Description("This enables self-shadowing on this material. If the object is a scenery object, the object must be manifold to work properly. Aircraft do not necessarily need to be manifold.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Volume shadow")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX
		})]
		public bool VolumeShadow
		{
			get
			{
				return m_volume_shadow;
			}
			set
			{
				m_volume_shadow = value;
			}
		}

		/// <summary>
		/// Also written by the AlphaMode setter, which turns it on only for Mask, and by
		/// SetDefaultTransparent; an AlphaMode write made after this property overrides it.
		/// </summary>
		[Description("Enables Z testing of the alpha of this material.")]
		[Category("Alpha Test")]
		[DisplayName("Z-Test Alpha")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool ZTestAlpha
		{
			get
			{
				return m_z_test_alpha;
			}
			set
			{
				m_z_test_alpha = value;
			}
		}

		/// <summary>
		/// Set true by SetDefaultTransparent; unlike ZTestAlpha, the AlphaMode setter leaves it
		/// alone.
		/// </summary>
		[Description("This enables the z-writing of a material. If this material has alpha, it will get put into the z buffer and sorted against everything else in the scene.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Z-Write Alpha")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public bool ZWriteAlpha
		{
			get
			{
				return m_z_write_alpha;
			}
			set
			{
				m_z_write_alpha = value;
			}
		}

		[Description("This is a multiplier that effects the specular map power scale. The higher the number, the smaller the specular hotspot.")]
		[Category("Special Functionality")]
		[DisplayName("Specular Map Power Scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4
		})]
		public double SpecularMapPowerScale
		{
			get
			{
				return m_specular_map_power_scale;
			}
			set
			{
				m_specular_map_power_scale = value;
			}
		}

		/// <summary>
		/// Sets defaults: white ambient, diffuse, detail and SSS colors, black emissive and
		/// specular, UV channels 1, and empty texture slots. The other constructors chain here
		/// first, so these defaults always apply before overrides.
		/// </summary>
		public Material()
		{
			// UV channels start at 1 rather than the int default 0; Clone copies and == compares
			// all six.
			DiffuseUVChannel = 1;
			SpecularUVChannel = 1;
			DetailUVChannel = 1;
			BumpUVChannel = 1;
			EmissiveUVChannel = 1;
			MetallicUVChannel = 1;
			// NormalScaleY is an auto property, so it needs this explicit 1.0; NormalScaleX
			// already reads 1.0 through the initializer of m_bump_map_scale.
			NormalScaleY = 1.0;
			// Each color gets its own new instance, so two materials never share a default Color
			// object, and editing one material's color through a Drawing wrapper leaves the others
			// alone.
			AmbientColor = new Color(1.0, 1.0, 1.0);
			DiffuseColor = new Color(1.0, 1.0, 1.0);
			EmissiveColor = new Color(0.0, 0.0, 0.0);
			SpecularColor = new Color(0.0, 0.0, 0.0);
			DetailColor = new Color(1.0, 1.0, 1.0);
			SSSColor = new Color(1.0, 1.0, 1.0);
			// VisibilityRange is hidden from the grid, so this 10000 is the value a material keeps
			// unless code assigns another.
			VisibilityRange = 10000;
			HasSeasonalTextures = false;
			MaterialType = MaterialType.Standard;
			// Metallic 1.0 with Smoothness left at 0 means a new material reads Roughness 1.0.
			Metallic = 1.0;
			EmissiveFactor = 1.0;
			SmoothnessSource = ESmoothnessSource.MetallicAlpha;
			// Every slot must start as "" rather than null. HasTextures, GetTextures, DisplayName
			// and ReplaceInTextureName compare or call methods on slot values.
			for (int i = 0; i < 15; i++)
			{
				textures[i] = string.Empty;
			}
		}

		public Material(double r, double g, double b)
			: this()
		{
			// Only the diffuse color changes; ambient, emissive, specular, detail and SSS colors
			// keep the defaults set by this().
			DiffuseColor = new Color(r, g, b);
		}

		public Material(double r, double g, double b, double a)
			: this()
		{
			DiffuseColor = new Color(r, g, b, a);
		}

		/// <summary>
		/// Colors are cloned so the material does not share color objects with the caller.
		/// </summary>
		public Material(Color diffuse, Color ambient)
			: this()
		{
			DiffuseColor = diffuse.Clone();
			AmbientColor = ambient.Clone();
		}

		public Material(Color diffuse, Color ambient, Color specular, Color emissive)
			: this()
		{
			// Specular and emissive from the caller replace the black defaults; the detail and SSS
			// colors stay white. A null color argument throws NullReferenceException at its Clone
			// call.
			DiffuseColor = diffuse.Clone();
			AmbientColor = ambient.Clone();
			SpecularColor = specular.Clone();
			EmissiveColor = emissive.Clone();
		}

		public Material(string diffuseTex, Color diffuse, Color ambient, Color specular, Color emissive)
			: this(diffuse, ambient, specular, emissive)
		{
			// Goes through the setter, so the name is normalized.
			DiffuseTexture = diffuseTex;
		}

		/// <summary>
		/// Equality is value equality over almost every field. It does not include the SSS color,
		/// NormalMetalness or the PBR emissive-mode alias. EmissiveModePbr is not a separate field,
		/// so it is covered through m_emissive_mode.
		/// </summary>
		public bool Equals(Material other)
		{
			// Delegates to the operator, whose null checks make x.Equals(null) false. IEquatable
			// callers, such as List<Material>.Contains through the default comparer, get the same
			// rules as ==.
			return this == other;
		}

		public override bool Equals(object obj)
		{
			// A null or non-Material argument is not equal; the null case is handled here before
			// the operator is reached.
			if (!(obj is Material))
			{
				return false;
			}
			return this == (Material)obj;
		}

		/// <summary>
		/// Uses only the diffuse texture and diffuse color. Materials that are equal under == agree
		/// on both, so the hash stays consistent while remaining cheap; materials differing only in
		/// other fields share a bucket.
		/// </summary>
		public override int GetHashCode()
		{
			// Both inputs are mutable, so a material changed after being stored as a dictionary
			// key or in a HashSet keeps its old bucket and may no longer be found. DiffuseColor
			// must not be null here.
			return DiffuseTexture.GetHashCode() + DiffuseColor.GetHashCode();
		}

		/// <summary>
		/// True if any of the fifteen slots, including MSFS-only ones, is non-empty.
		/// </summary>
		public bool HasTextures()
		{
			// For example a material whose only texture is a wiper mask returns true here, while
			// GetTextures returns an empty list for it.
			foreach (string texture in textures)
			{
				if (texture != string.Empty)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the standard alpha-blend state. The test threshold is minimumAlpha less 2, clamped
		/// to 0–128; for example, 100 gives 98, 1 gives 0 and 200 gives 128.
		/// </summary>
		public void SetDefaultTransparent(double minimumAlpha)
		{
			// Writes fields directly, so no property setter side effects run. The blend pair alone
			// is enough to make HasTransparency return true afterwards.
			m_source_blend = EBlend.SrcAlpha;
			m_destination_blend = EBlend.InvSrcAlpha;
			m_alpha_test_function = EAlphaTest.Greater;
			m_alpha_test_threshold = Math.Max(0.0, Math.Min(128.0, minimumAlpha - 2.0));
			m_z_test_alpha = true;
			m_z_write_alpha = true;
			// Assigned to the field, not AlphaMode, so the Greater test and z-test above are not
			// reset by the setter.
			m_alpha_mode = EAlphaMode.Blend;
		}

		/// <summary>
		/// Opaque only with One/Zero blending and an opaque alpha mode; any other combination
		/// counts as transparent.
		/// </summary>
		public bool HasTransparency()
		{
			// For example a new material (One, Zero, Opaque) returns false; setting AlphaMode to
			// Mask alone, or SourceBlend to SrcAlpha alone, makes it true. Dither also counts as
			// transparent here, even though RenderMode reads it as Opaque.
			if (m_source_blend == EBlend.One && m_destination_blend == EBlend.Zero && AlphaMode == EAlphaMode.Opaque)
			{
				return false;
			}
			return true;
		}

		public static bool operator !=(Material lhs, Material rhs)
		{
			// Defined as the negation of ==, so the null rules carry over: null != null is false
			// and x != null is true.
			return !(lhs == rhs);
		}

		public static bool operator ==(Material lhs, Material rhs)
		{
			// The casts to object force a reference comparison; writing rhs == null would call
			// this same operator again and recurse without end. Trace: both null gives true; only
			// one null gives false; two non-null operands fall through to the field comparison.
			if ((object)rhs == null)
			{
				return (object)lhs == null;
			}
			if ((object)lhs == null)
			{
				return false;
			}
			// Doubles are compared exactly here, unlike DetailedCompare, which tolerates a
			// difference of 0.001. Any new field must be added both here and in Clone, or copies
			// will stop comparing equal.
			if (lhs.Name == rhs.Name && lhs.m_allow_bloom == rhs.m_allow_bloom && lhs.m_no_specular_bloom == rhs.m_no_specular_bloom && lhs.m_allow_emissive_bloom == rhs.m_allow_emissive_bloom && lhs.m_alpha_test_function == rhs.m_alpha_test_function && lhs.m_alpha_final_multiply == rhs.m_alpha_final_multiply && lhs.m_alpha_test_threshold == rhs.m_alpha_test_threshold && lhs.AmbientColor == rhs.AmbientColor && lhs.m_ambient_light_scale == rhs.m_ambient_light_scale && lhs.m_apply_precipitation_offset == rhs.m_apply_precipitation_offset && lhs.m_assume_vertical_normal == rhs.m_assume_vertical_normal && lhs.m_blend_constant == rhs.m_blend_constant && lhs.m_bump_map_scale == rhs.m_bump_map_scale && lhs.m_destination_blend == rhs.m_destination_blend && lhs.m_detail_map_scale == rhs.m_detail_map_scale && lhs.DiffuseColor == rhs.DiffuseColor && lhs.m_double_sided == rhs.m_double_sided && lhs.EmissiveColor == rhs.EmissiveColor && lhs.m_emissive_mode == rhs.m_emissive_mode && lhs.m_force_texture_clamp == rhs.m_force_texture_clamp && lhs.m_force_texture_wrap == rhs.m_force_texture_wrap && lhs.m_is_specular == rhs.m_is_specular && lhs.m_no_shadow == rhs.m_no_shadow && lhs.m_no_z_write == rhs.m_no_z_write && lhs.m_precipitation == rhs.m_precipitation && lhs.m_precipitation_offset == rhs.m_precipitation_offset && lhs.m_prelit_vertices == rhs.m_prelit_vertices && lhs.m_reflection_scale == rhs.m_reflection_scale && lhs.m_set_final_alpha_render == rhs.m_set_final_alpha_render && lhs.m_skinned_mesh == rhs.m_skinned_mesh && lhs.m_source_blend == rhs.m_source_blend && lhs.m_specular_bloom_floor == rhs.m_specular_bloom_floor && lhs.SpecularColor == rhs.SpecularColor && lhs.m_specular_power == rhs.m_specular_power && lhs.m_use_global_environment_map == rhs.m_use_global_environment_map && lhs.m_volume_shadow == rhs.m_volume_shadow && lhs.m_z_test_alpha == rhs.m_z_test_alpha && lhs.m_z_write_alpha == rhs.m_z_write_alpha && lhs.m_blend_diffuse_by_diffuse_alpha == rhs.m_blend_diffuse_by_diffuse_alpha && lhs.m_blend_diffuse_by_inverse_specular_alpha == rhs.m_blend_diffuse_by_inverse_specular_alpha && lhs.m_blend_environment_by_inverse_diffuse_alpha == rhs.m_blend_environment_by_inverse_diffuse_alpha && lhs.m_blend_environment_by_specular_alpha == rhs.m_blend_environment_by_specular_alpha && lhs.m_bloom_material_by_copying == rhs.m_bloom_material_by_copying && lhs.m_bloom_material_modulating_by_alpha == rhs.m_bloom_material_modulating_by_alpha && lhs.m_fresnel_diffuse == rhs.m_fresnel_diffuse && lhs.m_fresnel_reflection == rhs.m_fresnel_reflection && lhs.m_fresnel_specular == rhs.m_fresnel_specular && lhs.m_zbias == rhs.m_zbias && lhs.m_specular_map_power_scale == rhs.m_specular_map_power_scale && lhs.m_script == rhs.m_script && lhs.DetailColor == rhs.DetailColor && lhs.m_temperature_scale == rhs.m_temperature_scale && lhs.m_detail_offset_u == rhs.m_detail_offset_u && lhs.m_detail_offset_v == rhs.m_detail_offset_v && lhs.m_detail_rotation == rhs.m_detail_rotation && lhs.m_detail_scale_v == rhs.m_detail_scale_v && lhs.m_detail_blend_weight == rhs.m_detail_blend_weight && lhs.DiffuseUVChannel == rhs.DiffuseUVChannel && lhs.SpecularUVChannel == rhs.SpecularUVChannel && lhs.DetailUVChannel == rhs.DetailUVChannel && lhs.BumpUVChannel == rhs.BumpUVChannel && lhs.EmissiveUVChannel == rhs.EmissiveUVChannel && lhs.MetallicUVChannel == rhs.MetallicUVChannel && lhs.UseEmissiveMapAlphaAsHeatMap == rhs.UseEmissiveMapAlphaAsHeatMap && lhs.UseDetailAlphaAsBlendMask == rhs.UseDetailAlphaAsBlendMask && lhs.MaskDiffuseBlendsByDetailBlendMask == rhs.MaskDiffuseBlendsByDetailBlendMask && lhs.MaskByDetailBlendMask == rhs.MaskByDetailBlendMask && lhs.DetailBlendMode == rhs.DetailBlendMode && lhs.Draped == rhs.Draped && lhs.IsPBRMaterial == rhs.IsPBRMaterial && lhs.Metallic == rhs.Metallic && lhs.Smoothness == rhs.Smoothness && lhs.m_alpha_mode == rhs.m_alpha_mode && lhs.AlphaToCoverage == rhs.AlphaToCoverage && lhs.MetallicHasOcclusion == rhs.MetallicHasOcclusion && lhs.MetallicHasReflectance == rhs.MetallicHasReflectance && lhs.SmoothnessSource == rhs.SmoothnessSource && lhs.NormalScaleY == rhs.NormalScaleY && lhs.DiffuseTexture == rhs.DiffuseTexture && lhs.SpecularTexture == rhs.SpecularTexture && lhs.BumpTexture == rhs.BumpTexture && lhs.FresnelTexture == rhs.FresnelTexture && lhs.EnvironmentTexture == rhs.EnvironmentTexture && lhs.MetalSmoothAOTexture == rhs.MetalSmoothAOTexture && lhs.DetailTexture == rhs.DetailTexture && lhs.EmissiveTexture == rhs.EmissiveTexture && lhs.VisibilityRange == rhs.VisibilityRange && lhs.HasSeasonalTextures == rhs.HasSeasonalTextures && lhs.MaterialType == rhs.MaterialType && lhs.FresnelFactor == rhs.FresnelFactor && lhs.FresnelOpacityOffset == rhs.FresnelOpacityOffset && lhs.GlassReflectionMaskFactor == rhs.GlassReflectionMaskFactor && lhs.GlassDeformationFactor == rhs.GlassDeformationFactor && lhs.DetailNormalTexture == rhs.DetailNormalTexture && lhs.DetailMetalRoughAOTexture == rhs.DetailMetalRoughAOTexture && lhs.DetailBlendMaskTexture == rhs.DetailBlendMaskTexture && lhs.DetailNormalScale == rhs.DetailNormalScale && lhs.DetailBlendThreshold == rhs.DetailBlendThreshold && lhs.AOUseUV2 == rhs.AOUseUV2 && lhs.ClampUVX == rhs.ClampUVX && lhs.ClampUVY == rhs.ClampUVY && lhs.ClampUVZ == rhs.ClampUVZ && lhs.BaseColorBlendFactor == rhs.BaseColorBlendFactor && lhs.MetallicBlendFactor == rhs.MetallicBlendFactor && lhs.RoughnessBlendFactor == rhs.RoughnessBlendFactor && lhs.NormalBlendFactor == rhs.NormalBlendFactor && lhs.EmissiveBlendFactor == rhs.EmissiveBlendFactor && lhs.OcclusionBlendFactor == rhs.OcclusionBlendFactor && lhs.AnisotropicDirectionTexture == rhs.AnisotropicDirectionTexture && lhs.ClearCoatTexture == rhs.ClearCoatTexture && lhs.ParallaxScale == rhs.ParallaxScale && lhs.RoomSizeXScale == rhs.RoomSizeXScale && lhs.RoomSizeYScale == rhs.RoomSizeYScale && lhs.RoomNumberXY == rhs.RoomNumberXY && lhs.Corridor == rhs.Corridor && lhs.BehindWindowTexture == rhs.BehindWindowTexture && lhs.RoadMaterial == rhs.RoadMaterial && lhs.CollisionMaterial == rhs.CollisionMaterial && lhs.RainDropScale == rhs.RainDropScale && lhs.Wiper1State == rhs.Wiper1State && lhs.Wiper2State == rhs.Wiper2State && lhs.Wiper3State == rhs.Wiper3State && lhs.Wiper4State == rhs.Wiper4State && lhs.WiperMaskTexture == rhs.WiperMaskTexture && lhs.EmissiveFactor == rhs.EmissiveFactor)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Field-by-field copy with colors deep-cloned, so editing a clone's color does not touch
		/// the source. Texture properties go through their setters, so names are re-normalized; an
		/// already normalized name comes back unchanged.
		/// </summary>
		public Material Clone()
		{
			// The initializer runs on a freshly constructed Material, so anything not listed keeps
			// the constructor's value: SSSColor comes back white and NormalMetalness false.
			// AlphaMode is assigned before m_alpha_test_function and m_z_test_alpha; its setter
			// rewrites both, and the raw copies that follow restore the source values. Moving
			// AlphaMode after them would replace those values with the setter's Mask or Never
			// choice.
			return new Material
			{
				Name = Name,
				m_allow_bloom = m_allow_bloom,
				m_no_specular_bloom = m_no_specular_bloom,
				m_allow_emissive_bloom = m_allow_emissive_bloom,
				AlphaMode = AlphaMode,
				m_alpha_test_function = m_alpha_test_function,
				m_alpha_final_multiply = m_alpha_final_multiply,
				m_alpha_test_threshold = m_alpha_test_threshold,
				AmbientColor = AmbientColor.Clone(),
				m_ambient_light_scale = m_ambient_light_scale,
				m_apply_precipitation_offset = m_apply_precipitation_offset,
				m_assume_vertical_normal = m_assume_vertical_normal,
				m_blend_constant = m_blend_constant,
				m_bump_map_scale = m_bump_map_scale,
				m_destination_blend = m_destination_blend,
				m_detail_map_scale = m_detail_map_scale,
				DiffuseColor = DiffuseColor.Clone(),
				m_double_sided = m_double_sided,
				EmissiveColor = EmissiveColor.Clone(),
				m_emissive_mode = m_emissive_mode,
				m_force_texture_clamp = m_force_texture_clamp,
				m_force_texture_wrap = m_force_texture_wrap,
				m_is_specular = m_is_specular,
				m_no_shadow = m_no_shadow,
				m_no_z_write = m_no_z_write,
				m_precipitation = m_precipitation,
				m_precipitation_offset = m_precipitation_offset,
				m_prelit_vertices = m_prelit_vertices,
				m_reflection_scale = m_reflection_scale,
				m_set_final_alpha_render = m_set_final_alpha_render,
				m_skinned_mesh = m_skinned_mesh,
				m_source_blend = m_source_blend,
				m_specular_bloom_floor = m_specular_bloom_floor,
				SpecularColor = SpecularColor.Clone(),
				m_specular_power = m_specular_power,
				DiffuseTexture = DiffuseTexture,
				SpecularTexture = SpecularTexture,
				EmissiveTexture = EmissiveTexture,
				DetailTexture = DetailTexture,
				FresnelTexture = FresnelTexture,
				EnvironmentTexture = EnvironmentTexture,
				BumpTexture = BumpTexture,
				MetalSmoothAOTexture = MetalSmoothAOTexture,
				m_use_global_environment_map = m_use_global_environment_map,
				m_volume_shadow = m_volume_shadow,
				m_z_test_alpha = m_z_test_alpha,
				m_z_write_alpha = m_z_write_alpha,
				m_blend_diffuse_by_diffuse_alpha = m_blend_diffuse_by_diffuse_alpha,
				m_blend_diffuse_by_inverse_specular_alpha = m_blend_diffuse_by_inverse_specular_alpha,
				m_blend_environment_by_inverse_diffuse_alpha = m_blend_environment_by_inverse_diffuse_alpha,
				m_blend_environment_by_specular_alpha = m_blend_environment_by_specular_alpha,
				m_bloom_material_by_copying = m_bloom_material_by_copying,
				m_bloom_material_modulating_by_alpha = m_bloom_material_modulating_by_alpha,
				m_fresnel_diffuse = m_fresnel_diffuse,
				m_fresnel_reflection = m_fresnel_reflection,
				m_fresnel_specular = m_fresnel_specular,
				m_zbias = m_zbias,
				m_specular_map_power_scale = m_specular_map_power_scale,
				m_script = m_script,
				DetailColor = DetailColor.Clone(),
				m_temperature_scale = m_temperature_scale,
				m_detail_offset_u = m_detail_offset_u,
				m_detail_offset_v = m_detail_offset_v,
				m_detail_rotation = m_detail_rotation,
				m_detail_scale_v = m_detail_scale_v,
				m_detail_blend_weight = m_detail_blend_weight,
				DiffuseUVChannel = DiffuseUVChannel,
				SpecularUVChannel = SpecularUVChannel,
				DetailUVChannel = DetailUVChannel,
				BumpUVChannel = BumpUVChannel,
				EmissiveUVChannel = EmissiveUVChannel,
				MetallicUVChannel = MetallicUVChannel,
				UseEmissiveMapAlphaAsHeatMap = UseEmissiveMapAlphaAsHeatMap,
				UseDetailAlphaAsBlendMask = UseDetailAlphaAsBlendMask,
				MaskDiffuseBlendsByDetailBlendMask = MaskDiffuseBlendsByDetailBlendMask,
				MaskByDetailBlendMask = MaskByDetailBlendMask,
				DetailBlendMode = DetailBlendMode,
				Draped = Draped,
				IsPBRMaterial = IsPBRMaterial,
				Metallic = Metallic,
				Smoothness = Smoothness,
				AlphaToCoverage = AlphaToCoverage,
				MetallicHasOcclusion = MetallicHasOcclusion,
				MetallicHasReflectance = MetallicHasReflectance,
				SmoothnessSource = SmoothnessSource,
				NormalScaleY = NormalScaleY,
				VisibilityRange = VisibilityRange,
				HasSeasonalTextures = HasSeasonalTextures,
				MaterialType = MaterialType,
				FresnelFactor = FresnelFactor,
				FresnelOpacityOffset = FresnelOpacityOffset,
				GlassReflectionMaskFactor = GlassReflectionMaskFactor,
				GlassDeformationFactor = GlassDeformationFactor,
				DetailNormalTexture = DetailNormalTexture,
				DetailMetalRoughAOTexture = DetailMetalRoughAOTexture,
				DetailBlendMaskTexture = DetailBlendMaskTexture,
				DetailNormalScale = DetailNormalScale,
				DetailBlendThreshold = DetailBlendThreshold,
				AOUseUV2 = AOUseUV2,
				ClampUVX = ClampUVX,
				ClampUVY = ClampUVY,
				ClampUVZ = ClampUVZ,
				BaseColorBlendFactor = BaseColorBlendFactor,
				MetallicBlendFactor = MetallicBlendFactor,
				RoughnessBlendFactor = RoughnessBlendFactor,
				NormalBlendFactor = NormalBlendFactor,
				EmissiveBlendFactor = EmissiveBlendFactor,
				OcclusionBlendFactor = OcclusionBlendFactor,
				AnisotropicDirectionTexture = AnisotropicDirectionTexture,
				ClearCoatTexture = ClearCoatTexture,
				ParallaxScale = ParallaxScale,
				RoomSizeXScale = RoomSizeXScale,
				RoomSizeYScale = RoomSizeYScale,
				RoomNumberXY = RoomNumberXY,
				Corridor = Corridor,
				BehindWindowTexture = BehindWindowTexture,
				RoadMaterial = RoadMaterial,
				CollisionMaterial = CollisionMaterial,
				RainDropScale = RainDropScale,
				Wiper1State = Wiper1State,
				Wiper2State = Wiper2State,
				Wiper3State = Wiper3State,
				Wiper4State = Wiper4State,
				WiperMaskTexture = WiperMaskTexture,
				EmissiveFactor = EmissiveFactor
			};
		}

		/// <summary>
		/// Lists properties whose values differ, by reflection over every public property. The
		/// ColorDrawing wrappers and both name properties are skipped; alias properties such as
		/// AlbedoTexture, NormalTexture or Roughness still show up next to their backing property.
		/// The argument must not be null, because GetValue on a null target throws.
		/// </summary>
		public List<Varience> DetailedCompare(Material compareWith)
		{
			List<Varience> list = new List<Varience>();
			// GetProperties with no arguments returns the public properties, including the
			// grid-hidden Color ones, and does not promise declaration order, so callers should
			// not rely on the order of the returned list.
			PropertyInfo[] properties = GetType().GetProperties();
			foreach (PropertyInfo propertyInfo in properties)
			{
				// The skipped names cover the seven System.Drawing wrappers; the Color objects
				// behind them are still compared through the hidden DiffuseColor, AmbientColor and
				// similar properties. Unlike ==, this method also compares SSSColor and
				// NormalMetalness.
				if (!propertyInfo.Name.EndsWith("ColorDrawing") && propertyInfo.Name != "DisplayName" && propertyInfo.Name != "Name")
				{
					Varience varience = new Varience();
					varience.Prop = propertyInfo.Name;
					// Values come back boxed, so the later Equals call compares numbers, enums,
					// bools and strings by value rather than by reference.
					varience.valA = propertyInfo.GetValue(this, null);
					varience.valB = propertyInfo.GetValue(compareWith, null);
					// A property that is null on one side only counts as a difference; null on
					// both sides counts as equal.
					if (varience.valA == null || varience.valB == null)
					{
						if ((varience.valA == null && varience.valB != null) || (varience.valA != null && varience.valB == null))
						{
							list.Add(varience);
						}
					}
					else if (!varience.valA.Equals(varience.valB))
					{
						bool isDifferent = true;
						// Doubles within 0.001 of each other are treated as equal, so values that
						// drift through text or float round-trips are not reported. For example,
						// 0.5 and 0.5004 match; 0.5 and 0.502 do not.
						if (varience.valA is double && varience.valB is double && Math.Abs(Convert.ToDouble(varience.valA) - Convert.ToDouble(varience.valB)) < 0.001)
						{
							isDifferent = false;
						}
						// An int pair such as DetailBlendThreshold 3 against 4 is always reported,
						// because the tolerance above applies only when both boxes hold doubles.
						if (isDifferent)
						{
							list.Add(varience);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// The cast relies on TextureType values lining up with the slot indices used by the
		/// properties. A value outside 0–14 throws IndexOutOfRangeException.
		/// </summary>
		public string GetTexture(TextureType type)
		{
			return textures[(int)type];
		}

		/// <summary>
		/// Only eight of the fifteen slots are listed, in a fixed order, with empty names skipped.
		/// Duplicates are kept when two slots share a file.
		/// </summary>
		public List<string> GetTextures()
		{
			// Order: diffuse, specular, bump, detail, emissive, fresnel, environment, metallic.
			// Skipped empties shift positions, so code that needs a particular slot should call
			// GetTexture instead of indexing this list.
			List<string> list = new List<string>();
			if (DiffuseTexture != string.Empty)
			{
				list.Add(DiffuseTexture);
			}
			if (SpecularTexture != string.Empty)
			{
				list.Add(SpecularTexture);
			}
			if (BumpTexture != string.Empty)
			{
				list.Add(BumpTexture);
			}
			if (DetailTexture != string.Empty)
			{
				list.Add(DetailTexture);
			}
			if (EmissiveTexture != string.Empty)
			{
				list.Add(EmissiveTexture);
			}
			if (FresnelTexture != string.Empty)
			{
				list.Add(FresnelTexture);
			}
			if (EnvironmentTexture != string.Empty)
			{
				list.Add(EnvironmentTexture);
			}
			if (MetalSmoothAOTexture != string.Empty)
			{
				list.Add(MetalSmoothAOTexture);
			}
			return list;
		}

		/// <summary>
		/// Normalizes a texture file name before it is stored in a slot. Steps, in order:
		/// lower-case, trim NULs, spaces and quotes, cut at the first embedded NUL, replace invalid
		/// path characters with '_', clean the file-name part, cap the length at 246 characters,
		/// then re-trim each piece. A null input throws on ToLower, so callers must pass a string;
		/// an empty or all-whitespace input comes back as "".
		/// </summary>
		private string TrimTextureFilename(string fileIn)
		{
			// Lower-casing here means every stored name is lower case. Equality, ReplaceTexture
			// and HasTextures all compare against these stored values with case-sensitive string
			// comparison.
			fileIn = fileIn.ToLower().Trim(default(char), ' ', '"');
			// Names read from binary formats can carry a fixed-width buffer padded with NULs. Trim
			// only removes them at the ends, so the name is also cut at the first inner NUL.
			if (fileIn.IndexOf('\0') != -1)
			{
				// For example a buffer holding "roof.dds", a NUL and leftover bytes keeps only
				// "roof.dds".
				fileIn = fileIn.Substring(0, fileIn.IndexOf('\0'));
			}
			// Invalid path characters are replaced before Path.GetDirectoryName and
			// Path.GetFileName run. On this framework those calls throw ArgumentException for such
			// characters.
			if (fileIn.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
			{
				char[] invalidPathChars = Path.GetInvalidPathChars();
				foreach (char oldChar in invalidPathChars)
				{
					fileIn = fileIn.Replace(oldChar, '_');
				}
			}
			// An empty name returns early, because Path.Combine and GetDirectoryName on "" would
			// not give back "".
			if (fileIn.Length == 0)
			{
				return fileIn;
			}
			// For a bare name such as "wall.dds" the directory comes back empty, and Path.Combine
			// with an empty first part returns the file name alone.
			string directoryName = Path.GetDirectoryName(fileIn);
			string text = Path.GetFileName(fileIn);
			// Only the file-name part goes through RemoveIllegalChars; the directory part is kept
			// as it was. Spaces inside the name are kept (stripSpaces: false).
			text = RemoveIllegalChars.FromString(text, stripSpaces: false);
			fileIn = Path.Combine(directoryName, text);
			// The extension is captured before truncation, so a name cut at 246 characters keeps
			// its original extension. For example, a 260-character "…\\x.dds" becomes the first
			// 246 characters minus their own extension, plus ".dds".
			string extension = Path.GetExtension(fileIn);
			// The 246-character cap keeps the rebuilt path, with extension and separator, within
			// the classic 260-character Windows path limit.
			if (fileIn.Length > 246)
			{
				fileIn = fileIn.Substring(0, 246);
			}
			// Recomputed from the possibly truncated string; when nothing was cut these match the
			// earlier values.
			directoryName = Path.GetDirectoryName(fileIn);
			text = Path.GetFileNameWithoutExtension(fileIn);
			// The directory and file are rebuilt with a backslash and trimmed again, because
			// truncation may leave a trailing space or quote. A relative name with no directory is
			// returned as file plus extension only.
			if (directoryName != null && directoryName.Length > 0)
			{
				// The separator between directory and file name is always a backslash here,
				// whatever the input used. Trace: "  \"Tex\\Wall.DDS\"  " is lower-cased and
				// trimmed to tex\wall.dds, split into "tex" and "wall.dds", and rebuilt as "tex",
				// a backslash, the cleaned stem and ".dds".
				return directoryName.Trim(default(char), ' ', '"') + "\\" + text.Trim(default(char), ' ', '"') + extension.Trim(default(char), ' ', '"');
			}
			return text.Trim(default(char), ' ', '"') + extension.Trim(default(char), ' ', '"');
		}

		/// <summary>
		/// Replaces slots whose stored name matches fromTex exactly. toTex is stored as given, with
		/// no normalization. A name starting with the old file stem has every occurrence of the
		/// stem replaced, and the whole name is upper-cased as a side effect.
		/// </summary>
		public void ReplaceTexture(string fromTex, string toTex)
		{
			for (int i = 0; i < 15; i++)
			{
				// Exact, case-sensitive match against the stored lower-case name, so fromTex
				// should be given in normalized form, for example "wall.dds" rather than
				// "Wall.DDS".
				if (textures[i] == fromTex)
				{
					textures[i] = toTex;
				}
			}
			// Runs whether or not any slot matched, so a name can be renamed even when no texture
			// changed.
			if (Name != null)
			{
				// Example: slot "wall.dds", Name "wall_01", fromTex "wall.dds", toTex "brick.dds"
				// gives stems WALL and BRICK; WALL_01 starts with WALL, so Name becomes BRICK_01.
				string fromStem = Path.GetFileNameWithoutExtension(fromTex).ToUpper();
				string toStem = Path.GetFileNameWithoutExtension(toTex).ToUpper();
				string upperName = Name.ToUpper();
				// StartsWith with an empty stem is always true, and Replace with an empty old
				// value throws ArgumentException. An empty fromTex therefore needs a null Name to
				// be safe.
				if (upperName.StartsWith(fromStem))
				{
					Name = upperName.Replace(fromStem, toStem);
				}
			}
		}

		/// <summary>
		/// Plain substring replacement on every slot, with no normalization. Lower-case slot values
		/// mean an upper-case from only matches where the text was set without the setter.
		/// </summary>
		public void ReplaceInTextureName(string from, string to)
		{
			for (int i = 0; i < 15; i++)
			{
				// For example from "_summer" and to "_winter" turn "roof_summer.dds" into
				// "roof_winter.dds" and leave empty slots empty. A null from throws
				// ArgumentNullException and an empty one ArgumentException, both from
				// String.Replace.
				textures[i] = textures[i].Replace(from, to);
			}
		}

		public bool IsVCTexture()
		{
			// Tests the diffuse slot only; the other fourteen slots are not looked at.
			return IsVCTexture(DiffuseTexture);
		}

		/// <summary>
		/// "$" names with no extension are treated as VC textures. Extension test uses Path, so
		/// invalid path characters throw.
		/// </summary>
		public static bool IsVCTexture(string mTexture)
		{
			bool result = false;
			// Examples: "$panel" is true; "$panel.bmp" and "panel" are false. A null argument
			// throws NullReferenceException at StartsWith.
			if (mTexture.StartsWith("$") && Path.GetExtension(mTexture) == "")
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Inserts "_suffix" before the extension, so "a.dds" with "fall" gives "a_fall.dds".
		/// Replace hits every occurrence of the extension text; with no extension, Replace("")
		/// throws, unless the suffix is empty, which returns early.
		/// </summary>
		public string SuffixTexture(string suffix)
		{
			string extension = Path.GetExtension(DiffuseTexture);
			if (suffix.Length == 0)
			{
				return DiffuseTexture;
			}
			// The result is only returned; the diffuse slot itself is not changed.
			return DiffuseTexture.Replace(extension, string.Format("_{0}{1}", suffix, extension));
		}

		public void RemoveTextures()
		{
			// Resets to empty strings rather than null, keeping the slot rule the other texture
			// methods rely on; Name and all non-texture settings are left as they were.
			for (int i = 0; i < textures.Length; i++)
			{
				textures[i] = string.Empty;
			}
		}

		/// <summary>
		/// Forces the Z-bias sign by target: positive for PBR materials and for FS2004/FSX,
		/// negative for all other versions. Zero stays zero.
		/// </summary>
		public void CheckZBiasSign(FSVersion version)
		{
			// Example: a PBR material with ZBias -2 becomes 2 whatever the version; a non-PBR
			// material for FSX with -3 becomes 3; a non-PBR material for any other version with 4
			// becomes -4.
			if (IsPBRMaterial)
			{
				if (ZBias < 0.0)
				{
					ZBias = 0.0 - ZBias;
				}
			}
			else if (version == FSVersion.FS2004 || version == FSVersion.FSX)
			{
				if (ZBias < 0.0)
				{
					ZBias = 0.0 - ZBias;
				}
			}
			else if (ZBias > 0.0)
			{
				ZBias = 0.0 - ZBias;
			}
		}

		public void ClearName()
		{
			// Afterwards DisplayName falls back to the diffuse texture stem or the color hex, even
			// when the UseMaterialName setting is on.
			Name = null;
		}

		[Description("Detail texture X scale.")]
		[Category("PBR")]
		[DisplayName("Detail scale X")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public double DetailScaleX
		{
			// Shares its field with DetailMapScale.
			get
			{
				return m_detail_map_scale;
			}
			set
			{
				m_detail_map_scale = value;
			}
		}

		[Description("Detail texture Y scale.")]
		[Category("PBR")]
		[DisplayName("Detail scale Y")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public double DetailScaleY
		{
			// Shares its field with DetailScaleV.
			get
			{
				return m_detail_scale_v;
			}
			set
			{
				m_detail_scale_v = value;
			}
		}

		[Description("Normal texture X scale.")]
		[Category("PBR")]
		[DisplayName("Normal scale X")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public double NormalScaleX
		{
			// Shares its field with BumpMapScale.
			get
			{
				return m_bump_map_scale;
			}
			set
			{
				m_bump_map_scale = value;
			}
		}

		/// <summary>
		/// The only normal scale with its own backing; it starts at 1.0 from the constructor.
		/// </summary>
		[Description("Normal texture Y scale.")]
		[Category("PBR")]
		[DisplayName("Normal scale Y")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public double NormalScaleY { get; set; }

		/// <summary>
		/// Starts as Standard, set in the constructor, rather than the enum's zero value.
		/// </summary>
		[Description("Material type.")]
		[Category("MSFS")]
		[DisplayName("Material type")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType]
		public MaterialType MaterialType { get; set; }

		/// <summary>
		/// None of the MSFS fresnel and glass factors is set by the constructor, so each starts at
		/// 0.
		/// </summary>
		[Description("Fresnel factor.")]
		[Category("MSFS")]
		[DisplayName("Fresnel factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade
		})]
		public double FresnelFactor { get; set; }

		[Description("Fresnel opacity offset.")]
		[Category("MSFS")]
		[DisplayName("Fresnel opacity offset")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade
		})]
		public double FresnelOpacityOffset { get; set; }

		[Description("Glass reflection mask factor.")]
		[Category("MSFS")]
		[DisplayName("Glass reflection mask factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass
		})]
		public double GlassReflectionMaskFactor { get; set; }

		[Description("Glass deformation factor.")]
		[Category("MSFS")]
		[DisplayName("Glass deformation factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass
		})]
		public double GlassDeformationFactor { get; set; }

		/// <summary>
		/// An int, so DetailedCompare reports any difference in it; its 0.001 tolerance applies
		/// only to doubles.
		/// </summary>
		[Description("Detail blend threshold.")]
		[Category("Detail texture")]
		[DisplayName("Detail blend threshold")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
			})]
		public int DetailBlendThreshold { get; set; }

		[Description("Detail normal scale.")]
		[Category("Detail texture")]
		[DisplayName("Detail normal scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
			})]
		public double DetailNormalScale { get; set; }

		[Description("AO texture uses second texture coordinates.")]
		[Category("UV options")]
		[DisplayName("AO use UV2")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public bool AOUseUV2 { get; set; }

		[Description("Clamp UV coordinates X.")]
		[Category("UV options")]
		[DisplayName("Clamp UV X")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public bool ClampUVX { get; set; }

		[Description("Clamp UV coordinates Y.")]
		[Category("UV options")]
		[DisplayName("Clamp UV Y")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public bool ClampUVY { get; set; }

		[Description("Clamp UV coordinates Z.")]
		[Category("UV options")]
		[DisplayName("Clamp UV Z")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
		})]
		public bool ClampUVZ { get; set; }

		[Description("Day/night switch.")]
		[Category("MSFS")]
		[DisplayName("Day/night switch")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Standard
			})]
		public bool DayNightSwitch
		{
			// Shares the emissive-mode field. Clearing the switch sets Additive and loses any
			// other mode.
			get
			{
				// For example an EmissiveMode of BlendUserControlled reads false here, and setting
				// false then turns it into Additive.
				return m_emissive_mode == EEmissiveMode.AdditiveNightOnly;
			}
			set
			{
				m_emissive_mode = (value ? EEmissiveMode.AdditiveNightOnly : EEmissiveMode.Additive);
			}
		}

		/// <summary>
		/// All six blend-buffer factors start at 0; the constructor does not touch them.
		/// </summary>
		[Description("Base color blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Base color blend factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted
			})]
		public double BaseColorBlendFactor { get; set; }

		[Description("Metallic blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Metallic blend factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted
			})]
		public double MetallicBlendFactor { get; set; }

		[Description("Roughness blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Roughness blend factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted
			})]
		public double RoughnessBlendFactor { get; set; }

		[Description("Normal blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Normal blend factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted
			})]
		public double NormalBlendFactor { get; set; }

		[Description("Emissive blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Emissive blend factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted
			})]
		public double EmissiveBlendFactor { get; set; }

		[Description("Occlusion blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Occlusion blend factor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted
			})]
		public double OcclusionBlendFactor { get; set; }

		/// <summary>
		/// The parallax values start at 0 and Corridor starts false; none is set by the
		/// constructor.
		/// </summary>
		[Description("Parallax scale.")]
		[Category("Parallax")]
		[DisplayName("Parallax scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.ParallaxWindow
			})]
		public double ParallaxScale { get; set; }

		[Description("Room size X scale.")]
		[Category("Parallax")]
		[DisplayName("Room size X scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.ParallaxWindow
			})]
		public double RoomSizeXScale { get; set; }

		[Description("Room size Y scale.")]
		[Category("Parallax")]
		[DisplayName("Room size Y scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.ParallaxWindow
			})]
		public double RoomSizeYScale { get; set; }

		[Description("Room number XY.")]
		[Category("Parallax")]
		[DisplayName("Room number XY")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.ParallaxWindow
			})]
		public double RoomNumberXY { get; set; }

		[Description("Corridor.")]
		[Category("Parallax")]
		[DisplayName("Corridor")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.ParallaxWindow
			})]
		public bool Corridor { get; set; }

		[Description("Flag to indicate if the material is a road material.")]
		[Category("Gameplay param")]
		[DisplayName("Road material")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Anisotropic,
			MaterialType.Decal,
			MaterialType.Glass,
			MaterialType.Hair,
			MaterialType.Invisible,
			MaterialType.Porthole,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.FresnelFade,
			MaterialType.ParallaxWindow,
			MaterialType.GeoDecalFrosted,
			MaterialType.SSS
			})]
		public bool RoadMaterial { get; set; }

		/// <summary>
		/// The rain and wiper values are independent doubles that start at 0.
		/// </summary>
		[Description("Rain drop scale.")]
		[Category("Windshield")]
		[DisplayName("Rain drop scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Windshield
			})]
		public double RainDropScale { get; set; }

		[Description("Wiper 1 state.")]
		[Category("Windshield")]
		[DisplayName("Wiper 1 state")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Windshield
			})]
		public double Wiper1State { get; set; }

		[Description("Wiper 2 state.")]
		[Category("Windshield")]
		[DisplayName("Wiper 2 state")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Windshield
			})]
		public double Wiper2State { get; set; }

		[Description("Wiper 3 state.")]
		[Category("Windshield")]
		[DisplayName("Wiper 3 state")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Windshield
			})]
		public double Wiper3State { get; set; }

		[Description("Wiper 4 state.")]
		[Category("Windshield")]
		[DisplayName("Wiper 4 state")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Windshield
			})]
		public double Wiper4State { get; set; }

		/// <summary>
		/// Slot 14, the last of the fifteen slots.
		/// </summary>
		[Description("Wiper mask texture")]
		[Category("Windshield")]
		[DisplayName("Wiper mask texture")]
		[Browsable(true)]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Windshield
			})]
		public string WiperMaskTexture
		{
			get
			{
				return textures[14];
			}
			set
			{
				textures[14] = TrimTextureFilename(value);
			}
		}

		[Description("Flag to indicate if the material is a collision material.")]
		[Category("Gameplay param")]
		[DisplayName("Collision material")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Anisotropic,
			MaterialType.Decal,
			MaterialType.Glass,
			MaterialType.Hair,
			MaterialType.Invisible,
			MaterialType.Porthole,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.FresnelFade,
			MaterialType.ParallaxWindow,
			MaterialType.GeoDecalFrosted,
			MaterialType.SSS
			})]
		public bool CollisionMaterial { get; set; }

		[Browsable(false)]
		public int VisibilityRange { get; set; }

		/// <summary>
		/// The constructor sets false explicitly, the same value the bool default already gives.
		/// </summary>
		[Description("Flag to indicate if the material has seasonal textures, these are converted to visibility conditions on export.")]
		[Category("Season")]
		[DisplayName("HasSeasonalTextures")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR
		})]
		public bool HasSeasonalTextures { get; set; }

		/// <summary>
		/// The setter stores any sign; CheckZBiasSign is what aligns the sign with a target
		/// version.
		/// </summary>
		[Description("Additional Z-bias for the material. For FS2004 and FSX the value should be positive. For P3D v2 and higher it can also be negative. For PBR materials this property is also called decal order.")]
		[Category("Z-Bias")]
		[DisplayName("Z-Bias")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.FS2004,
			MaterialViewMode.FSX,
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.XPlane,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
		})]
		public double ZBias
		{
			get
			{
				return m_zbias;
			}
			set
			{
				m_zbias = value;
			}
		}

		[Description("Material script for the material (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Material script")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR
		})]
		public string Script
		{
			get
			{
				return m_script;
			}
			set
			{
				m_script = value;
			}
		}

		/// <summary>
		/// Shares no state with UseEmissiveMapAlphaAsHeatMap in this class; the two settings are
		/// stored apart.
		/// </summary>
		[Description("The temperature scalar value used by IR views. The default value is 1.0 and the accepted range is [0.0, 10.0]. This scalar is applied regardless of the Use Emissive Map Alpha as Heat Map check box value. This scalar allows developers to render objects completely black, completely white, or anywhere in between. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Temperature scale")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public double TemperatureScale
		{
			get
			{
				return m_temperature_scale;
			}
			set
			{
				m_temperature_scale = value;
			}
		}

		[Description("Detail offset U.")]
		[Category("Detail texture")]
		[DisplayName("Detail offset U")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
			})]
		public double DetailOffsetU
		{
			get
			{
				return m_detail_offset_u;
			}
			set
			{
				m_detail_offset_u = value;
			}
		}

		[Description("Detail offset V.")]
		[Category("Detail texture")]
		[DisplayName("Detail offset V")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
			})]
		public double DetailOffsetV
		{
			get
			{
				return m_detail_offset_v;
			}
			set
			{
				m_detail_offset_v = value;
			}
		}

		[Description("Detail rotation.")]
		[Category("Detail texture")]
		[DisplayName("Detail rotation")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public double DetailRotation
		{
			get
			{
				return m_detail_rotation;
			}
			set
			{
				m_detail_rotation = value;
			}
		}

		/// <summary>
		/// Same storage as DetailScaleY, so the P3D v4 and the PBR detail Y scale always agree.
		/// </summary>
		[Description("Detail scale V.")]
		[Category("Detail texture")]
		[DisplayName("Detail scale V")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public double DetailScaleV
		{
			get
			{
				return m_detail_scale_v;
			}
			set
			{
				m_detail_scale_v = value;
			}
		}

		[Description("Detail blend weight (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Detail blend weight")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public double DetailBlendWeight
		{
			get
			{
				return m_detail_blend_weight;
			}
			set
			{
				m_detail_blend_weight = value;
			}
		}

		/// <summary>
		/// These P3D v4 flags start false; the constructor leaves them at the bool default.
		/// </summary>
		[Description("This check box will cause the emissive map alpha channel to be used as the heat map in an IR view. Checking this setting will override the rendered color with the emissive map alpha channel value. This setting may be used in conjunction with the Temperature Scale property but is not required. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Use Emissive Map Alpha As Heat Map")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public bool UseEmissiveMapAlphaAsHeatMap { get; set; }

		[Description("Whether or not the detail texture's alpha channel will be used as a mask. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Use Detail Alpha As Blend Mask")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public bool UseDetailAlphaAsBlendMask { get; set; }

		[Description("Whether or not to mask diffuse blends with detail blend mask and use detail color alpha. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Mask diffuse blends by detail blend mask")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public bool MaskDiffuseBlendsByDetailBlendMask { get; set; }

		[Description("Whether or not to mask final alpha blend with detail blend mask and use detail color alpha. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Mask by detail blend mask")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public bool MaskByDetailBlendMask { get; set; }

		[Description("The blend mode of the detail map. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Detail blend mode")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public EDetailBlend DetailBlendMode { get; set; }

		/// <summary>
		/// Each UV channel starts at 1 from the constructor; the setters do no range check.
		/// </summary>
		[Description("Diffuse UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Diffuse UV channel")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR
		})]
		public int DiffuseUVChannel { get; set; }

		[Description("Detail UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Detail UV channel")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR
		})]
		public int DetailUVChannel { get; set; }

		[Description("Specular UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Specular UV channel")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4
		})]
		public int SpecularUVChannel { get; set; }

		[Description("Bump UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Bump UV channel")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR
		})]
		public int BumpUVChannel { get; set; }

		[Description("Emissive UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Emissive UV channel")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv4,
			MaterialViewMode.P3Dv44_PBR
		})]
		public int EmissiveUVChannel { get; set; }

		[Description("Metallic UV channel (Prepar3D v4 only).")]
		[Category("PBR")]
		[DisplayName("Metallic UV channel")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public int MetallicUVChannel { get; set; }

		[Description("Drape the object over the terrain")]
		[Category("X-Plane")]
		[DisplayName("Draped")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.XPlane
		})]
		public bool Draped { get; set; }

		/// <summary>
		/// Left out of == and Clone, so a clone has it false and still compares equal;
		/// DetailedCompare does see it.
		/// </summary>
		[Description("Use the blue channel of the normal map to set base reflectance (how much light is reflected off of the surface at an orthogonal angle). ")]
		[Category("X-Plane")]
		[DisplayName("Normal metalness")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.XPlane
		})]
		public bool NormalMetalness { get; set; }

		/// <summary>
		/// Starts false. CheckZBiasSign reads it before the version, so a PBR material always ends
		/// up with a non-negative ZBias there.
		/// </summary>
		[Description("Flag to indicate this is a PBR material or a normal FSX/P3D material.")]
		[Category("PBR")]
		[DisplayName("Is PBR material")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS,
			MaterialViewMode.XPlane
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public bool IsPBRMaterial { get; set; }

		/// <summary>
		/// Starts at 1.0 from the constructor; the 0.0–1.0 range in the description is not
		/// enforced.
		/// </summary>
		[Description("Metalic level of material (between 0.0 and 1.0).")]
		[Category("PBR")]
		[DisplayName("Metallic")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public double Metallic { get; set; }

		/// <summary>
		/// Starts at 0, so Roughness starts at 1.0; only P3D PBR shows it, while MSFS edits it
		/// through Roughness.
		/// </summary>
		[Description("Smoothness level of material (between 0.0 and 1.0).")]
		[Category("PBR")]
		[DisplayName("Smoothness")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public double Smoothness { get; set; }

		[Description("Roughness level of material (between 0.0 and 1.0).")]
		[Category("PBR")]
		[DisplayName("Roughness")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.Glass,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Hair,
			MaterialType.Porthole,
			MaterialType.ParallaxWindow
			})]
		public double Roughness
		{
			// Stored as smoothness; roughness is its complement. For example, smoothness 0.3 shows
			// as roughness 0.7.
			get
			{
				return 1.0 - Smoothness;
			}
			set
			{
				// Values outside 0–1 pass straight through: Roughness 1.5 stores Smoothness -0.5.
				Smoothness = 1.0 - value;
			}
		}

		[Description("Render mode.")]
		[Category("PBR")]
		[DisplayName("Render mode")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public ERenderMode RenderMode
		{
			get
			{
				// Dither has no render mode and reads as Opaque. Writing it back through
				// RenderMode sets Opaque.
				switch (AlphaMode)
				{
				case EAlphaMode.Mask:
					return ERenderMode.Masked;
				case EAlphaMode.Blend:
					return ERenderMode.Translucent;
				default:
					return ERenderMode.Opaque;
				}
			}
			set
			{
				switch (value)
				{
				case ERenderMode.Masked:
					// Goes through the AlphaMode setter, so choosing Masked also turns on z-test
					// alpha with Greater, and any other render mode clears both.
					AlphaMode = EAlphaMode.Mask;
					break;
				case ERenderMode.Translucent:
					AlphaMode = EAlphaMode.Blend;
					break;
				default:
					AlphaMode = EAlphaMode.Opaque;
					break;
				}
			}
		}

		[Description("Alpha mode.")]
		[Category("PBR")]
		[DisplayName("Alpha mode")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.Hair,
			MaterialType.ParallaxWindow
			})]
		public EAlphaMode AlphaMode
		{
			get
			{
				return m_alpha_mode;
			}
			// Setting the alpha mode also drives the legacy alpha test. Mask turns on z-test and
			// Greater; every other mode turns them off with Never, discarding earlier values.
			set
			{
				m_alpha_mode = value;
				if (m_alpha_mode == EAlphaMode.Mask)
				{
					m_z_test_alpha = true;
					m_alpha_test_function = EAlphaTest.Greater;
				}
				else
				{
					// Example: after SetDefaultTransparent (Blend, Greater, z-test on), assigning
					// Blend again through this setter ends with Never and z-test off, while the
					// blend pair stays SrcAlpha/InvSrcAlpha.
					m_z_test_alpha = false;
					m_alpha_test_function = EAlphaTest.Never;
				}
			}
		}

		[Description("The threshold at which the albedo alpha will be rejected from rendering.")]
		[Category("PBR")]
		[DisplayName("Masked threshold")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR,
			MaterialViewMode.MSFS
		})]
		[MSFSMaterialType(new MaterialType[]
			{
			MaterialType.FresnelFade,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.Hair,
			MaterialType.ParallaxWindow
			})]
		public double MaskedThreshold
		{
			// Shares its field with AlphaTestThreshold.
			get
			{
				return m_alpha_test_threshold;
			}
			set
			{
				m_alpha_test_threshold = value;
			}
		}

		/// <summary>
		/// Independent of AlphaMode; no setter here changes it when the alpha mode changes.
		/// </summary>
		[Description("Uses the alpha channel to determine if the masked section should be visible or not, allows for anti-aliasing support on masked materials. You will still want to set a masked threshold to use for shadow support.")]
		[Category("PBR")]
		[DisplayName("Alpha to coverage")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public bool AlphaToCoverage { get; set; }

		[Description("Check this box if the metallic map being used has ambient occlusion in it's green channel.")]
		[Category("PBR")]
		[DisplayName("Metallic has occlusion")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public bool MetallicHasOcclusion { get; set; }

		[Description("Check this box if the metallic map being used has specular reflectance in it's blue channel (P3D v5 only).")]
		[Category("PBR")]
		[DisplayName("Metallic has reflectance")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public bool MetallicHasReflectance { get; set; }

		[Description("SmoothnessSource.")]
		[Category("PBR")]
		[DisplayName("Smoothness source")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public ESmoothnessSource SmoothnessSource { get; set; }

		[Description("This determines how the night texture is rendered.")]
		[Category("PBR")]
		[DisplayName("Emissive Mode")]
		[Browsable(true)]
		[SupportedViewMode(new MaterialViewMode[]
		{
			MaterialViewMode.P3Dv44_PBR
		})]
		public EEmissiveModePbr EmissiveModePbr
		{
			// Only AdditiveNightOnly maps to night-only. Every other legacy emissive mode reads as
			// Additive, and setting Additive discards modes such as Blend.
			get
			{
				if (EmissiveMode == EEmissiveMode.AdditiveNightOnly)
				{
					return EEmissiveModePbr.AdditiveNightOnly;
				}
				return EEmissiveModePbr.Additive;
			}
			set
			{
				if (value == EEmissiveModePbr.Additive)
				{
					// Goes through EmissiveMode, which writes m_emissive_mode, so DayNightSwitch
					// then reads false as well.
					EmissiveMode = EEmissiveMode.Additive;
				}
				else
				{
					EmissiveMode = EEmissiveMode.AdditiveNightOnly;
				}
			}
		}
	}
}
