using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;

namespace EvviRex.Object.Processor;

/// <summary>
/// Sets a white emissive colour on materials with an emissive texture when the setting is on.
/// </summary>
public class EmissiveTextureWhiteColor : IObjectProcessor
{
    public void Perform(ObjectModel objectModel)
    {
        foreach (Material m in objectModel.MaterialList)
        {
            if (ObjectProcessorSettings.Default.EmissiveTextureWhiteColor && string.IsNullOrEmpty(m.EmissiveTexture) == false)
            {
                // when one uses an emissive texture, the MSFS assumes a white material color. So this is the correct manner of presenting this
                m.EmissiveColor = new Color(1, 1, 1, 1);
            }           
        }
    }
}
