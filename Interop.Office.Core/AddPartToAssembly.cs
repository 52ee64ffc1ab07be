/*
 * Inserts a part document into an open assembly as a new component and then selects it. When no
 * target entity is given, the part's file path is first offered to a drag-and-drop from a Windows
 * control. If that drop adds no component, the part goes at the bounding-box corner that projects
 * nearest the screen origin. When an entity is given, the supplied coordinates are used and the
 * new component is concentrically mated to it through a face or edge found by entity name. Both
 * documents are reached through the shared AllData.iSwApp application object.
 */
using System;
using System.Linq;
using SolidWorks.Interop.sldworks;
using System.Windows.Forms;
using SolidWorks.Interop.swconst;

namespace Interop.Office.Core
{
    /// <summary>
    /// 添加零件到装配体中去
    /// </summary>
    partial class AddPartToAssembly
    {
        internal AddPartToAssembly()
        {
        }
        /// <summary>
        /// Preconditions are a non-null Part, a live AllData.iSwApp and an assembly swModel; only a
        /// null Part shows a message, the other failures return silently. dbArr is read only when
        /// ent1 is set, and then must hold at least three coordinates.
        /// </summary>
        internal void AddPartToAssem(ref ModelDoc2 swModel, ref ModelDoc2 Part, Control control, double[] dbArr, Entity ent1)
        {
            if (Part == null)
            {
                StringOperate.Alert("新建零件失败!无法将零件插入到装配体!");
                return;
            }

            if (AllData.iSwApp == null)return;

            if (swModel == null || swModel.GetType() != (int)swDocumentTypes_e.swDocASSEMBLY)
            {
                return;
            }
            int icc = 0;
            int ierr = 0;
            // The copy-save puts the part on disk so its path can be dropped and inserted; if
            // saving fails, nothing is inserted.
            if (!Part.Save3((int)swSaveAsOptions_e.swSaveAsOptions_Copy, ref icc, ref ierr)) //在这要保存一下，要不然会出错。。。
            {
                return;
            }
            AssemblyDoc swAssy = (AssemblyDoc)(swModel);
            // The assembly is made active before the drag so a drop lands in it and the component
            // count below reflects that drop.
            AllData.iSwApp.ActivateDoc(swModel.GetTitle());

            Component2 component;
            if (ent1 == null)
            {
                // Counting before and after the blocking DoDragDrop tells whether the user dropped
                // the file; a changed count means the component already exists, so the part is
                // closed and no second copy is added.
                int count = swAssy.GetComponentCount(true);
                DataObject data1 = new DataObject();
                System.Collections.Specialized.StringCollection StrC = new System.Collections.Specialized.StringCollection();
                StrC.Add(Part.GetPathName());
                data1.SetFileDropList(StrC);
                control.DoDragDrop(data1, DragDropEffects.All);
                if (swAssy.GetComponentCount(true) != count)
                {
                    AllData.iSwApp.CloseDoc(Part.GetTitle());
                    return;
                }
            }
            if (ent1 == null)
            {
                dbArr = this.GetTopLeftPointModelSpace(swModel);
            }
            // Coordinates go to IAddComponent3 as x, y, z taken from the first three array
            // elements.
            component = swAssy.IAddComponent3(Part.GetPathName(), dbArr[0], dbArr[1], dbArr[2]);
            if (component != null)
            {
                if (ent1 != null)
                {
                    Entity ent = this.SelectFaceByName(component);
                    if (ent != null)
                    {
                        // Selection order matters for AddMate3: the assembly entity is selected
                        // first, then the component entity is appended, and the pair is mated
                        // concentric and anti-aligned.
                        swModel.ClearSelection2(true);
                        ent1.Select4(false, null);
                        ent.Select4(true, null);
                        swAssy.AddMate3((int)swMateType_e.swMateCONCENTRIC, (int)swMateAlign_e.swMateAlignANTI_ALIGNED, false, 0, 0, 0, 0, 0, 0, 0, 0, false, out icc);
                    }
                }
                swModel.ClearSelection2(true);
                component.Select3(false, null);
            }
            // The part document is closed and the assembly reactivated whether or not a component
            // was added.
            AllData.iSwApp.CloseDoc(Part.GetTitle());
            AllData.iSwApp.ActivateDoc(swModel.GetTitle());
        }
        /// <summary>
        /// Walks the component's solid bodies looking for a face whose entity name ends in "face2",
        /// falling back to an edge ending in "line2". The break only leaves the inner loop, so a
        /// later body's matching face can replace one found earlier. Any exception is swallowed and
        /// whatever was found so far, possibly null, is returned.
        /// </summary>
        internal Entity SelectFaceByName(Component2 swComp)
        {
            ModelDoc2 swDoc = (ModelDoc2)(swComp.GetModelDoc2());
            Entity ent = null;
            try
            {
                object[] bodies = (object[])swComp.GetBodies2((int)swBodyType_e.swSolidBody);
                if (bodies == null)
                    return null;
                foreach (Body2 swBody in bodies)
                {
                    for (Face2 swFace = (Face2)(swBody.GetFirstFace()); swFace != null; swFace = swFace.GetNextFace() as Face2)
                    {
                        if (swDoc.GetEntityName(swFace).EndsWith("face2"))
                        {
                            ent = ((Entity)swFace).GetSafeEntity();
                            break;
                        }
                    }
                    if (ent == null)
                    {
                        object[] edges = (object[])swBody.GetEdges();
                        foreach (Edge swEdge in edges)
                        {
                            if (swDoc.GetEntityName(swEdge).EndsWith("line2"))
                            {
                                ent = ((Entity)swEdge).GetSafeEntity();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return ent;
        }
        /// <summary>
        /// Same name search as the component overload, but run on a part document's own solid
        /// bodies; swDoc must be a part or the cast throws and null comes back.
        /// </summary>
        internal Entity SelectFaceByName(ModelDoc2 swDoc)
        {
            Entity ent = null;
            try
            {
                object[] bodies = (object[])((PartDoc)swDoc).GetBodies2((int)swBodyType_e.swSolidBody, false);
                if (bodies == null)
                    return null;
                foreach (Body2 swBody in bodies)
                {
                    for (Face2 swFace = (Face2)(swBody.GetFirstFace()); swFace != null; swFace = swFace.GetNextFace() as Face2)
                    {
                        if (swDoc.GetEntityName(swFace).EndsWith("face2"))
                        {
                            ent = ((Entity)swFace).GetSafeEntity();
                            break;
                        }
                    }
                    if (ent == null)
                    {
                        object[] edges = (object[])swBody.GetEdges();
                        foreach (Edge swEdge in edges)
                        {
                            if (swDoc.GetEntityName(swEdge).EndsWith("line2"))
                            {
                                ent = ((Entity)swEdge).GetSafeEntity();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return ent;
        }
        internal void AddPartToAssem(ref ModelDoc2 Assem, ref ModelDoc2 Part)
        {
        }

        internal double[] GetTopLeftPointModelSpace(ModelDoc2 Assem)
        {
            double[] dbArrs = (double[])((AssemblyDoc)Assem).GetBox((int)swBoundingBoxOptions_e.swBoundingBoxIncludeSketches);
            double x1 = dbArrs[0];
            double y1 = dbArrs[1];
            double z1 = dbArrs[2];
            double x2 = dbArrs[3];
            double y2 = dbArrs[4];
            double z2 = dbArrs[5];

            // The extents w (y) and h (z) build four corners on the minimum-x face and four on the
            // maximum-x face of the box.
            double w = y2 - y1;
            double h = z2 - z1;
            System.Collections.ArrayList pts = new System.Collections.ArrayList();
            pts.Add(new double[] { x1, y1, z1 });
            pts.Add(new double[] { x1, y1 + w, z1 });
            pts.Add(new double[] { x1, y1 + w, z1 + h });
            pts.Add(new double[] { x1, y1, z1 + h });
            pts.Add(new double[] { x2, y2, z2 });
            pts.Add(new double[] { x2, y2 - w, z2 - h });
            pts.Add(new double[] { x2, y2, z2 - h });
            pts.Add(new double[] { x2, y2 - w, z2 });
            System.Collections.ArrayList ptsScreen = new System.Collections.ArrayList();
            foreach (double[] dbc in pts)
            {
                ptsScreen.Add(ModelToScreenSpace(Assem, dbc));

            }
            // Only the first six candidates are compared by distance of their screen point from
            // (0,0); e.g. screen points (10,20) and (300,5) give 22 and 300, so the first wins. If
            // none is under 100000, index 0 is kept.
            int iScreen = 100000;
            int index = 0;
            for (int i = 0; i < 6; i++)
            {
                int[] dbc = (int[])ptsScreen[i];
                int x = dbc[0];
                int y = dbc[1];
                int d = Convert.ToInt32(Math.Sqrt(x * x + y * y));
                if (d < iScreen)
                {
                    iScreen = d;
                    index = i;
                }
            }
            return (double[])pts[index];
        }
    }
}
