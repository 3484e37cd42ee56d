/*
 * Manages one task document through the XmlFileMgr base. Parameters are read and written as values
 * under the Task element. An indexed list of SourceTargetPair elements inside a SourceTargetList
 * section holds source and target paths. The constructor loads the file and caches that section;
 * GetSourceTargetPairList and SetSourceTargetPair create the section when it is missing. Save
 * takes its file name from the stored name, from the OperationName parameter or from a save
 * dialog, writes OperationName from that file name without marking the document changed, and then
 * saves. Execute passes the whole document as a string to CppWraper.CreateTask and returns the
 * task id.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace GALVEVO
{
    public class CommandFileMgr : XmlFileMgr
    {
        /// <summary>
        /// Static, so a folder chosen in SaveAs becomes the starting point for every instance, both
        /// for later dialogs and for names built in Save.
        /// </summary>
        private static String initialDirectory = "c:";
        private XmlElement sourceTargetPaires;

        public String DefaultOperationName
        {
            get
            {
                // Always empty. When the OperationName parameter is missing, Save therefore falls
                // through to SaveAs.
                return String.Format("");
            }
        }
        public String InitialDirectory
        {
            set
            {
                initialDirectory = value;
            }
            get
            {
                return initialDirectory;
            }
        }

        public CommandFileMgr(String fileName)
        {
            xmlFileName = fileName;
            // The section is cached only when loading succeeds; otherwise the field stays null
            // until a pair method creates the section.
            if (LoadXml())
            {
                sourceTargetPaires = GetSection("SourceTargetList");
            }
        }

        public override string GetRootName()
        {
            return "Task";
        }
        public String GetParameter(String key, String defaultValue)
        {
            return GetValue(ref root, "Task", key, defaultValue);
        }
        public void SetParameter(String key, String setValue)
        {
            SetValue(ref root, "Task", key, setValue);
        }
        public void SetParameterNoDirty(String key, String setValue)
        {
            // Keeps the previous Changed flag so that writing this value alone does not mark the
            // document as needing a save.
            bool lastDirty = Changed;
            SetParameter(key, setValue);
            Changed = lastDirty;
        }
        public XmlNodeList GetSourceTargetPairList()
        {
            // Check if instanced
            if (sourceTargetPaires == null)
            {
                // On first use the empty section is appended to root and null is returned rather
                // than an empty list, so callers must handle null.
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
                // Throw away exception from here
            }

            return null;
        }
        public void SetSourceTargetPair(String source, String target, Int32 index)
        {
            // Check if instanced
            if (sourceTargetPaires == null)
            {
                sourceTargetPaires = xmlFile.CreateElement("SourceTargetList");
                root.AppendChild(sourceTargetPaires);
            }

            // Check if node array is big enough
            XmlNodeList nodelist = sourceTargetPaires.GetElementsByTagName("SourceTargetPair");
            // Pads with blank pairs, each with empty Source, Target and IsFile children, until
            // index exists. For example, with 1 pair and index 3, the loop appends three pairs,
            // leaving indexes 1 and 2 blank.
            while (nodelist.Count <= index)
            {
                XmlElement element = xmlFile.CreateElement("SourceTargetPair");
                sourceTargetPaires.AppendChild(element);
                element.AppendChild(xmlFile.CreateElement("Source"));
                element.AppendChild(xmlFile.CreateElement("Target"));
                element.AppendChild(xmlFile.CreateElement("IsFile"));
            }

            nodelist = sourceTargetPaires.GetElementsByTagName("SourceTargetPair");
            XmlElement sourceTargetElement = (XmlElement)nodelist[index];
            // Only Source and Target are written; IsFile keeps whatever it holds.
            SetValue(sourceTargetElement, "Source", source);
            SetValue(sourceTargetElement, "Target", target);
        }
        public void DeleteSourceTargetPair(Int32 index)
        {
            // Requires the section to exist already, either loaded or created by an earlier pair
            // call, because it is not created here.
            XmlNodeList nodelist = sourceTargetPaires.GetElementsByTagName("SourceTargetPair");
            if (nodelist.Count > index)
            {
                sourceTargetPaires.RemoveChild(nodelist[index]);
                // An index past the end does nothing and leaves the dirty flag alone. A removal
                // shifts every later pair down by one index.
                bDirty = true;
            }
        }
        public String Save()
        {
            // An empty stored name means no file has been chosen yet. With the default folder and
            // OperationName Backup1, the name becomes c:\Backup1.xml.
            if ( xmlFileName.Length == 0 )
            {
                String operationName = GetParameter("OperationName", DefaultOperationName);
                if (operationName.Length == 0)
                {
                    return SaveAs();
                }

                xmlFileName = initialDirectory + "\\" + operationName + ".xml";
            }

            // Returns the saved path, or an empty string when SaveAs was cancelled.
            return SaveXml(xmlFileName);
        }
        public String SaveAs()
        {
            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                fileDialog.InitialDirectory = initialDirectory;
                fileDialog.Filter = "xml files (*.xml)|*.xml| txt files (*.txt)|*.txt|All files (*.*)|*.*";
                // Cancelling returns an empty string without saving and keeps the previous file
                // name.
                if (fileDialog.ShowDialog() != DialogResult.OK)
                {
                    return "";
                }
                xmlFileName = fileDialog.FileName;
                if (xmlFileName.Length == 0)
                {
                    return "";
                }
                // Keeps everything before the last backslash as the next starting folder, so
                // d:\tasks\a.xml gives d:\tasks.
                initialDirectory = xmlFileName.Substring(0, xmlFileName.LastIndexOf("\\"));

                Changed = true;
                return SaveXml(xmlFileName);
            }
        }
        /// <summary>
        /// Exceptions are logged and not rethrown, so a failed call returns the id as it stood, 0
        /// unless CreateTask set it first, and response keeps the caller's value.
        /// </summary>
        public Int32 Execute(ref String response)
        {
            Int32 taskId = 0;
            try
            {
                response = CppWraper.CreateTask(GetXmlString(), ref taskId);
            }
            catch (Exception err)
            {
                CppWraper.LogException(err);
            }
            return taskId;
        }

        /// <summary>
        /// Reduces a path to its bare name. For example, c:\a.b\task.xml gives task, and
        /// c:\a.b\task also gives task, because the dot sits before the last backslash and is
        /// ignored.
        /// </summary>
        private String GetOperationName(String fileName)
        {
            // Remove suffix; a dot in a folder name is none.
            Int32 index = fileName.LastIndexOf(".");
            if (index > fileName.LastIndexOf("\\"))
            {
                fileName = fileName.Substring(0, index);
            }

            // Remove prefix
            index = fileName.LastIndexOf("\\");
            if (index > -1)
            {
                fileName = fileName.Substring(index + 1, fileName.Length - index - 1);
            }

            return fileName;
        }

        private String SaveXml(String xmlFileName)
        {
            // The parameter shadows the field of the same name. OperationName is written quietly,
            // then the document is saved and Changed is cleared.
            SetParameterNoDirty("OperationName", GetOperationName(xmlFileName));

            SaveXml();
            Changed = false;
            return xmlFileName;
        }
    }
}
