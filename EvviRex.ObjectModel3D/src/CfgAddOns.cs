using System;
using System.Globalization;
using EvviRex.Geometry;
using EvviRex.FSUtils;
using EvviRex.Utils;
namespace EvviRex.ObjectModel3D
{
    /// <summary>
    ///     Represents a scene graph point element used to define contact points.
    /// </summary>
    /// <remarks>
    ///     This element type is defined in the document "File-Formates-Geschwindigkeitsklassen-12-15.pdf" on page 25.
    /// </remarks>
    public class CFGContactPoint : CFGPoint
    {
        /// <summary>
        ///     Represents the possible values for the type of contact point that is described.
        /// </summary>
        public enum ContactPointType
        {
            /// <summary>
            ///     No specific contact point type is defined.
            /// </summary>
            None = 0,
            /// <summary>
            ///     The contact point type points to a landing gear wheel.
            /// </summary>
            Wheel = 1,
            /// <summary>
            ///     This type is not explained in the PDF referenced above.
            /// </summary>
            Scrape = 2,
            /// <summary>
            ///     This type is not explained in the PDF referenced above.
            /// </summary>
            Skid = 3,
            /// <summary>
            ///     The contact point type points to a float (pontoon).
            /// </summary>
            Float = 4,
            /// <summary>
            ///     The contact point type points to a water rudder (float plane).
            /// </summary>
            WaterRudder = 5
        };
        /// <summary>
        ///     Gets or sets the type of the element.
        /// </summary>
        /// <remarks />
        public ContactPointType Type { get; set; }
        /// <summary>
        ///     Returns a copy of this CFGContactPoint instance including all attributes and transfomations.
        /// </summary>
        /// <returns />
        public override SceneGraphNode Clone()
        {
            CFGContactPoint clone = new CFGContactPoint();
            CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.Type = this.Type;
            return clone;
        }
        /// <summary>
        ///     Creates an instance of CFGContactPoint based on a cfg file group.
        /// </summary>
        /// <param name="line">     CFG file group that defines an element that describes a contact point.
        /// It should match the sample below. </param>
        /// <param name="datum"> </param>
        /// <returns />
        /// <remarks>
        ///     <![CDATA[
        /// [contact_point.0]
        /// point=Primary, 2, 0.72, 0, -3.65, 0
        /// ]]>
        /// </remarks>
        public static CFGContactPoint CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            // The first field is the type code and the next three are the offset, so parsing
            // starts at index 1 and the feet values are converted to meters before the datum is
            // added.
            string[] items = line.Content.Split(',');
            CFGContactPoint result = new CFGContactPoint();
            result.Name = line.Name;
            result.Position = CFGPoint.ParseVector(line, 1) + datum;
            // The type code is read as a double first so that a value written as "1.0" still
            // converts; a code outside the enum range is cast without any check.
            result.Type = (ContactPointType)Convert.ToInt32((Convert.ToDouble(items[0], CultureInfo.InvariantCulture)));
            return result;
        }
    }
    /// <summary>
    ///     Represents a scene graph point element used to define an exit opening.
    /// </summary>
    /// <remarks>
    ///     This element type is defined in the document "File-Formates-Geschwindigkeitsklassen-12-15.pdf" on page 24.
    /// </remarks>
    public class CFGExit : CFGPoint
    {
        /// <summary>
        ///     Represents the possible exit types.
        /// </summary>
        public enum ExitType
        {
            /// <summary>
            ///     The exit type points to a main exit.
            /// </summary>
            Main = 0,
            /// <summary>
            ///     The exit type points to a cargo exit.
            /// </summary>
            Cargo = 1,
            /// <summary>
            ///     The exit type points to an emergency exit.
            /// </summary>
            Emergency = 2
        };
        /// <summary>
        ///     Gets or sets the type of the element.
        /// </summary>
        public ExitType Type { get; set; }
        /// <summary>
        ///     Returns a copy of this CFGExit instance including all attributes and transfomations.
        /// </summary>
        /// <returns />
        public override SceneGraphNode Clone()
        {
            CFGExit clone = new CFGExit();
            CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.Type = this.Type;
            return clone;
        }
        /// <summary>
        ///     Creates an instance of CFGExit based on a cfg file group.
        /// </summary>
        /// <param name="line">     CFG file group that defines an element that describes an exit opening.
        /// It should match the sample below. </param>
        /// <param name="datum"> </param>
        /// <returns />
        /// <remarks>
        ///     <![CDATA[
        /// [Exit.0]
        /// point= -15.0 , 5.0 , -7.25         ; right_wing
        /// ; Types: 0=ALL, 1=PASSENGER, 2=CREW, 3=PILOT, 
        /// ;        4=COPILOT, 5=RESCUE, 6=FORWARD_ELEV_DOWN, FORWARD_ELEV_UP,
        /// ;        REAR_ELEV_DOWN, REAR_ELEV_UP
        /// type = 0
        /// ]]>
        /// </remarks>
        public static CFGExit CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            string[] items = line.Content.Split(',');
            CFGExit result = new CFGExit();
            result.Name = line.Name;
            result.Position = CFGPoint.ParseVector(line, 1) + datum;
            // The type is taken from the fifth field only when one is present, so a line with just
            // three coordinates leaves the default type Main.
            if (items.Length > 4)
                result.Type = (ExitType)Convert.ToInt32(items[4]);
            return result;
        }
    }
    /// <summary>
    ///     Represents a scene graph point element used to define a light source.
    /// </summary>
    /// <remarks>
    ///     This element type is not defined in any known document so far. The available information was derived from the file structure.
    /// </remarks>
    public class CFGLight : CFGPoint
    {
        /// <summary>
        ///     Represents the possible light types.
        /// </summary>
        public enum LightType
        {
            /// <summary>
            ///     The light type points to an airport beacon light, i. e. a concentrated rotating light source.
            /// </summary>
            Beacon = 1,
            /// <summary>
            ///     The light type points to an airport strobe light, i. e. a typically white, not so concentrated flashing light source.
            /// </summary>
            Strobe = 2,
            /// <summary>
            ///     The light type points to an airplane navigation light, typically red, green, and white.
            /// </summary>
            Navigation = 3,
            /// <summary>
            ///     The light type points to a cockpit light, i. e. a weak light source inside the cockpit.
            /// </summary>
            Cockpit = 4,
            /// <summary>
            ///     The light type points to a typically landing light, a concentrated, usually white light.
            /// </summary>
            Landing = 5
        };
        /// <summary>
        ///     Gets or sets the type of the element.
        /// </summary>
        public LightType Type { get; set; }
        /// <summary>
        ///     Gets or sets the name of this light effect.
        /// </summary>
        public string EffectName { get; set; }
        /// <summary>
        ///     Returns a copy of this CFGLight instance including all attributes and transfomations.
        /// </summary>
        /// <returns />
        public override SceneGraphNode Clone()
        {
            CFGLight clone = new CFGLight();
            CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.Type = this.Type;
            clone.EffectName = this.EffectName;
            return clone;
        }
        /// <summary>
        ///     Creates an instance of CFGLight based on a cfg file group.
        /// </summary>
        /// <param name="line">     CFG file group that defines an element that describes a light source.
        /// It should match the sample below. </param>
        /// <param name="datum"> </param>
        /// <returns />
        /// <remarks>
        ///     <![CDATA[
        /// [Light.0]
        /// point=3, 0, -0.23, 4.8, ATC_AFCAD_Nav
        /// ; Lights types: 1=Beacon, 2=Strobe, 3=NAV_Rot, 4=cockpit, 5=Landing_Fixed
        /// ]]>
        /// </remarks>
        public static CFGLight CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            string[] items = line.Content.Split(',');
            CFGLight result = new CFGLight();
            result.Name = line.Name;
            result.Position = CFGPoint.ParseVector(line, 1) + datum;
            int type = 0;
            // If the first field cannot be parsed the type stays 0, which is not a named LightType
            // value.
            int.TryParse(items[0], out type);
            result.Type = (LightType)type;
            // Requires at least five fields; a shorter line throws IndexOutOfRangeException here.
            result.EffectName = items[4].Trim();
            return result;
        }
    }
    /// <summary>
    ///     Represents a scene graph point element used to define a smoke source.
    /// </summary>
    /// <remarks>
    ///     This element type is derived from the special lod file contents.
    /// </remarks>
    public class CFGSmokeSystem : CFGPoint
    {
        /// <summary>
        ///     Gets or sets the name of this smoke effect.
        /// </summary>
        public string EffectName { get; set; }
        /// <summary>
        ///     Returns a copy of this CFGSmokeSystem instance including all attributes and transfomations.
        /// </summary>
        /// <returns />
        public override SceneGraphNode Clone()
        {
            CFGSmokeSystem clone = new CFGSmokeSystem();
            CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.EffectName = this.EffectName;
            return clone;
        }
        /// <summary>
        ///     Creates an instance of CFGSmokeSystem based on a cfg file group.
        /// </summary>
        /// <param name="line">     CFG file group that defines an element that describes a smoke source.
        /// It should match the sample below. </param>
        /// <param name="datum"> </param>
        /// <returns />
        /// <remarks>
        ///     <![CDATA[
        /// [SmokeSystem.0]
        /// point=-7.182, -0.152, -5.077, smoke_oil
        /// ]]>
        /// </remarks>
        public static CFGSmokeSystem CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            string[] items = line.Content.Split(',');
            CFGSmokeSystem result = new CFGSmokeSystem();
            result.Name = line.Name;
            // Smoke lines start directly with the coordinates, so the offset is 0 and the effect
            // name is the fourth field.
            result.Position = CFGPoint.ParseVector(line, 0) + datum;
            if (items.Length > 3)
            {
                result.EffectName = items[3].Trim();
            }
            return result;
        }
    }
    /// <summary>
    ///     Represents a scene graph point element used to define a station load.
    /// </summary>
    /// <remarks>
    ///     This element type is defined in the document "With Loads On Sight" on page 11.
    /// </remarks>
    public class CFGStationLoad : CFGPoint
    {
        /// <summary>
        ///     Gets or sets the weight of this load station.
        /// </summary>
        public double Weight { get; set; }
        /// <summary>
        ///     Gets or sets the name of this load station.
        /// </summary>
        public string StationName { get; set; }
        /// <summary>
        ///     Returns a copy of this CFGStationLoad instance including all attributes and transfomations.
        /// </summary>
        /// <returns />
        public override SceneGraphNode Clone()
        {
            CFGStationLoad clone = new CFGStationLoad();
            CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.Weight = this.Weight;
            clone.StationName = this.StationName;
            return clone;
        }
        /// <summary>
        ///     Creates an instance of CFGStationLoad based on a cfg file group.
        /// </summary>
        /// <param name="line">     CFG file group that defines an element that describes a station load on the ground.
        /// The CFG file group should match the sample below. </param>
        /// <param name="datum"> </param>
        /// <returns />
        /// <remarks>
        ///     <![CDATA[
        /// [STATION_load.0]
        /// ; weight mass_per_point 0 none      0 0bs 0 fuel_capacity fuel_mass nbfuel fuel_temperature
        /// ;
        /// point= 0.00126, 0.32220, -0.08827, 3, WTIP_L
        /// ]]>
        /// </remarks>
        public static CFGStationLoad CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            string[] items = line.Content.Split(',');
            CFGStationLoad result = new CFGStationLoad();
            result.Name = line.Name;
            result.Position = CFGPoint.ParseVector(line, 1) + datum;
            // The first field is the weight and the coordinates follow it, so the vector is parsed
            // from index 1.
            result.Weight = Converter.ToDouble(items[0]);
            if (items.Length > 4)
                result.StationName = items[4];
            return result;
        }
    }
    /// <summary>
    /// Rotor, engine and empty-weight points carry only coordinates starting at the first field.
    /// </summary>
    public class CFGMainRotor : CFGPoint
    {
        public static CFGMainRotor CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            string[] items = line.Content.Split(',');
            CFGMainRotor result = new CFGMainRotor();
            result.Name = line.Name;
            result.Position = ParseVector(line, 0) + datum;
            return result;
        }
    }

    public class CFGSecondaryRotor : CFGPoint
    {
        public static CFGSecondaryRotor CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            string[] items = line.Content.Split(',');
            CFGSecondaryRotor result = new CFGSecondaryRotor();
            result.Name = line.Name;
            result.Position = ParseVector(line, 0) + datum;
            return result;
        }
    }

    public class CFGEngine : CFGPoint
    {
        public static CFGEngine CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            string[] items = line.Content.Split(',');
            CFGEngine result = new CFGEngine();
            result.Name = line.Name;
            result.Position = ParseVector(line, 0) + datum;
            return result;
        }
    }

    public class CFGFuelTank : CFGPoint
    {
        public double Capacity { get; set; }

        public static CFGFuelTank CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            string[] items = line.Content.Split(',');
            CFGFuelTank result = new CFGFuelTank();
            result.Name = line.Name;
            result.Position = ParseVector(line, 0) + datum;
            // The fourth field after the three coordinates holds the capacity; a line with fewer
            // than four fields throws here.
            result.Capacity = Converter.ToDouble(items[3]);
            return result;
        }
    }

    public class CFGCameraDefinition : CFGPoint
    {
        public override SceneGraphNode Clone()
        {
            CFGCameraDefinition clone = new CFGCameraDefinition();
            CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            return clone;
        }

        public static CFGCameraDefinition CreateFromCfgGroup(CfgGroup group)
        {
            CFGCameraDefinition camera = new CFGCameraDefinition
            {
                Name = group.Name
            };

            CfgLine line = group.FindLine("initialxyz");
            // A unit of 1.0 keeps camera values as written, with no feet-to-meters conversion and
            // no datum added.
            camera.Position = CFGPoint.ParseVector(line, 0, 1.0);

            Vector3d pbh = CFGPoint.ParseVector(group.FindLine("initialpbh"), 0, 1.0);
            // The second and third pitch/bank/heading values are swapped into y and z so that they
            // match the axis order used by Rotation.
            camera.Rotation = new Vector3d(pbh.x, pbh.z, pbh.y);

            return camera;


        }
    }

    public class CFGEmptyWeightCG : CFGPoint
    {
        public static CFGEmptyWeightCG CreateFromCfgLine(CfgLine line, Vector3d datum)
        {
            string[] items = line.Content.Split(',');
            CFGEmptyWeightCG result = new CFGEmptyWeightCG();
            result.Name = line.Name;
            result.Position = ParseVector(line, 0) + datum;
            return result;
        }
    }
}
