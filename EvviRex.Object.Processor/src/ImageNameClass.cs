namespace EvviRex.Object.Processor
{
  using System;

  /// <summary>
  /// Enum for image name class.
  /// </summary>
  public enum ImageNameClass
  {
    /// <summary>Media: <FSX_Scenery>/EVVIREX_M_S_GUID_{a4179aed-e31c-443e-a267-da2267bd2aas}.jpg</summary>
    FSXGUID = 0,

    /// <summary>Media: #FS2004_Scenery#/CO-{15034a05_ec1d_4eae_8ee3_c4b620262b54}.đpg</summary>
    FS2004GUID = 1,

    /// <summary>Media: <FSX_Scenery>/ADE_SCA_1.jpg</summary>
    ObjectName = 2,

    /// <summary>Media: #AFCAD_MEDIA#/ADE_SCA_1.jpg</summary>
    Filename = 3,

    /// <summary>Media: <FSX_Scenery>/ADE_SCA_1_A24D05AB_3A23_4714_A631_95B2D22998BD.jpg</summary>
    FSXGUID_ObjectName = 4,

    /// <summary>Media: <FSX_Scenery>/ADE_SCA_1_FSXGUID_A24D05AB_3A23_4714_A631_95B2D22998BD_thumb.jpg</summary>
    FSXGUID_thumb = 5
  }
}
