// Stand-in for LotusAPI.Settings (setting objects of typed properties, saved as JSON, shown in a PropertyGrid)
// and LotusAPI's TypeUtils (property names per language, in text files).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using LotusAPI.Settings;

namespace LotusAPI.Settings
{
    public enum WriteProtectionType { NormalUser, Admin, SuperAdmin }

    public abstract class Property
    {
        public string Name { get; internal set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public Type Editor { get; set; }
        public WriteProtectionType WriteProtection { get; set; }
        public bool ReadOnly { get; set; }
        /// <summary>Not written to nor read from the setting file.</summary>
        public bool Skip { get; set; }
        internal SettingObject Owner { get; set; }

        public abstract Type ValueType { get; }
        public abstract object ValueObject { get; set; }
        internal abstract void Read(Json json);

        protected void Changed() => Owner?.OnPropertyChanged(this);

        public override string ToString() => ValueObject?.ToString();
    }

    public class Property_<T> : Property
    {
        T value;

        public Property_(T value, WriteProtectionType protection = WriteProtectionType.NormalUser, string displayName = "",
            string description = "", string category = "", bool readOnly = false, bool skip = false)
        {
            this.value = value == null && typeof(T).GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance<T>() : value;
            WriteProtection = protection; DisplayName = displayName; Description = description; Category = category;
            ReadOnly = readOnly; Skip = skip;
        }

        public Property_(T value, Type editor, WriteProtectionType protection = WriteProtectionType.NormalUser,
            string displayName = "", string description = "", string category = "")
            : this(value, protection, displayName, description, category)
        {
            Editor = editor;
        }

        /// <summary>Setting a value saves the setting object and raises its PropertyChangedEvent.</summary>
        public T Value
        {
            get { return value; }
            set { this.value = value; Changed(); }
        }

        public override Type ValueType => typeof(T);
        public override object ValueObject { get => Value; set => Value = (T)value; }
        internal override void Read(Json json) { value = JsonUtils.Read<T>(json); }

        public static implicit operator T(Property_<T> p) => p.Value;
    }

    /// <summary>An object whose Property members are its settings.</summary>
    public class SettingObject : ICustomTypeDescriptor
    {
        JsonSerializer serializer;

        public event EventHandler<Property> PropertyChangedEvent;

        public List<Property> Properties { get; }

        public SettingObject()
        {
            Properties = GetType().GetProperties().Where(p => typeof(Property).IsAssignableFrom(p.PropertyType))
                .Select(p => { var prop = (Property)p.GetValue(this); prop.Name = p.Name; prop.Owner = this; return prop; }).ToList();
        }

        /// <summary>Loads the settings from its file when attached, and saves them on each change.</summary>
        public JsonSerializer Serializer
        {
            get { return serializer; }
            set { serializer = value; serializer.Load(this); serializer.Save(this); }
        }

        internal void OnPropertyChanged(Property p)
        {
            serializer?.Save(this);
            PropertyChangedEvent?.Invoke(this, p);
        }

        /// <summary>Takes the display names in a type-info file, and writes the file back with every property.</summary>
        public void Localize(string file)
        {
            var names = TypeUtils.ReadNames(file);
            foreach (var p in Properties)
            {
                if (names.TryGetValue(p.Name, out var name)) p.DisplayName = name;
                else names[p.Name] = p.DisplayName == "" ? p.Name : p.DisplayName;
            }
            JsonUtils.ToJson(names).Save(file);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) => ((ICustomTypeDescriptor)this).GetProperties();
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => new PropertyDescriptorCollection(Properties.Select(p => new Descriptor(p)).ToArray());
        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);
        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);
        string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);
        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => null;
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;

        /// <summary>Shows a Property in a PropertyGrid as a value of its type, with its category and editor.</summary>
        class Descriptor : PropertyDescriptor
        {
            readonly Property p;

            public Descriptor(Property p) : base(p.Name, AttributesOf(p)) { this.p = p; }

            static Attribute[] AttributesOf(Property p)
            {
                var list = new List<Attribute> { p.Category == "" ? CategoryAttribute.Default : new CategoryAttribute(p.Category), new DescriptionAttribute(p.Description) };
                if (p.Editor != null) list.Add(new EditorAttribute(p.Editor, typeof(UITypeEditor)));
                return list.ToArray();
            }

            public override string DisplayName => p.DisplayName == "" ? p.Name : p.DisplayName;
            public override Type ComponentType => typeof(SettingObject);
            public override bool IsReadOnly => p.ReadOnly;
            public override Type PropertyType => p.ValueType;
            public override object GetValue(object component) => p.ValueObject;
            public override void SetValue(object component, object value) => p.ValueObject = value;
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) => false;
        }
    }

    /// <summary>Keeps a setting object in a JSON file: {"PropertyName": value, ...}.</summary>
    public class JsonSerializer
    {
        public string FilePath { get; }

        public JsonSerializer(string path) { FilePath = path; }

        public void Load(SettingObject setting)
        {
            var json = Json.ReadFromFile(FilePath);
            if (json == null) return;
            foreach (var p in setting.Properties.Where(p => !p.Skip && json.Contains(p.Name)))
            {
                try { p.Read(json[p.Name]); }
                catch (Exception err) { Logger.Error($"{FilePath}: {p.Name}: {err.Message}"); }
            }
        }

        public void Save(SettingObject setting)
        {
            var json = new Json();
            foreach (var p in setting.Properties.Where(p => !p.Skip)) json[p.Name] = JsonUtils.ToJson(p.ValueObject);
            json.Save(FilePath);
        }
    }
}

namespace LotusAPI
{
    /// <summary>Display names of the properties of types, one file a type: {"Property": "Display name", ...}.</summary>
    public static class TypeUtils
    {
        static string currentDir = ".";
        static readonly Dictionary<string, Dictionary<string, string>> infos = new Dictionary<string, Dictionary<string, string>>();

        public static string GetCurrentTypeInfoFilePath(string name) => currentDir + "/" + name + ".json";

        internal static Dictionary<string, string> ReadNames(string file)
        {
            return JsonUtils.Read<Dictionary<string, string>>(Json.ReadFromFile(file)) ?? new Dictionary<string, string>();
        }

        /// <summary>Takes the type-info files of this folder from now on.</summary>
        public static void LoadTypeInfo(string dir)
        {
            currentDir = dir;
            infos.Clear();
        }

        /// <summary>Shows the type's properties under the names in its file; a property without one is added under its own name.</summary>
        public static void SetPropertyInfo(Type type)
        {
            var names = infos[type.Name] = ReadNames(GetCurrentTypeInfoFilePath(type.Name));
            foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(type))
                if (!names.ContainsKey(p.Name)) names[p.Name] = p.DisplayName;
            TypeDescriptor.AddProvider(new NameProvider(type, names), type);
        }

        public static void SaveTypeInfo(string dir)
        {
            foreach (var info in infos) JsonUtils.ToJson(info.Value).Save(dir + "/" + info.Key + ".json");
        }

        class NameProvider : TypeDescriptionProvider
        {
            readonly Dictionary<string, string> names;

            public NameProvider(Type type, Dictionary<string, string> names) : base(TypeDescriptor.GetProvider(type)) { this.names = names; }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type type, object instance)
            {
                return new NameDescriptor(base.GetTypeDescriptor(type, instance), names);
            }
        }

        class NameDescriptor : CustomTypeDescriptor
        {
            readonly Dictionary<string, string> names;

            public NameDescriptor(ICustomTypeDescriptor parent, Dictionary<string, string> names) : base(parent) { this.names = names; }

            public override PropertyDescriptorCollection GetProperties() => Rename(base.GetProperties());
            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => Rename(base.GetProperties(attributes));

            PropertyDescriptorCollection Rename(PropertyDescriptorCollection props)
            {
                return new PropertyDescriptorCollection(props.Cast<PropertyDescriptor>().Select(p => names.TryGetValue(p.Name, out var n)
                    ? TypeDescriptor.CreateProperty(p.ComponentType, p, new DisplayNameAttribute(n)) : p).ToArray());
            }
        }
    }
}
