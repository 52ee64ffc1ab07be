// Stand-in for SolidWorks.Interop.sldworks (the interfaces): SolidWorks can't be had here. Only the members
// that 007 (AddPPage), 014 (Interop.Office.Core) and 016 (Galrarix) call, with the shapes their calls need.
// The in-memory classes behind them are in SldWorksClass.cs; Equation/Value, indexed in the host, are arrays here.
namespace SolidWorks.Interop.sldworks
{
    public interface ISldWorks
    {
        object ActiveDoc { get; }
        bool Visible { get; set; }
        object OpenDoc(string FileName, int Type);
        object OpenDoc6(string FileName, int Type, int Options, string Configuration, ref int Errors, ref int Warnings);
        object ActivateDoc(string Name);
        void CloseDoc(string Name);
        string GetUserPreferenceStringValue(int UserPreference);
        bool GetUserPreferenceToggle(int UserPreferenceToggle);
        void SetUserPreferenceToggle(int UserPreferenceToggle, bool OnFlag);
        ModelDoc2 INewDocument2(string Template, int PaperSize, double Width, double Height);
        object NewPart();
        EnumDocuments2 EnumDocuments2();
    }

    public interface SldWorks : ISldWorks { }

    public interface IModelDoc2
    {
        int GetType();
        string GetTitle();
        string GetPathName();
        bool SetTitle2(string NewTitle);
        ModelDocExtension Extension { get; }
        ConfigurationManager ConfigurationManager { get; }
        FeatureManager FeatureManager { get; }
        object SelectionManager { get; }
        bool Save();
        bool Save3(int Options, ref int Errors, ref int Warnings);
        int SaveAs2(string NewName, int SaveAsVersion, bool SaveAsCopy, bool Silent);
        void ClearSelection2(bool All);
        string GetEntityName(object Entity);
        void EditRebuild3();
        bool Rebuild(int Options);
        void ShowNamedView2(string VName, int ViewId);
        void ViewZoomtofit2();
        bool GetUserPreferenceToggle(int UserPreferenceToggle);
        void SetUserPreferenceToggle(int UserPreferenceToggle, bool OnFlag);
        object GetDesignTable();
        bool EditConfiguration3(string Name, string NewName, string Comment, string AlternateName, int Options);
        bool ShowConfiguration2(string ConfigurationName);
        int GetFeatureCount();
        object FeatureByPositionReverse(int Num);
        object Parameter(string StringIn);
        object FirstFeature();
        object GetActiveConfiguration();
        object GetConfigurationNames();
        Configuration IGetConfigurationByName(string Name);
        EquationMgr GetEquationMgr();
        bool AddCustomInfo3(string Configuration, string FieldName, int FieldType, string FieldValue);
        void set_CustomInfo2(string Configuration, string FieldName, string FieldValue);
        double ClosestDistance(object Object1, object Object2, out object Point1, out object Point2);
        object ActiveView { get; }
    }

    public interface ModelDoc2 : IModelDoc2 { }

    public interface PartDoc
    {
        string GetMaterialPropertyName2(string ConfigName, out string Database);
        void SetMaterialPropertyName2(string ConfigName, string Database, string Name);
        object GetBodies2(int BodyType, bool BVisibleOnly);
        bool IsWeldment();
    }

    public interface AssemblyDoc
    {
        int GetComponentCount(bool TopLevelOnly);
        Component2 IAddComponent3(string CompName, double X, double Y, double Z);
        Mate2 AddMate3(int MateTypeFromEnum, int AlignFromEnum, bool Flip, double Distance, double DistanceAbsUpperLimit,
            double DistanceAbsLowerLimit, double GearRatioNumerator, double GearRatioDenominator, double Angle,
            double AngleAbsUpperLimit, double AngleAbsLowerLimit, bool ForPositioningOnly, out int ErrorStatus);
        object GetBox(int Options);
        object GetComponents(bool ToplevelOnly);
    }

    public interface DrawingDoc
    {
        object GetFirstView();
        object GetCurrentSheet();
    }

    public interface View
    {
        string GetReferencedModelName();
        object GetNextView();
        string ReferencedConfiguration { get; }
        ModelDoc2 ReferencedDocument { get; }
    }

    public interface ModelView
    {
        MathTransform Transform { get; }
    }

    /// <summary>ArrayData: double[16], [0..8] rotation, [9..11] translation, [12] scale.</summary>
    public interface MathTransform
    {
        object ArrayData { get; }
    }

    public interface Sheet
    {
        int GetSize(ref double Width, ref double Height);
    }

    public interface ModelDocExtension
    {
        CustomPropertyManager get_CustomPropertyManager(string ConfigName);
        MassProperty CreateMassProperty();
    }

    public interface CustomPropertyManager
    {
        object GetNames();
        void Get2(string FieldName, out string ValOut, out string ResolvedValOut);
        int Set(string FieldName, string FieldValue);
        int Add2(string FieldName, int FieldType, string FieldValue);
        int Delete(string FieldName);
        int GetType2(string FieldName);
    }

    public interface ConfigurationManager
    {
        Configuration ActiveConfiguration { get; }
    }

    public interface Configuration
    {
        string Name { get; }
        object GetRootComponent();
    }

    public interface FeatureManager
    {
        bool EditRollback(int Location, string FeatureName);
    }

    public interface Feature
    {
        string Name { get; }
        bool IsSuppressed();
        bool SetSuppression(int SuppressState);
        CustomPropertyManager CustomPropertyManager { get; }
        object GetNextFeature();
        object GetFirstSubFeature();
        object GetNextSubFeature();
        object GetFirstDisplayDimension();
        object EnumDisplayDimensions();
        string GetTypeName();
        string GetTypeName2();
        object GetDefinition();
        object GetSpecificFeature();
        object GetSpecificFeature2();
    }

    public interface DisplayDimension
    {
        DisplayDimension GetNext5();
        object GetDimension();
    }

    public interface EnumDisplayDimensions
    {
        void Next(int Celt, out DisplayDimension Rgelt, ref int PceltFetched);
    }

    public interface Dimension
    {
        string Name { get; }
        int GetType();
        int SetSystemValue2(double NewValue, int WhichConfigurations);
        double GetValue2(string ConfigName);
    }

    public interface EquationMgr
    {
        int GetCount();
        string[] Equation { get; }
        double[] Value { get; }
    }

    public interface SelectionMgr
    {
        int GetSelectedObjectCount();
        object GetSelectedObject5(int Index);
    }

    public interface EnumDocuments2
    {
        void Next(int Celt, out ModelDoc2 Rgelt, ref int PceltFetched);
    }

    public interface MassProperty
    {
        double Volume { get; }
        double Mass { get; }
    }

    public interface Component2
    {
        object GetModelDoc();
        object GetModelDoc2();
        object GetBodies2(int BodyType);
        bool Select3(bool Append, SelectData Data);
        bool IsSuppressed();
        int GetSuppression();
        int SetSuppression2(int State);
        int SetSuppression(int State);
        string ReferencedConfiguration { get; set; }
        string Name2 { get; }
        object GetChildren();
        string GetPathName();
    }

    // Geometry, sketches, weldments and design tables: the stand-in holds none, so nothing hands these out.
    public interface Entity
    {
        bool Select4(bool Append, SelectData Data);
        Entity GetSafeEntity();
    }

    public interface Body2
    {
        object GetFirstFace();
        object GetEdges();
        object GetFeatures();
        int GetFaceCount();
        object GetFaces();
    }

    public interface Face2
    {
        object GetNextFace();
        object GetSurface();
    }

    public interface Edge { }

    public interface Surface
    {
        bool IsCylinder();
        bool IsPlane();
        object CylinderParams { get; }
    }

    public interface Curve
    {
        bool IsCircle();
        object CircleParams { get; }
    }

    public interface SweepFeatureData
    {
        object Profile { get; }
        object Path { get; }
        double GetWallThickness(bool FromInside);
        bool AccessSelections(object TopDoc, object Component);
        void ReleaseSelectionAccess();
    }

    public interface Sketch
    {
        object GetSketchSegments();
    }

    public interface SketchSegment
    {
        object GetCurve();
        double GetLength();
    }

    public interface StructuralMemberFeatureData
    {
        string WeldmentProfilePath { get; }
        SketchSegment IGetPathSegments(int Index);
    }

    public interface BodyFolder
    {
        int GetBodyCount();
        bool UpdateCutList();
    }

    public interface DesignTable
    {
        bool Attach();
        bool SaveAsExcelFile(string FileName);
        void Detach();
    }

    public interface SelectData { }

    public interface Mate2 { }
}
