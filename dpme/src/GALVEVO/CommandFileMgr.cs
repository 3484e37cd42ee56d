/*
 * Keeps one task in an XML document rooted at Task: named parameters are child elements of the
 * root, and a SourceTargetList section holds SourceTargetPair entries, each with Source, Target
 * and IsFile children. The constructor loads the file through the base LoadXml and caches the list
 * section only if a file was read. Setters edit the in-memory document and raise the dirty flag;
 * Save or SaveAs then picks a file name, stores an OperationName derived from it and writes.
 * Execute passes the whole document text to CppWraper.CreateTask. The last-used folder is a static
 * field shared by every instance.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace GALVEVO
{
    /// <summary>
    /// Manage Command file list.
    /// </summary>
    public class CommandFileMgr : XmlFileMgr
    {
        /// <summary>
        /// Cached SourceTargetList element; null for a new, unread file until
        /// GetSourceTargetPairList or SetSourceTargetPair appends one under the root.
        /// </summary>
        private XmlElement sourceTargetPaires = null;
        /// <summary>
        /// Static, so a folder chosen in SaveAs becomes the start folder and the default save
        /// folder for every CommandFileMgr in the process.
        /// </summary>
        static private string initialDirectory = @"c:";

        public string DefaultOperationName
        {
            get { return String.Format("", new object[0]); }
        }

        public string InitialDirectory
        {
            get
            {
                return initialDirectory;
            }

            set
            {
                initialDirectory = value;
            }
        }

        /// <summary>
        /// The file name must be set before LoadXml, which reads it; when the file is missing
        /// LoadXml returns false and builds an empty Task document, leaving the list section to be
        /// created on demand.
        /// </summary>
        public CommandFileMgr(string fileName)
        {
            this.xmlFileName = fileName;

            if (LoadXml())
            {
                sourceTargetPaires = GetSection("SourceTargetList");
            }
        }

        public override string GetRootName()
        {
            return "Task";
        }

        //Following are get and set parameters function.
        public String GetParameter(String key, String defaultValue)
        {
            // The key is looked up among all descendants of the root, not only its children, and a
            // missing key is written with defaultValue, so a read can mark the task changed.
            return GetValue(ref root, "Task", key, defaultValue);
        }

        public void SetParameter(String key, String setValue)
        {
            SetValue(ref root, "Task", key, setValue);
        }

        /// <summary>
        /// Restores the previous dirty flag so a bookkeeping write, like the OperationName update
        /// during save, does not by itself count as a change.
        /// </summary>
        public void SetParameterNoDirty(String key, String setValue)
        {
            bool backChanged = this.Changed;
            SetParameter(key, setValue);
            Changed = backChanged;
        }

        /// <summary>
        /// Returns null, not an empty list, both when the section has to be created here and when
        /// the lookup throws; the new section is appended without raising the dirty flag.
        /// </summary>
        public XmlNodeList GetSourceTargetPairList()
        {
            if (sourceTargetPaires == null)
            {
                sourceTargetPaires = xmlFile.CreateElement("SourceTargetList");
                root.AppendChild(sourceTargetPaires);
                return null;
            }

            try
            {
                return sourceTargetPaires.GetElementsByTagName("SourceTargetPair");
            }
            catch
            {
            }
            return null;
        }

        public void SetSourceTargetPair(String source, String target, int index)
        {
            if (sourceTargetPaires == null)
            {
                sourceTargetPaires = xmlFile.CreateElement("SourceTargetList");
                root.AppendChild(sourceTargetPaires);
            }

            XmlNodeList sourceTargetPairList = sourceTargetPaires.GetElementsByTagName("SourceTargetPair");

            // Pads with empty pairs up to index: with one pair and index 3, pairs 1, 2 and 3 are
            // appended, then pair 3 receives the values. IsFile is created empty and is not set
            // here.
            while (sourceTargetPairList.Count <= index)
            {
                XmlElement pairElement = xmlFile.CreateElement("SourceTargetPair");
                sourceTargetPaires.AppendChild(pairElement);
                pairElement.AppendChild(xmlFile.CreateElement("Source"));
                pairElement.AppendChild(xmlFile.CreateElement("Target"));
                pairElement.AppendChild(xmlFile.CreateElement("IsFile"));
            }
            sourceTargetPairList = sourceTargetPaires.GetElementsByTagName("SourceTargetPair");

            XmlElement pairE = (XmlElement)sourceTargetPairList[index];
            // These writes raise the dirty flag; the padding above does not.
            SetValue(pairE, "Source", source);
            SetValue(pairE, "Target", target);
        }

        /// <summary>
        /// Removes the pair at a zero-based position in document order, so later pairs shift down
        /// by one; an index at or past the count leaves the document and dirty flag unchanged.
        /// </summary>
        public void DeleteSourceTargetPair(int index)
        {
            XmlNodeList sourceTargetPairList = sourceTargetPaires.GetElementsByTagName("SourceTargetPair");

            if (sourceTargetPairList.Count > index)
            {
                sourceTargetPaires.RemoveChild(sourceTargetPairList[index]);
                bDirty = true;
            }
        }

        public String Save()
        {
            // A task never saved has no file name; the name then comes from the OperationName
            // parameter, e.g. folder c:\jobs and name job1 give c:\jobs\job1.xml, and an empty
            // name defers to the SaveAs dialog.
            if (xmlFileName.Length == 0)
            {
                String file = GetParameter("OperationName", DefaultOperationName);
                if (file.Length == 0)
                {
                    return SaveAs();
                }

                xmlFileName = initialDirectory + "\\" + file + ".xml";
            }
            // The base write is skipped when the document is clean, so saving an unchanged task
            // returns the name without touching the file.
            return SaveXml(xmlFileName);
        }

        public String SaveAs()
        {
            using (SaveFileDialog sfDialog = new SaveFileDialog())
            {
                sfDialog.InitialDirectory = initialDirectory;
                sfDialog.Filter = "xml files (*.xml)|*.xml| txt files (*.txt)|*.txt|All files (*.*)|*.*";
                if (sfDialog.ShowDialog() == DialogResult.OK)
                {
                    xmlFileName = sfDialog.FileName;
                    if (xmlFileName.Length == 0)
                        return "";

                    // e.g. d:\tasks\a.xml leaves d:\tasks as the folder for later dialogs and
                    // default saves.
                    initialDirectory = xmlFileName.Substring(0, xmlFileName.LastIndexOf("\\"));
                    // Forces the write even when nothing changed, since the base SaveXml skips
                    // clean documents and the chosen file may not hold this document yet.
                    Changed = true;
                    return SaveXml(xmlFileName);
                }
                // Cancelling returns an empty string, which callers can tell apart from a saved
                // path.
                return "";
            }
        }

        /// <summary>
        /// The error code comes back through ec by reference; if CreateTask throws, the exception
        /// is logged, response keeps the caller's value and ec is returned as it stands.
        /// </summary>
        public int Execute(ref String response)
        {
            int ec = 0;
            try
            {
                response = CppWraper.CreateTask(GetXmlString(), ref ec);
            }
            catch (Exception e)
            {
                CppWraper.LogException(e);
            }
            return ec;
        }

        /// <summary>
        /// Example: c:\jobs\job1.xml gives job1. The extension is cut first, then the folder; a dot
        /// in a folder name is no extension.
        /// </summary>
        private string GetOperationName(String fileName)
        {
            //Get the file name without entire path and .xml parrt.
            int index = fileName.LastIndexOf(".");
            // e.g. c:\my.dir\job: the last dot (index 5) comes before the last backslash (index
            // 9), so nothing is cut and the result is job.
            if (index > fileName.LastIndexOf(@"\"))
            {
                fileName = fileName.Substring(0, index);
            }

            index = fileName.LastIndexOf(@"\");
            // With no backslash the index is -1 and the name is kept whole.
            if (index > -1)
            {
                fileName = fileName.Substring(index + 1, fileName.Length - index - 1);
            }

            return fileName;
        }

        private String SaveXml(String xmlFileName)
        {
            // OperationName follows the file name being saved, so saving under a new name through
            // SaveAs also renames the task; this step alone does not make the document dirty.
            SetParameterNoDirty("OperationName", GetOperationName(xmlFileName));
            SaveXml();
            Changed = false;
            return xmlFileName;
        }
    }
}
