/*
 * Reads and writes SolidWorks custom properties on documents, configurations, components and
 * features, builds per-configuration property tables, sums a property (or a mass or volume
 * fallback) over an assembly tree, and derives text such as tube dimensions, paper size names and
 * point distances. Methods that work on a component first resolve it if it is suppressed, so that
 * GetModelDoc yields a document, and then set back the suppression state they recorded. The list
 * and table builders all read through GetPropertyEntries, which returns Attribute entries holding
 * a name, a raw value and a resolved value. Methods that enumerate open documents, or fall back to
 * the active document, depend on SolidWorksSession.iSwApp being set beforehand.
 */
using System;
using System.Web;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using MdFile;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Galrarix
{
    /// <summary>
    /// Besides the rounding precision the class keeps no state, so one instance can serve any
    /// number of documents; each method works on the SolidWorks objects passed to it or on
    /// SolidWorksSession.iSwApp.
    /// </summary>
    public class SolidWorksMethod
    {
        /// <summary>
        /// Number of decimal places GetBodyDimensionText uses when rounding millimetre lengths and
        /// diameters; the constructor sets it to 3 and nothing else in this class changes it.
        /// </summary>
        private int SampleDigits;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SolidWorksMethod()
        {
            SampleDigits = 3;
        }

        #region Internal Methods

        /// <summary>
        /// Writes a custom property on the component's referenced configuration in its own model
        /// document, then saves that document. An existing property (GetType2 neither unknown nor
        /// -1) is overwritten with Set, where success means a return of 0. A missing one is added
        /// with Add2, where success means a return of 1. The value is always stored as its ToString
        /// text. Returns false for a null component or when GetModelDoc yields null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SetComponentProperty(Component2 component,string sName, object aValue)
        {
            if (component == null)
                return false;
            // GetModelDoc is only read after a suppressed component has been resolved; the
            // recorded state is applied again just before returning.
            bool isFlag = component.IsSuppressed();
            int cuttTimeSuppression = component.GetSuppression();
            if (isFlag)
            {
                component.SetSuppression2((int)swComponentSuppressionState_e.swComponentResolved);
            }
            ModelDoc2 solidDoc = (ModelDoc2)component.GetModelDoc();
            bool ret = false;
            int nRet = 0;
            if (solidDoc != null)
            {
                try
                {
                    // The manager belongs to the configuration the component references, so the
                    // same file used in another configuration keeps its own value.
                    CustomPropertyManager oCustomPropMgr = solidDoc.Extension.get_CustomPropertyManager(component.ReferencedConfiguration);
                    nRet = oCustomPropMgr.GetType2(sName);
                    if (nRet != (int)swCustomInfoType_e.swCustomInfoUnknown && nRet != -1)
                    {
                        nRet = oCustomPropMgr.Set(sName, aValue.ToString());
                        ret = (nRet == 0);
                    }
                    else
                    {
                        // The Add2 type comes from the CLR type of the value: string gives text,
                        // bool gives yes/no, float gives double, int gives number and DateTime
                        // gives date. Any other type, double for example, leaves nRet at whatever
                        // GetType2 just returned.
                        Type tt = aValue.GetType();
                        if (tt == typeof(string))
                            nRet = (int)swCustomInfoType_e.swCustomInfoText;
                        else if (tt == typeof(bool))
                            nRet = (int)swCustomInfoType_e.swCustomInfoYesOrNo;
                        else if (tt == typeof(float))
                            nRet = (int)swCustomInfoType_e.swCustomInfoDouble;
                        else if (tt == typeof(int))
                            nRet = (int)swCustomInfoType_e.swCustomInfoNumber;
                        else if (tt == typeof(DateTime))
                            nRet = (int)swCustomInfoType_e.swCustomInfoDate;
                        // Example: a new property with the bool value true is added as a yes/no
                        // property whose text is True.
                        nRet = oCustomPropMgr.Add2(sName, nRet, aValue.ToString());
                        ret = nRet == 1;
                    }
                    // The save runs whether Set or Add2 reported success, and it writes the change
                    // into the component's own file.
                    solidDoc.Save();
                }
                catch (Exception ex)
                {
                    // Any failure in the block is rethrown as a plain Exception with a message
                    // appended to the original text, so the original exception type is not kept.
                    throw new Exception(ex.Message + "\n无法修改组件属性！");
                }
            }

            if (isFlag)
            {
                component.SetSuppression2(cuttTimeSuppression);
            }
            return ret;
        }

        /// <summary>
        /// Replaces a custom property on the feature's own property manager: a property with the
        /// same name is deleted first, then the value is added again as text. Returns false when
        /// the feature is null, when reading its CustomPropertyManager throws, or when the manager
        /// is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SetFeatureProperty(Feature feature, string sName, object aValue)
        {
            if (feature == null)
                return false;
            CustomPropertyManager manager = null;
            try
            {
                manager = feature.CustomPropertyManager;
            }
            catch
            {
                return false;
            }
            if (manager != null)
            {
                // GetNames can give null when the feature has no properties; the empty-array
                // fallback makes the loop skip the delete.
                string[] aNames = (string[])manager.GetNames();
                foreach (string t in aNames ?? new string[0])
                {
                    if (t == sName)
                    {
                        int d3 = manager.Delete(sName);
                        break;
                    }
                }

                // If Add2 returns less than 1, Set is tried on the same name, and if that also
                // returns less than 1 an exception is thrown. So once a manager exists the method
                // either returns true or throws.
                int o2 = manager.Add2(sName, (int)swCustomInfoType_e.swCustomInfoText, aValue.ToString());
                if (o2 < 1)
                {
                    o2 = manager.Set(sName, aValue.ToString());
                    if (o2 < 1)
                    {
                        throw new Exception("\n可能是工程图纸打开着，无法修改属性！");
                    }
                }
                return o2 > 0;
            }
            else
                return false;
        }

        /// <summary>
        /// Deletes and re-adds a text property on the active configuration, which replaces any
        /// earlier type or value. With no active configuration the empty name is used, and that
        /// addresses the document-level properties. Returns true when Add2 returns a positive
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SetActiveConfigurationProperty(string name, string value, ModelDoc2 model)
        {
            string configName = "";
            object o = model.ConfigurationManager.ActiveConfiguration;
            if (o != null)
            {
                configName = (o as Configuration).Name;
            }

            CustomPropertyManager mgr = model.Extension.get_CustomPropertyManager(configName);
            // The result of Delete is ignored, so a property that does not exist yet does not stop
            // the add.
            mgr.Delete(name);
            int nRet = mgr.Add2(name, (int)swCustomInfoType_e.swCustomInfoText, value);
            return nRet > 0;
        }

        /// <summary>
        /// Writes a text property on the active configuration, or at document level when none is
        /// active, through AddCustomInfo3 and then set_CustomInfo2. The result of the add is
        /// ignored; the set that follows writes the value whether the add created the property or
        /// it already existed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetCustomInfo(string name, string value, IModelDoc2 model)
        {
            string configName = "";
            object o = model.ConfigurationManager.ActiveConfiguration;
            if (o != null)
            {
                configName = (o as Configuration).Name;
            }
            model.AddCustomInfo3(configName,name, (int)swCustomInfoType_e.swCustomInfoText, value);
            model.set_CustomInfo2(configName, name, value);
        }

        /// <summary>
        /// Runs the same delete-then-add sequence as SetActiveConfigurationProperty, but on the
        /// configuration the caller names; an empty name targets the document-level properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SetConfigurationProperty(string name, string value, ModelDoc2 model, string configName)
        {
            CustomPropertyManager mgr = model.Extension.get_CustomPropertyManager(configName);
            mgr.Delete(name);
            int nRet = mgr.Add2(name, (int)swCustomInfoType_e.swCustomInfoText, value);
            return nRet > 0;
        }

        /// <summary>
        /// Reads the resolved values of the named properties from the component's referenced
        /// configuration. The input array is overwritten in place and returned, so the caller's
        /// array changes: {"Material","Weight"} becomes the two resolved values. If no model
        /// document can be obtained, the array comes back unchanged and still holds the names.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string[] GetComponentPropertyValues(string[] item, Component2 com)
        {
            bool isFlag = com.IsSuppressed();
            int cuttTimeSuppression = com.GetSuppression();
            if (isFlag)
            {
                com.SetSuppression2((int) swComponentSuppressionState_e.swComponentResolved);
            }
            ModelDoc2 swModel = (ModelDoc2) com.GetModelDoc();
            if (swModel != null)
            {
                CustomPropertyManager mgr3 =
                    (CustomPropertyManager)
                        swModel.Extension.get_CustomPropertyManager(com.ReferencedConfiguration);
                for (int i = 0; i < item.Length; i++)
                {
                    string value = "";
                    string val = "";
                    // Get2 gives the raw text in its first out argument and the evaluated value in
                    // the second; only the evaluated value is kept.
                    mgr3.Get2(item[i], out value, out val);
                    item[i] = val;
                }
            }
            if (isFlag)
            {
                com.SetSuppression2(cuttTimeSuppression);
            }
            return item;
        }

        /// <summary>
        /// Returns the resolved value of one property from the active configuration, read through
        /// the same Get2 call as the other getters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetConfigurationPropertyValue(string item, ModelDoc2 model)
        {
            string configName = ((Configuration) model.ConfigurationManager.ActiveConfiguration).Name;
            CustomPropertyManager mgr = model.Extension.get_CustomPropertyManager(configName);
            string value = "";
            string val = "";
            mgr.Get2(item, out value, out val);
            return val;
        }

        /// <summary>
        /// Returns the resolved value of a property in the given configuration; an empty configName
        /// reads the document-level property.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetResolvedPropertyValue(string item, ModelDoc2 model, string configName)
        {
            CustomPropertyManager mgr = model.Extension.get_CustomPropertyManager(configName);
            string value = "";
            string val = "";
            mgr.Get2(item, out value, out val);
            return val;
        }



        //直接获取到的 自定义属性列表
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Attribute GetFeatureProperty(string aName,  Feature feature)
        {
            // Builds one Attribute from the feature's property manager; Get2 writes the raw value
            // into mValue and the resolved value into solValue directly.
            CustomPropertyManager mgr = feature.CustomPropertyManager;
            Attribute att = new Attribute(aName);
            mgr.Get2(att.mName, out att.mValue, out att.solValue);
            // When the resolved value equals the error-marker literal it is blanked, and the raw
            // value is blanked too if it holds the same marker. A raw value is kept when only the
            // resolved one carries the marker.
            if (att.solValue == "*错误*")
            {
                att.solValue = "";
                if (att.mValue == "*错误*")
                    att.mValue = "";
            }

            return att;
        }

        //获取某个模型文档下全部自定义属性名称
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string[] GetPropertyNames(ModelDoc2 model)
        {
            // Lists only the property names of the active configuration, not the document-level
            // ones. Returns null when no configuration is active; otherwise returns whatever
            // GetNames gives, which may be null.
            Configuration config = model.ConfigurationManager.ActiveConfiguration;
            if (config == null)
                return null;
            string str = config.Name;
            ModelDocExtension mde = model.Extension;
            CustomPropertyManager mgr = mde.get_CustomPropertyManager(str);
            string[] strArray = (string[])mgr.GetNames();
            return strArray;
        }

        /// <summary>
        /// Collects Attribute entries from one of three sources: the feature's manager when a
        /// feature is given, otherwise the component's referenced configuration when swModel is
        /// null, otherwise the active configuration of swModel. activeConfiguration adds the
        /// entries for that configuration name, and allConfiguration adds the document-level
        /// entries (empty name). When both flags are set the two lists are joined in that order.
        /// Returns null only when the component has no model document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<Attribute> GetComponentProperties(ModelDoc2 swModel, Component2 swComponent, bool activeConfiguration,
            bool allConfiguration, Feature feature)
        {
            bool isFlag = false;
            int cuttTimeSuppression = 0;
            string sConfigName = "";

            // A feature needs neither a model nor a configuration name, because GetPropertyEntries
            // reads straight from the feature's manager when one is passed.
            if (feature != null)
            {
            }
            else if (swModel == null)
            {
                sConfigName = swComponent.ReferencedConfiguration;
                isFlag = swComponent.IsSuppressed();
                cuttTimeSuppression = swComponent.GetSuppression();
                if (isFlag)
                {
                    swComponent.SetSuppression2((int) swComponentSuppressionState_e.swComponentResolved);
                }
                swModel = (ModelDoc2) swComponent.GetModelDoc();
                if (swModel == null)
                    return null;
            }
            else
            {
                object config;
                config = swModel.GetActiveConfiguration();
                if (config != null)
                {
                    Configuration aconfig = (Configuration) config;
                    sConfigName = aconfig.Name;
                }
            }

            List<Attribute> listProperty = new List<Attribute>();
            if (activeConfiguration)
            {
                Attribute[] atts = GetPropertyEntries(swModel, sConfigName, null, feature);
                if (atts != null && atts.Length > 0)
                {
                    listProperty.AddRange(atts);
                }
            }

            if (allConfiguration)
            {
                // Get the custom property value for all configurations
                Attribute[] atts = GetPropertyEntries(swModel, "", null, feature);
                if (atts != null && atts.Length > 0)
                {
                    listProperty.AddRange(atts);
                }
            }
            // Only the component branch sets isFlag, so the restore runs only when this call
            // resolved the component.
            if (isFlag && swComponent != null)
            {
                swComponent.SetSuppression2(cuttTimeSuppression);
            }
            return listProperty;
        }

        /// <summary>
        ///     获取自定义属性
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Attribute[] GetPropertyEntries(ModelDoc2 swModel, string conName, ArrayList proNames, Feature feature)
        {
            // Reads custom properties into Attribute entries. The manager comes from the feature
            // when one is given; otherwise it comes from the configuration named conName, where
            // "default" in any letter case means the active configuration and an empty name means
            // the document-level properties. When proNames is null every existing name is read;
            // otherwise only the requested names that exist are read, in the requested order.
            // Returns null when no names remain.
            CustomPropertyManager swCustPropMgr = null;
            if (feature != null)
            {
                swCustPropMgr = feature.CustomPropertyManager;
            }
            else
            {
                if (conName.ToLower() == "default")
                {
                    conName = swModel.ConfigurationManager.ActiveConfiguration.Name;
                }
                if (conName != "")
                {
                    swCustPropMgr = swModel.Extension.get_CustomPropertyManager(conName);
                }
                else
                {
                    swCustPropMgr = swModel.Extension.get_CustomPropertyManager(string.Empty); //自定義屬性    
                }
            }

            string[] aNames = (string[]) swCustPropMgr.GetNames();
            if (proNames == null)
            {
                proNames = new ArrayList();
                if (aNames != null && aNames.Length > 0)
                    proNames.AddRange(aNames);
            }
            else
            {
                // Filter step: a requested name is kept when it exactly matches an existing name,
                // with case counting. Example: requested {"B","X","A"} against existing {"A","B"}
                // gives {"B","A"}, and a name requested twice is read twice.
                ArrayList temp = new ArrayList();
                foreach (object o in proNames)
                {
                    foreach (string t in aNames)
                    {
                        if (t == o.ToString())
                        {
                            temp.Add(t);
                            break;
                        }
                    }
                }
                proNames = temp;
            }
            int count = proNames.Count;
            if (count == 0)
                return null;

            Attribute[] atts = new Attribute[count];
            for (int i = 0; i < count; i++)
            {
                Attribute att = new Attribute(proNames[i].ToString());
                swCustPropMgr.Get2(att.mName, out att.mValue, out att.solValue);
                // Applies the same error-marker blanking as GetFeatureProperty to both values.
                if (att.solValue == "*错误*")
                {
                    att.solValue = "";
                    if (att.mValue == "*错误*")
                        att.mValue = "";
                }
                atts[i] = att;
            }
            return atts;
        }

        /// <summary>
        /// Maps each configuration name to its Attribute array from GetPropertyEntries; the array
        /// is null for a configuration that has no properties. A configuration named default in any
        /// letter case is read as the active configuration, because of the rule in
        /// GetPropertyEntries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Hashtable GetPropertiesByConfiguration(ModelDoc2 swModel)
        {
            Hashtable returns = new Hashtable();
            string[] configNames = (string[]) swModel.GetConfigurationNames();
            foreach (string item in configNames)
            {
                returns.Add(item, GetPropertyEntries(swModel, item, null, null));
            }
            return returns;
        }

        /// <summary>
        /// Builds a DataTable with one row per configuration, whose first column holds the
        /// configuration name. For assemblies it adds one column per distinct component Name2,
        /// filled with that component's referenced configuration. It also adds one column per
        /// property name found in any configuration, filled with the raw value. Property columns
        /// are added when first met, so rows handled earlier hold DBNull in those columns.
        /// Non-assembly documents go to BuildPartPropertyTable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DataTable BuildPropertyTable(ModelDoc2 swModel)
        {
            if (swModel.GetType() != (int) swDocumentTypes_e.swDocASSEMBLY)
            {
                return BuildPartPropertyTable(swModel);
            }
            AssemblyDoc swAssemModel = (AssemblyDoc) swModel;
            DataTable tblConfigs = new DataTable();
            tblConfigs.Columns.Add("名称", typeof (string));
            string[] configNames = (string[]) swModel.GetConfigurationNames();
            foreach (string item in configNames)
            {
                DataRow dr = tblConfigs.NewRow();
                dr[0] = item;
                tblConfigs.Rows.Add(dr);
            }
            // Component columns are created before any row is filled, so every row has a column
            // for each component that GetUniqueComponents returned.
            ArrayList cList = GetUniqueComponents(swAssemModel);
            foreach (object item in cList)
            {
                Component2 aCom = (Component2) item;
                tblConfigs.Columns.Add(aCom.Name2, typeof (string));
            }


            foreach (DataRow dr in tblConfigs.Rows)
            {
                string sConfigName = dr[0].ToString();
                // Showing the configuration makes it active, and GetComponents below reads from
                // the active configuration. The property read names the configuration explicitly.
                // The model is left showing the last configuration in the list.
                swModel.ShowConfiguration2(sConfigName);
                Attribute[] atts = GetPropertyEntries(swModel, sConfigName, null, null);
                // The atts != null check covers configurations without properties, for which
                // GetPropertyEntries returns null.
                for (int i = 0; atts != null && i < atts.Length; i++)
                {
                    Attribute att = atts[i];
                    if (!tblConfigs.Columns.Contains(att.mName))
                    {
                        tblConfigs.Columns.Add(att.mName, typeof (string));
                    }
                    // The raw value (mValue) is stored here, not the resolved value.
                    dr[att.mName] = att.mValue;
                }
                object[] coms = (object[]) swAssemModel.GetComponents(false);
                foreach (object o in coms)
                {
                    Component2 xc = (Component2) o;
                    // Each component's referenced configuration, as it is in the configuration
                    // just shown, goes into that component's Name2 column.
                    dr[xc.Name2] = xc.ReferencedConfiguration;
                }
            }
            return tblConfigs;
        }

        /// <summary>
        /// Builds the part version of the table: the name column plus property columns only, with
        /// the same DBNull behaviour for columns added later. If ShowConfiguration2 returns false,
        /// an exception names the file path and the configuration, and the whole table is
        /// abandoned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DataTable BuildPartPropertyTable(ModelDoc2 swModel)
        {
            DataTable tblConfigs = new DataTable();
            tblConfigs.Columns.Add("名称", typeof (string));
            string[] configNames = (string[]) swModel.GetConfigurationNames();
            foreach (string item in configNames)
            {
                DataRow dr = tblConfigs.NewRow();
                dr[0] = item;
                tblConfigs.Rows.Add(dr);
            }

            foreach (DataRow dr in tblConfigs.Rows)
            {
                string sConfigName = dr[0].ToString();
                bool flag = swModel.ShowConfiguration2(sConfigName);
                if (!flag)
                {
                    throw new Exception(swModel.GetPathName() + "零件中没有找到" + sConfigName + "构型");
                }
                Attribute[] atts = GetPropertyEntries(swModel, sConfigName, null, null);
                for (int i = 0; atts != null && i < atts.Length; i++)
                {
                    Attribute att = atts[i];
                    if (!tblConfigs.Columns.Contains(att.mName))
                    {
                        tblConfigs.Columns.Add(att.mName, typeof (string));
                    }
                    dr[att.mName] = att.mValue;
                }
            }
            return tblConfigs;
        }




        #endregion


        #region 暂时废弃

        /// <summary>
        /// Finds the equation whose left-hand side matches name, ignoring case, once quotes are
        /// removed and the text is trimmed, and returns its evaluated Value. Returns -1 when no
        /// equation matches. Example: the equation "D1@Sketch1" = 20 loses its quotes, is cut at
        /// '=' to D1@Sketch1, and then matches the name d1@sketch1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetEquationValue(string name,ModelDoc2 model)
        {
            EquationMgr eqMgr = model.GetEquationMgr();
            int eqcount = eqMgr.GetCount();
            for (int i = 0; i < eqcount; i++)
            {
                string eq = eqMgr.Equation[i];
                eq = eq.Replace("\"", "");
                eq = eq.Remove(eq.IndexOf('='));
                eq = eq.Trim();
                if (eq.ToLower() == name.ToLower())
                {
                    return eqMgr.Value[i];
                }
            }
            return -1;
        }
        #endregion

        #region 测厚助手用到的函数


        #region 极限厚度检查相关

        /// <summary>
        /// Walks every feature in tree order and each of its display dimensions, and collects the
        /// underlying Dimension objects into one list. Features without dimensions add nothing, and
        /// a model without features gives an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ArrayList GetAllDimensions(ModelDoc2 doc)
        {
            ArrayList dims = new ArrayList();

            for (Feature feat = (Feature) doc.FirstFeature(); feat != null; feat = (Feature) feat.GetNextFeature())
            {
                for (DisplayDimension disDim = (DisplayDimension) feat.GetFirstDisplayDimension();
                    disDim != null;
                    disDim = disDim.GetNext5())
                {
                    Dimension dim = (Dimension) disDim.GetDimension();
                    dims.Add(dim);
                }
            }
            return dims;
        }

        /// <summary>
        ///     列出所选特征的尺寸对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<DisplayDimension> GetDisplayDimensions(ModelDoc2 doc, Feature feat)
        {
            // Returns the display dimensions of a feature, or of the first selected object when
            // feat is null. Returns null when both arguments are null or when nothing is selected.
            // When a document is given, user preference toggle 32 is turned on for the enumeration
            // if it was off, and turned back off afterwards; with no document the toggle is not
            // touched.
            if (doc == null && feat == null)
                return null;

            if (feat == null)
            {
                SelectionMgr selMgr = (SelectionMgr) doc.SelectionManager;
                if (selMgr.GetSelectedObjectCount() == 0)
                    return null;
                // Precondition: the first selected object must be a feature, because it is cast
                // straight to Feature.
                feat = (Feature) selMgr.GetSelectedObject5(1);
            }
            bool bOldShowDimension = doc == null || doc.GetUserPreferenceToggle(32);
            if (!bOldShowDimension)
                doc.SetUserPreferenceToggle(32, true);
            List<DisplayDimension> disDims;
            disDims = new List<DisplayDimension>();

            EnumDisplayDimensions enumDims = (EnumDisplayDimensions) feat.EnumDisplayDimensions();
            if (enumDims != null)
            {
                DisplayDimension disDim = null;
                int num = 0;
                // Items are fetched one at a time, and the loop ends when Next returns a null
                // dimension.
                enumDims.Next(1, out disDim, ref num);
                while (disDim != null)
                {
                    disDims.Add(disDim);
                    enumDims.Next(1, out disDim, ref num);
                }
            }


            if (!bOldShowDimension)
                doc.SetUserPreferenceToggle(32, bOldShowDimension);
            return disDims;
        }

        /// <summary>
        /// Records the names of the first three reference-plane features (type name RefPlane) in
        /// tree order, plus a file-type label that is set only for parts and is empty otherwise.
        /// The walk stops at the fourth reference plane; with fewer than three, the unfilled names
        /// stay null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FeatureNameSet GetFeatureNameSet(IModelDoc2 doc)
        {
            FeatureNameSet featureNames = new FeatureNameSet();
            featureNames.FileType = doc.GetType() == (int)swDocumentTypes_e.swDocPART ? "零件" : "";
            Feature pFeature=(Feature)doc.FirstFeature();
            int iRefCount = 0;
            while (pFeature is Feature)
            {
                if (pFeature.GetTypeName() == "RefPlane")
                {
                    iRefCount++;
                    if (iRefCount == 1)
                    { 
                        featureNames.FirstFeatureName = pFeature.Name;
                    }
                    else if (iRefCount == 2)
                    {
                        featureNames.SecondFeatureName = pFeature.Name;
                    }
                    else if (iRefCount == 3)
                    {
                        featureNames.ThirdFeatureName = pFeature.Name;
                    }
                    else
                    { 
                        break;
                    }
                }
                pFeature = (Feature)pFeature.GetNextFeature();
            }
            return featureNames;
        }

        /// <summary>
        /// Returns the name of the first top-level feature whose GetTypeName2, in upper case, is
        /// UPATTERN, or an empty string when none matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string FindFeatureNameByType(IModelDoc2 doc)
        {
            Feature pFeature = (Feature)doc.FirstFeature();
            while (pFeature is Feature)
            {
                if (pFeature.GetTypeName2().ToUpper() == "UPATTERN")
                {
                    return pFeature.Name;
                }
                pFeature = (Feature)pFeature.GetNextFeature();
            }
            return "";
        }

        /// <summary>
        /// 获取装配体中指定的自定义属性的总和数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetAssemblyPropertySum(ModelDoc2 doc,bool allConfiguration,string propName)
        {
            // Returns 0 for a null document or any document that is not an assembly. Otherwise the
            // top-level children of the active configuration's root component go to
            // processThickness with a fresh cache, and the accumulated total is returned.
            if (doc == null || doc.GetType() != (int)swDocumentTypes_e.swDocASSEMBLY)
                return 0;
            Configuration swConfig = (Configuration)doc.GetActiveConfiguration();
            Component2 rootComp = (Component2)swConfig.GetRootComponent();

            object[] childs = (object[])rootComp.GetChildren();
            double sum = 0;
            Hashtable hTableModels = new Hashtable();
            processThickness(childs, allConfiguration, propName, ref sum, ref hTableModels);
            return sum;
        }


        /// <summary>
        /// 递归获取零件总的厚度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void processThickness(object[] childs, bool allConfiguration, string propName,
            ref double result, ref Hashtable modelTable)
        {
            // Adds one value to result for each child. The value is the named property parsed as a
            // number; when that property is empty, "0" or "NULL", a leaf component adds its volume
            // and a component with children is walked recursively. Values are cached under path +
            // "/" + referenced configuration, so a repeated part adds the cached value again
            // without rereading. Components that were walked into are never cached and are walked
            // again at each occurrence.
            foreach (var o in childs)
            {
                var child = (Component2)o;
                var modelKey = child.GetPathName() + "/" + child.ReferencedConfiguration;
                if (modelTable.ContainsKey(modelKey))
                {
                    result += Convert.ToDouble(modelTable[modelKey]);
                    continue;
                }
                bool needReturn = false;
                int lastSuppressInfo = child.GetSuppression();
                // Suppressed children are skipped unless allConfiguration is set; in that case
                // they are resolved for the read and restored at the end of this iteration.
                if (child.IsSuppressed())
                {
                    if (allConfiguration)
                    {
                        child.SetSuppression2((int)swComponentSuppressionState_e.swComponentResolved);
                        needReturn = true;
                    }
                    else
                        continue;
                }
                // A component without a model document adds nothing and is not cached.
                if (child.GetModelDoc2() == null)
                {
                    if (needReturn)
                        child.SetSuppression2(lastSuppressInfo);
                    continue;
                }
                var props = GetComponentPropertyValues(new string[] { propName }, child);
                if (props[0].Length > 0 && props[0]!="0" && props[0]!="NULL")
                {
                    double cal = 0;
                    try
                    {
                        cal = Convert.ToDouble(props[0]);
                    }
                    catch
                    {
                        throw new Exception("无法正确获取零件" + child.Name2 + "的厚度！");
                    }
                    //如果厚度是<=0的话
                    if (cal <= 0)
                    {
                        var model = (ModelDoc2)child.GetModelDoc2();
                        cal = GetMass(model, 5);
                    }
                    result += cal;
                    modelTable.Add(modelKey, cal);
                }
                else
                {
                    object[] childs2 = (object[])child.GetChildren();
                    if (childs2 == null || childs2.Length == 0)
                    {
                        var childModel = (ModelDoc2)child.GetModelDoc2();
                        // For a leaf component without a usable property, its volume rounded to 5
                        // places is added and cached.
                        var thickness = GetVolume(childModel, 5);
                        result += thickness;
                        modelTable.Add(modelKey, thickness);
                    }
                    else
                    {
                        // The recursion shares the same cache, so a part that appears in several
                        // subassemblies is read only once.
                        processThickness(childs2, allConfiguration, propName, ref result, ref modelTable);
                    }

                }
                //退回零件状态
                if (needReturn)
                {
                    child.SetSuppression2(lastSuppressInfo);
                }


            }
        }
        #endregion


        /// <summary>
        /// 快速的获取图纸的纸张尺寸
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double[] GetSheetSize(ModelDoc2 model)
        {
            // Returns {width, height} of the current sheet as Sheet.GetSize reports them. The
            // model must be a drawing, because it is cast directly to DrawingDoc.
            var drawingDoc = (DrawingDoc)model;
            var sheet = (Sheet)drawingDoc.GetCurrentSheet();
            double dWidth = 0;
            double dHeight = 0;
            int nType = sheet.GetSize(ref dWidth, ref dHeight);
            return new double[] { dWidth, dHeight };
        }

        /// <summary>
        /// Maps a swDwgPaperSizes_e value to a short size name. The vertical A4 and A variants
        /// share the names of their horizontal forms, and any value not listed falls back to A4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetPaperSizeName(int nType)
        {
            string strType = "";
            switch (nType)
            {
                case (int)swDwgPaperSizes_e.swDwgPaperA0size:
                    strType = "A0";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperA1size:
                    strType = "A1";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperA2size:
                    strType = "A2";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperA3size:
                    strType = "A3";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperA4size:
                    strType = "A4";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperA4sizeVertical:
                    strType = "A4";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperAsize:
                    strType = "A";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperAsizeVertical:
                    strType = "A";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperBsize:
                    strType = "B";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperCsize:
                    strType = "C";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperDsize:
                    strType = "D";
                    break;
                case (int)swDwgPaperSizes_e.swDwgPaperEsize:
                    strType = "E";
                    break;
                default:
                    strType = "A4";
                    break;
            }
            return strType;
        }

        /// <summary>
        /// Gives the straight-line distance between two points in the plane. Example: (0,0) to
        /// (3,4) gives dx²=9 and dy²=16, so the result is 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetDistance(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            dx *= dx;
            double dy = y2 - y1;
            dy *= dy;

            return Math.Sqrt(dx + dy);
        }

        /// <summary>
        /// 判断两条线段是否相交
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SegmentsIntersect(double x11, double y11, double x12, double y12, double x21, double y21, double x22,
            double y22)
        {
            // Slope and intercept divide by the x difference, so vertical segments give infinite
            // or NaN values; a vertical segment's crossing point is taken at its own x, and its y
            // is checked against that segment. Equal slopes, and parallel lines among them,
            // report no intersection.
            double k1 = (y12 - y11)/(x12 - x11);
            double c1 = y11 - (y12 - y11)*x11/(x12 - x11);
            double k2 = (y22 - y21)/(x22 - x21);
            double c2 = y21 - (y22 - y21)*x21/(x22 - x21);
            if (k1 == k2)
                return false;
            // Worked example: (0,0)-(2,2) and (0,2)-(2,0) give k1=1, c1=0, k2=-1, c2=2, so
            // x0=(2-0)/(1-(-1))=1, which lies within [0,2] for both segments and the result is
            // true.
            double x0 = (c2 - c1)/(k1 - k2);
            if (x12 == x11)
            {
                x0 = x11;
                double y0 = k2*x0 + c2;
                if (y0 > Math.Max(y11, y12) || y0 < Math.Min(y11, y12))
                    return false;
            }
            else if (x22 == x21)
            {
                x0 = x21;
                double y0 = k1*x0 + c1;
                if (y0 > Math.Max(y21, y22) || y0 < Math.Min(y21, y22))
                    return false;
            }
            // The x of the crossing point is checked against the extents of both segments.
            if (x0 > Math.Max(x11, x12) || x0 < Math.Min(x11, x12))
                return false;
            // The bounds are inclusive, so segments that only touch at an endpoint count as
            // intersecting.
            if (x0 > Math.Max(x21, x22) || x0 < Math.Min(x21, x22))
                return false;
            return true;
        }

        /// <summary>
        /// Returns the x at which the infinite line through (x1,y1) and (x2,y2) reaches y01, using
        /// slope k1 and intercept c1. Example: through (0,0) and (2,4), k1=2 and c1=0, so y01=6
        /// gives 3. The result is not limited to the segment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double SolveXForY(double x1, double y1, double x2, double y2, double y01)
        {
            double k1 = (y2 - y1)/(x2 - x1);
            double c1 = y1 - (y2 - y1)*x1/(x2 - x1);
            double x0 = (y01 - c1)/k1;
            return x0;
        }

        /// <summary>
        /// Returns the y of the same infinite line at x0. Example: for the line through (0,0) and
        /// (2,4), x0=1 gives 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double SolveYForX(double x1, double y1, double x2, double y2, double x0)
        {
            double k1 = (y2 - y1)/(x2 - x1);
            double c1 = y1 - (y2 - y1)*x1/(x2 - x1);
            double y01 = k1*x0 + c1;
            return y01;
        }

        /// <summary>
        /// Returns the open document whose GetPathName equals path by ordinal, case-sensitive
        /// comparison. Returns null when the session reference is unset, when no enumerator is
        /// available, or when no document matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ModelDoc2 FindOpenDocument(string path)
        {
            if (SolidWorksSession.iSwApp == null)
                return null;
            var pDocEnum = SolidWorksSession.iSwApp.EnumDocuments2();
            if (pDocEnum == null) return null;
            ModelDoc2 pDoc = null;
            int pFetched = 0;
            pDocEnum.Next(1, out pDoc, ref pFetched);
            while (pDoc != null)
            {
                if (path == pDoc.GetPathName())
                {
                    return pDoc;
                }
                pDocEnum.Next(1, out pDoc, ref pFetched);
            }
            return null;
        }

        /// <summary>
        /// Lists open documents through EnumDocuments2, keeping only assemblies when assemblyFlag
        /// is set. Returns null rather than an empty list when the session reference or the
        /// enumerator is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ArrayList GetOpenDocuments(bool assemblyFlag)
        {
            if (SolidWorksSession.iSwApp == null)
                return null;
            EnumDocuments2 enumDocuments = (EnumDocuments2)SolidWorksSession.iSwApp.EnumDocuments2();
            if (enumDocuments == null)
                return null;
            ModelDoc2 model = null;
            int val = 0;
            enumDocuments.Next(1, out model, ref val);
            ArrayList list = new ArrayList();
            while (model != null)
            {
                if (assemblyFlag)
                {
                    if (model.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY)
                        list.Add(model);
                }
                else
                {
                    list.Add(model);
                }
                enumDocuments.Next(1, out model, ref val);
            }
            return list;

        }
        /// <summary>
        /// Runs the same enumeration as GetOpenDocuments but collects each document's path;
        /// GetDrawingPaperSize uses it to remember which documents were already open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<string> GetOpenDocumentPaths(bool assemblyFlag)
        {
            if (SolidWorksSession.iSwApp == null)
                return null;
            EnumDocuments2 enumDocuments = (EnumDocuments2)SolidWorksSession.iSwApp.EnumDocuments2();
            if (enumDocuments == null)
                return null;
            ModelDoc2 model = null;
            int val = 0;
            enumDocuments.Next(1, out model, ref val);
            List<string> list = new List<string>();
            while (model != null)
            {
                if (assemblyFlag)
                {
                    if (model.GetType() == (int)swDocumentTypes_e.swDocASSEMBLY)
                        list.Add(model.GetPathName());
                }
                else
                {
                    list.Add(model.GetPathName());
                }
                enumDocuments.Next(1, out model, ref val);
            }
            return list;
        }

        /// <summary>
        /// Collects the distinct file paths of the assembly's components at every level
        /// (GetComponents(false)). A part used in several places appears once, and a null assembly
        /// gives an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ArrayList GetComponentPaths(AssemblyDoc model)
        {
            ArrayList list = new ArrayList();
            if (model == null)
                return list;
            object[] vComponents = (object[])model.GetComponents(false);

            foreach (var o in vComponents)
            {
                var component = (Component2)o;
                if (!list.Contains(component.GetPathName()))
                {
                    list.Add(component.GetPathName());
                }
            }
            return list;
        }

        /// <summary>
        /// Collects the components from every level, in GetComponents order, and skips any that
        /// ArrayList.Contains reports as already present. BuildPropertyTable uses each entry's
        /// Name2 as a column name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ArrayList GetUniqueComponents(AssemblyDoc model)
        {
            ArrayList list = new ArrayList();
            if (model == null)
                return list;
            object[] vComponents = (object[])model.GetComponents(false);

            foreach (var o in vComponents)
            {
                var component = (Component2)o;
                if (!list.Contains(component))
                {
                    list.Add(component);
                }
            }
            return list;
        }

        /// <summary>
        /// Reads the volume from a new mass-property object and rounds it to iaDigits places;
        /// processThickness adds this value for leaf components.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetVolume(ModelDoc2 model, int iaDigits)
        {
            MassProperty tMP = model.Extension.CreateMassProperty();
            double fThickness = tMP.Volume;
            fThickness = Math.Round(fThickness, iaDigits);
            return fThickness;
        }

        /// <summary>
        /// Reads the mass from a new mass-property object and rounds it to iaDigits places;
        /// processThickness uses it when a parsed property value is zero or negative.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetMass(ModelDoc2 model, int iaDigits)
        {
            MassProperty tMP = model.Extension.CreateMassProperty();
            double fMass = tMP.Mass;
            fMass = Math.Round(fMass, iaDigits);
            return fMass;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal double GetPlaceholderValue(ModelDoc2 model, int iaDigits)
        {
            return 0;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetPlaceholderText(ModelDoc2 model, Component2 component, Body2 body, Feature feature)
        {
            return "";
        }

        /// <summary>
        /// 获取型材的尺寸规格
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetBodyDimensionText(ModelDoc2 model, Body2 body, bool isCut, ref double len)
        {
            // Builds dimension text for a body, chosen by the body's first feature. A sweep gives
            // two diameters and the path length. A structural member gives the profile name and
            // the length of its first path segment. Any other body with exactly four faces (two
            // planes and two cylinders) gives the distance between the planes and the two
            // diameters. Lengths come from the API in metres, are multiplied by 1000 and are
            // rounded to SampleDigits. Returns an empty text when isCut is false or when no case
            // matches.
            if (!isCut)
                return "";
            object[] feats = (object[])body.GetFeatures();

            if (feats == null || feats.Length == 0 || feats[0] == null)
                return "";
            else
            {
                Feature feat0 = (Feature)feats[0];
                string featType0 = feat0.GetTypeName2();
                if (featType0.ToLower() == "sweep")
                {
                    double sectArea = 0;
                    double d1 = 0;
                    double d2 = 0;

                    SweepFeatureData swpFeaattr = (SweepFeatureData)feat0.GetDefinition();
                    Feature pFeat2 = (Feature)swpFeaattr.Profile;
                    Sketch skCircle = (Sketch)pFeat2.GetSpecificFeature();


                    if (pFeat2 != null)
                    {
                        object[] segs = (object[])skCircle.GetSketchSegments();
                        foreach (object o in segs)
                        {
                            var seg = (SketchSegment)o;
                            var curve = (Curve)seg.GetCurve();
                            if (curve.IsCircle())
                            {
                                object rr = (double[])curve.CircleParams;

                                // CircleParams holds the centre, the axis and then the radius at
                                // index 6, so index 6 ×1000 ×2 is the profile diameter in
                                // millimetres. Example: a radius of 0.01 gives circleD 20; an
                                // inner wall of 0.002 gives d2 = 20 + 4 = 24, and an outer wall of
                                // 0.001 gives d1 = 20 - 2 = 18.
                                double circleD = ((double[])rr)[6]*1000*2;
                                double WallThickIn = swpFeaattr.GetWallThickness(true);
                                double WallThickOut = swpFeaattr.GetWallThickness(false);
                                d2 = circleD + WallThickIn*1000*2;
                                d1 = circleD - WallThickOut*1000*2;
                                d2 = Math.Round(d2, SampleDigits);
                                d1 = Math.Round(d1, SampleDigits);

                                break;
                            }
                        }
                    }

                    if (model == null)
                    {
                        model = (ModelDoc2)SolidWorksSession.iSwApp.ActiveDoc;
                    }

                    // AccessSelections must be called before Path is read, and it is paired with
                    // ReleaseSelectionAccess below; when model is null, the active document is
                    // used for this call.
                    bool bFlag = swpFeaattr.AccessSelections(model, null);
                    Feature pFeat1 = (Feature)swpFeaattr.Path;
                    Sketch skPath = (Sketch)pFeat1.GetSpecificFeature();
                    if (skPath != null)
                    {
                        object[] segs = (object[])skPath.GetSketchSegments();
                        foreach (object o in segs)
                        {
                            var seg = (SketchSegment)o;
                            // The segment lengths are added to len, which is a ref argument, so
                            // any value the caller passed in is part of the total. The caller also
                            // sees the updated len even when the method returns an empty text.
                            len += seg.GetLength();
                        }

                        len = Math.Round(len*1000, SampleDigits);
                    }

                    swpFeaattr.ReleaseSelectionAccess();


                    // The text is returned only when the length and both diameters are positive;
                    // otherwise control falls through to the empty result.
                    if (len > 0 && d1 > 0 && d2 > 0)
                    {
                        return "外径" + d1.ToString() + "X内径" + d2.ToString() + "单重" + len.ToString();
                    }
                }
                else if (featType0.ToLower() == "structuralmemberfeat")
                {
                    StructuralMemberFeatureData d = (StructuralMemberFeatureData)feat0.GetDefinition();
                    string pathFile = d.WeldmentProfilePath;
                    // Trims the profile path to a bare name: the extension is dropped, then the
                    // folder, then everything up to and including GB_, and finally the
                    // underscores. Example: lib\GB_L_50x5.sldlfp becomes lib\GB_L_50x5, then
                    // GB_L_50x5, then L_50x5, then L50x5.
                    if (pathFile.IndexOf('.') != -1)
                    {
                        pathFile = pathFile.Remove(pathFile.LastIndexOf('.'));
                    }
                    if (pathFile.IndexOf('\\') != -1)
                    {
                        pathFile = pathFile.Substring(pathFile.LastIndexOf('\\') + 1);
                    }
                    if (pathFile.IndexOf("GB_") != -1)
                    {
                        pathFile = pathFile.Substring(pathFile.IndexOf("GB_") + 3);
                    }
                    pathFile = pathFile.Replace("_", "");

                    // Only the first path segment is measured, and this branch does not change
                    // len.
                    SketchSegment seg = (SketchSegment)d.IGetPathSegments(0);

                    double len1 = seg.GetLength();
                    len1 = Math.Round(len1*1000, SampleDigits);
                    if (len1 > 0)
                    {
                        return "轮廓" + pathFile + "单重" + len1.ToString();
                    }

                }
                else //包围盒 圆柱体
                {
                    // Exactly four faces are required. Only the first two cylindrical faces and
                    // the first two planar faces found are used.
                    int lFaceCount = body.GetFaceCount();
                    if (lFaceCount == 4)
                    {
                        Face2 planeFace1 = null;
                        Face2 planeFace2 = null;
                        Surface cylSurf1 = null;
                        Surface cylSurf2 = null;
                        object[] faces = (object[])(body.GetFaces());
                        foreach (object o in faces)
                        {
                            var pFace = (Face2)o;
                            Surface pSurf = (Surface)pFace.GetSurface();
                            if (pSurf.IsCylinder())
                            {
                                if (cylSurf1 == null)
                                    cylSurf1 = pSurf;
                                else if (cylSurf2 == null)
                                    cylSurf2 = pSurf;
                            }
                            else if (pSurf.IsPlane())
                            {
                                if (planeFace1 == null)
                                    planeFace1 = pFace;
                                else if (planeFace2 == null)
                                    planeFace2 = pFace;
                            }
                        }

                        if (planeFace1 != null && planeFace2 != null && cylSurf1 != null && cylSurf2 != null)
                        {
                            // CylinderParams also keeps the radius at index 6. It is rounded in
                            // millimetres before being doubled, so a radius of 0.0125 gives 12.5
                            // and then a diameter of 25.
                            double[] cylD1 = (double[])cylSurf1.CylinderParams;
                            double d1 = Math.Round(cylD1[6]*1000, SampleDigits);
                            d1 = d1*2;
                            double[] cylD2 = (double[])cylSurf2.CylinderParams;
                            double d2 = Math.Round(cylD2[6]*1000, SampleDigits);
                            d2 = d2*2;

                            object p1;
                            object p2;
                            // model falls back to the active document, as in the sweep branch.
                            if (model == null)
                                model = (ModelDoc2)SolidWorksSession.iSwApp.ActiveDoc;
                            // The closest distance between the two planar faces leads the returned
                            // text, followed by the smaller and then the larger diameter.
                            double x = model.ClosestDistance(planeFace1, planeFace2, out p1, out p2);
                            x = Math.Round(x*1000, SampleDigits);

                            return x.ToString() + "外径" + Math.Min(d1, d2).ToString() + "X内径" +
                                   Math.Max(d1, d2).ToString();
                        }
                    }

                }
            }

            return "";
        }





        /// <summary>
        /// Finds the paper size name of the drawing that belongs to a model or component, with
        /// modelDoc taking precedence over component. A .slddrw path is used as it is. Any other
        /// path has its extension swapped, for example parts\bracket.sldprt becomes
        /// parts\bracket.slddrw, and that drawing is taken from the open documents or opened
        /// view-only. Returns an empty text when the path has no extension, the drawing file does
        /// not exist, or no sheet is found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetDrawingPaperSize(ModelDoc2 modelDoc, Component2 component)
        {
            // Open paths are recorded before anything is opened, so the close step later can tell
            // a drawing this call opened from one that was already open.
            List<string> listFilePath = GetOpenDocumentPaths(false);
            DrawingDoc dDoc = null;
            bool needClose = true;
            string modelPath = "";
            if (modelDoc != null)
            {
                modelPath = modelDoc.GetPathName();
            }
            else if (component != null)
            {
                modelPath = component.GetPathName();
            }

            // A path without a dot cannot yield a drawing name; this check also covers the empty
            // path left when both arguments are null.
            if (modelPath.LastIndexOf('.') == -1)
                return "";

            if (modelPath.ToLower().EndsWith(".slddrw"))
            {
                needClose = false;
                if (modelDoc != null)
                {
                    dDoc = (DrawingDoc)modelDoc;
                }
                else if (component != null)
                {
                    dDoc = (DrawingDoc)component.GetModelDoc2();
                }
            }
            else
            {
                modelPath = modelPath.Remove(modelPath.LastIndexOf('.'));
                modelPath = modelPath + ".slddrw";
                if (File.Exists(modelPath))
                {
                    // A drawing that is already open is reused and left open (needClose false);
                    // otherwise OpenDoc6 opens it view-only, and it is closed after the read.
                    modelDoc = FindOpenDocument(modelPath);
                    if (modelDoc == null)
                    {
                        int pFlag = 0;
                        int pXCmdErr = 0;
                        dDoc = (DrawingDoc)SolidWorksSession.iSwApp.OpenDoc6(modelPath, (int)swDocumentTypes_e.swDocDRAWING,
                            (int)swOpenDocOptions_e.swOpenDocOptions_ViewOnly, "", ref pFlag, ref pXCmdErr);

                    }
                    else
                    {
                        dDoc = (DrawingDoc)modelDoc;
                        needClose = false;
                    }
                }
            }

            if (dDoc != null)
            {
                Sheet sheet = (Sheet)dDoc.GetCurrentSheet();
                if (sheet == null) return "";
                double dWidth = 0;
                double dHeight = 0;
                int nType = sheet.GetSize(ref dWidth, ref dHeight);

                //没有打开的只读的工程图，如果不需要用了，就关闭一下
                if (needClose && !listFilePath.Contains((dDoc as ModelDoc2).GetPathName()))
                {
                    // CloseDoc takes the document title rather than its path.
                    SolidWorksSession.iSwApp.CloseDoc((dDoc as ModelDoc2).GetTitle());
                }

                // nType is the paper size enumeration value that Sheet.GetSize returns, and
                // GetPaperSizeName turns it into a short name.
                string sizeName = GetPaperSizeName(nType);

                return sizeName;
            }
            return "";
        }

        /// <summary>
        /// 是否是焊件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsWeldmentPart(IModelDoc2 model, Component2 component)
        {
            // When a component is given, its own document replaces the model argument. Returns
            // PartDoc.IsWeldment for parts, and false for other document types or when there is no
            // document.
            if (component != null)
            {
                model = (ModelDoc2)component.GetModelDoc2();
            }
            if (model != null)
            {
                int fType = model.GetType();
                if (fType == (int)swDocumentTypes_e.swDocPART)
                {
                    PartDoc part = (PartDoc)model;
                    return part.IsWeldment();
                }
            }
            return false;

        }


        /// <summary>
        /// Scans the sub-features of every top-level feature for cut-list folders of either type
        /// name. Each folder that holds at least one body is refreshed with UpdateCutList and added
        /// to the result in tree order; empty folders are neither updated nor returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<Feature> GetFeaturesWithCutLists(ModelDoc2 pModel)
        {
            var opFeats = new List<Feature>();
            for (Feature pFeature = (Feature)pModel.FirstFeature(); pFeature != null;
                pFeature = (Feature)pFeature.GetNextFeature())
            {
                for (Feature pSubFeature = (Feature)pFeature.GetFirstSubFeature(); pSubFeature != null;
                    pSubFeature = (Feature)pSubFeature.GetNextSubFeature())
                {
                    string tname = pSubFeature.GetTypeName2();
                    if (tname == "CutListFolder" || tname == "CutListFolderAct")
                    {
                        BodyFolder pBodyFolder = (BodyFolder)pSubFeature.GetSpecificFeature2();
                        if (pBodyFolder.GetBodyCount() > 0)
                        {
                            bool bRet = pBodyFolder.UpdateCutList();
                            opFeats.Add(pSubFeature);
                        }
                    }

                }
            }
            return opFeats;
        }

        /// <summary>
        /// Converts the 3D distance between two points from metres to millimetres and rounds it to
        /// a whole number as text, by adding 0.4999999 and cutting at the decimal point. Example:
        /// (0.003,0.004,0) and the origin give 5, which becomes 5.4999999 and the text 5; 5.6
        /// becomes 6.0999999 and the text 6. Any exception, such as an array shorter than three,
        /// returns the fallback text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetDistanceText(double[] point1, double[] point0)
        {
            try
            {
                double X1 = point1[0];
                double Y1 = point1[1];
                double Z1 = point1[2];
                double X2 = point0[0];
                double Y2 = point0[1];
                double Z2 = point0[2];


                double xDistance = Math.Abs(X1 - X2);
                double yDistance = Math.Abs(Y1 - Y2);
                double zDistance = Math.Abs(Z1 - Z2);

                // The planar distance is squared again and combined with the z difference, which
                // gives the full 3D Euclidean distance.
                double Distance = Math.Sqrt(xDistance*xDistance + yDistance*yDistance);
                Distance = Math.Sqrt(Distance*Distance + zDistance*zDistance);
                Distance *= 1000;

                Distance += 0.4999999;

                string t = Distance.ToString();
                if (t.IndexOf('.') != -1)
                    t = t.Remove(t.IndexOf('.'));

                return t;
            }
            catch
            {
                return "出错";
            }
        }

        #endregion region


        #region 辅助类用到的类型

        /// <summary>
        /// Result of GetFeatureNameSet: the names of the first three reference planes, each null if
        /// not found, and the file-type label.
        /// </summary>
        internal struct FeatureNameSet
        {
            internal string FirstFeatureName;
            internal string SecondFeatureName;
            internal string ThirdFeatureName;
            internal string FileType;
        }

        #endregion
    }
}
