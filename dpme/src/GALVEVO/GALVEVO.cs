/*
 * Wraps an XmlDocument behind a file name and a dirty flag, with GalvevoConfig as a separate
 * holder of default values. LoadXml reads xmlFileName, or builds a fresh document with only a
 * declaration and a root element named by GetRootName when there is no such file. GetSection finds
 * named elements, and the GetValue and SetValue overloads read or write the text of a child
 * element under a section, creating what is missing and setting the dirty flag. SaveXml writes
 * only when that flag is set. ConfigFileMgr maps five named sections onto this with typed getters
 * and setters that store values as element text.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using DTOEM;

namespace GALVEVO
{
	/// <summary>
	/// Plain public fields whose starting values serve as defaults; nothing in this class reads the
	/// configuration file.
	/// </summary>
	public class GalvevoConfig
	{
		public bool bAutoCheckSoftware = false;
		public bool bAutoCheckLicense = false;
		public int frontInterval = 30;
		public int backInterval = 300;
		public string scriptRootPath = "";
	}

	/// <summary>
	/// All xml file will inherit from this class.
	/// The xml file's root section's name needs to be set.
	/// Attention: 
	///  xmlFileName is a partial file name without considering installation variations.
	///  For example: 
	///	  For dpme: 
	///   From user guide, the default galvevo.config file path is: C:\ProgramData\DPME\galvevo.config. 
	///   But the Program Files root directory might be C:\Program file or C:\Program file (x86).
	///   So we don't need to consider the C:\Program path. 
	/// </summary>
    public class XmlFileMgr
	{
		/// <summary>
		/// When set, a load failure closes this form after showing the error.
		/// </summary>
		protected Form parent = null;
		protected string xmlFileName = "";
		protected string rootName = "root";
		protected XmlDocument xmlFile = null;
		protected XmlElement root = null;
		/// <summary>
		/// Raised by SetValue writes and pair deletions; cleared after a successful file write or
		/// by setting Changed.
		/// </summary>
		protected Boolean bDirty = false;

		public string FileName
		{
			get { return xmlFileName; }
			set { xmlFileName = value; }
		}

		/// <summary>
		/// Only the base GetRootName returns this; CommandFileMgr and ConfigFileMgr override
		/// GetRootName, so setting it changes nothing for them.
		/// </summary>
		public string RootName
		{
			get { return rootName;  }
			set { rootName = value;}
		}

		public Boolean Changed
		{
			get { return bDirty;}
			set { bDirty = value;}
		}

		/// <summary>
		/// Need to be inherited.
		/// </summary>
		public virtual string GetRootName()
		{
			return rootName;
		}
		/// <summary>
		/// Returns true after reading the file and false when there is no file and a new document
		/// was built; each call replaces xmlFile, so elements cached from an earlier call belong to
		/// the old document.
		/// </summary>
		public Boolean LoadXml() 
		{
			try 
			{
              xmlFile = new XmlDocument();

				//If file is not found, set default values.
				if( xmlFileName == null || xmlFileName.Length == 0 
				  || !System.IO.File.Exists(xmlFileName) )
				{
					// Builds the in-memory skeleton only; nothing is written until a save, and
					// returning false tells subclass constructors not to look up sections that
					// don't exist.
					XmlDeclaration xD = null;
					xD = (XmlDeclaration) xmlFile.CreateNode(XmlNodeType.XmlDeclaration, "", "");
					xD.Encoding = "utf-8";
					xmlFile.AppendChild(xD);

					root = xmlFile.CreateElement(GetRootName());
					xmlFile.AppendChild( root);
	
					return false;
				}

				XmlTextReader reader = new XmlTextReader(xmlFileName);
				try
				{
					// With DTDs prohibited and no resolver, a file that has a DOCTYPE fails to load
					// and ends up in the catch below, the file closed.
					reader.DtdProcessing = DtdProcessing.Prohibit;
					reader.XmlResolver = null;
					xmlFile.Load(reader);
				}
				finally
				{
					reader.Close();
				}

				// If the file lacks an element with the expected root name, root is null and the
				// ref-based SetValue calls do nothing.
				root = GetSection(GetRootName());
			}
			catch (Exception exp) 
			{
				// With a parent form the short product name is passed to the message format and
				// the form is closed; without one the error is shown and false is returned.
				if(parent != null)
				{
					MessageBox.Show(String.Format(
						CppWraper.RcmgrGetstring("SOLTERO_PARSE_DTCONFIG_ERROR"), 
						xmlFileName, exp.Message, OEMConstants.VERS_PRODUCTNAME_SHORT_STR ));
					parent.Close();
				}
				else
				{
					MessageBox.Show(String.Format(
						CppWraper.RcmgrGetstring("SOLTERO_PARSE_XML_ERROR"),
						xmlFileName, exp.Message ));
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Searches the whole document, not only the root's children, and returns the first element
		/// in document order with that name, or null when none exists or the lookup throws; section
		/// names therefore need to be unique in the file.
		/// </summary>
		public XmlElement GetSection(string elementName) 
		{
			try 
			{
				XmlNodeList sections = xmlFile.GetElementsByTagName(elementName); ;

				foreach (XmlNode node in sections) 
				{
					if(node.LocalName == elementName)
					{
						return (XmlElement)node;
					}
				}
			}
			catch
			{}
			return null;
		}

		public void SaveXml () 
		{
			// Skips the write when nothing changed; on failure the error is logged and the flag
			// stays set, so a later call tries again.
			if(bDirty == false)
				return;

			try
			{
				xmlFile.Save(xmlFileName);
				bDirty = false;
			}
			catch(Exception e)
			{
				CppWraper.LogException(e);
			}
		}

		public string GetXmlString()
		{
			try
			{
				// Gives only the root element and its content, without the declaration; an empty
				// string, after logging, if the document has no root.
				return xmlFile.DocumentElement.OuterXml;
			}
			catch(Exception e)
			{
				CppWraper.LogException(e);
			}
	
			return "";
		}

		//if there is a section, return its value;
		//if there is no section, create it and return defaultValue. 
		public string GetValue(ref XmlElement parent, string parentKey, string key, string defaultValue) 
		{
			// A missing section is created under the root and stored back through ref into the
			// caller's field, e.g. eventLogSettings, so later calls reuse it; on a new file,
			// reading EventLogSize with default 10 builds
			// <EventLogSettings><EventLogSize>10</EventLogSize></EventLogSettings> and returns
			// "10".
			if (parent == null) 
			{
				SetValue(ref parent, parentKey, key, defaultValue);
				return defaultValue;
			}
			
			string retval = defaultValue;
			// Indexing past the end of the node list yields null rather than throwing, which is
			// how a missing key is detected; the first match among all descendants wins.
			XmlElement childElement = (XmlElement) parent.GetElementsByTagName(key)[0];
			if (childElement != null) 
			{
				try
				{
					retval = childElement.InnerText;
				}
				catch(Exception e)
				{
					CppWraper.LogException(e);
				}
			} 
			else 
			{
				// Writing the default marks the document dirty, so a plain read can cause the next
				// SaveXml to write.
				SetValue(parent, key, defaultValue);
			}

			return retval;
		}

		public void SetValue(ref XmlElement parent, string parentKey, string key, string setValue) 
		{
			// If root is null, as after loading a file without the expected root, nothing is
			// created and the value is dropped.
			if (parent == null) 
			{
				if(root != null)
				{
					parent = xmlFile.CreateElement(parentKey);
					root.AppendChild(parent);
				}
				else
					return;
			}

			SetValue(parent, key, setValue);
		}

		/// <summary>
		/// Read-only: a null parent, a missing key and empty text all give an empty string, and
		/// nothing is created.
		/// </summary>
		public string GetValue(XmlElement parent, string key) 
		{
			if (parent == null) 
			{
				return "";
			}

			XmlElement childElement = (XmlElement) parent.GetElementsByTagName(key)[0];

			if (childElement != null) 
			{
				try
				{
					return childElement.InnerText;
				}
				catch(Exception e)
				{
					CppWraper.LogException(e);
				}
			} 
		
			return "";
		}

		public void SetValue(XmlElement parent, string key, string setValue) 
		{
			if (parent == null)
				return;

			try
			{
				XmlElement childElement = (XmlElement) parent.GetElementsByTagName(key)[0];

				if (childElement == null) {
					childElement = xmlFile.CreateElement(key);
					parent.AppendChild(childElement);
				}

				XmlNode textNode = xmlFile.CreateTextNode(setValue);
				// RemoveAll drops the element's existing children and attributes, so the element
				// ends up holding exactly one text node.
				childElement.RemoveAll();
				childElement.AppendChild(textNode);
				// Set even when the new text equals the old.
				bDirty = true;
			}
			catch(Exception e)
			{
				CppWraper.LogException(e);
			}
		}

		public string GetValue(string key) 
		{
			return GetValue(root, key);
		}

		public void SetValue(string key, string setValue) 
		{
			SetValue(root, key, setValue);
		}
	}

	/// <summary>
	/// Used by dpme or dtee.
	/// </summary>
	public class ConfigFileMgr : XmlFileMgr
	{
		/// <summary>
		/// Element names of the sections directly under the Configurations root.
		/// </summary>
		const string strEventLogSettings = "EventLogSettings"; 
		const string strSolteroSettings = "SolteroSettings";
		const string strDataTransportSettings = "DataTransportSettings";
		const string strOtherSettings = "OtherSettings"; 
		const string strHiddenSettings = "HiddenSettings";
				 
		/// <summary>
		/// Cached sections; null when the file was not read or lacks the section, until the first
		/// ref-based get or set creates it.
		/// </summary>
		private XmlElement eventLogSettings = null; 
		private XmlElement solteroSettings = null;
		private XmlElement dataTransportSettings = null;
		private XmlElement otherSettings = null; 
		private XmlElement hiddenSettings = null;

		public ConfigFileMgr(string fileName, Form parent)
		{
			this.xmlFileName = fileName;
			this.parent = parent;
			if(LoadXml())
			{
				eventLogSettings = GetSection(strEventLogSettings);
				solteroSettings = GetSection(strSolteroSettings);
				dataTransportSettings = GetSection(strDataTransportSettings);
				otherSettings = GetSection(strOtherSettings);
				hiddenSettings = GetSection(strHiddenSettings);
			}
		}

		public override string GetRootName()
		{
			return "Configurations";
		}

		/// <summary>
		/// An empty result skips Decript and is returned as is.
		/// </summary>
		public string GetEventLogDecriptSettings(string key, string defaultValue)
		{
			string strVal = GetValue(ref eventLogSettings, strEventLogSettings, key, defaultValue);
			if(strVal.Length != 0)
			{
				strVal = CppWraper.Decript(strVal);
			}
			return strVal;
		}
		public void SetEventLogEncriptSettings(string key, string setValue)
		{
			// An empty value is ignored, so whatever is stored stays; this method never clears the
			// entry.
			if(setValue.Length != 0)
			{
				string encryptValue = CppWraper.Encript(setValue);
				SetValue(ref eventLogSettings, strEventLogSettings, key, encryptValue);
			}
		}

		public string GetEventLogSettings(string key, string defaultValue)
		{
			return  GetValue(ref eventLogSettings, strEventLogSettings, key, defaultValue);
		}
		public void SetEventLogSettings(string key, string setValue)
		{
			SetValue(ref eventLogSettings, strEventLogSettings, key, setValue);
		}
		public int GetEventLogSettings(string key, int defaultValue)
		{
			string val = GetValue(ref eventLogSettings, strEventLogSettings, key, 
				Convert.ToString(defaultValue)); 
			// Text that isn't a whole number in Int32 range throws FormatException or
			// OverflowException to the caller.
			return Convert.ToInt32(val);
		}
		public void SetEventLogSettings(string key, int setValue)
		{
			SetValue(ref eventLogSettings, strEventLogSettings, key, Convert.ToString(setValue));
		}
		public bool GetEventLogSettings(string key, bool defaultValue)
		{
			string val = GetValue(ref eventLogSettings, strEventLogSettings, key, 
				Convert.ToString(defaultValue)); 
			// Convert.ToBoolean accepts True or False in any letter case, which matches what the
			// bool setter writes; other text throws FormatException.
			return Convert.ToBoolean(val);
		}
		public void SetEventLogSettings(string key, bool setValue)
		{
			SetValue(ref eventLogSettings, strEventLogSettings, key, Convert.ToString(setValue));
		}
		//Next section
		public string GetSolteroSettings(string key, string defaultValue)
		{
			return  GetValue(ref solteroSettings, strSolteroSettings, key, defaultValue);
		}
		public void SetSolteroSettings(string key, string setValue)
		{
			SetValue(ref solteroSettings, strSolteroSettings, key, setValue);
		}
		public int GetSolteroSettings(string key, int defaultValue)
		{
			string val = GetValue(ref solteroSettings, strSolteroSettings, key, 
				Convert.ToString(defaultValue)); 
			return Convert.ToInt32(val);
		}
		public void SetSolteroSettings(string key, int setValue)
		{
			SetValue(ref solteroSettings, strSolteroSettings, key, Convert.ToString(setValue));
		}
		//Next section
		public string GetDataTransportSettings(string key, string defaultValue)
		{
			return  GetValue(ref dataTransportSettings, strDataTransportSettings, key, defaultValue);
		}
		public void SetDataTransportSettings(string key, string setValue)
		{
			SetValue(ref dataTransportSettings, strDataTransportSettings, key, setValue);
		}
		public int GetDataTransportSettings(string key, int defaultValue)
		{
			string val = GetValue(ref dataTransportSettings, strDataTransportSettings, key, 
				Convert.ToString(defaultValue)); 
			return Convert.ToInt32(val);
		}
		public void SetDataTransportSettings(string key, int setValue)
		{
			SetValue(ref dataTransportSettings, strDataTransportSettings, key, Convert.ToString(setValue));
		}
		//Next section
		public string GetOtherSettings(string key, string defaultValue)
		{
			return  GetValue(ref otherSettings, strOtherSettings, key, defaultValue);
		}
		public void SetOtherSettings(string key, string setValue)
		{
			SetValue(ref otherSettings, strOtherSettings, key, setValue);
		}
		public bool GetOtherSettings(string key, bool defaultValue)
		{
			string val = GetValue(ref otherSettings, strOtherSettings, key, 
				Convert.ToString(defaultValue)); 
			return Convert.ToBoolean(val);
		}
		public void SetOtherSettings(string key, bool setValue)
		{
			SetValue(ref otherSettings, strOtherSettings, key, Convert.ToString(setValue));
		}
		//Next section
		public string GetHiddenSettings(string key, string defaultValue)
		{
			// Unlike the other getters, this one creates neither the section nor the key, and an
			// empty stored value also falls back to the default.
			string val = GetValue(hiddenSettings, key);
			if(val.Length == 0)
			{
				val = defaultValue;
			}
			return val;
		}
		public void SetHiddenSettings(string key, string setValue)
		{
			SetValue(ref hiddenSettings, strHiddenSettings, key, setValue);
		}
		public int GetHiddenSettings(string key, int defaultValue)
		{
			// This overload does create a missing section and key with the default, unlike the
			// string overload above.
			string val = GetValue(ref hiddenSettings, strHiddenSettings, key, 
				Convert.ToString(defaultValue)); 
			return Convert.ToInt32(val);
		}
		public void SetHiddenSettings(string key, int setValue)
		{
			SetValue(ref hiddenSettings, strHiddenSettings, key, Convert.ToString(setValue));
		}
	}
}
