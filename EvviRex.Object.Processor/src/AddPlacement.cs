using System.ComponentModel;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

/// <summary>
/// Adds one placement of the model to the scenery on every run. Running it twice gives two
/// placements, even at identical coordinates.
/// </summary>
public class AddPlacement : BatchOperator
{
    public AddPlacement() : base("Add placement", false)
    {
    }

    public override void Perform(ObjectModel objectModel, Scenery scenery)
    {
        // The placement refers to the model only through its GUID, so a later change of the model
        // GUID must also update its placements. Coordinates default to zero and all flags to false
        // unless set in the property grid.
        var placement = new ObjectPlacement(Latitude, Longitude)
        {
            Heading = Heading,
            Altitude = Altitude,
            GUID = objectModel.Guid,
            NoAutogenSuppresion = NoAutogenSuppression,
            NoCrash = NoCrash,
            NoFog = NoFog,
            NoShadow = NoShadow,
            NoZTest = NoZTest,
            NoZWrite = NoZWrite
        };

        scenery.AddItem(placement);
    }

    /// <summary>
    /// Gets or sets the latitude of the object placement.
    /// </summary>
    [Description("Latitude of object placment")]
    [Browsable(true)]
    public double Latitude { get; set; }

    /// <summary>
    /// Gets or sets the longitude of the object placement.
    /// </summary>
    [Description("Longitude of object placment")]
    [Browsable(true)]
    public double Longitude { get; set; }

    /// <summary>
    /// Gets or sets the altitude at which the object is placed.
    /// </summary>
    [Description("Altitude of object placment")]
    [Browsable(true)]
    public double Altitude { get; set; }

    /// <summary>
    /// Gets or sets the heading of the object placement.
    /// </summary>
    [Description("Heading of object placment")]
    [Browsable(true)]
    public double Heading { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating that no autogen may be generated near this object.
    /// </summary>
    [Description("No autogen suppression")]
    [Browsable(true)]
    public bool NoAutogenSuppression { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating that the object must not cause a crash for the user.
    /// </summary>
    [Description("No crash")]
    [Browsable(true)]
    public bool NoCrash { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating that the object must not be affected by fog.
    /// </summary>
    [Description("No fog")]
    [Browsable(true)]
    public bool NoFog { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating that the object must not cause any shadow.
    /// </summary>
    [Description("No shadow")]
    [Browsable(true)]
    public bool NoShadow { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating that the object must not respect the Z-test.
    /// </summary>
    [Description("No Z test")]
    [Browsable(true)]
    public bool NoZTest { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating that the objects must not write its Z-depth in the Z-buffer.
    /// </summary>
    [Description("No Z write")]
    [Browsable(true)]
    public bool NoZWrite { get; set; }
}
