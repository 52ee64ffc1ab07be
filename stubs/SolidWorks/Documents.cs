// Stand-in for SolidWorks' documents and what hangs off them: SolidWorks can't be had here. A document holds, in
// memory: configurations (each with its own custom properties, suppressed features, dimension values, material
// and, for an assembly, its components), features with their dimensions, document-level custom properties,
// equations, the selection, and for a drawing its views and sheet.
// There is no geometry: no bodies, faces or mates, mass 0, an empty box; a rebuild has nothing to regenerate.
// Property texts are kept as written; link expressions ("SW-...") are not evaluated.
// Dimension kinds are swDimensionParamType_e's: an angle reads back in degrees, an integer as stored, any
// other kind as a length in mm; values are kept in system units (m, rad).
using System;
using System.Collections.Generic;
using System.IO;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    internal abstract class Doc : ModelDoc2
    {
        internal readonly SldWorksClass app;
        internal readonly int type;
        internal string path = "";
        internal string title = "";
        internal bool readOnly;
        internal readonly List<Feat> features = new List<Feat>();
        internal readonly List<Config> configs = new List<Config>();
        internal Config active;
        internal readonly Props props = new Props();
        internal readonly List<object> selection = new List<object>();
        internal readonly List<string> equations = new List<string>();
        internal readonly List<double> equationValues = new List<double>();
        private readonly Dictionary<int, bool> toggles = new Dictionary<int, bool>();

        protected Doc(SldWorksClass app, int type)
        {
            this.app = app;
            this.type = type;
        }

        internal static Doc Create(SldWorksClass app, int type)
        {
            if (type == (int)swDocumentTypes_e.swDocASSEMBLY)
                return new AsmDoc(app);
            if (type == (int)swDocumentTypes_e.swDocDRAWING)
                return new DrawDoc(app);
            return new PartDocument(app);
        }

        internal Config ConfigByName(string name)
        {
            return configs.Find(c => c.name == name);
        }

        /// <summary>"" is the document level, otherwise the named configuration's properties.</summary>
        internal Props Manager(string configName)
        {
            if (string.IsNullOrEmpty(configName))
                return props;
            Config config = ConfigByName(configName);
            return config == null ? null : config.props;
        }

        int IModelDoc2.GetType() { return type; }

        public string GetTitle() { return title; }

        public string GetPathName() { return path; }

        public bool SetTitle2(string NewTitle)
        {
            if (path != "")
                return false;
            title = NewTitle;
            return true;
        }

        public ModelDocExtension Extension { get { return new Ext(this); } }

        public ConfigurationManager ConfigurationManager { get { return new CfgMgr(this); } }

        public FeatureManager FeatureManager { get { return new FeatMgr(this); } }

        public object SelectionManager { get { return new SelMgr(this); } }

        public bool Save()
        {
            int err = 0, warn = 0;
            return Save3(0, ref err, ref warn);
        }

        public bool Save3(int Options, ref int Errors, ref int Warnings)
        {
            if (path == "" || readOnly)
            {
                Errors = 1;
                return false;
            }
            DocFile.Write(this, path);
            return true;
        }

        /// <summary>Saves the document under another name; an image name gets a blank picture (there is no view to draw).</summary>
        public int SaveAs2(string NewName, int SaveAsVersion, bool SaveAsCopy, bool Silent)
        {
            string full = Path.GetFullPath(NewName);
            if (DocFile.IsImage(full))
            {
                DocFile.WriteImage(full);
                return 0;
            }
            DocFile.Write(this, full);
            if (!SaveAsCopy)
            {
                path = full;
                title = Path.GetFileName(full);
                readOnly = false;
            }
            return 0;
        }

        public void ClearSelection2(bool All) { selection.Clear(); }

        public string GetEntityName(object Entity) { throw new NotSupportedException("The SolidWorks stand-in has no geometry."); }

        public void EditRebuild3() { }

        public bool Rebuild(int Options) { return true; }

        public void ShowNamedView2(string VName, int ViewId) { }

        public void ViewZoomtofit2() { }

        public bool GetUserPreferenceToggle(int UserPreferenceToggle)
        {
            bool value;
            return toggles.TryGetValue(UserPreferenceToggle, out value) && value;
        }

        public void SetUserPreferenceToggle(int UserPreferenceToggle, bool OnFlag) { toggles[UserPreferenceToggle] = OnFlag; }

        public object GetDesignTable() { return null; }

        public bool EditConfiguration3(string Name, string NewName, string Comment, string AlternateName, int Options)
        {
            Config config = ConfigByName(Name);
            if (config == null || (!string.IsNullOrEmpty(NewName) && NewName != Name && ConfigByName(NewName) != null))
                return false;
            if (!string.IsNullOrEmpty(NewName))
                config.name = NewName;
            return true;
        }

        public bool ShowConfiguration2(string ConfigurationName)
        {
            Config config = ConfigByName(ConfigurationName);
            if (config == null)
                return false;
            active = config;
            return true;
        }

        public int GetFeatureCount() { return features.Count; }

        public object FeatureByPositionReverse(int Num)
        {
            return Num >= 0 && Num < features.Count ? features[features.Count - 1 - Num] : null;
        }

        /// <summary>A dimension by its full name, e.g. "D1@Sketch1".</summary>
        public object Parameter(string StringIn)
        {
            foreach (Feat feat in features)
                foreach (Dim dim in feat.dims)
                    if (dim.name == StringIn)
                        return dim;
            return null;
        }

        public object FirstFeature() { return features.Count > 0 ? features[0] : null; }

        public object GetActiveConfiguration() { return active; }

        public object GetConfigurationNames() { return configs.ConvertAll(c => c.name).ToArray(); }

        public Configuration IGetConfigurationByName(string Name) { return ConfigByName(Name); }

        public EquationMgr GetEquationMgr() { return new EqMgr(this); }

        public bool AddCustomInfo3(string Configuration, string FieldName, int FieldType, string FieldValue)
        {
            Props manager = Manager(Configuration);
            return manager != null && manager.Add2(FieldName, FieldType, FieldValue) == 1;
        }

        public void set_CustomInfo2(string Configuration, string FieldName, string FieldValue)
        {
            Props manager = Manager(Configuration);
            if (manager != null)
                manager.Set(FieldName, FieldValue);
        }

        public double ClosestDistance(object Object1, object Object2, out object Point1, out object Point2)
        {
            throw new NotSupportedException("The SolidWorks stand-in has no geometry.");
        }

        public object ActiveView { get { return new MView(); } }
    }

    /// <summary>The view: the front view, not moved, 1 pixel a millimetre (the stand-in draws nothing).</summary>
    internal class MView : ModelView, MathTransform
    {
        public MathTransform Transform { get { return this; } }

        public object ArrayData { get { return new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1000, 0, 0, 0 }; } }
    }

    internal class PartDocument : Doc, PartDoc
    {
        internal PartDocument(SldWorksClass app) : base(app, (int)swDocumentTypes_e.swDocPART) { }

        public string GetMaterialPropertyName2(string ConfigName, out string Database)
        {
            Database = "";
            Config config = string.IsNullOrEmpty(ConfigName) ? active : ConfigByName(ConfigName);
            return config == null ? "" : config.material;
        }

        public void SetMaterialPropertyName2(string ConfigName, string Database, string Name)
        {
            Config config = string.IsNullOrEmpty(ConfigName) ? active : ConfigByName(ConfigName);
            if (config != null)
                config.material = Name;
        }

        public object GetBodies2(int BodyType, bool BVisibleOnly) { return null; }

        public bool IsWeldment() { return false; }
    }

    internal class AsmDoc : Doc, AssemblyDoc
    {
        internal AsmDoc(SldWorksClass app) : base(app, (int)swDocumentTypes_e.swDocASSEMBLY) { }

        public int GetComponentCount(bool TopLevelOnly) { return active.comps.Count; }

        /// <summary>Adds the file as a component "name-n" to every configuration; returns the active configuration's one.</summary>
        public Component2 IAddComponent3(string CompName, double X, double Y, double Z)
        {
            Doc model = app.Load(CompName);
            if (model == null)
                return null;
            string baseName = Path.GetFileNameWithoutExtension(model.path);
            int n = 1;
            while (active.comps.Exists(c => c.name2 == baseName + "-" + n))
                n++;
            Comp added = null;
            foreach (Config config in configs)
            {
                Comp comp = new Comp(this, baseName + "-" + n, model.path, model.active.name, (int)swComponentSuppressionState_e.swComponentResolved);
                config.comps.Add(comp);
                if (config == active)
                    added = comp;
            }
            return added;
        }

        public Mate2 AddMate3(int MateTypeFromEnum, int AlignFromEnum, bool Flip, double Distance, double DistanceAbsUpperLimit,
            double DistanceAbsLowerLimit, double GearRatioNumerator, double GearRatioDenominator, double Angle,
            double AngleAbsUpperLimit, double AngleAbsLowerLimit, bool ForPositioningOnly, out int ErrorStatus)
        {
            ErrorStatus = 1;
            return null;
        }

        public object GetBox(int Options) { return new double[6]; }

        public object GetComponents(bool ToplevelOnly) { return Comp.ToArray(active.comps); }
    }

    internal class DrawDoc : Doc, DrawingDoc
    {
        internal readonly List<DView> views = new List<DView>();
        internal Sht sheet;

        internal DrawDoc(SldWorksClass app) : base(app, (int)swDocumentTypes_e.swDocDRAWING) { }

        public object GetFirstView() { return views.Count > 0 ? views[0] : null; }

        public object GetCurrentSheet() { return sheet; }
    }

    internal class DView : View
    {
        private readonly DrawDoc drawing;
        internal readonly string model;
        internal readonly string config;

        internal DView(DrawDoc drawing, string model, string config)
        {
            this.drawing = drawing;
            this.model = model;
            this.config = config;
        }

        public string GetReferencedModelName() { return model; }

        public object GetNextView()
        {
            int i = drawing.views.IndexOf(this) + 1;
            return i < drawing.views.Count ? drawing.views[i] : null;
        }

        public string ReferencedConfiguration { get { return config; } }

        /// <summary>The model if it is open, otherwise null.</summary>
        public ModelDoc2 ReferencedDocument { get { return drawing.app.Find(model); } }
    }

    internal class Sht : Sheet
    {
        internal readonly int paper;
        internal readonly double width, height;

        internal Sht(int paper, double width, double height)
        {
            this.paper = paper;
            this.width = width;
            this.height = height;
        }

        public int GetSize(ref double Width, ref double Height)
        {
            Width = width;
            Height = height;
            return paper;
        }
    }

    internal class Config : Configuration
    {
        private readonly Doc doc;
        internal string name;
        internal readonly Props props = new Props();
        internal readonly HashSet<string> suppressed = new HashSet<string>();
        internal readonly Dictionary<string, double> values = new Dictionary<string, double>();
        internal readonly List<Comp> comps = new List<Comp>();
        internal string material = "";

        internal Config(Doc doc, string name)
        {
            this.doc = doc;
            this.name = name;
        }

        public string Name { get { return name; } }

        /// <summary>An assembly's root component (its children are this configuration's components); null for other documents.</summary>
        public object GetRootComponent() { return doc is AsmDoc ? new Comp(doc, this) : null; }
    }

    internal class Feat : Feature
    {
        private readonly Doc doc;
        internal readonly string name;
        internal readonly string typeName;
        internal readonly List<Dim> dims = new List<Dim>();
        private Props props;

        internal Feat(Doc doc, string name, string typeName)
        {
            this.doc = doc;
            this.name = name;
            this.typeName = typeName;
        }

        internal Doc Doc { get { return doc; } }

        public string Name { get { return name; } }

        /// <summary>Suppression belongs to the active configuration.</summary>
        public bool IsSuppressed() { return doc.active.suppressed.Contains(name); }

        public bool SetSuppression(int SuppressState)
        {
            if (SuppressState == (int)swFeatureSuppressionAction_e.swSuppressFeature)
                doc.active.suppressed.Add(name);
            else
                doc.active.suppressed.Remove(name);
            return true;
        }

        public CustomPropertyManager CustomPropertyManager { get { return props ?? (props = new Props()); } }

        public object GetNextFeature()
        {
            int i = doc.features.IndexOf(this) + 1;
            return i < doc.features.Count ? doc.features[i] : null;
        }

        public object GetFirstSubFeature() { return null; }

        public object GetNextSubFeature() { return null; }

        public object GetFirstDisplayDimension() { return dims.Count > 0 ? new DispDim(this, 0) : null; }

        public object EnumDisplayDimensions() { return new DispDimEnum(this); }

        public string GetTypeName() { return typeName; }

        public string GetTypeName2() { return typeName; }

        public object GetDefinition() { return null; }

        public object GetSpecificFeature() { return null; }

        public object GetSpecificFeature2() { return null; }
    }

    internal class Dim : Dimension
    {
        private readonly Feat feat;
        internal readonly string name;
        internal readonly int kind;
        internal readonly double defaultValue;

        internal Dim(Feat feat, string name, int kind, double defaultValue)
        {
            this.feat = feat;
            this.name = name;
            this.kind = kind;
            this.defaultValue = defaultValue;
        }

        public string Name { get { return name; } }

        int Dimension.GetType() { return kind; }

        /// <summary>Sets the value (system units) in the active configuration, or with any other option in all.</summary>
        public int SetSystemValue2(double NewValue, int WhichConfigurations)
        {
            if (WhichConfigurations == (int)swInConfigurationOpts_e.swThisConfiguration)
                feat.Doc.active.values[name] = NewValue;
            else
                foreach (Config config in feat.Doc.configs)
                    config.values[name] = NewValue;
            return 0;
        }

        /// <summary>The named configuration's value ("" = the active one) in mm, degrees, or as stored for an integer.</summary>
        public double GetValue2(string ConfigName)
        {
            Config config = string.IsNullOrEmpty(ConfigName) ? feat.Doc.active : feat.Doc.ConfigByName(ConfigName);
            double value;
            if (config == null || !config.values.TryGetValue(name, out value))
                value = defaultValue;
            if (kind == (int)swDimensionParamType_e.swDimensionParamTypeDoubleAngular)
                return value * 180.0 / Math.PI;
            if (kind == (int)swDimensionParamType_e.swDimensionParamTypeInteger)
                return value;
            return value * 1000.0;
        }
    }

    internal class DispDim : DisplayDimension
    {
        private readonly Feat feat;
        private readonly int index;

        internal DispDim(Feat feat, int index)
        {
            this.feat = feat;
            this.index = index;
        }

        public DisplayDimension GetNext5() { return index + 1 < feat.dims.Count ? new DispDim(feat, index + 1) : null; }

        public object GetDimension() { return feat.dims[index]; }
    }

    internal class DispDimEnum : EnumDisplayDimensions
    {
        private readonly Feat feat;
        private int next;

        internal DispDimEnum(Feat feat)
        {
            this.feat = feat;
        }

        public void Next(int Celt, out DisplayDimension Rgelt, ref int PceltFetched)
        {
            Rgelt = next < feat.dims.Count ? new DispDim(feat, next++) : null;
            PceltFetched = Rgelt == null ? 0 : 1;
        }
    }

    internal class Props : CustomPropertyManager
    {
        internal class Prop
        {
            internal string name;
            internal int type;
            internal string value;
        }

        internal readonly List<Prop> list = new List<Prop>();

        private Prop Find(string name) { return list.Find(p => p.name == name); }

        public object GetNames() { return list.Count == 0 ? null : list.ConvertAll(p => p.name).ToArray(); }

        public void Get2(string FieldName, out string ValOut, out string ResolvedValOut)
        {
            Prop p = Find(FieldName);
            ValOut = p == null ? "" : p.value;
            ResolvedValOut = ValOut;
        }

        /// <summary>0 when the property was there and is set.</summary>
        public int Set(string FieldName, string FieldValue)
        {
            Prop p = Find(FieldName);
            if (p == null)
                return 1;
            p.value = FieldValue;
            return 0;
        }

        /// <summary>1 when added; an existing property is left as it is.</summary>
        public int Add2(string FieldName, int FieldType, string FieldValue)
        {
            if (Find(FieldName) != null)
                return 0;
            list.Add(new Prop { name = FieldName, type = FieldType, value = FieldValue });
            return 1;
        }

        public int Delete(string FieldName)
        {
            Prop p = Find(FieldName);
            if (p == null)
                return 1;
            list.Remove(p);
            return 0;
        }

        /// <summary>The property's type, 0 when there is none.</summary>
        public int GetType2(string FieldName)
        {
            Prop p = Find(FieldName);
            return p == null ? 0 : p.type;
        }
    }

    internal class Comp : Component2
    {
        private readonly Doc asm;
        private readonly Config rootOf;
        internal readonly string name2;
        internal readonly string path;
        internal string refConfig;
        internal int state;

        internal Comp(Doc asm, string name2, string path, string refConfig, int state)
        {
            this.asm = asm;
            this.name2 = name2;
            this.path = path;
            this.refConfig = refConfig;
            this.state = state;
        }

        internal Comp(Doc asm, Config rootOf)
        {
            this.asm = asm;
            this.rootOf = rootOf;
            name2 = "";
            path = asm.path;
            refConfig = rootOf.name;
            state = (int)swComponentSuppressionState_e.swComponentResolved;
        }

        internal static object[] ToArray(List<Comp> comps)
        {
            return comps.Count == 0 ? null : comps.ConvertAll<object>(c => c).ToArray();
        }

        /// <summary>The component's model, loaded if need be; null while suppressed.</summary>
        public object GetModelDoc()
        {
            if (rootOf != null)
                return asm;
            return IsSuppressed() ? null : asm.app.Load(path);
        }

        public object GetModelDoc2() { return GetModelDoc(); }

        public object GetBodies2(int BodyType) { return null; }

        public bool Select3(bool Append, SelectData Data)
        {
            if (!Append)
                asm.selection.Clear();
            asm.selection.Add(this);
            return true;
        }

        public bool IsSuppressed() { return state == (int)swComponentSuppressionState_e.swComponentSuppressed; }

        public int GetSuppression() { return state; }

        public int SetSuppression2(int State)
        {
            state = State;
            return 0;
        }

        public int SetSuppression(int State) { return SetSuppression2(State); }

        public string ReferencedConfiguration { get { return refConfig; } set { refConfig = value; } }

        public string Name2 { get { return name2; } }

        /// <summary>The root's children are its configuration's components; a sub-assembly's are those of its referenced configuration.</summary>
        public object GetChildren()
        {
            if (rootOf != null)
                return ToArray(rootOf.comps);
            AsmDoc sub = GetModelDoc() as AsmDoc;
            if (sub == null)
                return null;
            return ToArray((sub.ConfigByName(refConfig) ?? sub.active).comps);
        }

        public string GetPathName() { return path; }
    }

    internal class Ext : ModelDocExtension
    {
        private readonly Doc doc;

        internal Ext(Doc doc) { this.doc = doc; }

        public CustomPropertyManager get_CustomPropertyManager(string ConfigName) { return doc.Manager(ConfigName); }

        public MassProperty CreateMassProperty() { return new MassProps(); }
    }

    internal class MassProps : MassProperty
    {
        public double Volume { get { return 0; } }

        public double Mass { get { return 0; } }
    }

    internal class CfgMgr : ConfigurationManager
    {
        private readonly Doc doc;

        internal CfgMgr(Doc doc) { this.doc = doc; }

        public Configuration ActiveConfiguration { get { return doc.active; } }
    }

    internal class FeatMgr : FeatureManager
    {
        private readonly Doc doc;

        internal FeatMgr(Doc doc) { this.doc = doc; }

        /// <summary>true for a feature of the document or "" (the end of the tree).</summary>
        public bool EditRollback(int Location, string FeatureName)
        {
            return FeatureName == "" || doc.features.Exists(f => f.name == FeatureName);
        }
    }

    internal class SelMgr : SelectionMgr
    {
        private readonly Doc doc;

        internal SelMgr(Doc doc) { this.doc = doc; }

        public int GetSelectedObjectCount() { return doc.selection.Count; }

        /// <summary>Index from 1.</summary>
        public object GetSelectedObject5(int Index)
        {
            return Index >= 1 && Index <= doc.selection.Count ? doc.selection[Index - 1] : null;
        }
    }

    internal class EqMgr : EquationMgr
    {
        private readonly Doc doc;

        internal EqMgr(Doc doc) { this.doc = doc; }

        public int GetCount() { return doc.equations.Count; }

        public string[] Equation { get { return doc.equations.ToArray(); } }

        public double[] Value { get { return doc.equationValues.ToArray(); } }
    }
}
