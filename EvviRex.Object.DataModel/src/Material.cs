/*
 * Holds one renderable material as a flat, mutable set of settings that a property grid edits,
 * with texture references kept in a fixed slot array and colours held as Color objects. The
 * texture properties and SetTexture pass each name through TrimTextureFilename, so stored names
 * are lower-case, trimmed and joined with a backslash, and the empty string marks an unset slot.
 * Several properties are coupled rather than independent: SourceBlend can force AlphaMode,
 * AlphaMode rewrites ZTestAlpha and AlphaTestFunction, and aliases such as BumpTexture, Roughness
 * or DayNightSwitch read and write other storage. Because of this coupling, the assignment order
 * in the constructor, Clone and SetDefaultTransparent decides the final state. The == operator
 * compares a long fixed list of values, while DetailedCompare walks the public properties by
 * reflection to list the differences.
 */
namespace EvviRex.Object.DataModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.IO;
	using System.Linq;
	using EvviRex.Utils;
	using EvviRex.Utils.FS;
	using UITypeEditor = System.Windows.Forms.Design.FileNameEditor;

	/// <summary>
	/// Being sealed, GetType() always returns Material, so DetailedCompare only ever reflects over
	/// this exact property set and never over a subclass with extra state. Most members are
	/// auto-properties whose defaults come either from initializers or from the constructor body.
	/// The few with backing fields are the texture slots, the specular flag, the source blend and
	/// the alpha mode. Their getters or setters translate the stored value or trigger side effects
	/// on other properties, so changes there can affect several other members at once.
	/// </summary>
	public sealed class Material : IEquatable<Material>
	{
		/// <summary>
		/// There is one slot per TextureType value, and all texture properties index into this
		/// array. The constructor fills every slot with the empty string. Code such as
		/// ReplaceInTextureName calls methods on each entry, and HasTexture tests for empty, so
		/// slots must not be left null.
		/// </summary>
		private readonly string[] _textures = new string[23];
		/// <summary>
		/// This is stored inverted relative to NoBaseMaterialSpecular. A new material therefore has
		/// base specular on.
		/// </summary>
		private bool _isSpecular = true;
		/// <summary>
		/// EBlend starts at 1, so the default value 0 is not a named member. The field is given One
		/// explicitly, so a new material is not treated as blended.
		/// </summary>
		private EBlend _sourceBlend = EBlend.One;
		/// <summary>
		/// The default is Opaque. It is set on the field without running the AlphaMode setter, so
		/// the constructor does not touch the alpha-test settings.
		/// </summary>
		private EAlphaMode _alphaMode;

		/// <summary>
		/// Property initializers have already run before this body, so the values set here are the
		/// effective defaults. AlphaTestThreshold 128 has no effect while AlphaTestFunction stays
		/// Never, which it does until mask mode or SetDefaultTransparent.
		/// </summary>
		public Material()
		{
			// ClearCoatContainsNormals has no initializer, so false here only restates the bool
			// default. NormalScaleY on the next line does change something, because it lifts the
			// auto-property from 0 to 1.
			ClearCoatContainsNormals = false;
			NormalScaleY = 1f;
			// Each colour gets its own new instance. This matters because the *ColorDrawing
			// setters modify the Color object in place, so two materials, or two colour
			// properties, must not share one object. Ambient, diffuse, detail and SSS start at (1,
			// 1, 1), while emissive and specular start at (0, 0, 0).
			AmbientColor = new Color(1, 1, 1);
			DiffuseColor = new Color(1, 1, 1);
			EmissiveColor = new Color(0, 0, 0);
			SpecularColor = new Color(0, 0, 0);
			DetailColor = new Color(1, 1, 1);
			SssColor = new Color(1, 1, 1);
			// VisibilityRange has no initializer and is hidden from the grid, so this is the only
			// place that gives a new material a non-zero value. Clone copies it across and ==
			// compares it, so two fresh materials agree on 10000.
			VisibilityRange = 10000;
			HasSeasonalTextures = false;
			// MaterialType already has Standard from its initializer, so this line repeats that
			// value. Changing it later does not reset or clear any other property.
			MaterialType = MaterialType.Standard;
			SmoothnessSource = ESmoothnessSource.MetallicAlpha;
			// Metallic and EmissiveFactor have no initializers, so without these two lines a new
			// material would start at 0 for both. Smoothness is left at 0, which makes Roughness
			// read 1 on a fresh material.
			Metallic = 1f;
			EmissiveFactor = 1;
			AlphaTestThreshold = 128;

			// This loop must run before any code reads a texture property or calls HasTexture. The
			// same count, 23, is hard-coded in several loops below.
			for (int i = 0; i < 23; i++)
				_textures[i] = string.Empty;

			// Name is set last, and to empty rather than left null, so DisplayName, == and
			// DetailedCompare see a string from the start. Only ClearName puts null back
			// afterwards.
			Name = string.Empty;
		}

		/// <summary>
		/// Chaining to this() applies all defaults first. Only the diffuse colour is then
		/// overridden.
		/// </summary>
		public Material(double r, double g, double b)
			: this()
		{
			// This body runs after the parameterless constructor, so the default diffuse instance
			// made there is discarded and replaced. The other colours, the textures and every
			// other default stay as this() left them.
			DiffuseColor = new Color(r, g, b);
		}

		public Material(double r, double g, double b, double a)
			: this()
		{
			// Same as the three-component overload, except that the fourth value is passed on to
			// Color. How Color stores or uses it is up to that type.
			DiffuseColor = new Color(r, g, b, a);
		}

		/// <summary>
		/// The colours are cloned, so the caller can keep changing its own Color instances without
		/// affecting this material.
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
			// All four colours are cloned, for the same reason as in the two-colour overload. The
			// detail and SSS colours keep the instances created by this(), so every colour
			// property of the new material still holds its own object.
			DiffuseColor = diffuse.Clone();
			AmbientColor = ambient.Clone();
			SpecularColor = specular.Clone();
			EmissiveColor = emissive.Clone();
		}

		/// <summary>
		/// Chains to the four-colour overload, which in turn runs this(). The colour clones and all
		/// the defaults are therefore in place before the texture is assigned in the body.
		/// </summary>
		public Material(
			string diffuseTex,
			Color diffuse,
			Color ambient,
			Color specular,
			Color emissive)
			: this(diffuse, ambient, specular, emissive)
		{
			// This assignment goes through the setter, so the diffuse texture is stored trimmed
			// and lower-cased. The argument must not be null.
			DiffuseTexture = diffuseTex;
		}

		/// <summary>
		/// This delegates to the == operator, so equality is by value over all the listed
		/// properties, not by reference.
		/// </summary>
		public bool Equals(Material other)
		{
			// Passing null here reaches the operator with rhs null, and the operator returns false
			// because this instance is not null.
			return this == other;
		}

		public override bool Equals(object obj)
		{
			// Non-Material objects, and null, are never equal to a material.
			if (obj is not Material objectForComparision)
				return false;

			// The pattern match has already excluded null and every other type, so the operator
			// receives two non-null materials and goes straight to the property checks.
			return this == objectForComparision;
		}

		/// <summary>
		/// The hash uses only DiffuseTexture and DiffuseColor, both of which are part of ==. Equal
		/// materials therefore hash alike, as long as Color's hash agrees with its ==. Changing
		/// either value changes the hash, so a material must not be mutated while it is a key in a
		/// hashed collection.
		/// </summary>
		public override int GetHashCode()
		{
			// The two hash codes are added in the default unchecked context, so a sum past
			// int.MaxValue wraps round instead of throwing. DiffuseTexture is non-null after
			// construction because the constructor loop fills every slot with the empty string.
			return DiffuseTexture.GetHashCode() + DiffuseColor.GetHashCode();
		}

		public bool HasTexture(TextureType textureType)
		{
			// A slot counts as set when it is not the empty string. A null stored through
			// ReplaceTexture would count as a texture here.
			return _textures[(int)textureType] != string.Empty;
		}

		/// <summary>
		/// Unlike GetTextureType, this lookup ignores case. Empty slots never match, so passing an
		/// empty string returns false.
		/// </summary>
		public bool HasTexture(string texture)
		{
			// A null argument also gives false, because string.Equals with exactly one null side
			// returns false. The comparison ignores case, while the slots themselves always hold
			// the lower-cased form written by the setters.
			return _textures.Any(tex => !string.IsNullOrEmpty(tex) &&
				string.Equals(tex, texture, StringComparison.InvariantCultureIgnoreCase));
		}

		public bool HasTextures()
		{
			// This is true if any of the 23 slots is non-empty, whatever the material type.
			return _textures.Any(tex => tex != string.Empty);
		}

		/// <summary>
		/// Defined as the negation of ==, so the two operators cannot disagree, including in the
		/// null cases.
		/// </summary>
		public static bool operator !=(Material lhs, Material rhs)
		{
			return !(lhs == rhs);
		}

		public static bool operator ==(Material lhs, Material rhs)
		{
			// The is-null patterns avoid calling this operator again, which a plain rhs == null
			// would do and recurse without end. Two nulls compare equal, and exactly one null
			// compares unequal.
			if (rhs is null)
				return lhs is null;

			if (lhs is null)
				return false;

			// The chain stops at the first mismatch, and Name is checked first. The fields
			// _isSpecular and _alphaMode are read directly, which covers NoBaseMaterialSpecular,
			// AlphaMode and RenderMode. Reference-typed properties such as the colours use
			// whatever == their type defines. For a class without an overloaded operator, that
			// means reference identity. Alias properties such as BumpTexture or Roughness do not
			// appear, because their storage is already compared under the other name.
			return lhs.Name == rhs.Name &&
				lhs.AllowBloom == rhs.AllowBloom &&
				lhs.NoSpecularBloom == rhs.NoSpecularBloom &&
				lhs.AllowEmissiveBloom == rhs.AllowEmissiveBloom &&
				lhs.AlphaTestFunction == rhs.AlphaTestFunction &&
				lhs.AlphaFinalMultiply == rhs.AlphaFinalMultiply &&
				lhs.AlphaTestThreshold == rhs.AlphaTestThreshold &&
				lhs.AmbientColor == rhs.AmbientColor &&
				lhs.AmbientLightScale == rhs.AmbientLightScale &&
				lhs.ApplyPrecipitationOffset == rhs.ApplyPrecipitationOffset &&
				lhs.AssumeVerticalNormal == rhs.AssumeVerticalNormal &&
				lhs.BlendConstant == rhs.BlendConstant &&
				lhs.BumpMapScale == rhs.BumpMapScale &&
				lhs.DestinationBlend == rhs.DestinationBlend &&
				lhs.DetailMapScale == rhs.DetailMapScale &&
				lhs.DiffuseColor == rhs.DiffuseColor &&
				lhs.DoubleSided == rhs.DoubleSided &&
				lhs.EmissiveColor == rhs.EmissiveColor &&
				lhs.EmissiveMode == rhs.EmissiveMode &&
				lhs.ForceTextureClamp == rhs.ForceTextureClamp &&
				lhs.ForceTextureWrap == rhs.ForceTextureWrap &&
				lhs._isSpecular == rhs._isSpecular &&
				lhs.NoShadow == rhs.NoShadow &&
				lhs.DisableMotionBlur == rhs.DisableMotionBlur &&
				lhs.NoZWrite == rhs.NoZWrite &&
				lhs.Precipitation == rhs.Precipitation &&
				lhs.PrecipitationOffset == rhs.PrecipitationOffset &&
				lhs.PrelitVertices == rhs.PrelitVertices &&
				lhs.ReflectionScale == rhs.ReflectionScale &&
				lhs.SetFinalAlphaRender == rhs.SetFinalAlphaRender &&
				lhs.SkinnedMesh == rhs.SkinnedMesh &&
				lhs.SourceBlend == rhs.SourceBlend &&
				lhs.SpecularBloomFloor == rhs.SpecularBloomFloor &&
				lhs.SpecularColor == rhs.SpecularColor &&
				lhs.SpecularPower == rhs.SpecularPower &&
				lhs.UseGlobalEnvironmentMap == rhs.UseGlobalEnvironmentMap &&
				lhs.VolumeShadow == rhs.VolumeShadow &&
				lhs.ZTestAlpha == rhs.ZTestAlpha &&
				lhs.ZWriteAlpha == rhs.ZWriteAlpha &&
				lhs.BlendDiffuseByDiffuseAlpha == rhs.BlendDiffuseByDiffuseAlpha &&
				lhs.BlendDiffuseByInverseSpecularAlpha == rhs.BlendDiffuseByInverseSpecularAlpha &&
				lhs.BlendEnvironmentByInverseDiffuseAlpha == rhs.BlendEnvironmentByInverseDiffuseAlpha &&
				lhs.BlendEnvironmentBySpecularAlpha == rhs.BlendEnvironmentBySpecularAlpha &&
				lhs.BloomMaterialByCopying == rhs.BloomMaterialByCopying &&
				lhs.BloomMaterialModulatingByAlpha == rhs.BloomMaterialModulatingByAlpha &&
				lhs.FresnelDiffuse == rhs.FresnelDiffuse &&
				lhs.FresnelReflection == rhs.FresnelReflection &&
				lhs.FresnelSpecular == rhs.FresnelSpecular &&
				lhs.ZBias == rhs.ZBias &&
				lhs.SpecularMapPowerScale == rhs.SpecularMapPowerScale &&
				lhs.Script == rhs.Script &&
				lhs.DetailColor == rhs.DetailColor &&
				lhs.TemperatureScale == rhs.TemperatureScale &&
				lhs.DetailOffsetU == rhs.DetailOffsetU &&
				lhs.DetailOffsetV == rhs.DetailOffsetV &&
				lhs.DetailRotation == rhs.DetailRotation &&
				lhs.DetailScaleV == rhs.DetailScaleV &&
				lhs.DetailBlendWeight == rhs.DetailBlendWeight &&
				lhs.DiffuseUvChannel == rhs.DiffuseUvChannel &&
				lhs.SpecularUvChannel == rhs.SpecularUvChannel &&
				lhs.DetailUvChannel == rhs.DetailUvChannel &&
				lhs.BumpUvChannel == rhs.BumpUvChannel &&
				lhs.EmissiveUvChannel == rhs.EmissiveUvChannel &&
				lhs.MetallicUvChannel == rhs.MetallicUvChannel &&
				lhs.ClearCoatUvChannel == rhs.ClearCoatUvChannel &&
				lhs.ClearCoatContainsNormals == rhs.ClearCoatContainsNormals &&
				lhs.UseEmissiveMapAlphaAsHeatMap == rhs.UseEmissiveMapAlphaAsHeatMap &&
				lhs.UseDetailAlphaAsBlendMask == rhs.UseDetailAlphaAsBlendMask &&
				lhs.MaskDiffuseBlendsByDetailBlendMask == rhs.MaskDiffuseBlendsByDetailBlendMask &&
				lhs.MaskByDetailBlendMask == rhs.MaskByDetailBlendMask &&
				lhs.DetailBlendMode == rhs.DetailBlendMode &&
				lhs.Draped == rhs.Draped &&
				lhs.IsPbrMaterial == rhs.IsPbrMaterial &&
				lhs.Metallic == rhs.Metallic &&
				lhs.Smoothness == rhs.Smoothness &&
				lhs._alphaMode == rhs._alphaMode &&
				lhs.AlphaToCoverage == rhs.AlphaToCoverage &&
				lhs.MetallicHasOcclusion == rhs.MetallicHasOcclusion &&
				lhs.MetallicHasReflectance == rhs.MetallicHasReflectance &&
				lhs.SmoothnessSource == rhs.SmoothnessSource &&
				lhs.NormalScaleY == rhs.NormalScaleY &&
				lhs.DiffuseTexture == rhs.DiffuseTexture &&
				lhs.SpecularTexture == rhs.SpecularTexture &&
				lhs.NormalTexture == rhs.NormalTexture &&
				lhs.FresnelTexture == rhs.FresnelTexture &&
				lhs.EnvironmentTexture == rhs.EnvironmentTexture &&
				lhs.MetallicSmoothAoTexture == rhs.MetallicSmoothAoTexture &&
				lhs.DetailTexture == rhs.DetailTexture &&
				lhs.EmissiveTexture == rhs.EmissiveTexture &&
				lhs.VisibilityRange == rhs.VisibilityRange &&
				lhs.HasSeasonalTextures == rhs.HasSeasonalTextures &&
				lhs.MaterialType == rhs.MaterialType &&
				lhs.FresnelFactor == rhs.FresnelFactor &&
				lhs.FresnelOpacityOffset == rhs.FresnelOpacityOffset &&
				lhs.GlassReflectionMaskFactor == rhs.GlassReflectionMaskFactor &&
				lhs.GlassDeformationFactor == rhs.GlassDeformationFactor &&
				lhs.GlassWidth == rhs.GlassWidth &&
				lhs.DetailNormalTexture == rhs.DetailNormalTexture &&
				lhs.DetailMetallicRoughAoTexture == rhs.DetailMetallicRoughAoTexture &&
				lhs.DetailBlendMaskTexture == rhs.DetailBlendMaskTexture &&
				lhs.DetailNormalScale == rhs.DetailNormalScale &&
				lhs.DetailBlendThreshold == rhs.DetailBlendThreshold &&
				lhs.ExtraOcclusionTexture == rhs.ExtraOcclusionTexture &&
				lhs.ExtraOcclusionUvChannel == rhs.ExtraOcclusionUvChannel &&
				lhs.ClampUvX == rhs.ClampUvX &&
				lhs.ClampUvY == rhs.ClampUvY &&
				lhs.UvOffsetU == rhs.UvOffsetU &&
				lhs.UvOffsetV == rhs.UvOffsetV &&
				lhs.UvTilingU == rhs.UvTilingU &&
				lhs.UvTilingV == rhs.UvTilingV &&
				lhs.UvRotation == rhs.UvRotation &&
				lhs.BaseColorBlendFactor == rhs.BaseColorBlendFactor &&
				lhs.MetallicBlendFactor == rhs.MetallicBlendFactor &&
				lhs.RoughnessBlendFactor == rhs.RoughnessBlendFactor &&
				lhs.NormalBlendFactor == rhs.NormalBlendFactor &&
				lhs.EmissiveBlendFactor == rhs.EmissiveBlendFactor &&
				lhs.OcclusionBlendFactor == rhs.OcclusionBlendFactor &&
				lhs.AnisotropicDirectionTexture == rhs.AnisotropicDirectionTexture &&
				lhs.ClearCoatTexture == rhs.ClearCoatTexture &&
				lhs.ClearCoatNormalTexture == rhs.ClearCoatNormalTexture &&
				lhs.ClearCoatRoughnessFactor == rhs.ClearCoatRoughnessFactor &&
				lhs.ClearCoatNormalFactor == rhs.ClearCoatNormalFactor &&
				lhs.ClearCoatColorRoughnessTiling == rhs.ClearCoatColorRoughnessTiling &&
				lhs.ClearCoatColorNormalTiling == rhs.ClearCoatColorNormalTiling &&
				lhs.ClearCoatInverseRoughness == rhs.ClearCoatInverseRoughness &&
				lhs.ClearCoatBaseRoughness == rhs.ClearCoatBaseRoughness &&
				lhs.ParallaxScale == rhs.ParallaxScale &&
				lhs.RoomSizeXScale == rhs.RoomSizeXScale &&
				lhs.RoomSizeYScale == rhs.RoomSizeYScale &&
				lhs.RoomNumberXy == rhs.RoomNumberXy &&
				lhs.Corridor == rhs.Corridor &&
				lhs.BehindWindowTexture == rhs.BehindWindowTexture &&
				lhs.RoadMaterial == rhs.RoadMaterial &&
				lhs.CollisionMaterial == rhs.CollisionMaterial &&
				lhs.GroundCollisionMaterial == rhs.GroundCollisionMaterial &&
				lhs.ReceiveRain == rhs.ReceiveRain &&
				lhs.RainDropScale == rhs.RainDropScale &&
				lhs.RainOnBackface == rhs.RainOnBackface &&
				lhs.Wiper1State == rhs.Wiper1State &&
				lhs.Wiper2State == rhs.Wiper2State &&
				lhs.Wiper3State == rhs.Wiper3State &&
				lhs.Wiper4State == rhs.Wiper4State &&
				lhs.Detail1Roughness == rhs.Detail1Roughness &&
				lhs.Detail2Roughness == rhs.Detail2Roughness &&
				lhs.Detail1Opacity == rhs.Detail1Opacity &&
				lhs.Detail2Opacity == rhs.Detail2Opacity &&
				lhs.MicroScratchesTiling == rhs.MicroScratchesTiling &&
				lhs.MicroScratchesStrength == rhs.MicroScratchesStrength &&
				lhs.DetailNormalRefractScale == rhs.DetailNormalRefractScale &&
				lhs.WiperLines == rhs.WiperLines &&
				lhs.WiperLinesTiling == rhs.WiperLinesTiling &&
				lhs.WiperLinesStrength == rhs.WiperLinesStrength &&
				lhs.WiperMaskTexture == rhs.WiperMaskTexture &&
				lhs.WindshieldDetailNormalTexture == rhs.WindshieldDetailNormalTexture &&
				lhs.ScratchesNormalTexture == rhs.ScratchesNormalTexture &&
				lhs.InsectsAlbedoTexture == rhs.InsectsAlbedoTexture &&
				lhs.InsectsMaskTexture == rhs.InsectsMaskTexture &&
				lhs.EmissiveFactor == rhs.EmissiveFactor &&
				lhs.Porousness == rhs.Porousness &&
				lhs.Snow == rhs.Snow &&
				lhs.SnowOnVerticalSurfacesOnly == rhs.SnowOnVerticalSurfacesOnly &&
				lhs.Puddles == rhs.Puddles &&
				lhs.VertexColorAlbedoMultiply == rhs.VertexColorAlbedoMultiply &&
				lhs.VertexColorWindWeight == rhs.VertexColorWindWeight &&
				lhs.TwoSidedThin == rhs.TwoSidedThin &&
				lhs.CameraFacingNormals == rhs.CameraFacingNormals &&
				lhs.HasPixelMovement == rhs.HasPixelMovement &&
				lhs.IridescentBrightness == rhs.IridescentBrightness &&
				lhs.IridescentMaximumThickness == rhs.IridescentMaximumThickness &&
				lhs.IridescentMinimumThickness == rhs.IridescentMinimumThickness &&
				lhs.IridescentThicknessTexture == rhs.IridescentThicknessTexture &&
				lhs.UsePearlEffect == rhs.UsePearlEffect &&
				lhs.PearlColorShift == rhs.PearlColorShift &&
				lhs.PearlColorRange == rhs.PearlColorRange &&
				lhs.PearlColorBrightness == rhs.PearlColorBrightness &&
				lhs.GhostBias == rhs.GhostBias &&
				lhs.GhostPower == rhs.GhostPower &&
				lhs.GhostScale == rhs.GhostScale &&
				lhs.SailLightAbsorption == rhs.SailLightAbsorption &&
				lhs.DecalMode == rhs.DecalMode;
		}

		/// <summary>
		/// Name is the only text identifier here that does not pass through TrimTextureFilename, so
		/// it keeps the caller's case and spacing. ReplaceTexture may later upper-case it, and
		/// ClearName sets it to null.
		/// </summary>
		[Description("The name of the material. Not all formats store the material name, so this field can be empty.")]
		[Category("General")]
		[DisplayName("Name")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public string Name { get; set; }

		/// <summary>
		/// The initializer makes bloom allowed by default. Every other bloom flag in this class
		/// starts at the bool default of false.
		/// </summary>
		[Description("Allow bloom on this material. This will allow specular bloom is no other options are selected.")]
		[Category("Bloom")]
		[DisplayName("Allow Bloom")]
		[Browsable(true)]
		public bool AllowBloom { get; set; } = true;

		[Description("This will turn off specular bloom on this material.")]
		[Category("Bloom")]
		[DisplayName("No Specular Bloom")]
		[Browsable(true)]
		public bool NoSpecularBloom { get; set; }

		[Description("This allows the night texture to bloom instead of using the diffuse texture values. " +
			"This will only work in conjuction with Bloom material by copying or with Bloom material by modulating alpha.")]
		[Category("Bloom")]
		[DisplayName("Allow Emissive Bloom")]
		[Browsable(true)]
		public bool AllowEmissiveBloom { get; set; }

		/// <summary>
		/// Never comes from the initializer, but every write to AlphaMode overwrites this value.
		/// SetDefaultTransparent and Clone assign it after the alpha mode, so their values survive.
		/// </summary>
		[Description("This determines the comparison against the Alpha Test Level.")]
		[Category("Alpha Test")]
		[DisplayName("Alpha Test Function")]
		[Browsable(true)]
		public EAlphaTest AlphaTestFunction { get; set; } = EAlphaTest.Never;

		/// <summary>
		/// The initializer sets 1. The setter stores any double unchanged, so values outside the 0
		/// to 1 range named in the description are kept as given.
		/// </summary>
		[Description("The value that the final alpha is set at render time. A value of 0.0 is pure transparent. A value of 1.0 is pure opaque.")]
		[Category("Final Alpha Blend")]
		[DisplayName("Final Alpha Multiply")]
		[Browsable(true)]
		public double AlphaFinalMultiply { get; set; } = 1;

		/// <summary>
		/// There is no initializer, and the constructor supplies 128. SetDefaultTransparent keeps
		/// the value between 0 and 128, while MaskedThreshold writes any value scaled by 255. For
		/// example, MaskedThreshold = 1.0 stores 255 here.
		/// </summary>
		[Description("If Z-test alpha is enabled, this will determine the alpha value threshold at which it renders in front of or behind another object in the scene.")]
		[Category("Alpha Test")]
		[DisplayName("Alpha Test Level")]
		[Browsable(true)]
		public double AlphaTestThreshold { get; set; }

		/// <summary>
		/// Hidden from the grid and edited through DetailColorDrawing. The constructor and Clone
		/// give each material its own instance. A direct assignment, however, stores the caller's
		/// object as it is, so later edits through DetailColorDrawing would also change that
		/// caller's instance.
		/// </summary>
		[Browsable(false)]
		public Color DetailColor { get; set; }

		[Description("Detail color of the material (Prepar3D v4 only)")]
		[Category("Prepar3D v4")]
		[DisplayName("Detail color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(System.Drawing.Design.UITypeEditor))]
		[McxObjIgnore]
		public System.Drawing.Color DetailColorDrawing
		{
			// Color is a reference type: assigning DrawingColor through the property compiles.
			// This setter therefore changes the existing DetailColor instance in place rather than
			// replacing it.
			get => DetailColor.DrawingColor;
			set => DetailColor.DrawingColor = value;
		}

		/// <summary>
		/// Follows the same pattern as DetailColor: the grid edits AmbientColorDrawing, which
		/// writes into this object. A Color assigned here directly is shared with whoever passed it
		/// in, so grid edits reach that instance too.
		/// </summary>
		[Browsable(false)]
		public Color AmbientColor { get; set; }

		[Description("Ambient color of the material")]
		[Category("Colors")]
		[DisplayName("Ambient color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(System.Drawing.Design.UITypeEditor))]
		[McxObjIgnore]
		public System.Drawing.Color AmbientColorDrawing
		{
			get => AmbientColor.DrawingColor;
			// Like the other drawing setters, this needs AmbientColor to be non-null, because it
			// dereferences the object. Every constructor provides one.
			set => AmbientColor.DrawingColor = value;
		}

		/// <summary>
		/// The initializer sets 1, and the value is copied and compared like any other plain
		/// double.
		/// </summary>
		[Description("This is the brightness of the ambient light on this material. A value of 1.0 will " +
			"mean the ambient light affects this material as it affects everything else in the world. " +
			"The lower the value, the darker the ambient light appears to be on this material.")]
		[Category("Bloom")]
		[DisplayName("Ambient Light Scale")]
		[Browsable(true)]
		public double AmbientLightScale { get; set; } = 1;

		/// <summary>
		/// This is only a stored flag. PrecipitationOffset is held separately, and nothing in this
		/// class links the two or reads one when the other changes.
		/// </summary>
		[Description("Apply an offset to the precipitation effect. This will delay the " +
			"precipitation effect and offset it over time, so it doesn't appear as soon as it starts to rain.")]
		[Category("Precipitation")]
		[DisplayName("Apply offset to start")]
		[Browsable(true)]
		public bool ApplyPrecipitationOffset { get; set; }

		[Description("This assumes that the object has a vertical normal, which basically means that it is flat shaded. " +
			"This is used for objects like cross trees or objects that are flat on the ground.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Assume vertical normal")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public bool AssumeVerticalNormal { get; set; }

		[Description("")]
		[Category("Enhanced Parameters")]
		[DisplayName("Blend Constant")]
		[Browsable(true)]
		public bool BlendConstant { get; set; }

		[Description("Blend the diffuse texture by the diffuse texture alpha channel. " +
			"This is used in conjuction with Blend environment by inverse of diffuse alpha " +
			"to create chrome or mirror effects.")]
		[Category("Special Functionality")]
		[DisplayName("Blend diffuse by diffuse alpha")]
		[Browsable(true)]
		public bool BlendDiffuseByDiffuseAlpha { get; set; }

		[Description("Blend the diffuse texture by the inverse of the specular texture alpha channel. " +
			"Used in conjuction with Blend environment by specular map alpha to create chrome or mirror effects.")]
		[Category("Special Functionality")]
		[DisplayName("Blend diffuse by inverse specular alpha")]
		[Browsable(true)]
		public bool BlendDiffuseByInverseSpecularAlpha { get; set; }

		[Description("This will blend the reflection texture or environment map by the inverse of the diffuse alpha.")]
		[Category("Special Functionality")]
		[DisplayName("Blend environment by inverse diffuse alpha")]
		[Browsable(true)]
		public bool BlendEnvironmentByInverseDiffuseAlpha { get; set; }

		[Description("Blend the reflection texture or environment map by the specular texture alpha channel.")]
		[Category("Special Functionality")]
		[DisplayName("Blend environment by specular alpha")]
		[Browsable(true)]
		public bool BlendEnvironmentBySpecularAlpha { get; set; }

		[Description("This will bloom the material by copying the material into the bloom buffer. " +
			"If allow emissive bloom is checked, then it will copy the night texture into the bloom buffer.")]
		[Category("Bloom")]
		[DisplayName("Bloom material by copying")]
		[Browsable(true)]
		public bool BloomMaterialByCopying { get; set; }

		[Description("This will bloom the material by copying the alpha value from the diffuse texture into the bloom buffer. " +
			"The brighter the value, the larger the bloom effect. If Allow emissive bloom is checked, it will use the night texture's alpha channel.")]
		[Category("Bloom")]
		[DisplayName("Bloom material modulating by copying")]
		[Browsable(true)]
		public bool BloomMaterialModulatingByAlpha { get; set; }

		/// <summary>
		/// NormalScaleX reads and writes this same value, so setting either name changes both. The
		/// initializer starts it at 1, which matches the constructor's start value for
		/// NormalScaleY.
		/// </summary>
		[Description("The bump scale is the number of times the bump or normal texture is tiled over the IVs of the object. " +
			"It behaves just like the detail scale.")]
		[Category("Other texture info")]
		[DisplayName("Bump scale")]
		[Browsable(true)]
		[MaterialSynonym("NormalScaleX")]
		[MsfsMaterialType(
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
		)]
		public double BumpMapScale { get; set; } = 1;

		[Description("Bump texture of the material.")]
		[Category("Textures")]
		[DisplayName("Bump texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MaterialSynonym("NormalTexture")]
		public string BumpTexture
		{
			// This is an alias of NormalTexture that shares the same slot. Writing either one
			// changes both.
			get { return NormalTexture; }
			// Because this setter forwards to NormalTexture, the value is normalised in exactly
			// the same way. When Clone copies BumpTexture, it fills the shared normal slot.
			set { NormalTexture = value; }
		}

		[Description("Normal texture of the material.")]
		[Category("Textures")]
		[DisplayName("Normal texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MaterialSynonym("BumpTexture")]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.GeoDecalFrosted,
			MaterialType.ClearCoat,
			MaterialType.Windshield,
			MaterialType.ParallaxWindow,
			MaterialType.Anisotropic,
			MaterialType.Hair,
			MaterialType.SSS,
			MaterialType.FresnelFade,
			MaterialType.Tree,
			MaterialType.Vegetation
		)]
		public string NormalTexture
		{
			// Returns the stored form. A value set as "Maps\N.DDS" therefore reads back as
			// "maps\n.dds", provided RemoveIllegalChars keeps those characters.
			get => _textures[(int)TextureType.Normal];
			// Every texture setter trims through TrimTextureFilename. A null value throws, and the
			// stored form is lower-case.
			set => _textures[(int)TextureType.Normal] = TrimTextureFilename(value);
		}

		[Description("Environment texture of the material")]
		[Category("Textures")]
		[DisplayName("Environment texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string EnvironmentTexture
		{
			get => _textures[(int)TextureType.Environment];
			set => _textures[(int)TextureType.Environment] = TrimTextureFilename(value);
		}

		/// <summary>
		/// Zero from the initializer is the value HasTransparency treats as opaque. Unlike
		/// SourceBlend, setting this property has no side effect on AlphaMode or on the alpha-test
		/// flags.
		/// </summary>
		[Description("The destination color (what is behind the material in the scene) gets blended by this value.")]
		[Category("Framebuffer Blend")]
		[DisplayName("Destination Blend")]
		[Browsable(true)]
		public EBlend DestinationBlend { get; set; } = EBlend.Zero;

		/// <summary>
		/// DetailScaleX is an alias of this value, so both names always read the same. The
		/// initializer starts it at 1, and DetailScaleV, its vertical counterpart, also starts at
		/// 1.
		/// </summary>
		[Description("Detail scale is the number of times the detail texture is tiled on the UVs of the object. " +
			"A scale of 64 means the detail texture is tiled 64 times over the UVs.")]
		[Category("Detail texture")]
		[DisplayName("Detail Scale")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
		)]
		public double DetailMapScale { get; set; } = 1;

		[Description("Detail texture of the material")]
		[Category("Detail texture")]
		[DisplayName("Detail texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.GeoDecalFrosted,
			MaterialType.ClearCoat,
			MaterialType.Windshield,
			MaterialType.Anisotropic,
			MaterialType.GeoDecalBlendedMask,
			MaterialType.Tree,
			MaterialType.Vegetation
		)]
		public string DetailTexture
		{
			get => _textures[(int)TextureType.Detail];
			set => _textures[(int)TextureType.Detail] = TrimTextureFilename(value);
		}

		[Description("Detail normal texture")]
		[Category("Detail texture")]
		[DisplayName("Detail normal texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.GeoDecalFrosted,
			MaterialType.ClearCoat,
			MaterialType.Windshield,
			MaterialType.Anisotropic,
			MaterialType.GeoDecalBlendedMask,
			MaterialType.Tree,
			MaterialType.Vegetation
		)]
		public string DetailNormalTexture
		{
			get => _textures[(int)TextureType.DetailNormal];
			set => _textures[(int)TextureType.DetailNormal] = TrimTextureFilename(value);
		}

		[Description("Detail metallic/roughness/AO texture")]
		[Category("Detail texture")]
		[DisplayName("Detail MetallicRoughAo texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.GeoDecalFrosted,
			MaterialType.ClearCoat,
			MaterialType.Windshield,
			MaterialType.Anisotropic,
			MaterialType.GeoDecalBlendedMask,
			MaterialType.Tree,
			MaterialType.Vegetation
		)]
		public string DetailMetallicRoughAoTexture
		{
			get => _textures[(int)TextureType.DetailMetalicRoughAo];
			set => _textures[(int)TextureType.DetailMetalicRoughAo] = TrimTextureFilename(value);
		}

		[Description("Detail blend mask texture")]
		[Category("Detail texture")]
		[DisplayName("Detail blend mask texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.ClearCoat,
			MaterialType.Windshield,
			MaterialType.Anisotropic,
			MaterialType.GeoDecalBlendedMask
		)]
		public string DetailBlendMaskTexture
		{
			get => _textures[(int)TextureType.DetailBlendMask];
			set => _textures[(int)TextureType.DetailBlendMask] = TrimTextureFilename(value);
		}

		[Description("Extra Occlusion texture")]
		[Category("Extra occlusion")]
		[DisplayName("Extra occlusion texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.GeoDecalFrosted,
			MaterialType.ClearCoat,
			MaterialType.ParallaxWindow,
			MaterialType.Anisotropic,
			MaterialType.Hair,
			MaterialType.SSS,
			MaterialType.FresnelFade,
			MaterialType.GeoDecalBlendedMask,
			MaterialType.Tree,
			MaterialType.Vegetation
		)]
		public string ExtraOcclusionTexture
		{
			get => _textures[(int)TextureType.ExtraOcclusion];
			set => _textures[(int)TextureType.ExtraOcclusion] = TrimTextureFilename(value);
		}

		/// <summary>
		/// All UV channel properties, this one included, start at 1 through their initializers. A
		/// channel of 0 therefore never appears as a default.
		/// </summary>
		[Description("Extra occlusion UV channel")]
		[Category("Extra occlusion")]
		[DisplayName("Extra occlusion UV channel")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.GeoDecalFrosted,
			MaterialType.ClearCoat,
			MaterialType.ParallaxWindow,
			MaterialType.Anisotropic,
			MaterialType.Hair,
			MaterialType.SSS,
			MaterialType.FresnelFade,
			MaterialType.GeoDecalBlendedMask,
			MaterialType.Tree,
			MaterialType.Vegetation
		)]
		public int ExtraOcclusionUvChannel { get; set; } = 1;

		[Description("Iridescent thickness texture")]
		[Category("Iridescent")]
		[DisplayName("Thickness texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public string IridescentThicknessTexture
		{
			get => _textures[(int)TextureType.IridescentThickness];
			set => _textures[(int)TextureType.IridescentThickness] = TrimTextureFilename(value);
		}

		/// <summary>
		/// The initializers give 10 and 400 for the minimum and maximum thickness. Each setter
		/// stores its value on its own, without comparing it to the other.
		/// </summary>
		[Description("Iridescent mimimum thickness")]
		[Category("Iridescent")]
		[DisplayName("Minimum thickness")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double IridescentMinimumThickness { get; set; } = 10;

		[Description("Iridescent maximum thickness")]
		[Category("Iridescent")]
		[DisplayName("Maximum thickness")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double IridescentMaximumThickness { get; set; } = 400;

		[Description("Iridescent brightness")]
		[Category("Iridescent")]
		[DisplayName("Brightness")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double IridescentBrightness { get; set; } = 1;

		[Description("Use pearl efffect")]
		[Category("Pearl")]
		[DisplayName("Use pearl effect")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Standard
		)]
		public bool UsePearlEffect { get; set; }

		[Description("Pearl color shift.")]
		[Category("Pearl")]
		[DisplayName("Pearl color shift")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Standard
		)]
		public bool PearlColorShift { get; set; }

		[Description("Pearl color range.")]
		[Category("Pearl")]
		[DisplayName("Pearl color range")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Standard
		)]
		public bool PearlColorRange { get; set; }

		[Description("Pearl color brightness.")]
		[Category("Pearl")]
		[DisplayName("Pearl color brightness")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Standard
		)]
		public bool PearlColorBrightness { get; set; }

		[Description("Ghost bias factor.")]
		[Category("Ghost")]
		[DisplayName("Bias factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Ghost
		)]
		public bool GhostBias { get; set; }

		[Description("Ghost power.")]
		[Category("Ghost")]
		[DisplayName("Power")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Ghost
		)]
		public bool GhostPower { get; set; }

		[Description("Ghost scale.")]
		[Category("Ghost")]
		[DisplayName("Scale")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Ghost
		)]
		public bool GhostScale { get; set; }

		/// <summary>
		/// There is no initializer, so a new material has EDecalMode.Default, the enum's zero
		/// member.
		/// </summary>
		[Description("Decal mode.")]
		[Category("Decal")]
		[DisplayName("Decal mode")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.GeoDecalBlendedMask
		)]
		public EDecalMode DecalMode { get; set; }

		/// <summary>
		/// The initializer sets 1. Most other single-type settings below start at 0 instead.
		/// </summary>
		[Description("Sail light absorption.")]
		[Category("Sail")]
		[DisplayName("Light absorption")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Sail
		)]
		public double SailLightAbsorption { get; set; } = 1;

		[Description("Anisotropic direction texture")]
		[Category("Anisotropic")]
		[DisplayName("Anisotropic direction texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Anisotropic,
			MaterialType.Hair
		)]
		public string AnisotropicDirectionTexture
		{
			get => _textures[(int)TextureType.AnisotropicDirection];
			set => _textures[(int)TextureType.AnisotropicDirection] = TrimTextureFilename(value);
		}

		[Description("The map determines the clear coat nature of the material. " +
			"For P3D v5.3 PBR the clear coat map must contain the Amount and Smoothness maps. " +
			"The clear coat map may optional include the Normal map (DirectX type). " +
			"R = Amount, G = Smoothness, B = The Normal map's x-component. The x-component is better known as the Red channel of a Normal map. " +
			"A = The Normal map's y-component. The y-component is known as the Green channel of a Normal map.")]
		[Category("Clear coat")]
		[DisplayName("Clear coat texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.ClearCoat
		)]
		public string ClearCoatTexture
		{
			get => _textures[(int)TextureType.ClearCoat];
			set => _textures[(int)TextureType.ClearCoat] = TrimTextureFilename(value);
		}

		[Description("A normal texture used for the clearcoated layer. " +
			"When undefined, the material does not have a tangent space normal texture.")]
		[Category("Clear coat")]
		[DisplayName("Clear coat normal texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.ClearCoat
		)]
		public string ClearCoatNormalTexture
		{
			get => _textures[(int)TextureType.ClearCoatNormal];
			set => _textures[(int)TextureType.ClearCoatNormal] = TrimTextureFilename(value);
		}

		/// <summary>
		/// The initializer sets 1. ClearCoatBaseRoughness below starts at 0.5 instead, and the two
		/// tiling factors start at 1.
		/// </summary>
		[Description("Mandatory texture used to determine clearcoat parameters. " +
			"Color (RGB) is used to determine the color of the clearcoat. " +
			"If the color equal 0, the clearcoat will appear black. " +
			"If the color equal 1, the clearcoat will appear transparent. " +
			"The Roughness (A) drive the roughness of the clearcoated layer. " +
			"When undefined, the material does not have an additional clearcoated layer.")]
		[Category("Clear coat")]
		[DisplayName("Clear coat roughness factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ClearCoat
		)]
		public double ClearCoatRoughnessFactor { get; set; } = 1;

		[Description("Controls the scale on the clearcoat normal.")]
		[Category("Clear coat")]
		[DisplayName("Clear coat normal factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ClearCoat
		)]
		public double ClearCoatNormalFactor { get; set; } = 1;

		[Description("Controls the tiling of the clearcoatColorRoughness texture")]
		[Category("Clear coat")]
		[DisplayName("Clear coat color roughness tiling")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ClearCoat
		)]
		public double ClearCoatColorRoughnessTiling { get; set; } = 1;

		[Description("Controls the tiling of the clearcoatNormal texture")]
		[Category("Clear coat")]
		[DisplayName("Clear coat color normal tiling")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ClearCoat
		)]
		public double ClearCoatColorNormalTiling { get; set; } = 1;

		[Description("Use to inverse the roughness used for base layer and roughness used for clearcoat layer. " +
			"if true, the roughness in comp slot is used for the clearcoat layer.")]
		[Category("Clear coat")]
		[DisplayName("Clear coat inverse roughness")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ClearCoat
		)]
		public bool ClearCoatInverseRoughness { get; set; }

		[Description("Controls the value of base roughness, only if clearcoatInverseRoughness is set to true.")]
		[Category("Clear coat")]
		[DisplayName("Clear coat base roughness")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ClearCoat
		)]
		public double ClearCoatBaseRoughness { get; set; } = 0.5;

		[Description("Precipitation texture (P3D v6 only)")]
		[Category("Precipitation")]
		[DisplayName("Precipitation texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string PrecipitationTexture
		{
			get => _textures[(int)TextureType.Precipitation];
			set => _textures[(int)TextureType.Precipitation] = TrimTextureFilename(value);
		}

		[Description("The clear coat map contains normal maps in the blue and alpha channels. " +
			"The blue channel should contain the x-component of the normal and the alpha channel should contain the y-component. " +
			"(Prepar3D v5.3 PBR only).")]
		[Category("Clear coat")]
		[DisplayName("Clear coat contains normals")]
		[Browsable(true)]
		public bool ClearCoatContainsNormals { get; set; }

		[Description("Behind window texture")]
		[Category("Parallax")]
		[DisplayName("Behind window texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.ParallaxWindow
		)]
		public string BehindWindowTexture
		{
			get => _textures[(int)TextureType.BehindWindow];
			set => _textures[(int)TextureType.BehindWindow] = TrimTextureFilename(value);
		}

		[Description("Metallic/smoothness/AO texture of the material")]
		[Category("Textures")]
		[DisplayName("MetallicSmoothAo texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.GeoDecalFrosted,
			MaterialType.ClearCoat,
			MaterialType.Windshield,
			MaterialType.ParallaxWindow,
			MaterialType.Anisotropic,
			MaterialType.Hair,
			MaterialType.SSS,
			MaterialType.FresnelFade,
			MaterialType.GeoDecalBlendedMask,
			MaterialType.Tree,
			MaterialType.Vegetation
		)]
		public string MetallicSmoothAoTexture
		{
			get => _textures[(int)TextureType.MetallicSmoothAo];
			set => _textures[(int)TextureType.MetallicSmoothAo] = TrimTextureFilename(value);
		}

		/// <summary>
		/// Used by GetHashCode as well as by ==. Replacing this object, or editing it through
		/// DiffuseColorDrawing or AlbedoColorDrawing, can change the hash. It must stay non-null,
		/// because the getters of both drawing properties, GetHashCode and the colour branch of
		/// DisplayName all dereference it.
		/// </summary>
		[Browsable(false)]
		public Color DiffuseColor { get; set; }

		[Description("Diffuse color of the material.")]
		[Category("Colors")]
		[DisplayName("Diffuse color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(System.Drawing.Design.UITypeEditor))]
		[MaterialSynonym("AlbedoColorDrawing")]
		[McxObjIgnore]
		public System.Drawing.Color DiffuseColorDrawing
		{
			get => DiffuseColor.DrawingColor;
			// Writes into the current DiffuseColor object. AlbedoColorDrawing does the same, so a
			// grid that shows both sees one edit under both names.
			set => DiffuseColor.DrawingColor = value;
		}

		[Description("Albedo color of the material.")]
		[Category("Colors")]
		[DisplayName("Albedo color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(System.Drawing.Design.UITypeEditor))]
		[MaterialSynonym("DiffuseColorDrawing")]
		[MsfsMaterialType(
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
		)]
		[McxObjIgnore]
		public System.Drawing.Color AlbedoColorDrawing
		{
			// This is an alias of DiffuseColorDrawing. Both read and change DiffuseColor.
			get => DiffuseColor.DrawingColor;
			set => DiffuseColor.DrawingColor = value;
		}

		/// <summary>
		/// Hidden from the grid and edited through SssColorDrawing. The constructor starts it at
		/// (1, 1, 1).
		/// </summary>
		[Browsable(false)]
		public Color SssColor { get; set; }

		[Description("SSS color of the material.")]
		[Category("SSS")]
		[DisplayName("SSS color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.SSS,
			MaterialType.Hair
		)]
		[McxObjIgnore]
		public System.Drawing.Color SssColorDrawing
		{
			get => SssColor.DrawingColor;
			set => SssColor.DrawingColor = value;
		}

		[Description("Diffuse texture of the material.")]
		[Category("Textures")]
		[DisplayName("Diffuse texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MaterialSynonym("AlbedoTexture")]
		public string DiffuseTexture
		{
			// The stored diffuse name feeds DisplayName, IsVcTexture, SuffixTexture and
			// GetHashCode, so each of them sees the normalised, lower-case form and never the
			// caller's original text.
			get => _textures[(int)TextureType.Diffuse];
			set => _textures[(int)TextureType.Diffuse] = TrimTextureFilename(value);
		}

		[Description("Albedo texture of the material.")]
		[Category("Textures")]
		[DisplayName("Albedo texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MaterialSynonym("DiffuseTexture")]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.GeoDecalFrosted,
			MaterialType.ClearCoat,
			MaterialType.Windshield,
			MaterialType.ParallaxWindow,
			MaterialType.Anisotropic,
			MaterialType.Hair,
			MaterialType.SSS,
			MaterialType.FresnelFade,
			MaterialType.GeoDecalBlendedMask,
			MaterialType.Tree,
			MaterialType.Vegetation
		)]
		public string AlbedoTexture
		{
			// This is an alias of DiffuseTexture that shares the same slot and the same trimming.
			get { return DiffuseTexture; }
			set { DiffuseTexture = value; }
		}

		[Description("Fresnel texture of the material")]
		[Category("Textures")]
		[DisplayName("Fresnel texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string FresnelTexture
		{
			get => _textures[(int)TextureType.Fresnel];
			set => _textures[(int)TextureType.Fresnel] = TrimTextureFilename(value);
		}

		/// <summary>
		/// Computed on every read and never cached, so it always reflects the current Name, diffuse
		/// texture, diffuse colour and setting. MaterialComparison sorts by this value.
		/// </summary>
		[Category("zz_ignore")]
		[McxObjIgnore]
		public string DisplayName
		{
			// Preference order for the shown name. First comes Name, when the setting allows it
			// and Name is non-empty. Next is the diffuse texture's base name. Last comes "color"
			// followed by the packed diffuse colour in upper-case hex, with no padding.
			get
			{
				// ObjectModel3DSettings.Default is read on every call, so the same material can
				// show a different name after that setting changes. A null Name left by ClearName
				// falls through to the texture or colour branch.
				if (ObjectModel3DSettings.Default.UseMaterialName && !string.IsNullOrEmpty(Name))
					return Name;

				// Path.GetFileNameWithoutExtension drops the directory and the extension. On a
				// platform where backslash separates directories, "textures\wall.dds" shows as
				// "wall".
				if (DiffuseTexture != string.Empty)
					return Path.GetFileNameWithoutExtension(DiffuseTexture);

				// With no usable name and no texture, two materials whose diffuse colours pack to
				// the same value get the same display name, and MaterialComparison then orders
				// them as equal.
				return "color" + DiffuseColor.PackedColor().ToString("X");
			}
		}

		[Description("This will cause the material to be visible from both sides regardless of the normal. " +
			"This is useful for flat transparent objects like railings and wires. " +
			"Be careful of using this on objects that already have two-sided geometry.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Double sided")]
		[Browsable(true)]
		[MsfsMaterialType(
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
			)]
		public bool DoubleSided { get; set; }

		[Browsable(false)]
		public Color EmissiveColor { get; set; }

		[Description("Emissive color of the material")]
		[Category("Colors")]
		[DisplayName("Emissive color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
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
		)]
		[McxObjIgnore]
		public System.Drawing.Color EmissiveColorDrawing
		{
			get => EmissiveColor.DrawingColor;
			set => EmissiveColor.DrawingColor = value;
		}

		/// <summary>
		/// There is no initializer, and the constructor sets 1, so a new material does not start at
		/// 0.
		/// </summary>
		[Description("MSFS allows emissive colors that are outside of the range 0 to 1. By setting this factor you can scale the emissive color to achieve that effect.")]
		[Category("Colors")]
		[DisplayName("Emissive factor")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public double EmissiveFactor { get; set; }

		[Description("Day/night switch.")]
		[Category("MSFS")]
		[DisplayName("Day/night switch")]
		[Browsable(true)]
		[MaterialSynonym("EmissiveMode")]
		[MsfsMaterialType(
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
		)]
		public bool DayNightSwitch
		{
			// This maps onto EmissiveMode. Any mode other than AdditiveNightOnly reads as false.
			// Writing false always stores Blend, which replaces whatever other mode was set.
			get { return (EmissiveMode == EmissiveMode.AdditiveNightOnly); }
			// Setting true stores AdditiveNightOnly, and reading gives true only for that mode.
			// EmissiveModePbr maps the same single mode, so the two views always agree with each
			// other.
			set { EmissiveMode = (value ? EmissiveMode.AdditiveNightOnly : EmissiveMode.Blend); }
		}

		[Description("This determines how the night texture is rendered.")]
		[Category("PBR")]
		[DisplayName("Emissive Mode")]
		[Browsable(true)]
		[MaterialSynonym("EmissiveMode")]
		public EmissiveModePbr EmissiveModePbr
		{
			// This is another view of EmissiveMode. Every mode except AdditiveNightOnly reads as
			// Additive. Writing Additive stores Blend, not an additive emissive mode.
			get =>
				(EmissiveMode == EmissiveMode.AdditiveNightOnly)
					? EmissiveModePbr.AdditiveNightOnly
					: EmissiveModePbr.Additive;
			// Reading Additive and writing it straight back turns any stored mode other than
			// AdditiveNightOnly into Blend. A grid refresh that rewrites this property can
			// therefore change EmissiveMode, even when the displayed value did not change.
			set =>
				EmissiveMode =
					(value == EmissiveModePbr.AdditiveNightOnly)
						? EmissiveMode.AdditiveNightOnly
						: EmissiveMode.Blend;
		}

		/// <summary>
		/// Blend comes from the initializer. DayNightSwitch and EmissiveModePbr are derived views
		/// of this one stored value and have no storage of their own.
		/// </summary>
		[Description("This determines how the night texture is rendered. Blend is the standard method (FS2004), " +
			"additive is added onto the day texture (neon signs, etc.).")]
		[Category("Emissive Properties")]
		[DisplayName("Emissive Mode")]
		[Browsable(true)]
		public EmissiveMode EmissiveMode { get; set; } = EmissiveMode.Blend;

		[Description("This forces the texture to clamp if the UVs are above 1.0 or below 0.0. " +
			"This means hte edge pixel color will be stretched as opposed to tiling the texture.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Force Texture Address Clamp")]
		[Browsable(true)]
		public bool ForceTextureClamp { get; set; }

		[Description("This forces the texture to tile if the UVs are above 1.0 or below 0.0. " +
			"This is also the default texture address method.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Force Texture Address Wrap")]
		[Browsable(true)]
		public bool ForceTextureWrap { get; set; }

		[Description("Fresnel affects the diffuse texture. Based on angle of view, the color of the fresnel ramp will affect the diffuse texture. Black in the fresnel ramp makes the diffuse texture black. Red will tint it red.")]
		[Category("Fresnel Ramp")]
		[DisplayName("Diffuse")]
		[Browsable(true)]
		public bool FresnelDiffuse { get; set; }

		[Description("Fresnel affects reflection texture.")]
		[Category("Fresnel Ramp")]
		[DisplayName("Reflection")]
		[Browsable(true)]
		public bool FresnelReflection { get; set; }

		[Description("Fresnel affects specular texture.")]
		[Category("Fresnel Ramp")]
		[DisplayName("Specular")]
		[Browsable(true)]
		public bool FresnelSpecular { get; set; }

		[Description("This turns off any base material specular on this object. Objects with this set will appear completely flat with no specular highlight.")]
		[Category("Enhanced Parameters")]
		[DisplayName("No base material specular")]
		[Browsable(true)]
		public bool NoBaseMaterialSpecular
		{
			// This is the inverse of _isSpecular. true means base specular is off.
			get => !_isSpecular;
			// Clone and == use the field directly, so the inversion exists only in this property.
			set => _isSpecular = !value;
		}

		[Description("Emissive texture of the material")]
		[Category("Textures")]
		[DisplayName("Emissive texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Supported<MaterialViewMode>]
		[MsfsMaterialType(
			MaterialType.Standard,
			MaterialType.Decal,
			MaterialType.Porthole,
			MaterialType.Glass,
			MaterialType.FakeTerrain,
			MaterialType.Ghost,
			MaterialType.Sail,
			MaterialType.Propeller,
			MaterialType.GeoDecalFrosted,
			MaterialType.ClearCoat,
			MaterialType.ParallaxWindow,
			MaterialType.Windshield,
			MaterialType.Anisotropic,
			MaterialType.Hair,
			MaterialType.SSS,
			MaterialType.FresnelFade,
			MaterialType.GeoDecalBlendedMask,
			MaterialType.Tree,
			MaterialType.Vegetation
		)]
		public string EmissiveTexture
		{
			get => _textures[(int)TextureType.Emissive];
			set => _textures[(int)TextureType.Emissive] = TrimTextureFilename(value);
		}

		[Description("This will completely turn off the shadow for this material. Note, if there is no volume shadow and this is not checked, " +
			"then the shadow will be FS2004 type ground shadow.")]
		[Category("Enhanced Parameters")]
		[DisplayName("No shadow")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public bool NoShadow { get; set; }

		[Description("Disable motion blur")]
		[Category("Enhanced Parameters")]
		[DisplayName("Disable motion blur")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public bool DisableMotionBlur { get; set; }

		[Description("This disables the z-writing of this material. It will not be sorted against other objects in the scene.")]
		[Category("Enhanced Parameters")]
		[DisplayName("No Z Write")]
		[Browsable(true)]
		public bool NoZWrite { get; set; }

		[Description("This will cause the reflection and specular values of the material to show up only when there is precipitation. " +
			"This is how the runways and taxiways were created in Flight Simulator X.")]
		[Category("Precipitation")]
		[DisplayName("Take into account")]
		[Browsable(true)]
		public bool Precipitation { get; set; }

		[Description("This is the offset amount to be applied to the precipitation effect. This is only effective when the Apply offset to start is checked.")]
		[Category("Precipitation")]
		[DisplayName("Offset")]
		[Browsable(true)]
		public double PrecipitationOffset { get; set; }

		[Description("This assumes that vertices have been pre-lit. This is mostly used for materials generated in code as prelighting vertices in Max or GMax is not supported.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Prelit vertices")]
		[Browsable(true)]
		public bool PrelitVertices { get; set; }

		[Description("This is a multiplier that effects the strength of the environment map. The higher the number, the brighter the environment map.")]
		[Category("Special Functionality")]
		[DisplayName("Reflection Scale")]
		[Browsable(true)]
		public double ReflectionScale { get; set; } = 0.8;

		[Description("This enables the entire aplha of the whole material to be set at render time. Use this to make an entire material semi-transparent.")]
		[Category("Final Alpha Blend")]
		[DisplayName("Set final alpha value at render time")]
		[Browsable(true)]
		public bool SetFinalAlphaRender { get; set; }

		[Description("This enables skin and bones animation. This must be checked in order to get skinned animation on an object. " +
			"This supports Max bones as well as Character Studio. There can only be 22 bones per object. However, the model can be divided into multiple objects to support more bones.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Skinned mesh")]
		[Browsable(true)]
		public bool SkinnedMesh { get; set; }

		[Description("The source color (or this material) will be blended by this value.")]
		[Category("Framebuffer Blend")]
		[DisplayName("Source Blend")]
		[Browsable(true)]
		public EBlend SourceBlend
		{
			// The backing field starts at One, so a new material passes the source-blend part of
			// HasTransparency as opaque.
			get => _sourceBlend;
			set
			{
				// The field is stored before the check, so the new value is already in place when
				// the AlphaMode setter runs. Any code that reads SourceBlend during that call sees
				// the new value.
				_sourceBlend = value;

				// Any source blend other than One switches the material to blended alpha mode.
				// That also clears ZTestAlpha and sets AlphaTestFunction to Never through the
				// AlphaMode setter. Setting SourceBlend back to One leaves AlphaMode as it was.
				if (_sourceBlend != EBlend.One)
					AlphaMode = EAlphaMode.Blend;
			}
		}

		[Description("This is the value above which the specular component will bloom. A value of 1.0 is pure white, which results in almost no specular bloom. " +
			"A value of 0.5 will result in bloom of any specular above a mid-grey.")]
		[Category("Bloom")]
		[DisplayName("Specular Bloom Floor")]
		[Browsable(true)]
		public double SpecularBloomFloor { get; set; } = 0.9;

		[Browsable(false)]
		public Color SpecularColor { get; set; }

		[Description("Specular color of the material")]
		[Category("Colors")]
		[DisplayName("Specular color")]
		[Browsable(true)]
		[Editor(typeof(ColorEditorEx), typeof(System.Drawing.Design.UITypeEditor))]
		[McxObjIgnore]
		public System.Drawing.Color SpecularColorDrawing
		{
			get => SpecularColor.DrawingColor;
			set => SpecularColor.DrawingColor = value;
		}

		[Description("The specular level determines the specular power term (or glossines) of the material when no specular map is present. The higher the number, the smaller the specular hotspot.")]
		[Category("Specular Highlights")]
		[DisplayName("Specular Level")]
		[Browsable(true)]
		public double SpecularPower { get; set; } = 50;

		[Description("Specular texture of the material")]
		[Category("Textures")]
		[DisplayName("Specular texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SpecularTexture
		{
			get => _textures[(int)TextureType.Specular];
			set => _textures[(int)TextureType.Specular] = TrimTextureFilename(value);
		}

		public void SetDefaultTransparent(double minimumAlpha)
		{
			// Order matters in this method. Setting SourceBlend to anything but One goes through
			// the AlphaMode setter, which clears ZTestAlpha and sets AlphaTestFunction to Never.
			// So the alpha-test and z-test values must be assigned after this line, or they are
			// lost.
			SourceBlend = EBlend.SrcAlpha;
			// DestinationBlend is a plain auto-property, so this line has no side effects and
			// could sit anywhere after the SourceBlend line.
			DestinationBlend = EBlend.InvSrcAlpha;
			// Greater is the same test function that Mask mode sets. Here, however, the mode ends
			// up as Blend, a combination that the AlphaMode setter alone never produces.
			AlphaTestFunction = EAlphaTest.Greater;
			// The threshold is minimumAlpha minus 2, clamped to the range 0 to 128. For example,
			// 100 gives 98, 1 gives 0 and 200 gives 128.
			AlphaTestThreshold = Math.Max(0.0, Math.Min(128.0, minimumAlpha - 2.0));
			// Only ZTestAlpha depends on the ordering above. ZWriteAlpha is never touched by the
			// AlphaMode setter.
			ZTestAlpha = true;
			ZWriteAlpha = true;
			// The alpha mode is written straight to the field here, not through AlphaMode. The
			// setter would reset ZTestAlpha to false and AlphaTestFunction to Never, undoing the
			// two assignments just above.
			_alphaMode = EAlphaMode.Blend;
		}

		public bool HasTransparency()
		{
			// Any change from the opaque defaults counts as transparency. That means a source
			// blend other than One, a destination blend other than Zero, or any alpha mode besides
			// Opaque, including Dither.
			return SourceBlend != EBlend.One || DestinationBlend != EBlend.Zero || AlphaMode != EAlphaMode.Opaque;
		}

		[Description("This enables the global reflection texture or environment map. If this is unchecked and a custom environment map is used (in the environment texture slot), then that will be used for reflection.")]
		[Category("Special Functionality")]
		[DisplayName("Use global environment map as reflection")]
		[Browsable(true)]
		public bool UseGlobalEnvironmentMap { get; set; }

		[Description("This enables self-shadowing on this material. If the object is a scenery object, the object must be manifold to work properly. Aircraft do not necessarily need to be manifold.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Volume shadow")]
		[Browsable(true)]
		public bool VolumeShadow { get; set; }

		/// <summary>
		/// Although this is an auto-property, the AlphaMode setter overwrites it on every
		/// alpha-mode write, and a non-One SourceBlend does the same indirectly. When setting both,
		/// assign this flag after those properties.
		/// </summary>
		[Description("Enables Z testing of the alpha of this material.")]
		[Category("Alpha Test")]
		[DisplayName("Z-Test Alpha")]
		[Browsable(true)]
		public bool ZTestAlpha { get; set; }

		/// <summary>
		/// Unlike ZTestAlpha, no other setter in this class changes this flag, so it keeps whatever
		/// was last assigned to it.
		/// </summary>
		[Description("This enables the z-writing of a material. If this material has alpha, it will get put into the z buffer and sorted against everything else in the scene.")]
		[Category("Enhanced Parameters")]
		[DisplayName("Z-Write Alpha")]
		[Browsable(true)]
		public bool ZWriteAlpha { get; set; }

		[Description("This is a multiplier that effects the specular map power scale. The higher the number, the smaller the specular hotspot.")]
		[Category("Special Functionality")]
		[DisplayName("Specular Map Power Scale")]
		[Browsable(true)]
		public double SpecularMapPowerScale { get; set; } = 64;

		/// <summary>
		/// The value is stored with either sign. CheckZBiasSign flips it to the sign the output
		/// expects, and == compares the raw value, so 3 and -3 count as different materials until
		/// that method has run on both.
		/// </summary>
		[Description("Additional Z-bias for the material. For FS2004 and FSX the value should be positive. For P3D v2 and higher it can also be negative. For PBR materials this property is also called decal order.")]
		[Category("Z-Bias")]
		[DisplayName("Z-Bias")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public double ZBias { get; set; }

		/// <summary>
		/// Initialised to empty rather than null, so == and DetailedCompare see two fresh materials
		/// as equal here without a null check.
		/// </summary>
		[Description("Material script for the material (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Material script")]
		[Browsable(true)]
		public string Script { get; set; } = string.Empty;

		/// <summary>
		/// The setter does not clamp, so values outside the range named in the description are
		/// stored as given.
		/// </summary>
		[Description("The temperature scalar value used by IR views. The default value is 1.0 and the accepted range is [0.0, 10.0]. " +
			"This scalar is applied regardless of the Use Emissive Map Alpha as Heat Map check box value. " +
			"This scalar allows developers to render objects completely black, completely white, or anywhere in between. " +
			"(Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Temperature scale")]
		[Browsable(true)]
		public double TemperatureScale { get; set; } = 1;

		[Description("Detail offset U.")]
		[Category("Detail texture")]
		[DisplayName("Detail offset U")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
		)]
		public double DetailOffsetU { get; set; }

		[Description("Detail offset V.")]
		[Category("Detail texture")]
		[DisplayName("Detail offset V")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
		)]
		public double DetailOffsetV { get; set; }

		[Description("Detail rotation.")]
		[Category("Detail texture")]
		[DisplayName("Detail rotation")]
		[Browsable(true)]
		public double DetailRotation { get; set; }

		/// <summary>
		/// The initializer sets 1. DetailScaleY is an alias that reads and writes this same value.
		/// </summary>
		[Description("Detail scale V.")]
		[Category("Detail texture")]
		[DisplayName("Detail scale V")]
		[Browsable(true)]
		public double DetailScaleV { get; set; } = 1;

		[Description("Detail blend weight (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Detail blend weight")]
		[Browsable(true)]
		public double DetailBlendWeight { get; set; } = 1;

		[Description("This check box will cause the emissive map alpha channel to be used as the heat map in an IR view. " +
			"Checking this setting will override the rendered color with the emissive map alpha channel value. " +
			"This setting may be used in conjunction with the Temperature Scale property but is not required. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Use Emissive Map Alpha As Heat Map")]
		[Browsable(true)]
		public bool UseEmissiveMapAlphaAsHeatMap { get; set; }

		[Description("Whether or not the detail texture's alpha channel will be used as a mask. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Use Detail Alpha As Blend Mask")]
		[Browsable(true)]
		public bool UseDetailAlphaAsBlendMask { get; set; }

		[Description("Whether or not to mask diffuse blends with detail blend mask and use detail color alpha. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Mask diffuse blends by detail blend mask")]
		[Browsable(true)]
		public bool MaskDiffuseBlendsByDetailBlendMask { get; set; }

		[Description("Whether or not to mask final alpha blend with detail blend mask and use detail color alpha. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Mask by detail blend mask")]
		[Browsable(true)]
		public bool MaskByDetailBlendMask { get; set; }

		[Description("The blend mode of the detail map. (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Detail blend mode")]
		[Browsable(true)]
		public EDetailBlend DetailBlendMode { get; set; }

		[Description("Diffuse UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Diffuse UV channel")]
		[Browsable(true)]
		public int DiffuseUvChannel { get; set; } = 1;

		[Description("Detail UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Detail UV channel")]
		[Browsable(true)]
		public int DetailUvChannel { get; set; } = 1;

		[Description("Specular UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Specular UV channel")]
		[Browsable(true)]
		public int SpecularUvChannel { get; set; } = 1;

		[Description("Bump UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Bump UV channel")]
		[Browsable(true)]
		public int BumpUvChannel { get; set; } = 1;

		[Description("Emissive UV channel (Prepar3D v4 only).")]
		[Category("Prepar3D v4")]
		[DisplayName("Emissive UV channel")]
		[Browsable(true)]
		public int EmissiveUvChannel { get; set; } = 1;

		[Description("Metallic UV channel (Prepar3D v4 only).")]
		[Category("PBR")]
		[DisplayName("Metallic UV channel")]
		[Browsable(true)]
		public int MetallicUvChannel { get; set; } = 1;

		[Description("Clear coat UV channel (Prepar3D v5.3 PBR only).")]
		[Category("Clear coat")]
		[DisplayName("Clear coat UV channel")]
		[Browsable(true)]
		public int ClearCoatUvChannel { get; set; } = 1;

		[Description("Precipitation UV channel (Prepar3D v6 only).")]
		[Category("Precipitation")]
		[DisplayName("Precipitation UV channel")]
		[Browsable(true)]
		public int PrecipitationUvChannel { get; set; } = 1;

		[Description("Drape the object over the terrain")]
		[Category("X-Plane")]
		[DisplayName("Draped")]
		[Browsable(true)]
		public bool Draped { get; set; }

		/// <summary>
		/// CheckZBiasSign reads this flag before looking at the version. When it is true, the bias
		/// is made non-negative for every version.
		/// </summary>
		[Description("Flag to indicate this is a PBR material or a normal FSX/P3D material.")]
		[Category("PBR")]
		[DisplayName("Is PBR material")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public bool IsPbrMaterial { get; set; }

		[Description("Metalic level of material (between 0.0 and 1.0).")]
		[Category("PBR")]
		[DisplayName("Metallic")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public double Metallic { get; set; }

		/// <summary>
		/// Roughness has no storage of its own, so Clone and == carry only this value. A fresh
		/// material holds 0, which reads as Roughness 1.
		/// </summary>
		[Description("Smoothness level of material (between 0.0 and 1.0).")]
		[Category("PBR")]
		[DisplayName("Smoothness")]
		[Browsable(true)]
		public double Smoothness { get; set; }

		[Description("Roughness level of material (between 0.0 and 1.0).")]
		[Category("PBR")]
		[DisplayName("Roughness")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public double Roughness
		{
			// Roughness is not stored separately and is always 1 - Smoothness. Writing 0.3 stores
			// a smoothness of 0.7.
			get => (1 - Smoothness);
			// Nothing clamps the value. Writing 1.5 stores a smoothness of -0.5, and reading
			// Roughness back gives 1.5 again.
			set => Smoothness = (1 - value);
		}

		[Description("Render mode.")]
		[Category("PBR")]
		[DisplayName("Render mode")]
		[Browsable(true)]
		public ERenderMode RenderMode
		{
			get
			{
				// Dither has no render-mode counterpart, so it reads back as Opaque. Writing that
				// Opaque back through RenderMode would replace Dither with Opaque.
				switch (AlphaMode)
				{
					// Mask and Blend are the only alpha modes that map to a render mode other than
					// Opaque.
					case EAlphaMode.Mask:
						return ERenderMode.Masked;
					case EAlphaMode.Blend:
						return ERenderMode.Translucent;
				}

				// Opaque and Dither both end here, as does any unnamed alpha-mode value cast into
				// the enum.
				return ERenderMode.Opaque;
			}

			set
			{
				switch (value)
				{
					case ERenderMode.Masked:
						// Going through AlphaMode instead of the field means that every
						// render-mode write also rewrites ZTestAlpha and AlphaTestFunction.
						AlphaMode = EAlphaMode.Mask;
						break;
					case ERenderMode.Translucent:
						AlphaMode = EAlphaMode.Blend;
						break;
					// Any value other than Masked or Translucent becomes Opaque. This includes
					// ERenderMode.Opaque and any unnamed enum value.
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
		[MsfsMaterialType(
			MaterialType.FresnelFade,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.Hair,
			MaterialType.ParallaxWindow
		)]
		public EAlphaMode AlphaMode
		{
			// Reads the field. SetDefaultTransparent writes that field directly, which bypasses
			// the side effects in the setter below.
			get => _alphaMode;
			set
			{
				// Every write to AlphaMode also overwrites ZTestAlpha and AlphaTestFunction. Mask
				// gives true and Greater. Opaque, Blend and Dither all give false and Never. Code
				// that wants its own alpha-test settings must assign them after AlphaMode.
				_alphaMode = value;

				// For Mask the pair becomes true and Greater. AlphaTestThreshold is not touched,
				// so the constructor's 128, or a value set earlier, stays the cut-off.
				if (_alphaMode == EAlphaMode.Mask)
				{
					ZTestAlpha = true;
					AlphaTestFunction = EAlphaTest.Greater;
				}
				else
				{
					// This branch also runs when a non-One SourceBlend forces Blend. Setting such
					// a source blend therefore turns off an alpha test that was set earlier.
					ZTestAlpha = false;
					AlphaTestFunction = EAlphaTest.Never;
				}
			}
		}

		[Description("The threshold at which the albedo alpha will be rejected from rendering.")]
		[Category("PBR")]
		[DisplayName("Masked threshold")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.FresnelFade,
			MaterialType.SSS,
			MaterialType.Standard,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.Hair,
			MaterialType.ParallaxWindow
		)]
		public double MaskedThreshold
		{
			// AlphaTestThreshold is held on a 0 to 255 scale, while this property exposes it as 0
			// to 1. The default of 128 reads as about 0.502, and writing 0.5 stores 127.5. The
			// float constant is widened to double, so no float rounding applies.
			get { return AlphaTestThreshold / 255.0f; }
			// The getter divides by 255 and the setter multiplies, so the two round-trip. Writing
			// 0.25 stores 63.75, which reads back as 0.25.
			set { AlphaTestThreshold = value * 255.0f; }
		}

		[Description("Uses the alpha channel to determine if the masked section should be visible or not, allows for anti-aliasing support on masked materials. " +
			"You will still want to set a masked threshold to use for shadow support.")]
		[Category("PBR")]
		[DisplayName("Alpha to coverage")]
		[Browsable(true)]
		public bool AlphaToCoverage { get; set; }

		[Description("Check this box if the metallic map being used has ambient occlusion in it's green channel.")]
		[Category("PBR")]
		[DisplayName("Metallic has occlusion")]
		[Browsable(true)]
		public bool MetallicHasOcclusion { get; set; }

		[Description("Check this box if the metallic map being used has specular reflectance in it's blue channel (P3D v5 only).")]
		[Category("PBR")]
		[DisplayName("Metallic has reflectance")]
		[Browsable(true)]
		public bool MetallicHasReflectance { get; set; }

		[Description("Porousness level, value between 0.0 and 1.0 (P3D v6 only).")]
		[Category("Precipitation")]
		[DisplayName("Porousness")]
		[Browsable(true)]
		public double Porousness { get; set; }

		[Description("Snow level, value between 0.0 and 1.0 (P3D v6 only).")]
		[Category("Precipitation")]
		[DisplayName("Snow")]
		[Browsable(true)]
		public double Snow { get; set; }

		[Description("Show snow on vertical surfaces only (P3D v6 only).")]
		[Category("Precipitation")]
		[DisplayName("Snow on vertical surfaces only")]
		[Browsable(true)]
		public bool SnowOnVerticalSurfacesOnly { get; set; }

		[Description("Puddles (P3D v6 only).")]
		[Category("Precipitation")]
		[DisplayName("Puddles")]
		[Browsable(true)]
		public bool Puddles { get; set; }

		[Description("Multiple albedo by vertex colors (P3D v6 only).")]
		[Category("PBR")]
		[DisplayName("Vertex color albedo multiply")]
		[Browsable(true)]
		public bool VertexColorAlbedoMultiply { get; set; }

		[Description("Vertex colors contain wind weights (P3D v6 only).")]
		[Category("PBR")]
		[DisplayName("Vertex color wind weight")]
		[Browsable(true)]
		public bool VertexColorWindWeight { get; set; }

		[Description("Two sided think (P3D v6 only).")]
		[Category("PBR")]
		[DisplayName("Two sided thin")]
		[Browsable(true)]
		public bool TwoSidedThin { get; set; }

		[Description("Camera facing normals (P3D v6 only).")]
		[Category("PBR")]
		[DisplayName("Camera facing normals")]
		[Browsable(true)]
		public bool CameraFacingNormals { get; set; }

		[Description("Has pixel movement (P3D v6 only).")]
		[Category("PBR")]
		[DisplayName("Has pixel movement")]
		[Browsable(true)]
		public bool HasPixelMovement { get; set; }

		[Description("SmoothnessSource.")]
		[Category("PBR")]
		[DisplayName("Smoothness source")]
		[Browsable(true)]
		public ESmoothnessSource SmoothnessSource { get; set; }

		[Description("Detail texture X scale.")]
		[Category("PBR")]
		[DisplayName("Detail scale X")]
		[Browsable(true)]
		public double DetailScaleX
		{
			// This is an alias of DetailMapScale.
			get => DetailMapScale;
			// Both names share the same storage, so DetailedCompare reports a difference under
			// both DetailMapScale and DetailScaleX.
			set => DetailMapScale = value;
		}

		[Description("Detail texture Y scale.")]
		[Category("PBR")]
		[DisplayName("Detail scale Y")]
		[Browsable(true)]
		public double DetailScaleY
		{
			// This is an alias of DetailScaleV.
			get => DetailScaleV;
			// Both names share the same storage, so a difference appears in DetailedCompare under
			// both DetailScaleV and DetailScaleY.
			set => DetailScaleV = value;
		}

		[Description("Normal texture X scale.")]
		[Category("PBR")]
		[DisplayName("Normal scale X")]
		[Browsable(true)]
		[MaterialSynonym("BumpMapScale")]
		public double NormalScaleX
		{
			// This is an alias of BumpMapScale.
			get => BumpMapScale;
			set => BumpMapScale = value;
		}

		/// <summary>
		/// Unlike NormalScaleX, this value has its own storage. The constructor starts it at 1.
		/// </summary>
		[Description("Normal texture Y scale.")]
		[Category("PBR")]
		[DisplayName("Normal scale Y")]
		[Browsable(true)]
		public double NormalScaleY { get; set; }

		/// <summary>
		/// Changing the type does not reset anything. Properties tagged for other material types
		/// keep their values and still take part in == and Clone.
		/// </summary>
		[Description("Material type.")]
		[Category("MSFS")]
		[DisplayName("Material type")]
		[Browsable(true)]
		[MsfsMaterialType]
		public MaterialType MaterialType { get; set; } = MaterialType.Standard;

		[Description("Fresnel factor.")]
		[Category("MSFS")]
		[DisplayName("Fresnel factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.FresnelFade
		)]
		public double FresnelFactor { get; set; }

		[Description("Fresnel opacity offset.")]
		[Category("MSFS")]
		[DisplayName("Fresnel opacity offset")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.FresnelFade
		)]
		public double FresnelOpacityOffset { get; set; }

		[Description("Glass reflection mask factor.")]
		[Category("MSFS")]
		[DisplayName("Glass reflection mask factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Glass
		)]
		public double GlassReflectionMaskFactor { get; set; }

		[Description("Glass deformation factor.")]
		[Category("MSFS")]
		[DisplayName("Glass deformation factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Glass
		)]
		public double GlassDeformationFactor { get; set; }

		[Description("Glass width in mm.")]
		[Category("MSFS")]
		[DisplayName("Glass width")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Glass
		)]
		public double GlassWidth { get; set; }

		[Description("Detail blend threshold.")]
		[Category("Detail texture")]
		[DisplayName("Detail blend threshold")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
		)]
		public int DetailBlendThreshold { get; set; }

		[Description("Detail normal scale.")]
		[Category("Detail texture")]
		[DisplayName("Detail normal scale")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Glass,
			MaterialType.Standard,
			MaterialType.Windshield,
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.Anisotropic,
			MaterialType.ClearCoat,
			MaterialType.FakeTerrain,
			MaterialType.Porthole
		)]
		public double DetailNormalScale { get; set; }

		[Description("Clamp UV coordinates X.")]
		[Category("UV options")]
		[DisplayName("Clamp UV X")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public bool ClampUvX { get; set; }

		[Description("Clamp UV coordinates Y.")]
		[Category("UV options")]
		[DisplayName("Clamp UV Y")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public bool ClampUvY { get; set; }

		[Description("UV offset U.")]
		[Category("UV options")]
		[DisplayName("UV offset U")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public double UvOffsetU { get; set; }

		[Description("UV offset V.")]
		[Category("UV options")]
		[DisplayName("UV offset V")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public double UvOffsetV { get; set; }

		[Description("UV tiling U.")]
		[Category("UV options")]
		[DisplayName("UV tiling U")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public double UvTilingU { get; set; } = 1;

		[Description("UV tiling V.")]
		[Category("UV options")]
		[DisplayName("UV tiling V")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public double UvTilingV { get; set; } = 1;

		[Description("UV rotation.")]
		[Category("UV options")]
		[DisplayName("UV rotation")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public double UvRotation { get; set; }

		/// <summary>
		/// This factor and the other blend factors below have no initializers, so they start at 0.
		/// </summary>
		[Description("Base color blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Base color blend factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.GeoDecalBlendedMask
		)]
		public double BaseColorBlendFactor { get; set; }

		[Description("Metallic blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Metallic blend factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.GeoDecalBlendedMask
		)]
		public double MetallicBlendFactor { get; set; }

		[Description("Roughness blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Roughness blend factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.GeoDecalBlendedMask
		)]
		public double RoughnessBlendFactor { get; set; }

		[Description("Normal blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Normal blend factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.GeoDecalBlendedMask
		)]
		public double NormalBlendFactor { get; set; }

		[Description("Emissive blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Emissive blend factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.GeoDecalBlendedMask
		)]
		public double EmissiveBlendFactor { get; set; }

		[Description("Occlusion blend factor.")]
		[Category("Blend buffer")]
		[DisplayName("Occlusion blend factor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Decal,
			MaterialType.GeoDecalFrosted,
			MaterialType.GeoDecalBlendedMask
		)]
		public double OcclusionBlendFactor { get; set; }

		[Description("Parallax scale.")]
		[Category("Parallax")]
		[DisplayName("Parallax scale")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ParallaxWindow
		)]
		public double ParallaxScale { get; set; }

		[Description("Room size X scale.")]
		[Category("Parallax")]
		[DisplayName("Room size X scale")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ParallaxWindow
		)]
		public double RoomSizeXScale { get; set; }

		[Description("Room size Y scale.")]
		[Category("Parallax")]
		[DisplayName("Room size Y scale")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ParallaxWindow
		)]
		public double RoomSizeYScale { get; set; }

		[Description("Room number XY.")]
		[Category("Parallax")]
		[DisplayName("Room number XY")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ParallaxWindow
		)]
		public double RoomNumberXy { get; set; }

		[Description("Corridor.")]
		[Category("Parallax")]
		[DisplayName("Corridor")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.ParallaxWindow
		)]
		public bool Corridor { get; set; }

		[Description("Flag to indicate if the material is a road material.")]
		[Category("Gameplay param")]
		[DisplayName("Road material")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public bool RoadMaterial { get; set; }

		[Description("Receive rain.")]
		[Category("Rain")]
		[DisplayName("Receive rain")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield,
			MaterialType.ClearCoat
		)]
		public bool ReceiveRain { get; set; }

		[Description("Determine the scale of the  rain drops on the surface. If the value is high, the rain drops are gonna be smaller and if the value is low, the rain drops are big on the surface.")]
		[Category("Rain")]
		[DisplayName("Rain drop scale")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield,
			MaterialType.ClearCoat
		)]
		public double RainDropScale { get; set; }

		[Description("For WindShield only, determine on which side of the glass the rain will be. Default at false, the rain is on the front face. This value is to change if the rain move with wind in the wrong direction.")]
		[Category("Rain")]
		[DisplayName("Rain on backface")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public bool RainOnBackface { get; set; }

		/// <summary>
		/// The four wiper states have no initializers and start at 0. Each is stored independently.
		/// </summary>
		[Description("Wiper 1 state.")]
		[Category("Windshield")]
		[DisplayName("Wiper 1 state")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double Wiper1State { get; set; }

		[Description("Wiper 2 state.")]
		[Category("Windshield")]
		[DisplayName("Wiper 2 state")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double Wiper2State { get; set; }

		[Description("Wiper 3 state.")]
		[Category("Windshield")]
		[DisplayName("Wiper 3 state")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double Wiper3State { get; set; }

		[Description("Wiper 4 state.")]
		[Category("Windshield")]
		[DisplayName("Wiper 4 state")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double Wiper4State { get; set; }

		[Description("Control the Roughness of the texture 'Detail 1 (R)' that contain a mask.")]
		[Category("Windshield")]
		[DisplayName("Detail 1 roughness")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double Detail1Roughness { get; set; }

		[Description("Control the Roughness of the texture 'Detail 2 (B)' that contain a mask.")]
		[Category("Windshield")]
		[DisplayName("Detail 2 roughness")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double Detail2Roughness { get; set; }

		[Description("Control the Opacity of the texture 'Detail 1 (R)' that contain a mask.")]
		[Category("Windshield")]
		[DisplayName("Detail 1 opacity")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double Detail1Opacity { get; set; }

		[Description("Control the Opacity of the texture 'Detail 2 (B)' that contain a mask.")]
		[Category("Windshield")]
		[DisplayName("Detail 2 opacity")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double Detail2Opacity { get; set; }

		[Description("Used to determine the tiling of the Micro-Scratches Normal Texture.")]
		[Category("Windshield")]
		[DisplayName("Micro scratches tiling")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double MicroScratchesTiling { get; set; }

		[Description("Used to determine the strength of the Micro-Scratches normal.")]
		[Category("Windshield")]
		[DisplayName("Micro scratches strength")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double MicroScratchesStrength { get; set; }

		[Description("Used to determine the scale of the offset of the refraction by the normal.")]
		[Category("Windshield")]
		[DisplayName("Detail normal refraction scale")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double DetailNormalRefractScale { get; set; }

		[Description("Used to determine if they're wipers-dust lines on the path of the wipers. A wiperMask texture is mandatory with this parameters.")]
		[Category("Windshield")]
		[DisplayName("Wiper lines")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public bool WiperLines { get; set; }

		[Description("Used to control the wipers lines count.")]
		[Category("Windshield")]
		[DisplayName("Wiper lines tiling")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double WiperLinesTiling { get; set; }

		[Description("Used to control the wipers lines strength, visibility.")]
		[Category("Windshield")]
		[DisplayName("Wiper lines strength")]
		[Browsable(true)]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public double WiperLinesStrength { get; set; }

		[Description("Wiper mask texture")]
		[Category("Windshield")]
		[DisplayName("Wiper mask texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public string WiperMaskTexture
		{
			get => _textures[(int)TextureType.WiperMask];
			set => _textures[(int)TextureType.WiperMask] = TrimTextureFilename(value);
		}

		[Description("Windshield detail normal texture")]
		[Category("Windshield")]
		[DisplayName("Windshield detail normal texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public string WindshieldDetailNormalTexture
		{
			get => _textures[(int)TextureType.WindshieldDetailNormal];
			set => _textures[(int)TextureType.WindshieldDetailNormal] = TrimTextureFilename(value);
		}

		[Description("Scratches normal texture")]
		[Category("Windshield")]
		[DisplayName("Scratches normal texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public string ScratchesNormalTexture
		{
			get => _textures[(int)TextureType.ScratchesNormal];
			set => _textures[(int)TextureType.ScratchesNormal] = TrimTextureFilename(value);
		}

		[Description("Insects albedo texture")]
		[Category("Windshield")]
		[DisplayName("Insects albedo texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public string InsectsAlbedoTexture
		{
			get => _textures[(int)TextureType.InsectsAlbedo];
			set => _textures[(int)TextureType.InsectsAlbedo] = TrimTextureFilename(value);
		}

		[Description("Insects mask texture")]
		[Category("Windshield")]
		[DisplayName("Insects mask texture")]
		[Browsable(true)]
		[Editor(typeof(UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[MsfsMaterialType(
			MaterialType.Windshield
		)]
		public string InsectsMaskTexture
		{
			get => _textures[(int)TextureType.InsectsMask];
			set => _textures[(int)TextureType.InsectsMask] = TrimTextureFilename(value);
		}

		[Description("Flag to indicate if the material is a collision material.")]
		[Category("Gameplay param")]
		[DisplayName("Collision material")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public bool CollisionMaterial { get; set; }

		[Description("Flag to indicate if the material is a ground collision material.")]
		[Category("Gameplay param")]
		[DisplayName("Ground collision material")]
		[Browsable(true)]
		[MsfsMaterialType(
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
		)]
		public bool GroundCollisionMaterial { get; set; }

		[Browsable(false)]
		public int VisibilityRange { get; set; }

		[Description("Flag to indicate if the material has seasonal textures, these are converted to visibility conditions on export.")]
		[Category("Season")]
		[DisplayName("HasSeasonalTextures")]
		[Browsable(true)]
		public bool HasSeasonalTextures { get; set; }

		public Material Clone()
		{
			// The order of this initializer is significant. SourceBlend comes first because a
			// non-One value forces AlphaMode to Blend. AlphaMode then restores the source's own
			// mode, which resets ZTestAlpha and AlphaTestFunction. Those two are copied later
			// still, so the source's values win. Moving SourceBlend, AlphaMode, AlphaTestFunction
			// or ZTestAlpha relative to each other changes what the clone gets.
			var newMaterial = new Material
			{
				SourceBlend = SourceBlend,
				AllowBloom = AllowBloom,
				Name = Name,
				NoSpecularBloom = NoSpecularBloom,
				AllowEmissiveBloom = AllowEmissiveBloom,
				AlphaMode = AlphaMode,
				AlphaTestFunction = AlphaTestFunction,
				AlphaFinalMultiply = AlphaFinalMultiply,
				AlphaTestThreshold = AlphaTestThreshold,
				AmbientColor = AmbientColor.Clone(),
				AmbientLightScale = AmbientLightScale,
				ApplyPrecipitationOffset = ApplyPrecipitationOffset,
				AssumeVerticalNormal = AssumeVerticalNormal,
				BlendConstant = BlendConstant,
				BumpMapScale = BumpMapScale,
				DestinationBlend = DestinationBlend,
				DetailMapScale = DetailMapScale,
				DiffuseColor = DiffuseColor.Clone(),
				DoubleSided = DoubleSided,
				EmissiveColor = EmissiveColor.Clone(),
				EmissiveMode = EmissiveMode,
				ForceTextureClamp = ForceTextureClamp,
				ForceTextureWrap = ForceTextureWrap,
				_isSpecular = _isSpecular,
				NoShadow = NoShadow,
				DisableMotionBlur = DisableMotionBlur,
				NoZWrite = NoZWrite,
				Precipitation = Precipitation,
				PrecipitationOffset = PrecipitationOffset,
				PrelitVertices = PrelitVertices,
				ReflectionScale = ReflectionScale,
				SetFinalAlphaRender = SetFinalAlphaRender,
				SkinnedMesh = SkinnedMesh,
				SpecularBloomFloor = SpecularBloomFloor,
				SpecularColor = SpecularColor.Clone(),
				SpecularPower = SpecularPower,
				DiffuseTexture = DiffuseTexture,
				SpecularTexture = SpecularTexture,
				EmissiveTexture = EmissiveTexture,
				DetailTexture = DetailTexture,
				FresnelTexture = FresnelTexture,
				EnvironmentTexture = EnvironmentTexture,
				BumpTexture = BumpTexture,
				MetallicSmoothAoTexture = MetallicSmoothAoTexture,
				UseGlobalEnvironmentMap = UseGlobalEnvironmentMap,
				VolumeShadow = VolumeShadow,
				ZTestAlpha = ZTestAlpha,
				ZWriteAlpha = ZWriteAlpha,
				BlendDiffuseByDiffuseAlpha = BlendDiffuseByDiffuseAlpha,
				BlendDiffuseByInverseSpecularAlpha = BlendDiffuseByInverseSpecularAlpha,
				BlendEnvironmentByInverseDiffuseAlpha = BlendEnvironmentByInverseDiffuseAlpha,
				BlendEnvironmentBySpecularAlpha = BlendEnvironmentBySpecularAlpha,
				BloomMaterialByCopying = BloomMaterialByCopying,
				BloomMaterialModulatingByAlpha = BloomMaterialModulatingByAlpha,
				FresnelDiffuse = FresnelDiffuse,
				FresnelReflection = FresnelReflection,
				FresnelSpecular = FresnelSpecular,
				ZBias = ZBias,
				SpecularMapPowerScale = SpecularMapPowerScale,
				Script = Script,
				DetailColor = DetailColor.Clone(),
				TemperatureScale = TemperatureScale,
				DetailOffsetU = DetailOffsetU,
				DetailOffsetV = DetailOffsetV,
				DetailRotation = DetailRotation,
				DetailScaleV = DetailScaleV,
				DetailBlendWeight = DetailBlendWeight,
				DiffuseUvChannel = DiffuseUvChannel,
				SpecularUvChannel = SpecularUvChannel,
				DetailUvChannel = DetailUvChannel,
				BumpUvChannel = BumpUvChannel,
				EmissiveUvChannel = EmissiveUvChannel,
				MetallicUvChannel = MetallicUvChannel,
				ClearCoatUvChannel = ClearCoatUvChannel,
				ClearCoatContainsNormals = ClearCoatContainsNormals,
				UseEmissiveMapAlphaAsHeatMap = UseEmissiveMapAlphaAsHeatMap,
				UseDetailAlphaAsBlendMask = UseDetailAlphaAsBlendMask,
				MaskDiffuseBlendsByDetailBlendMask = MaskDiffuseBlendsByDetailBlendMask,
				MaskByDetailBlendMask = MaskByDetailBlendMask,
				DetailBlendMode = DetailBlendMode,
				Draped = Draped,
				IsPbrMaterial = IsPbrMaterial,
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
				GlassWidth = GlassWidth,
				DetailNormalTexture = DetailNormalTexture,
				DetailMetallicRoughAoTexture = DetailMetallicRoughAoTexture,
				DetailBlendMaskTexture = DetailBlendMaskTexture,
				DetailNormalScale = DetailNormalScale,
				DetailBlendThreshold = DetailBlendThreshold,
				ExtraOcclusionTexture = ExtraOcclusionTexture,
				ExtraOcclusionUvChannel = ExtraOcclusionUvChannel,
				ClampUvX = ClampUvX,
				ClampUvY = ClampUvY,
				UvOffsetU = UvOffsetU,
				UvOffsetV = UvOffsetV,
				UvTilingU = UvTilingU,
				UvTilingV = UvTilingV,
				UvRotation = UvRotation,
				BaseColorBlendFactor = BaseColorBlendFactor,
				MetallicBlendFactor = MetallicBlendFactor,
				RoughnessBlendFactor = RoughnessBlendFactor,
				NormalBlendFactor = NormalBlendFactor,
				EmissiveBlendFactor = EmissiveBlendFactor,
				OcclusionBlendFactor = OcclusionBlendFactor,
				AnisotropicDirectionTexture = AnisotropicDirectionTexture,
				ClearCoatTexture = ClearCoatTexture,
				ClearCoatNormalTexture = ClearCoatNormalTexture,
				ClearCoatRoughnessFactor = ClearCoatRoughnessFactor,
				ClearCoatNormalFactor = ClearCoatNormalFactor,
				ClearCoatColorRoughnessTiling = ClearCoatColorRoughnessTiling,
				ClearCoatColorNormalTiling = ClearCoatColorNormalTiling,
				ClearCoatInverseRoughness = ClearCoatInverseRoughness,
				ClearCoatBaseRoughness = ClearCoatBaseRoughness,
				ParallaxScale = ParallaxScale,
				RoomSizeXScale = RoomSizeXScale,
				RoomSizeYScale = RoomSizeYScale,
				RoomNumberXy = RoomNumberXy,
				Corridor = Corridor,
				BehindWindowTexture = BehindWindowTexture,
				RoadMaterial = RoadMaterial,
				CollisionMaterial = CollisionMaterial,
				GroundCollisionMaterial = GroundCollisionMaterial,
				ReceiveRain = ReceiveRain,
				RainDropScale = RainDropScale,
				RainOnBackface = RainOnBackface,
				Wiper1State = Wiper1State,
				Wiper2State = Wiper2State,
				Wiper3State = Wiper3State,
				Wiper4State = Wiper4State,
				Detail1Roughness = Detail1Roughness,
				Detail2Roughness = Detail2Roughness,
				Detail1Opacity = Detail1Opacity,
				Detail2Opacity = Detail2Opacity,
				MicroScratchesTiling = MicroScratchesTiling,
				MicroScratchesStrength = MicroScratchesStrength,
				DetailNormalRefractScale = DetailNormalRefractScale,
				WiperLines = WiperLines,
				WiperLinesTiling = WiperLinesTiling,
				WiperLinesStrength = WiperLinesStrength,
				WiperMaskTexture = WiperMaskTexture,
				WindshieldDetailNormalTexture = WindshieldDetailNormalTexture,
				ScratchesNormalTexture = ScratchesNormalTexture,
				InsectsAlbedoTexture = InsectsAlbedoTexture,
				InsectsMaskTexture = InsectsMaskTexture,
				EmissiveFactor = EmissiveFactor,
				Porousness = Porousness,
				Snow = Snow,
				SnowOnVerticalSurfacesOnly = SnowOnVerticalSurfacesOnly,
				Puddles = Puddles,
				VertexColorAlbedoMultiply = VertexColorAlbedoMultiply,
				VertexColorWindWeight = VertexColorWindWeight,
				TwoSidedThin = TwoSidedThin,
				CameraFacingNormals = CameraFacingNormals,
				HasPixelMovement = HasPixelMovement,
				IridescentBrightness = IridescentBrightness,
				IridescentMaximumThickness = IridescentMaximumThickness,
				IridescentMinimumThickness = IridescentMinimumThickness,
				IridescentThicknessTexture = IridescentThicknessTexture,
				UsePearlEffect = UsePearlEffect,
				PearlColorShift = PearlColorShift,
				PearlColorRange = PearlColorRange,
				PearlColorBrightness = PearlColorBrightness,
				GhostBias = GhostBias,
				GhostPower = GhostPower,
				GhostScale = GhostScale,
				SailLightAbsorption = SailLightAbsorption,
				DecalMode = DecalMode
			};

			// The clone shares no Color instance with the source, because all five colours it
			// copies are cloned. Texture names pass through the setters again, so they are
			// normalised a second time on the way in.
			return
				newMaterial;
		}

		/// <summary>
		/// Compares every public property by reflection and returns one Variance per property that
		/// differs. Properties that share storage are reported under each name. Examples are
		/// BumpTexture and NormalTexture, AlbedoTexture and DiffuseTexture, Roughness and
		/// Smoothness, and NormalScaleX and BumpMapScale. compareWith must not be null, because
		/// reading an instance property from null throws.
		/// </summary>
		public List<Variance> DetailedCompare(Material compareWith)
		{
			// One Variance is added per differing property, in the order the loop visits them.
			var result = new List<Variance>();
			// GetProperties with no flags returns public instance and static properties. The
			// static MaterialComparison is therefore visited too, but it yields the same delegate
			// for both sides and is never reported.
			var properties = GetType().GetProperties();

			// GetValue is called without index arguments, which only works because this class
			// declares no indexer.
			foreach (var info in properties)
			{
				// The *ColorDrawing properties only mirror the Color properties, which are
				// compared directly. Skipping them avoids double reports.
				if (info.Name.EndsWith("ColorDrawing")) continue;
				// DisplayName depends on a global setting and on other compared properties, so it
				// is left out.
				if (info.Name == "DisplayName") continue;

				// Value-typed properties come back boxed, so the tests below work on object and
				// rely on the runtime type's Equals.
				var v = new Variance
				{
					Property = info.Name,
					ValueA = info.GetValue(this, null),
					ValueB = info.GetValue(compareWith, null)
				};

				// A null on only one side counts as a difference, and nulls on both sides count as
				// equal. This can happen with Name after ClearName.
				if (v.ValueA == null || v.ValueB == null)
				{
					if ((v.ValueA == null && v.ValueB != null) ||
						(v.ValueA != null && v.ValueB == null))
						result.Add(v);
				}
				else if (v.ValueA.Equals(v.ValueB) == false)
				{
					// Doubles closer than 0.001 are treated as equal, to absorb rounding from
					// format round-trips. For example, 0.5 and 0.5004 are not reported, but 0.5
					// and 0.502 are. Other types use boxed Equals, so Color values fall back to
					// Color.Equals.
					if ((v.ValueA is double && v.ValueB is double &&
						 Math.Abs(Convert.ToDouble(v.ValueA) - Convert.ToDouble(v.ValueB)) < 0.001) ==
						false)
						result.Add(v);
				}
			}

			// The list follows reflection order, which the runtime does not guarantee to match
			// declaration order. It is empty when the materials agree on every compared property.
			return result;
		}

		/// <summary>
		/// Finds the slot holding exactly this name. The match is case-sensitive and ordinal, and
		/// stored names are lower-case, so callers should pass the trimmed form. NumberOfTextures
		/// is returned when no slot matches. An empty string matches the first empty slot, not "no
		/// texture".
		/// </summary>
		public TextureType GetTextureType(string texture)
		{
			// 23 is the slot count, the same size used for _textures.
			for (var i = 0; i < 23; i++)
			{
				// The first matching slot wins. A file used in two slots therefore reports the
				// lower TextureType value.
				if (_textures[i] == texture)
					return (TextureType)i;
			}

			// Callers must test for NumberOfTextures before using the result as a slot index.
			return TextureType.NumberOfTextures;
		}

		/// <summary>
		/// The index comes straight from the enum, so a type outside the 23 slots throws
		/// IndexOutOfRangeException. The same applies to GetTexture, HasTexture and RemoveTexture.
		/// </summary>
		public void SetTexture(TextureType type, string texture)
		{
			// Uses the same normalisation as the named properties, so a null texture throws before
			// the slot is touched.
			_textures[(int)type] = TrimTextureFilename(texture);
		}

		/// <summary>
		/// Returns the stored form: already trimmed and lower-cased, or empty when unset.
		/// </summary>
		public string GetTexture(TextureType type)
		{
			// Nothing is normalised on read. The value is whatever the last write stored, which is
			// the trimmed form unless ReplaceTexture or ReplaceInTextureName wrote it.
			return _textures[(int)type];
		}

		/// <summary>
		/// Slots are visited in TextureType order. A file used in several slots appears once per
		/// slot.
		/// </summary>
		public List<string> GetTextures()
		{
			var result = new List<string>();

			// The test uses string inequality, so a null slot left by ReplaceTexture would be
			// added to the result as null.
			foreach (var tex in _textures)
				if (tex != string.Empty)
					result.Add(tex);

			return result;
		}

		/// <summary>
		/// Normalises a texture reference. It lower-cases the name, strips NULs, spaces and double
		/// quotes from both ends, and cuts at the first embedded NUL. It then replaces invalid path
		/// characters with '_' and passes the file part through RemoveIllegalChars. Finally it caps
		/// the length and rebuilds the path with a backslash separator. The argument must not be
		/// null, because ToLower is called on it first.
		/// </summary>
		private static string TrimTextureFilename(string fileIn)
		{
			// ToLower with no argument uses the current culture, so for letters with special
			// casing rules the stored form can differ between cultures.
			fileIn = 
				fileIn
					.ToLower()
					.Trim('\0', ' ', '"');

			// A NUL can still sit inside the string after the end trim, for example with trailing
			// garbage from a fixed-length field. Everything from the first NUL onward is dropped.
			if (fileIn.Contains('\0'))
				fileIn = fileIn.Substring(0, fileIn.IndexOf('\0'));

			// The list of invalid characters comes from the running platform. The IndexOfAny check
			// skips the replace loop when nothing matches. Otherwise every listed character is
			// replaced with '_'.
			if (fileIn.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
				foreach (var c in Path.GetInvalidPathChars())
					fileIn = fileIn.Replace(c, '_');

			// An empty or all-stripped name returns the empty string right away. That empty string
			// is the value the rest of the class treats as "no texture".
			if (fileIn.Length == 0)
				return fileIn;

			// GetDirectoryName returns null for a root path and empty for a bare file name. Null
			// is mapped to empty, so Path.Combine below never receives null.
			var directory = Path.GetDirectoryName(fileIn) ?? string.Empty;
			var file = Path.GetFileName(fileIn);

			// Only the file part goes through RemoveIllegalChars. Directory names keep any
			// characters that survived the invalid-path replacement.
			file = RemoveIllegalChars.FromString(file, false);

			// Path.Combine uses the platform's separator. The final return rebuilds the path with
			// a literal backslash whichever separator was used here.
			fileIn = Path.Combine(directory, file);

			// The extension is taken before the length cap and appended again afterwards, so it
			// survives truncation. Take a 250-character name ending in ".dds". The first 246
			// characters are kept, any partial extension in them is dropped, and ".dds" is added
			// back. The result can therefore be longer than 246 by up to the extension length.
			var ext = Path.GetExtension(fileIn);

			// The cut counts directory characters too. A long directory can therefore leave only
			// part of the file name, or cut into the directory itself.
			if (fileIn.Length > 246)
				fileIn = fileIn.Substring(0, 246);

			// The directory and file are read again from the truncated path. Take a directory
			// "dir" and a 250-character file name ending in ".dds". After the cut, the directory
			// is still "dir" and fnam holds the first 242 file characters. The result is "dir", a
			// backslash, those 242 characters and ".dds", 250 characters in all.
			var dir = Path.GetDirectoryName(fileIn);
			var fnam = Path.GetFileNameWithoutExtension(fileIn);

			// The directory and file are joined with a literal backslash, not Path.Combine. The
			// stored form always uses '\\'. A name like " Textures\\Wall.DDS " becomes
			// "textures\\wall.dds" when RemoveIllegalChars leaves the file part unchanged.
			if (!string.IsNullOrEmpty(dir))
				return dir.Trim('\0', ' ', '"') + //
					"\\" + fnam.Trim('\0', ' ', '"') + //
					ext.Trim('\0', ' ', '"');

			// Without a directory, the result is just the base name plus the extension taken
			// before the cut, each trimmed once more.
			return fnam.Trim('\0', ' ', '"') + //
				ext.Trim('\0', ' ', '"');
		}

		/// <summary>
		/// Replaces every slot that holds exactly fromTex, comparing case-sensitively. toTex is
		/// stored as given, without TrimTextureFilename. Callers that want the normalised form must
		/// trim it themselves.
		/// </summary>
		public void ReplaceTexture(string fromTex, string toTex)
		{
			// might be in one or many texture slots, which all need updating.

			for (var i = 0; i < 23; i++)
				if (_textures[i] == fromTex)
					_textures[i] = toTex;

			// Name is null after ClearName, so it is checked before use.
			if (Name != null)
			{
				// When Name is set, fromTex and toTex must not be null, because a null base name
				// cannot be upper-cased. fromTex must also have a non-empty base name. An empty
				// one passes StartsWith, and string.Replace rejects an empty old value.
				var fromName = Path.GetFileNameWithoutExtension(fromTex).ToUpper();
				var toName = Path.GetFileNameWithoutExtension(toTex).ToUpper();
				// Upper-casing both sides makes the prefix test ignore case. ToUpper uses the
				// current culture, and the rewritten Name stays upper-case.
				var thisName = Name.ToUpper();

				// If the upper-cased name starts with the old texture's base name, every
				// occurrence of it is replaced and the whole name is left upper-cased. For
				// example, Name "wall_wall" with "wall.dds" renamed to "brick.dds" becomes
				// "BRICK_BRICK".
				if (thisName.StartsWith(fromName)) Name = thisName.Replace(fromName, toName);
			}
		}

		/// <summary>
		/// The replacement is ordinal and case-sensitive, and applies to every slot, including
		/// empty ones. from must not be empty, because string.Replace rejects an empty old value.
		/// The result is not re-trimmed.
		/// </summary>
		public void ReplaceInTextureName(string from, string to)
		{
			// A slot holding null, which only ReplaceTexture can store, would throw here.
			for (var i = 0; i < 23; i++)
				_textures[i] = _textures[i].Replace(from, to);
		}

		public bool IsVcTexture()
		{
			// An unset diffuse texture is the empty string, which does not start with '$', so a
			// material without one returns false.
			return IsVcTexture(DiffuseTexture);
		}

		/// <summary>
		/// A texture counts as a VC texture only when it starts with '$' and has no extension.
		/// "$panel" matches, but "$panel.bmp" does not.
		/// </summary>
		public static bool IsVcTexture(string mTexture)
		{
			// StartsWith(char) is an ordinal check on the first character only, and a null
			// argument throws.
			return mTexture.StartsWith('$') && string.IsNullOrEmpty(Path.GetExtension(mTexture));
		}

		public string SuffixTexture(string suffix)
		{
			// Works on the stored diffuse name and returns a new string. The material itself is
			// not changed.
			return SuffixTexture(DiffuseTexture, suffix);
		}

		/// <summary>
		/// Inserts "_suffix" before the extension. For example, "wall.dds" with suffix "night"
		/// gives "wall_night.dds". An empty suffix returns the texture unchanged. With a non-empty
		/// suffix, the texture must have an extension, because string.Replace rejects the empty old
		/// value. Every occurrence of the extension text is replaced, not only the last one.
		/// </summary>
		public static string SuffixTexture(string texture, string suffix)
		{
			var ext = Path.GetExtension(texture);

			// The empty-suffix test returns before Replace, so a texture without an extension is
			// only rejected when a suffix is actually given.
			if (suffix.Length == 0) return texture;

			// For example, "old.dds.dds" with suffix "n" gives "old_n.dds_n.dds", because Replace
			// hits both occurrences of ".dds".
			return texture.Replace(ext, "_" + suffix + ext);
		}

		public void RemoveTexture(TextureType textureType)
		{
			// Empty is the unset marker, so HasTexture, GetTextures and HasTextures all stop
			// seeing this slot.
			_textures[(int)textureType] = string.Empty;
		}

		public void RemoveAllTextures()
		{
			// Loops over _textures.Length, which is 23, the same count the other loops hard-code.
			for (var i = 0; i < _textures.Length; i++)
				_textures[i] = string.Empty;
		}

		/// <summary>
		/// Normalises the sign of ZBias for the target format. PBR materials and FS2004 or FSX
		/// output always end up with a non-negative value. Every other version ends up with a
		/// non-positive value. Zero is left alone. For example, -3 becomes 3 for FSX, and 3 becomes
		/// -3 for other versions.
		/// </summary>
		public void CheckZBiasSign(FsVersion version)
		{
			// The PBR test comes before the version test. A PBR material therefore gets a positive
			// bias even for a version that the branch below would make negative.
			if (IsPbrMaterial)
			{
				if (ZBias < 0)
					ZBias = -ZBias;
			}
			else
			{
				// Every FsVersion other than these two takes the negative branch, including any
				// member added to that enum later.
				if (version == FsVersion.FS2004 ||
					version == FsVersion.FSX)
				{
					// positive z-bias

					if (ZBias < 0)
						ZBias = -ZBias;
				}
				else
				{
					// negative z-bias

					if (ZBias > 0)
						ZBias = -ZBias;
				}
			}
		}

		/// <summary>
		/// Leaves Name as null, not empty. DisplayName and ReplaceTexture check for null, and the
		/// equality and compare code handle it as a plain value.
		/// </summary>
		public void ClearName()
		{
			// Null rather than empty makes == and DetailedCompare treat a cleared name as
			// different from the constructor's empty string.
			Name = null;
		}

		/// <summary>
		/// Sorts by DisplayName using ordinal, case-sensitive order. The order can therefore change
		/// when the UseMaterialName setting changes.
		/// </summary>
		[McxObjIgnore]
		public static Comparison<Material> MaterialComparison { get; } =
			(Material m1, Material m2) => string.CompareOrdinal(m1.DisplayName, m2.DisplayName);

		/// <summary>
		/// The values start at 1, so default(EAlphaTest) is not a named member. Fields of this type
		/// are initialised explicitly.
		/// </summary>
		public enum EAlphaTest
		{
			Never = 1,
			Less = 2,
			Equal = 3,
			LessEqual = 4,
			/// <summary>
			/// Greater is the function that both the Mask branch of AlphaMode and
			/// SetDefaultTransparent assign.
			/// </summary>
			Greater = 5,
			NotEqual = 6,
			GreaterEqual = 7,
			Always = 8
		}

		/// <summary>
		/// The values start at 1, so default(EBlend) is not a named member. That is why SourceBlend
		/// and DestinationBlend get explicit initial values.
		/// </summary>
		public enum EBlend
		{
			Zero = 1,
			One = 2,
			SrcColor = 3,
			InvSrcColor = 4,
			/// <summary>
			/// SrcAlpha here and InvSrcAlpha below are the pair that SetDefaultTransparent writes
			/// to SourceBlend and DestinationBlend.
			/// </summary>
			SrcAlpha = 5,
			InvSrcAlpha = 6,
			DestAlpha = 7,
			InvDestAlpha = 8,
			DestColor = 9,
			InvDestColor = 10
		}

		public enum ESmoothnessSource
		{
			/// <summary>
			/// AlbedoAlpha is 0 and therefore the enum default, but the constructor replaces it
			/// with MetallicAlpha on every new material.
			/// </summary>
			AlbedoAlpha = 0,
			MetallicAlpha = 1
		}

		public enum EDetailBlend
		{
			/// <summary>
			/// Multiply is 0, so DetailBlendMode starts as Multiply on a new material.
			/// </summary>
			Multiply = 0,
			Blend = 1
		}

		/// <summary>
		/// The values are implicit and start at Opaque, which is therefore the default of a fresh
		/// field.
		/// </summary>
		public enum EAlphaMode
		{
			Opaque,
			Mask,
			Blend,
			/// <summary>
			/// Dither counts as transparency in HasTransparency, yet the AlphaMode setter handles
			/// it like Opaque, clearing ZTestAlpha and setting AlphaTestFunction to Never.
			/// </summary>
			Dither
		}

		public enum EDecalMode
		{
			Default,
			Frosted,
			BlendMasked
		}

		public enum ERenderMode
		{
			/// <summary>
			/// ERenderMode has no backing field. Its values exist only as a view of AlphaMode
			/// through RenderMode.
			/// </summary>
			Opaque,
			Masked,
			Translucent
		}
	}
}
