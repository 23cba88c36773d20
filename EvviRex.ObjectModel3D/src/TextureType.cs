/*
 * Names texture slots, numbered from zero in declared order.
 */
namespace EvviRex.ObjectModel3D
{
	public enum TextureType
	{
		DiffuseTexture = 0,

		SpecularTexture,

		BumpTexture,

		EmissiveTexture,

		EnvironmentTexture,

		FresnelTexture,

		DetailTexture,
		
		MetallicSmoothAoTexture,

		DetailNormalTexture,

		DetailMetalRoughAOTexture,

		DetailBlendMaskTexture,

		AnisotropicDirectionTexture,

		ClearCoatTexture,

		BehindWindowTexture,

		WiperMaskTexture,


		/// <summary>
		/// Equals 15, the number of slots above it, so it works as a slot count.
		/// </summary>
		NumTextures,
	}
}
