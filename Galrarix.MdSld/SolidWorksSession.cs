/*
 * Connects to a SolidWorks application over COM and uses it to create parts and to turn an
 * existing model into a named SKU configuration. The iSwApp getter finds or starts the application
 * and caches the handle in mySw, and every other member reaches SolidWorks through that property.
 * OpenModel reads encrypted SKU tables from an MdFile and decrypts them with Decode. It then opens
 * the main file, renames the active configuration to the SKU, and applies the table rows as
 * feature suppressions, dimension values, component states and custom properties. SetCusProp and
 * ResolveSuppressedComponents are helpers for that pass, and OpenOrCreateDocument separately
 * builds a new part from a chain of template fallbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolidWorks.Interop.sldworks;
using System.Reflection;
using System.Data;
using SolidWorks.Interop.swconst;
using Galrarix.Unitly;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Threading;
using Galrarix.Encrypt;
using System.Web;
using System.Runtime.CompilerServices;

namespace Galrarix
{
    public class SolidWorksSession
    {
        public static SolidWorks.Interop.sldworks.SldWorks SwEventPtr = null;
        /// <summary>
        /// When true, the getter returns null instead of throwing after every connection attempt
        /// has failed.
        /// </summary>
        private static bool suppressConnectError = false;

        private const int SketchInferenceToggle = 97;
        private const int IsometricUpdateToggle = 198;
        /// <summary>
        /// OpenModel compares this and the next code with OpenDoc6's warning and error outputs
        /// using plain equality, not as bit masks, so an output that holds other bits as well will
        /// not match.
        /// </summary>
        private const int FileLoadWarningAlreadyOpen = 128;
        private const int FileLoadErrorFutureVersion = 8192;
        private const int EditConfigurationOptions = 32;
        /// <summary>
        /// These three codes are compared with Dimension.GetType() in OpenModel to choose how a
        /// table value is converted before it is written to the model.
        /// </summary>
        private const int MillimetreDimension = (int)swDimensionParamType_e.swDimensionParamTypeDoubleLinear;
        private const int DegreeDimension = (int)swDimensionParamType_e.swDimensionParamTypeDoubleAngular;
        private const int ScaledDimension = (int)swDimensionParamType_e.swDimensionParamTypeInteger;
        private const int RollbackBarPosition = 3;
        /// <summary>
        /// SetCusProp treats Set returning this code, or Add2 returning the next one, as success.
        /// </summary>
        private const int CustomPropertySetOk = 0;
        private const int CustomPropertyAdded = 1;

        /// <summary>
        /// Cached application handle: it is filled by the iSwApp getter or setter and cleared when
        /// setting Visible on it throws, so the next access connects again.
        /// </summary>
        static ISldWorks mySw;

        public static ISldWorks iSwApp
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // The search runs only while nothing is cached; a cached handle skips straight to
                // the visibility step below.
                if (mySw == null)
                {
                    System.Diagnostics.Process[] procArry = null;
                    procArry = System.Diagnostics.Process.GetProcessesByName("SLDWORKS");



                    // With no SLDWORKS process running, the user is asked to confirm. No returns
                    // null, so callers must handle a null application, as OpenModel does. Yes
                    // waits two seconds and checks the process list again; this code does not
                    // launch anything at this point.
                    if (procArry.Length == 0)
                    {
                        DialogResult result = MessageBox.Show("请确保操作的设备中已安装了SolidWorks", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                        if (result == DialogResult.No)
                        {
                            return null;
                        }

                        System.Threading.Thread.Sleep(2000);
                    }
                    procArry = System.Diagnostics.Process.GetProcessesByName("SLDWORKS");

                    // With a process present, each attach method below runs only if the ones
                    // before it failed, and every exception is swallowed so the next method still
                    // runs.
                    if (procArry.Length != 0)
                    {
                        try
                        {
                            mySw = (SolidWorks.Interop.sldworks.ISldWorks)System.Runtime.InteropServices.Marshal.GetActiveObject("SLDWORKS.Application.22");
                        }
                        catch (Exception er)
                        {

                        }
                        if (mySw == null)
                        {
                            // Tries the versioned ProgIDs from "SLDWORKS.Application.18" through
                            // "SLDWORKS.Application.27" and stops at the first one that returns an
                            // object.
                            for (int i = 18; i < 28; i++)
                            {
                                try
                                {
                                    mySw = (SolidWorks.Interop.sldworks.ISldWorks)System.Runtime.InteropServices.Marshal.GetActiveObject("SLDWORKS.Application." + i.ToString());
                                    if (mySw != null)
                                    {
                                        break;
                                    }
                                }
                                catch (Exception er)
                                {

                                }
                            }

                        }
                        if (mySw == null)
                        {
                            try
                            {
                                mySw = (SolidWorks.Interop.sldworks.ISldWorks)System.Runtime.InteropServices.Marshal.GetActiveObject("SLDWORKS.Application");
                            }
                            catch (Exception er)
                            {

                            }
                        }

                        // Falls back to creating an instance from a fixed CLSID, then from a
                        // second CLSID below.
                        if (mySw == null)
                        {
                            try
                            {
                                Guid oGUID = new Guid("FF8BAEAF-A4E0-11D5-B394-000102A78951");
                                object oSldWorks = Activator.CreateInstance(Type.GetTypeFromCLSID(oGUID));
                                mySw = (SolidWorks.Interop.sldworks.ISldWorks)oSldWorks;
                            }
                            catch (Exception er)
                            {

                            }
                        }
                        if (mySw == null)
                        {

                            try
                            {
                                Guid oGUID = new Guid("D3C87DC4-E8AC-11CF-8799-00A0C91110DD");
                                object oSldWorks = Activator.CreateInstance(Type.GetTypeFromCLSID(oGUID));
                                mySw = (SolidWorks.Interop.sldworks.ISldWorks)oSldWorks;
                            }
                            catch (Exception er)
                            {

                            }
                        }
                    }

                    // This step is also reached when no process was found after the wait. It
                    // constructs the interop class directly and makes a second attempt if the
                    // first one produces nothing.
                    if (mySw == null)
                    {
                        try
                        {
                            mySw = new SolidWorks.Interop.sldworks.SldWorksClass();
                        }
                        catch (Exception er)
                        {
                        }


                        if (mySw == null)
                        {
                            try
                            {
                                mySw = new SolidWorks.Interop.sldworks.SldWorksClass();
                            }
                            catch (Exception er)
                            {
                            }

                        }
                    }

                    if (mySw == null)
                    {
                        // The exception is raised only when no SLDWORKS process was seen. If a
                        // process exists but every attach failed, the getter returns null without
                        // an error.
                        if (!suppressConnectError)
                        {
                            if (procArry.Length == 0)
                                throw new Exception("未能连接solidworks。或者是你上次使用方式是调试模式，请你关闭软件后直接用双击方式启动软件试试。");
                        }

                    }
                }
                // Visible is set on every access, including cached ones. If that COM call throws,
                // the cache is dropped and null is returned, so a dead instance is not reused.
                if (mySw != null)
                    try
                    {
                        mySw.Visible = true;
                    }
                    catch (Exception er)
                    {
                        mySw = null;
                    }
                return mySw;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                // The value must be non-null, because Visible is set on it right away.
                mySw = value;
                mySw.Visible = true;
            }
        }



        public static string StartUpPath
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // The folder of the running assembly; OpenOrCreateDocument looks for
                // Resources\T0.sldprt under it.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static IModelDoc2 OpenOrCreateDocument(bool IsEmptyNew, bool Isthrow, string NewFile)
        {
            string templatePartname = "";
            if (NewFile.Trim().Length > 0)
            {
                templatePartname = NewFile;
            }
            else
            {
                templatePartname = iSwApp.GetUserPreferenceStringValue((int)swUserPreferenceStringValue_e.swDefaultTemplatePart);
            }
            IModelDoc2 swMod = null;
            // Select template part
            try
            {
                if (File.Exists(templatePartname))
                {
                    swMod = iSwApp.INewDocument2(templatePartname, (int)swDwgPaperSizes_e.swDwgPaperAsize, 0, 0);
                }
                else
                {
                    swMod = (IModelDoc2)iSwApp.NewPart();
                }
            }
            catch (Exception er)
            {
                // Any COM failure while creating the document is rethrown with the original
                // message appended to the prefix text.
                throw new Exception("初始化三维文件时出错:" + er.Message);
            }
            var sdf = StartUpPath + "\\Resources\\T0.sldprt";
            if (swMod == null)
            {
                //获取当前路径
                if (File.Exists(sdf))
                {
                    swMod = iSwApp.INewDocument2(sdf, (int)swDwgPaperSizes_e.swDwgPaperAsize, 0, 0);
                }
                else
                {
                    swMod = (IModelDoc2)iSwApp.NewPart();
                }
            }
            if (swMod == null)
            {
                throw new Exception("不支持该文件格式生成的主要件:\r\n默认三维模板\r\n附带的三维文件也不存在");
            }

            // When IsEmptyNew is set, the new document is checked against the part file-type label
            // from GetFeatureNameSet. A non-part is replaced by a document made from T0.sldprt if
            // that file exists. If it does not, the method throws when Isthrow is true and
            // otherwise returns the non-part document.
            if (IsEmptyNew)
            {
                if (swMod != null)
                {
                    SolidWorksMethod sdwMet = new SolidWorksMethod();
                    if (sdwMet.GetFeatureNameSet(swMod).FileType != "零件")
                    {
                        if (File.Exists(sdf))
                        {
                            swMod = iSwApp.INewDocument2(sdf, (int)swDwgPaperSizes_e.swDwgPaperAsize, 0, 0);
                        }
                        else if (Isthrow)
                        {
                            throw new Exception("未做文件类型检测:默认三维模板不是零件类型的模板。");
                        }
                    }
                }
            }

            // Reads a user preference toggle for the whole application. If it is on, the user is
            // warned, and answering Yes switches it off for the application as a whole, not only
            // for this document.
            bool SketchInfer = iSwApp.GetUserPreferenceToggle(SketchInferenceToggle);
            if (SketchInfer)
            {
                string msg = "系统检测到当前草图智能跟踪已打开，软件可能会基于当前打开的草图智能跟踪自动生成不符合标准的三维图，导致生产事故！ \r\n";
                msg += Environment.NewLine;
                msg += "强烈建议是：并当前三维设计完成后，而后恢复草图智能跟踪打开在执行更多操作。\r\n";
                if (MessageBox.Show(msg, "重要提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    //在这里，我想关闭草图智能跟踪功能。
                    iSwApp.SetUserPreferenceToggle(SketchInferenceToggle, false);
                }
            }


            return swMod;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static string Decode(string value)
        {
            AES256 aes = new AES256();
            return aes.Decrypt(value, GetDecodeKey());
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static string GetDecodeKey()
        {
            return "YOUR_DECRYPTION_KEY";
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void OpenModel(MdFile mdFile,
            string SkuName, Dictionary<string, string> dic)
        {
            // The SKU name arrives URL-encoded, for example "A%20B" or "A+B" becomes "A B". The
            // decoded form is used for the configuration name, the property manager and the
            // SkuName property.
            SkuName = System.Web.HttpUtility.UrlDecode(SkuName);
            string mainFile = mdFile.GetMainFile;

            // Entry 0 holds the feature, dimension and property table and must exist. Entry 1, if
            // present, holds the component configuration table that the assembly branch requires.
            var skuInfo = mdFile.GetSkuInfo(SkuName);
            string formulaTxt = Decode(skuInfo[0]);
            string borefomulaTxt = null;
            if (skuInfo.Count > 1)
            {
                borefomulaTxt = Decode(skuInfo[1]);
            }

            FileInfo fi = new FileInfo(mainFile);
            // The document type code chooses the OpenDoc6 mode and, later, whether the part or the
            // assembly branch runs.
            int thisfiletype = sldFileType.GetType(mainFile);
            ModelDoc2 openSldDoc = null;
            var swApp = SolidWorksSession.iSwApp;
            if (swApp == null) return;

            int err = 0;
            int warn = 0;
            openSldDoc = (ModelDoc2)iSwApp.OpenDoc6(fi.FullName, thisfiletype,
        (int)swOpenDocOptions_e.swOpenDocOptions_Silent, "", ref err, ref warn);

            // These checks run in order, so the already-open warning wins over an error code. If
            // the document is null and neither code matched, the method ends without any message.
            if (warn == FileLoadWarningAlreadyOpen)
            {
                MessageBox.Show("文件未获取到正确权限，生产结果的文件非可写入状态");
            }
            else if (err == FileLoadErrorFutureVersion)
            {
                MessageBox.Show("文件系统储存故障\r\n生产结果的文件非可写入状态");
            }
            else if (openSldDoc != null)
            {
                // EditConfiguration3 renames the current active configuration to SkuName, so the
                // model keeps no configuration under its previous name afterwards.
                string oldconfig1 = (((ConfigurationManager)openSldDoc.ConfigurationManager).ActiveConfiguration).Name;
                openSldDoc.EditConfiguration3(oldconfig1, SkuName, "", "", EditConfigurationOptions);

                openSldDoc.ShowConfiguration2(SkuName);

                string prodName2 = SkuName;
                // The property manager belongs to the SKU configuration, so every property written
                // below is stored per configuration and not on the file.
                CustomPropertyManager swCusPropMgr = ((ModelDocExtension)openSldDoc.Extension).get_CustomPropertyManager(prodName2);


                if (thisfiletype == (int)swDocumentTypes_e.swDocPART)
                {

                    // Every feature is unsuppressed first, so the SKU starts from the full model
                    // and only the table's feature rows end up suppressed. Visiting reverse
                    // positions 0 through count-1 still covers each feature.
                    int objectc = openSldDoc.GetFeatureCount();
                    for (int i = 0; i < objectc; i++)
                    {

                        Feature swFeat = (Feature)openSldDoc.FeatureByPositionReverse(i);
                        if (swFeat.IsSuppressed())
                        {
                            swFeat.SetSuppression((int)swFeatureSuppressionAction_e.swUnSuppressFeature);

                        }
                    }

                    // This check sits outside the try block, so an empty table escapes to the
                    // caller after the configuration has already been renamed.
                    if (string.IsNullOrEmpty(formulaTxt))
                    {
                        throw new Exception("未知的SKU参数类型");
                    }
                    try
                    {
                        // Each row carries TypeName, Name and valu columns, and TypeName decides
                        // which of the three handlers below applies.
                        DataTable dt = Serialize.DeserializeDataTable(formulaTxt);

                        var errv = "";
                        foreach (DataRow drTA0 in dt.Rows)
                        {

                            if (drTA0["TypeName"].ToString() == sldFileType.FeatureType)
                            {
                                // Every feature whose name exactly matches the row's Name is
                                // suppressed; a row that matches nothing has no effect.
                                int objectCount1 = openSldDoc.GetFeatureCount();
                                for (int i = 0; i < objectCount1; i++)
                                {
                                    Feature swFeat = (Feature)openSldDoc.FeatureByPositionReverse(i);
                                    if (swFeat.Name == drTA0["Name"].ToString())
                                    {
                                        swFeat.SetSuppression((int)swFeatureSuppressionAction_e.swSuppressFeature);
                                    }

                                }
                            }
                            else if (drTA0["TypeName"].ToString() == sldFileType.DimensionType)
                            {

                                string TextU;
                                TextU = drTA0["valu"].ToString();

                                var Names = drTA0["Name"].ToString();
                                // The short name is the text before the first '@', for example
                                // "D1@Sketch1" gives "D1", and it is the key looked up in dic.
                                string Dimension2Text = Names.Split('@')[0];


                                //找维度
                                Dimension swDimension = (Dimension)openSldDoc.Parameter(Names);
                                // A dimension name the model does not resolve is skipped without
                                // any report.
                                if (swDimension == null)
                                {
                                    continue;
                                }


                                // An override is used only if its value is not blank and matches
                                // the decimal pattern. "12", "-3.5" and ".5" pass, while "1e3",
                                // "12." and "+4" are ignored and the table value stays.
                                if (dic != null && dic.Count > 0)
                                {
                                    if (dic.ContainsKey(Dimension2Text))
                                    {
                                        if (!string.IsNullOrWhiteSpace(dic[Dimension2Text]))
                                        {
                                            if (Regex.IsMatch(dic[Dimension2Text],
                            @"^(-?[0-9]*\.[0-9]+|-?[0-9]+)$"))
                                                TextU = dic[Dimension2Text];
                                        }

                                    }
                                }

                                if (TextU == "")
                                {
                                    errv += drTA0["Name"].ToString() + "的位置参数缺少尺寸值\r\n";
                                    continue;
                                }

                                var Tv = Convert.ToDouble(TextU);

                                // Conversion to system units. Linear values are divided by 1000,
                                // so 25 becomes 0.025. Angular values go from degrees to radians,
                                // so 90 becomes about 1.5708. Integer-type values below 1 are
                                // multiplied by 1000, so 0.5 becomes 500, and values of 1000 or
                                // more are divided by 1000, so 2500 becomes 2.5. Any other type is
                                // treated as linear.
                                int SwDimensionType2 = swDimension.GetType();
                                if (SwDimensionType2 == MillimetreDimension)
                                {
                                    Tv = Tv / 1000.0;
                                }
                                else if (SwDimensionType2 == ScaledDimension)
                                {
                                    if (Tv < 1) Tv = Tv * 1000;
                                    if (Tv >= 1000) Tv = Tv / 1000;
                                }
                                else if (SwDimensionType2 == DegreeDimension)
                                {
                                    Tv = Tv * System.Math.PI / 180.0;
                                }
                                else
                                {
                                    Tv = Tv / 1000.0;
                                }


                                // The value is written only to the active configuration, which is
                                // now the SKU configuration.
                                swDimension.SetSystemValue2(Tv, (int)swInConfigurationOpts_e.swThisConfiguration);
                                // The value read back for SkuName, rounded to 4 places, is
                                // compared with Tv × 1000 rounded the same way. For example,
                                // setting 25 gives an expected 25. Mismatches are reported only
                                // for linear dimensions.
                                double beifenzhi = System.Math.Round(swDimension.GetValue2(SkuName), 4);
                                double newzhi = System.Math.Round(Tv * 1000.0, 4);
                                if (beifenzhi != newzhi)
                                {
                                    if (SwDimensionType2 == MillimetreDimension)
                                    {
                                        errv += "" + swDimension.Name + "\r\n";
                                        errv += "期望设定值=" + newzhi.ToString() + "\r\n";
                                        errv += "实际设定值=" + beifenzhi.ToString() + "\r\n";
                                        errv += Environment.NewLine;
                                    }

                                }
                            }
                            else if (drTA0["TypeName"].ToString() == sldFileType.CustomPropertyName)
                            {
                                string cusPropName = drTA0["Name"].ToString();
                                Object cusPropValue = drTA0["valu"];
                                // A property name that starts with sldFileType.Cusat gets
                                // sldFileType.Cusat1 put in front of it before it is written.
                                if (cusPropName.StartsWith(sldFileType.Cusat))
                                {
                                    cusPropName = sldFileType.Cusat1 + cusPropName;
                                }

                                // The success flag is not checked, so a property that fails to
                                // save produces no message.
                                bool newValue = SetCusProp(cusPropName, cusPropValue, swCusPropMgr);


                            }
                        }
                        // All collected dimension problems are shown together in one message after
                        // the last row.
                        if (errv != "")
                            MessageBox.Show(errv);
                    }
                    catch (Exception er)
                    {
                        // Any exception from the table pass is shown in full, and the method still
                        // goes on to the fixed properties, view setup and rebuilds.
                        MessageBox.Show(er.ToString());
                    }

                    // These fixed properties are written after the table, so they replace table
                    // rows with the same names. mdFile.prodName must be non-null here, because
                    // SetCusProp calls GetType on the value.
                    SetCusProp("CustomPropertyName", mdFile.prodName, swCusPropMgr);

                    SetCusProp("SkuName", SkuName, swCusPropMgr);

                    SetCusProp("Type", "既已", swCusPropMgr);
                    SetCusProp("Type2", "猜我猜你吗？", swCusPropMgr);


                    // 将模型视图设置回“Isometric（等轴）”： 
                    openSldDoc.ShowNamedView2("", (int)swStandardViews_e.swIsometricView);
                    // The isometric view is applied first, then the view is zoomed to fit the
                    // whole model.
                    openSldDoc.ViewZoomtofit2();

                    // This gives three forced full rebuilds in total, each paired with an
                    // EditRebuild3, with the last pair in reverse order.
                    for (int i = 0; i < 2; i++)
                    {
                        openSldDoc.Rebuild((int)swRebuildOptions_e.swForceRebuildAll);
                        openSldDoc.EditRebuild3();
                    }

                    openSldDoc.EditRebuild3();
                    openSldDoc.Rebuild((int)swRebuildOptions_e.swForceRebuildAll);


                    // A document-level toggle is switched on after the rebuilds.
                    openSldDoc.SetUserPreferenceToggle(IsometricUpdateToggle, true);
                }
                else
                {
                    // Assemblies require the second table. The throw escapes to the caller after
                    // the configuration rename, and before any component is changed.
                    if (string.IsNullOrEmpty(borefomulaTxt))
                    {
                        throw new Exception("未能检测到镗刀参数");
                    }

                    // The first table is optional for assemblies, and nothing in this block runs
                    // when it is missing or has no rows.
                    if (!string.IsNullOrEmpty(formulaTxt))
                    {
                        DataTable dt2 = Serialize.DeserializeDataTable(formulaTxt);
                        if (dt2.Rows.Count > 0)
                        {
                            // Suppressed top-level components are set to fully resolved in every
                            // configuration before the table suppresses the chosen ones again.
                            ResolveSuppressedComponents(openSldDoc);

                            Configuration swConfig2 = (Configuration)openSldDoc.GetActiveConfiguration();
                            string[] vNameArray2 = (string[])openSldDoc.GetConfigurationNames();

                            // Every configuration is visited, but only direct children of each
                            // root component are matched, so nested sub-assembly components are
                            // never suppressed here.
                            foreach (string strName02 in vNameArray2)
                            {
                                swConfig2 = openSldDoc.IGetConfigurationByName(strName02.ToString());
                                Component2 swRootComp2 = (Component2)swConfig2.GetRootComponent();

                                object[] vChildComp02 = (object[])swRootComp2.GetChildren();

                                if (vChildComp02 == null || vChildComp02.Length == 0) continue;
                                foreach (object objCom in vChildComp02)
                                {


                                    Component2 swChildComp2 = (Component2)objCom;
                                    String name2 = swChildComp2.Name2;
                                    // Normalises an instance suffix to "<n>" form for n from 1 to
                                    // 99: "Part<2" becomes "Part<2>", and a name that already ends
                                    // in ">" stops at the first step. Matching then compares "@"
                                    // plus this name with the row Name, for example "@Part<2>".
                                    for (int i = 1; i < 100; i++)
                                    {
                                        String subaaa1 = "<" + i.ToString();
                                        String subaaa2 = "<" + i.ToString() + ">";
                                        if (name2.EndsWith(subaaa1))
                                        {
                                            name2 = name2.Remove(name2.Length - subaaa1.Length);
                                            name2 += subaaa2;
                                        }
                                        if (name2.EndsWith(">")) break;
                                    }
                                    foreach (DataRow dr in dt2.Rows)
                                    {

                                        if ("@" + name2 == dr["Name"].ToString() &&
                                            dr["TypeName"].ToString() == sldFileType.FeatureType)
                                        {
                                            // Only rows whose TypeName is the feature type
                                            // suppress a component, and the change applies through
                                            // the component object taken from that configuration's
                                            // tree.
                                            swChildComp2.SetSuppression2((int)swComponentSuppressionState_e.swComponentSuppressed);
                                        }
                                    }

                                }
                            }
                            // Property rows from the first table are written to the SKU
                            // configuration's manager, with the same Cusat prefix rule as in the
                            // part branch.
                            foreach (DataRow dr in dt2.Rows)
                            {
                                if (dr["TypeName"].ToString() == sldFileType.CustomPropertyName)
                                {
                                    string cusPropName = dr["Name"].ToString();
                                    Object cusPropValue = dr["valu"];
                                    if (cusPropName.StartsWith(sldFileType.Cusat))
                                    {
                                        cusPropName = sldFileType.Cusat1 + cusPropName;
                                    }
                                    bool newValue = SetCusProp(cusPropName, cusPropValue, swCusPropMgr);


                                }
                            }
                            // Unlike the part branch, the product name is written only when it is
                            // non-empty.
                            if (!string.IsNullOrEmpty(mdFile.prodName))
                            {
                                SetCusProp("CustomPropertyName", mdFile.prodName, swCusPropMgr);
                            }



                            SetCusProp("SkuName", SkuName, swCusPropMgr);

                            SetCusProp("Type", "既已", swCusPropMgr);
                            SetCusProp("Type2", "猜我猜你吗？", swCusPropMgr);
                        }
                    }


                    // In the second table, each row maps "@" plus a normalised component name to
                    // the configuration that component should reference.
                    DataTable dt = Serialize.DeserializeDataTable(borefomulaTxt);


                    Configuration swConfig = (Configuration)openSldDoc.GetActiveConfiguration();
                    Component2 swRootComp = (Component2)swConfig.GetRootComponent();

                    object[] vChildComp = (object[])swRootComp.GetChildren();


                    // Only the active configuration's direct children are updated. Rows that match
                    // no component are ignored, and when several rows match, the last one wins.
                    if (vChildComp != null && vChildComp.Length > 0)
                    {
                        foreach (object objCom in vChildComp)
                        {

                            Component2 swChildComp = (Component2)objCom;
                            String name = swChildComp.Name2;
                            for (int i = 1; i < 100; i++)
                            {
                                String subaaa1 = "<" + i.ToString();
                                String subaaa2 = "<" + i.ToString() + ">";
                                if (name.EndsWith(subaaa1))
                                {
                                    name = name.Remove(name.Length - subaaa1.Length);
                                    name += subaaa2;
                                }
                                if (name.EndsWith(">")) break;
                            }
                            foreach (DataRow dr in dt.Rows)
                            {
                                if ("@" + name == dr["Name"].ToString())
                                {
                                    swChildComp.ReferencedConfiguration = dr["valu"].ToString();
                                }
                            }

                        }
                    }
                }
                // A single rebuild after either branch picks up the suppression, dimension and
                // reference changes.
                openSldDoc.Rebuild((int)swRebuildOptions_e.swRebuildAll);




                // Walks the feature list until GetNextFeature returns null, so L2Feat ends on the
                // last feature. The model must have at least one feature, or L1Feat.Name fails.
                Feature L1Feat = (Feature)openSldDoc.FirstFeature();
                Feature L2Feat = null;
                Feature L3Feat = null;
                L3Feat = L1Feat;
                while (null != L3Feat)
                {
                    L2Feat = L3Feat;
                    L3Feat = (Feature)L3Feat.GetNextFeature();
                }
                // The rollback bar is moved to the first feature, then to the last, then with an
                // empty name, always with the same position code.
                openSldDoc.FeatureManager.EditRollback(RollbackBarPosition, L1Feat.Name);
                openSldDoc.FeatureManager.EditRollback(RollbackBarPosition, L2Feat.Name);
                openSldDoc.FeatureManager.EditRollback(RollbackBarPosition, "");


            }

        }

        /// <summary>
        /// 自定义属性的设置
        /// </summary>
        /// <param name="cusPropName"></param>
        /// <param name="cusPropValue"></param>
        /// <param name="swCusPropMgr"></param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool SetCusProp(string cusPropName, Object cusPropValue, CustomPropertyManager swCusPropMgr)
        {

            bool functionReturenValue = false;


            int cusPropType = swCusPropMgr.GetType2(cusPropName);
            //cusPropType = 0 => custom property not found
            //cusPropType =30 => existing property is text type, swCustomInfoText
            //cusPropType =64 => date
            //cusPropType =11 => yes/no
            //cusPropType = 3 => integer
            //cusPropType = 5 => double
            if (cusPropType == 0 || cusPropType == -1) //Asssume prop is Text if it does not exist
            {
                Type t = cusPropValue.GetType();
                if (t == typeof(string))
                    cusPropType = (int)swCustomInfoType_e.swCustomInfoText;
                else if (t == typeof(float))
                    cusPropType = (int)swCustomInfoType_e.swCustomInfoDouble;
                else if (t == typeof(int))
                    cusPropType = (int)swCustomInfoType_e.swCustomInfoNumber;
                else if (t == typeof(DateTime))
                    cusPropType = (int)swCustomInfoType_e.swCustomInfoDate;
                else if (t == typeof(bool))
                    cusPropType = (int)swCustomInfoType_e.swCustomInfoYesOrNo;
                else
                    cusPropType = (int)swCustomInfoType_e.swCustomInfoText;

                cusPropType = swCusPropMgr.Add2(cusPropName, cusPropType, cusPropValue.ToString());

                // True only when Add2 reports that the property was added; any other return code
                // gives false.
                functionReturenValue = (cusPropType == CustomPropertyAdded);
            }
            else
            {
                //update Property with new value
                cusPropType = swCusPropMgr.Set(cusPropName, cusPropValue.ToString());
                functionReturenValue = (cusPropType == CustomPropertySetOk);

            }


            return functionReturenValue;
        }



        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void ResolveSuppressedComponents(ModelDoc2 swModel)
        {

            Configuration swConfig = (Configuration)swModel.GetActiveConfiguration();

            String[] vNameArray = (String[])swModel.GetConfigurationNames();
            foreach (String strName0 in vNameArray)
            {
                swConfig = (Configuration)swModel.IGetConfigurationByName(strName0.ToString());
                Component2 swRootComp = (Component2)swConfig.GetRootComponent();

                object[] vChildComp = (object[])swRootComp.GetChildren();

                // Configurations whose root has no children are skipped. The root itself must
                // exist, so this is meant for assemblies only, which is how OpenModel calls it.
                if (vChildComp == null || vChildComp.Length == 0) continue;

                foreach (object objCom in vChildComp)
                {
                    Component2 swChildComp = (Component2)objCom;

                    if (
                       swChildComp.IsSuppressed()
                       )
                    {

                        swChildComp.SetSuppression((int)swComponentSuppressionState_e.swComponentFullyResolved);

                    }

                }

            }

        }

    }
}
