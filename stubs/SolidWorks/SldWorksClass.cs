// Stand-in for SolidWorks' application object (SldWorksClass): SolidWorks can't be had here. It keeps the open
// documents in memory (Documents.cs), reading them from and saving them to a text file of the stand-in's own
// (DocFile.cs). A run hands an instance to SolidWorksSession.iSwApp in the host's place.
// OpenDoc6 reports: error 2 = no such file, error 1 = the file holds another document type,
// warning 128 = already open (the value 016 checks).
using System;
using System.Collections.Generic;
using System.IO;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    public class SldWorksClass : SldWorks
    {
        internal const int ErrorOtherType = 1;
        internal const int ErrorNoFile = 2;
        internal const int WarningAlreadyOpen = 128;

        internal readonly List<Doc> docs = new List<Doc>();
        private Doc active;
        private readonly Dictionary<int, bool> toggles = new Dictionary<int, bool>();
        private readonly Dictionary<int, string> strings = new Dictionary<int, string>();
        private int newCount;

        public object ActiveDoc { get { return active; } }

        public bool Visible { get; set; }

        public object OpenDoc(string FileName, int Type)
        {
            int err = 0, warn = 0;
            return OpenDoc6(FileName, Type, (int)swOpenDocOptions_e.swOpenDocOptions_Silent, "", ref err, ref warn);
        }

        public object OpenDoc6(string FileName, int Type, int Options, string Configuration, ref int Errors, ref int Warnings)
        {
            Doc doc = Find(FileName);
            if (doc != null)
            {
                Warnings = WarningAlreadyOpen;
            }
            else
            {
                if (!File.Exists(FileName))
                {
                    Errors = ErrorNoFile;
                    return null;
                }
                doc = DocFile.Read(this, Path.GetFullPath(FileName));
                if (doc.type != Type)
                {
                    Errors = ErrorOtherType;
                    return null;
                }
                doc.readOnly = (Options & (int)swOpenDocOptions_e.swOpenDocOptions_ViewOnly) != 0;
                docs.Add(doc);
            }
            if (!string.IsNullOrEmpty(Configuration))
                doc.ShowConfiguration2(Configuration);
            active = doc;
            return doc;
        }

        public object ActivateDoc(string Name)
        {
            Doc doc = Find(Name);
            if (doc != null)
                active = doc;
            return doc;
        }

        public void CloseDoc(string Name)
        {
            Doc doc = Find(Name);
            if (doc == null)
                return;
            docs.Remove(doc);
            if (active == doc)
                active = docs.Count > 0 ? docs[docs.Count - 1] : null;
        }

        public string GetUserPreferenceStringValue(int UserPreference)
        {
            string value;
            return strings.TryGetValue(UserPreference, out value) ? value : "";
        }

        public bool GetUserPreferenceToggle(int UserPreferenceToggle)
        {
            bool value;
            return toggles.TryGetValue(UserPreferenceToggle, out value) && value;
        }

        public void SetUserPreferenceToggle(int UserPreferenceToggle, bool OnFlag)
        {
            toggles[UserPreferenceToggle] = OnFlag;
        }

        /// <summary>A new, unsaved document with the template's content.</summary>
        public ModelDoc2 INewDocument2(string Template, int PaperSize, double Width, double Height)
        {
            if (!File.Exists(Template))
                return null;
            return AddNew(DocFile.Read(this, Path.GetFullPath(Template)));
        }

        public object NewPart()
        {
            Doc doc = Doc.Create(this, (int)swDocumentTypes_e.swDocPART);
            doc.configs.Add(new Config(doc, "Default"));
            doc.active = doc.configs[0];
            return AddNew(doc);
        }

        public EnumDocuments2 EnumDocuments2()
        {
            return new DocEnum(docs.ToArray());
        }

        private Doc AddNew(Doc doc)
        {
            newCount++;
            doc.path = "";
            doc.title = (doc.type == (int)swDocumentTypes_e.swDocPART ? "Part" : doc.type == (int)swDocumentTypes_e.swDocASSEMBLY ? "Assembly" : "Draw") + newCount;
            docs.Add(doc);
            active = doc;
            return doc;
        }

        /// <summary>An open document by path or title.</summary>
        internal Doc Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string full = Path.GetFullPath(name);
            foreach (Doc doc in docs)
            {
                if (string.Equals(doc.path, full, StringComparison.OrdinalIgnoreCase) || string.Equals(doc.title, name, StringComparison.OrdinalIgnoreCase))
                    return doc;
            }
            return null;
        }

        /// <summary>A component's or view's model: the open document, or the file loaded without becoming active.</summary>
        internal Doc Load(string path)
        {
            Doc doc = Find(path);
            if (doc == null && File.Exists(path))
            {
                doc = DocFile.Read(this, Path.GetFullPath(path));
                docs.Add(doc);
            }
            return doc;
        }
    }

    internal class DocEnum : EnumDocuments2
    {
        private readonly Doc[] docs;
        private int next;

        internal DocEnum(Doc[] docs)
        {
            this.docs = docs;
        }

        public void Next(int Celt, out ModelDoc2 Rgelt, ref int PceltFetched)
        {
            Rgelt = next < docs.Length ? docs[next++] : null;
            PceltFetched = Rgelt == null ? 0 : 1;
        }
    }
}
