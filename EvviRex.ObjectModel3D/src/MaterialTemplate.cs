/*
 * Material templates each change a Material in place for a given ObjectModel. GetTemplates builds
 * a fresh list of built-in templates plus user templates read from .mcxmat files in a "templates"
 * folder next to the executable. The type converter turns that list into display names for a
 * property-grid choice list. A user template keeps a name-to-value dictionary, and its Apply
 * copies those values onto the material's matching public properties through reflection. Reading a
 * template file goes through a binder that limits the types it may build, then renames older color
 * keys.
 */
using System;
using EvviRex.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Drawing;

using EvviRex.TextureObject;
using System.Drawing.Design;

namespace EvviRex.ObjectModel3D
{
    [Serializable()]
    abstract public class MaterialTemplate
    {
        /// <summary>
        /// Implementations edit mat directly; obj is there so a template can look up the texture
        /// images the material refers to.
        /// </summary>
        abstract public void Apply(ObjectModel obj, Material mat);

        /// <summary>
        /// Built-in templates come first, then file templates in the order Directory.GetFiles
        /// returns them; the folder is read again on each call, so new files appear next time.
        /// </summary>
        public static List<MaterialTemplate> GetTemplates()
        {
            List<MaterialTemplate> temp = new List<MaterialTemplate>();
            temp.Add(new MaterialTemplateNightTexture());
            temp.Add(new MaterialTemplateSpecularTexture());
            temp.Add(new MaterialTemplateBumpTexture());
            temp.Add(new MaterialTemplateDetailTexture());
            temp.Add(new MaterialTemplateFresnelTexture());
            temp.Add(new MaterialTemplateTransparent());
            temp.Add(new MaterialTemplateMetallicTexture());
            // read templates from disk
            string dir = Path.GetDirectoryName(Application.ExecutablePath) + "\\templates";
            if (Directory.Exists(dir))
            {
                string[] templates = Directory.GetFiles(dir, "*.mcxmat");
                foreach (string t in templates)
                {
                    // Read returns null for a file that cannot be deserialized, so one bad file is
                    // skipped rather than ending the scan.
                    MaterialTemplateUser user = MaterialTemplateUser.Read(t);
                    if (user != null)
                        temp.Add(user);
                }
            }

            return temp;
        }
    }

    /// <summary>
    /// Offers the names of the templates as fixed choices; each name is the template's ToString, so
    /// a user template shows its Name.
    /// </summary>
    public class MaterialTemplateConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Calls GetTemplates on every request, which reloads the template folder from disk.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<MaterialTemplate> tmpls = MaterialTemplate.GetTemplates();
            List<string> names = new List<string>();
            foreach (MaterialTemplate t in tmpls)
                names.Add(t.ToString());
            return new StandardValuesCollection(names);
        }
    }

    [Serializable()]
    public class MaterialTemplateTransparent : MaterialTemplate
    {
        public override string ToString()
        {
            return "Set Default Transparent";
        }

        /// <summary>
        /// Chooses the transparency level from the texture when it can. Example: no alpha channel
        /// and diffuse A = 128 writes 128 into the image's alpha, uses 128, and makes the diffuse
        /// color opaque so the transparency is held by the texture.
        /// </summary>
        public override void Apply(ObjectModel obj, Material mat)
        {
            Color c = mat.DiffuseColor;

            // If the diffuse texture has no loaded image, img is null and both checks fail, so the
            // fixed level 136 is used.
            if (mat.HasTextures())
            {
                TextureImage img = obj.GetTextureImage(mat.DiffuseTexture);
                if (img != null && img.HasAlphaChannel())
                {
                    mat.SetDefaultTransparent((double)img.GetMinimumAlphaValue());
                }
                else if (img != null && c.A < 255)
                {
                    img.SetChannel(TextureChannel.Alpha, Convert.ToByte(c.A));
                    mat.SetDefaultTransparent(c.A);
                    c = Color.FromArgb(255, c);
                    mat.DiffuseColor = c;
                }
                else
                {
                    mat.SetDefaultTransparent(136);
                }
            }
            else
            {
                mat.SetDefaultTransparent((double)mat.DiffuseColor.A);
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateUser : MaterialTemplate
    {
        public string Name { get; set; }

        /// <summary>
        /// Keys are material property names, and values are converted to the property's type only
        /// when Apply runs.
        /// </summary>
        private Dictionary<string, object> properties;

        public Dictionary<string, object> Properties
        {
            get { return properties; }
        }

        public MaterialTemplateUser()
        {
            this.properties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Serializes the whole object, Name and properties included; File.Create replaces any
        /// existing file of that name.
        /// </summary>
        public void Save(string filename)
        {
            FileStream stream = File.Create(filename);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, this);
            stream.Close();
        }

        /// <summary>
        /// File.OpenRead sits outside the try, so a missing file throws to the caller. Any failure
        /// while deserializing returns null, including a type the binder refuses or a root object
        /// that is not a MaterialTemplateUser.
        /// </summary>
        public static MaterialTemplateUser Read(string filename)
        {
            FileStream stream = File.OpenRead(filename);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new MaterialTemplateBinder();
                MaterialTemplateUser tmpl = (MaterialTemplateUser)formatter.Deserialize(stream);
                stream.Close();
                // Runs after deserialization so files saved with the older key names apply to the
                // renamed properties.
                tmpl.UpdateOldNames();
                return tmpl;
            }
            catch
            {
                stream.Close();
                return null;
            }
        }

        /// <summary>
        /// Moves each value stored under an old color key to its "Drawing" key and removes the old
        /// key.
        /// </summary>
        private void UpdateOldNames()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("DiffuseColor", "DiffuseColorDrawing");
            dict.Add("AmbientColor", "AmbientColorDrawing");
            dict.Add("EmissiveColor", "EmissiveColorDrawing");
            dict.Add("SpecularColor", "SpecularColorDrawing");
            dict.Add("DetailColor", "DetailColorDrawing");
            
            foreach (KeyValuePair<string, string> item in dict)
            {
                if (properties.ContainsKey(item.Key))
                {
                    properties.Add(item.Value, properties[item.Key]);
                    properties.Remove(item.Key);
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public void AddProperty(string name, object value)
        {
            if (!properties.ContainsKey(name))
            {
                properties.Add(name, value);
            }
            else
            {
                properties[name] = value;
            }
        }

        public void RemoveProperty(string name)
        {
            if (properties.ContainsKey(name))
                properties.Remove(name);
        }

        /// <summary>
        /// Properties are taken from the runtime type of mat. Keys with no matching property are
        /// ignored. Convert.ChangeType passes a value that already has the target type straight
        /// through. A value that cannot be converted throws, and the exception leaves Apply.
        /// </summary>
        public override void Apply(ObjectModel obj, Material mat)
        {
            PropertyInfo[] infos = mat.GetType().GetProperties();
            foreach (PropertyInfo info in infos)
            {
                if (properties.ContainsKey(info.Name))
                {
                    object o = Convert.ChangeType(properties[info.Name], info.PropertyType);
                    info.SetValue(mat, o, null);
                }
            }
        }
    }

    /// <summary>
    /// Lets a template file build only the types that templates hold: the template, its property
    /// dictionary and the material property values.
    /// </summary>
    sealed class MaterialTemplateBinder : SerializationBinder
    {
        /// <summary>
        /// Type.GetType is called with throwOnError set, so an unknown type throws before the
        /// check. The default string comparer type is in the list because the dictionary serializes
        /// its comparer, and enums are accepted only from this assembly.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, true);
            if (type == typeof(MaterialTemplateUser) || type == typeof(Dictionary<string, object>) ||
                type == typeof(KeyValuePair<string, object>) || type == EqualityComparer<string>.Default.GetType() ||
                type == typeof(System.Drawing.Color) || type.IsPrimitive || type == typeof(string) ||
                (type.IsEnum && type.Assembly == typeof(MaterialTemplateUser).Assembly))
                return type;
            throw new SerializationException("Type " + typeName + " is not allowed in a material template");
        }
    }
}
