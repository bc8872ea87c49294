/*
 * Holds the editor-wide settings in one shared instance reached through Singleton: operation mode
 * and sub mode, the display line limit, case and node ID counters, alt tag options,
 * replacement-text markers, the selection formula tolerance and the graph view scale and offset.
 * SaveXML writes each setting as a child element carrying a value attribute under a parent element
 * the caller supplies. LoadXML reads them back from the SET element of a document, finding each by
 * element name rather than by position. Other code reads settings through the instance and draws
 * fresh case and node IDs from it, because reading CurrentCaseID or CurrentNodeID advances the
 * counter.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Xml;

namespace  Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// The implicit constructor is public, so separately created instances are possible; they share
	/// none of their fields with the one returned by Singleton.
	/// </summary>
	public class SETSettings 
	{
		/// <summary>
		/// Static, and assigned only by the first Singleton read; LoadXML uses it for the title of
		/// its error box.
		/// </summary>
		private static System.Resources.ResourceManager rm;
		private string m_FileName = "";
		/// <summary>
		/// Starts at the shared default, and LoadXML falls back to the same default when the stored
		/// value is empty.
		/// </summary>
		private int displayLines = Utilities.DisplayLines;
        // the next available unique id for cases
		private int m_CurrentCaseID = 1;
        // the next available unique id for nodes
        private int m_CurrentNodeID = 1;
		/// <summary>
		/// Alt tag defaults; LoadXML always overwrites the character, but keeps the position when
		/// the file has no position element or an empty value.
		/// </summary>
		private string m_AltTagCharacter = "$";
		private int m_AltTagPosition = 3;
        private bool m_AltTagAutoCreate;
        /// <summary>
        /// SaveXML writes one child element per entry, and LoadXML adds to this same list, skipping
        /// empty and already present names.
        /// </summary>
        private ArrayList m_QualitiesDisplayDefault = new ArrayList();
		private bool m_QualitiesDisplayAll;
		private string m_ReplacementTextTag = Utilities.ReplacementTextTag;
		private string m_ReplacementTextPeriod = Utilities.ReplacementTextPeriod;
		private string m_ReplacementTextAlt = Utilities.ReplacementTextAlt;
		private double m_SelFormulaTolerance = 0.001;
		/// <summary>
		/// A scale of 1.0 with zero offsets leaves the graph view untransformed until settings are
		/// loaded or changed.
		/// </summary>
		private double m_GraphScale = 1.0;
		private double m_GraphTranslateX;
		private double m_GraphTranslateY;
		private OperationMode mode;
		private OperationSubMode submode;
		/// <summary>
		/// The first read creates the instance, copies the thread's current culture into its UI
		/// culture, and creates the resource manager; later reads return the same instance.
		/// </summary>
		public static SETSettings Singleton
		{
			get
			{
                if (singleton == null)
                {
                    singleton = new SETSettings();
                    // Resource lookups use the UI culture, so copying the formatting culture into
                    // it makes error texts follow the same culture as number formatting.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                    rm = new System.Resources.ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", System.Reflection.Assembly.GetExecutingAssembly());
                }
                return singleton;
			}
		}
		public OperationMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}
		public OperationSubMode SubMode
		{
			get
			{
				return submode;
			}
			set
			{
				submode = value;
			}
		}
		public int DisplayLines
		{
			get
			{
				return displayLines;
			}
			set
			{
				displayLines = value;
			}
		}
        public int CurrentCaseID
        {
            get
            {
                // Post-increment: the read returns the current ID and advances the counter, so
                // with the counter at 1 two reads return 1 and 2 and leave it at 3; the setter
                // resets the next value handed out.
                return m_CurrentCaseID++;
			}
            set
            {
                m_CurrentCaseID = value;
            }
        }
        public int CurrentNodeID
        {
            get
            {
                // Same read-and-advance rule as CurrentCaseID, applied to the node counter.
                return m_CurrentNodeID++;
            }
            set
            {
                m_CurrentNodeID = value;
            }
        }
        public string FileName
		{
			get
			{
				return m_FileName;
			}
			set
			{
				m_FileName = value;
			}
		}
        public bool AltTagAutoCreate
        {
            get
            {
                return m_AltTagAutoCreate;
            }
            set
            {
                m_AltTagAutoCreate = value;
            }
        }
        public string AltTagCharacter
		{
			get
			{
				return m_AltTagCharacter;
			}
			set
			{
				m_AltTagCharacter = value;
			}
		}
		public int AltTagPosition
		{
			get
			{
				return m_AltTagPosition;
			}
			set
			{
				m_AltTagPosition = value;
			}
		}
		public bool QualitiesDisplayAll
		{
			get
			{
				return m_QualitiesDisplayAll;
			}
			set
			{
				m_QualitiesDisplayAll = value;
			}
		}
		/// <summary>
		/// The getter hands out the list itself, so callers that add or remove entries change the
		/// settings directly.
		/// </summary>
		public ArrayList QualitiesDisplayDefault
		{
			get
			{
				return m_QualitiesDisplayDefault;
			}
			set
			{
				m_QualitiesDisplayDefault = value;
			}
		}
		public string ReplacmentTextTag
		{
			get
			{
				return m_ReplacementTextTag;
			}
			set
			{
				m_ReplacementTextTag = value;
			}
		}
		public string ReplacmentTextPeriod
		{
			get
			{
				return m_ReplacementTextPeriod;
			}
			set
			{
				m_ReplacementTextPeriod = value;
			}
		}
		public string ReplacmentTextAlt
		{
			get
			{
				return m_ReplacementTextAlt;
			}
			set
			{
				m_ReplacementTextAlt = value;
			}
		}
		public double SelFormulaTolerance
		{
			get
			{
				return m_SelFormulaTolerance;
			}
			set
			{
				m_SelFormulaTolerance = value;
			}
		}
		/// <summary>
		/// Unlike the case counter, this starting value is written by SaveXML and restored by
		/// LoadXML.
		/// </summary>
		public int CaseStartID { get; set; } = 1;
		
		public double GraphScale
		{
			get
			{
				return m_GraphScale;
			}
			set
			{
				m_GraphScale = value;
			}
		}
		public double GraphTranslateX
		{
			get
			{
				return m_GraphTranslateX;
			}
			set
			{
				m_GraphTranslateX = value;
			}
		}
		public double GraphTranslateY
		{
			get
			{
				return m_GraphTranslateY;
			}
			set
			{
				m_GraphTranslateY = value;
			}
		}
		public static int Version = 5;
		public static int VersionBlankOutColVals = 3;
		public static int VersionAddModifiedCols = 4;
		
		/// <summary>
		/// The case counter is not saved, because case IDs are assigned again on each generation.
		/// </summary>
		public void SaveXML
			(XmlElement ParentElement, XmlDocument XmlDoc)
		{
			// Every element is built first and all of them are appended at the end in a fixed
			// order; LoadXML looks each one up by name, so it does not depend on that order.
			XmlElement operationModeElement = XmlDoc.CreateElement(Utilities.XMLElementOperationMode);
			operationModeElement.SetAttribute(Utilities.XMLAttributeValue, mode.ToString());
			XmlElement operationSubModeElement = XmlDoc.CreateElement(Utilities.XMLElementOperationSubMode);
			operationSubModeElement.SetAttribute(Utilities.XMLAttributeValue, submode.ToString());
			XmlElement displayLinesElement = XmlDoc.CreateElement(Utilities.XMLElementDisplayLines);
			displayLinesElement.SetAttribute(Utilities.XMLAttributeValue, displayLines.ToString());
            XmlElement currentNodeIDElement = XmlDoc.CreateElement(Utilities.XMLElementCurrentNodeID);
            // The node counter's next value is stored so that LoadXML can restore it and IDs
            // handed out after a reload continue from it rather than from 1.
            currentNodeIDElement.SetAttribute(Utilities.XMLAttributeValue, m_CurrentNodeID.ToString());
            XmlElement fileNameElement = XmlDoc.CreateElement(Utilities.XMLElementFileName);
			fileNameElement.SetAttribute(Utilities.XMLAttributeValue, m_FileName);
			XmlElement altTagAutoCreateElement = XmlDoc.CreateElement(Utilities.XMLElementAltTagAutoCreate);
			// Flags are written as the shared true and false strings; LoadXML treats any value
			// other than the true string as false.
			altTagAutoCreateElement.SetAttribute(Utilities.XMLAttributeValue, (m_AltTagAutoCreate == true)? Utilities.BoolTrue : Utilities.BoolFalse);
			XmlElement altTageCharElement = XmlDoc.CreateElement(Utilities.XMLElementAltTagCharacter);
			altTageCharElement.SetAttribute(Utilities.XMLAttributeValue, m_AltTagCharacter);
			XmlElement altTagPositionElement = XmlDoc.CreateElement(Utilities.XMLElementAltTagPosition);
			altTagPositionElement.SetAttribute(Utilities.XMLAttributeValue, m_AltTagPosition.ToString());
			XmlElement qualitiesDisplayElement = XmlDoc.CreateElement(Utilities.XMLElementQualitiesDisplay);
			// The show-all flag is an attribute on the qualities element, and each default quality
			// becomes a child element of it with a value attribute.
			qualitiesDisplayElement.SetAttribute(Utilities.XMLElementQualityDisplayAll, (m_QualitiesDisplayAll == true)? Utilities.BoolTrue:Utilities.BoolFalse);
			foreach (string s in m_QualitiesDisplayDefault) {
				XmlElement qualityElement = XmlDoc.CreateElement(Utilities.XMLElementQuality);
				qualityElement.SetAttribute(Utilities.XMLAttributeValue, s);
				qualitiesDisplayElement.AppendChild(qualityElement);
			}
			XmlElement replacementTagElement = XmlDoc.CreateElement(Utilities.XMLElementReplacementTextTag);
			replacementTagElement.SetAttribute(Utilities.XMLAttributeValue, m_ReplacementTextTag);
			XmlElement replacementPeriodElement = XmlDoc.CreateElement(Utilities.XMLElementReplacementTextPeriod);
			replacementPeriodElement.SetAttribute(Utilities.XMLAttributeValue, m_ReplacementTextPeriod);
            XmlElement replacementAltElement = XmlDoc.CreateElement(Utilities.XMLElementReplacementTextAlt);
            replacementAltElement.SetAttribute(Utilities.XMLAttributeValue, m_ReplacementTextAlt);
			XmlElement selFormulaToleranceElement = XmlDoc.CreateElement(Utilities.XMLElementSelFormulaTolerance);
			selFormulaToleranceElement.SetAttribute(Utilities.XMLAttributeValue, m_SelFormulaTolerance.ToString());
            XmlElement caseStartingIDElement = XmlDoc.CreateElement(Utilities.XMLElementCaseStartingID);
            caseStartingIDElement.SetAttribute(Utilities.XMLAttributeValue, CaseStartID.ToString());
            XmlElement graphScaleElement = XmlDoc.CreateElement(Utilities.XMLElementGraphScale);
			graphScaleElement.SetAttribute(Utilities.XMLAttributeValue, m_GraphScale.ToString());
			XmlElement graphTranslateXElement = XmlDoc.CreateElement(Utilities.XMLElementGraphTranslateX);
			graphTranslateXElement.SetAttribute(Utilities.XMLAttributeValue, m_GraphTranslateX.ToString());
			XmlElement graphTranslateYElement = XmlDoc.CreateElement(Utilities.XMLElementGraphTranslateY);
			graphTranslateYElement.SetAttribute(Utilities.XMLAttributeValue, m_GraphTranslateY.ToString());
			ParentElement.AppendChild(operationModeElement);
			ParentElement.AppendChild(operationSubModeElement);
			ParentElement.AppendChild(displayLinesElement);
			ParentElement.AppendChild(currentNodeIDElement);
			ParentElement.AppendChild(fileNameElement);
			ParentElement.AppendChild(altTagAutoCreateElement);
			ParentElement.AppendChild(altTageCharElement);
			ParentElement.AppendChild(altTagPositionElement);
			ParentElement.AppendChild(qualitiesDisplayElement);
			ParentElement.AppendChild(replacementTagElement);
			ParentElement.AppendChild(replacementPeriodElement);
            ParentElement.AppendChild(replacementAltElement);
			ParentElement.AppendChild(selFormulaToleranceElement);
            ParentElement.AppendChild(caseStartingIDElement);
            ParentElement.AppendChild(graphScaleElement);
			ParentElement.AppendChild(graphTranslateXElement);
			ParentElement.AppendChild(graphTranslateYElement);
		}
		public void LoadXML(XmlDocument XmlDoc)
		{
			try {
				// All settings sit under a top-level SET element; if it is absent, the next line
				// throws and the catch shows the message with every field still at its earlier
				// value.
				XmlNode missedOppSettingsNode = XmlDoc.SelectSingleNode("SET");
				string strVersion = Utilities.XmlGetAttribute(missedOppSettingsNode.Attributes[Utilities.XMLAttributeVersion]);
				// An empty version attribute is read as 0; text that is not a number throws and
				// goes to the catch.
				int version = 0;
				if (strVersion!= string.Empty) {
					version = Convert.ToInt32(strVersion);
				}
				// Mode
				XmlNode operationModeNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementOperationMode);
				string strMode = Utilities.XmlGetAttribute(operationModeNode.Attributes[Utilities.XMLAttributeValue]);
				// Any stored text that matches none of the listed mode names, including an empty
				// value, leaves the mode at Select.
				mode = OperationMode.Select;
				if (strMode == OperationMode.AddArc1.ToString()) {
					mode = OperationMode.AddArc1;
				} else if (strMode == OperationMode.AddArc2.ToString()) {
					mode = OperationMode.AddArc2;
				} else if (strMode == OperationMode.AddOverride.ToString()) {
					mode = OperationMode.AddOverride;
				} else if (strMode == OperationMode.AddParametric.ToString()) {
					mode = OperationMode.AddParametric;
				} else if (strMode == OperationMode.AddSelection.ToString()) {
					mode = OperationMode.AddSelection;
				} else if (strMode == OperationMode.SelectMove.ToString()) {
					mode = OperationMode.SelectMove;
				}
				// Sub mode
				XmlNode operationSubModeNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementOperationSubMode);
				string strSubMode = Utilities.XmlGetAttribute(operationSubModeNode.Attributes[Utilities.XMLAttributeValue]);
				// Only the exact AutoArc name turns auto arcs on; every other value gives
				// AutoArcOff.
				submode = OperationSubMode.AutoArcOff;
				if (strSubMode == OperationSubMode.AutoArc.ToString()) {
					submode = OperationSubMode.AutoArc;
				}
				// Display lines
				XmlNode displayLinesNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementDisplayLines);
				string strDisplayLines = Utilities.XmlGetAttribute(displayLinesNode.Attributes[Utilities.XMLAttributeValue]);
				displayLines = Utilities.DisplayLines;
				if (strDisplayLines != string.Empty) {
					displayLines = Convert.ToInt32(strDisplayLines);
				}

				
                // CurrentNodeID
                XmlNode currentNodeIDNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementCurrentNodeID);
                string strCurrentNodeID = "";
                if (currentNodeIDNode != null)
                {
                    strCurrentNodeID = Utilities.XmlGetAttribute(currentNodeIDNode.Attributes[Utilities.XMLAttributeValue]);
                }
                // A missing element or empty value restarts node numbering at 1.
                m_CurrentNodeID = 1;
                if (strCurrentNodeID != string.Empty)
                {
                    m_CurrentNodeID = Convert.ToInt32(strCurrentNodeID);
                }
				// File name
				XmlNode fileNameNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementFileName);
				// The file name, alt tag auto-create, alt tag character, mode and qualities
				// elements are read without a null check, so a file lacking one of them ends in
				// the catch, with the fields read before it already updated.
				m_FileName = Utilities.XmlGetAttribute(fileNameNode.Attributes[Utilities.XMLAttributeValue]);
				XmlNode altTagAutoCreateNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementAltTagAutoCreate);
				m_AltTagAutoCreate = Utilities.XmlGetAttribute(altTagAutoCreateNode.Attributes[Utilities.XMLAttributeValue]) == Utilities.BoolTrue;
				// Alt tag character
				XmlNode altTagCharNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementAltTagCharacter);
				m_AltTagCharacter = Utilities.XmlGetAttribute(altTagCharNode.Attributes[Utilities.XMLAttributeValue]);
				XmlNode altTagPosNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementAltTagPosition);
				string strAltTagPos = "";
                if (altTagPosNode != null)
                {
                    strAltTagPos = Utilities.XmlGetAttribute(altTagPosNode.Attributes[Utilities.XMLAttributeValue]);
                }
                // With no stored position the current value is kept, which is 3 on a fresh
                // instance.
                if (strAltTagPos != string.Empty) {
					m_AltTagPosition = Convert.ToInt32(strAltTagPos);
				}
				// Qualities to display
				XmlNode qualitiesDisplayNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementQualitiesDisplay);
				m_QualitiesDisplayAll = Utilities.XmlGetAttribute(qualitiesDisplayNode.Attributes[Utilities.XMLElementQualityDisplayAll]) == Utilities.BoolTrue;
				// Names are added to the existing list; an empty name or one already present is
				// skipped, so loading the same file twice leaves no duplicate entries.
				foreach (XmlNode childNode in qualitiesDisplayNode.ChildNodes) {
					string quality = Utilities.XmlGetAttribute(childNode.Attributes[Utilities.XMLAttributeValue]);
					if (quality != string.Empty) {
						if (!QualitiesDisplayDefault.Contains(quality)) {
							QualitiesDisplayDefault.Add(quality);
						}
					}
				}
				// Replacement text options
				XmlNode replacementTagNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementReplacementTextTag);
				// When the element is absent the marker keeps its current value, which starts as
				// the shared default.
				if (replacementTagNode != null) {
					m_ReplacementTextTag = Utilities.XmlGetAttribute(replacementTagNode.Attributes[Utilities.XMLAttributeValue]);
				}
				XmlNode replacementPeriodNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementReplacementTextPeriod);
				if (replacementPeriodNode != null) {
					m_ReplacementTextPeriod = Utilities.XmlGetAttribute(replacementPeriodNode.Attributes[Utilities.XMLAttributeValue]);
				}
				// Older versions may not have this node - to be compatible with files without the node test for this first
				if (missedOppSettingsNode.InnerXml.IndexOf(Utilities.XMLElementReplacementTextAlt) != -1) {
					XmlNode replacementAltNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementReplacementTextAlt);
					if (replacementAltNode != null) {
                        m_ReplacementTextAlt = Utilities.XmlGetAttribute(replacementAltNode.Attributes[Utilities.XMLAttributeValue]);
                    }
				}
				// Tolerance
				XmlNode selFormulaToleranceNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementSelFormulaTolerance);
				// A missing element or empty value keeps the current tolerance, 0.001 on a fresh
				// instance.
				string selFormulaTolerance = "";
                if (selFormulaToleranceNode != null)
                {
                    selFormulaTolerance = Utilities.XmlGetAttribute(selFormulaToleranceNode.Attributes[Utilities.XMLAttributeValue]);
                }
                if (selFormulaTolerance != string.Empty) {
					m_SelFormulaTolerance = Convert.ToDouble(selFormulaTolerance);
				}
                // CaseStartID
                XmlNode caseStartingIDNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementCaseStartingID);
                string caseStartingID = "";
                if (caseStartingIDNode != null)
                {
                    caseStartingID = Utilities.XmlGetAttribute(caseStartingIDNode.Attributes[Utilities.XMLAttributeValue]);
                }
                if (caseStartingID != string.Empty)
                {
                    // The case starting ID keeps its current value, 1 on a fresh instance, unless
                    // a non-empty stored value is found.
                    CaseStartID = Convert.ToInt32(caseStartingID);
                }
				// Graph scale
				XmlNode graphScaleNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementGraphScale);
				// Scale and offsets are each optional; a missing element or empty value keeps the
				// current value.
				if (graphScaleNode != null) {
					string graphScale = Utilities.XmlGetAttribute(graphScaleNode.Attributes[Utilities.XMLAttributeValue]);
					if (graphScale != string.Empty) {
						m_GraphScale = Convert.ToDouble(graphScale);
					}
				}
				XmlNode graphTranslateXNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementGraphTranslateX);
				if (graphTranslateXNode != null) {
					string graphTranslateX =  Utilities.XmlGetAttribute(graphTranslateXNode.Attributes[Utilities.XMLAttributeValue]);
					if (graphTranslateX != string.Empty) {
						m_GraphTranslateX = Convert.ToDouble(graphTranslateX);
					}
				}
				XmlNode graphTranslateYNode = missedOppSettingsNode.SelectSingleNode(Utilities.XMLElementGraphTranslateY);
				if (graphTranslateYNode != null) {
					string graphTranslateY =  Utilities.XmlGetAttribute(graphTranslateYNode.Attributes[Utilities.XMLAttributeValue]);
					if (graphTranslateY != string.Empty) {
						m_GraphTranslateY = Convert.ToDouble(graphTranslateY);
					}
				}
			} catch (Exception e) {
				// Any failure while reading, such as a missing required element or text that does
				// not convert to a number, is reported in a message box instead of being rethrown.
				MessageBox.Show(e.Message, rm.GetString("ErrorLoadingSettings"));
			}
		}
		private static SETSettings singleton = null;
	}
}
