using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Xml;
using Belnelia.SupplyChain.PIMS.PimsSET.Ex;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
    /// <summary>
    /// Summary description for ScenarioGraph.
    /// This is the main data class for the Scenario Evaluation Tool
    /// It contains both the nodes and the arcs used in the tree
    /// </summary>
    public class ScenarioGraph
    {
        // Variables and constructors    
        private ArrayList ScenarioNodeList;
        private ArrayList ScenarioArcList;
        public GetDataCallback GetDataCall;
        public CheckFormulaCallback CheckFormulaCall;

        /// <summary>
        /// The parent panel. This is used to call invalidate when nodes are removed
        /// </summary>
        public FlickerFreePanel panelParent;

        /// <summary>
        /// Colors for drawing the scroll bars
        /// </summary>
        private System.Drawing.Brush ScrollBarCapBrush;

        private System.Drawing.Brush ScrollBarLightBorderBrush;
        private System.Drawing.Brush ScrollBarDarkBorderBrush;
        private System.Drawing.Brush ScrollBarMiddleBrush;
        private System.Drawing.Pen ScrollBarArrowPen;
        
        private const int ErrorFactorPanelSize = 4;

        private static ResourceManager rm;

        /// <summary>
        /// Constructor. Initializes the lists.
        /// </summary>
        /// <param name="PanelParent">The panel that the graph is drawn in. This is used to refresh the drawing.</param>
        public ScenarioGraph(FlickerFreePanel PanelParent)
        {
            // The UI culture is made to match the current culture, so that resource strings follow
            // the user's regional setting.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            // The resource manager is static but is replaced by every constructor call, so all
            // graphs share the one created last.
            rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings",
                    System.Reflection.Assembly.GetExecutingAssembly());
            ScenarioNodeList = new ArrayList();
            ScenarioArcList = new ArrayList();
            panelParent = PanelParent;
            ScrollBarCapBrush = new SolidBrush(Utilities.ColorScrollBarCap);
            ScrollBarLightBorderBrush = new SolidBrush(Utilities.ColorScrollBarLightBorder);
            ScrollBarDarkBorderBrush = new SolidBrush(Utilities.ColorScrollBarDarkBorder);
            ScrollBarMiddleBrush = new SolidBrush(Utilities.ColorScrollBarMiddle);
            ScrollBarArrowPen = new Pen(Utilities.ColorScrollBarArrow);
        }

        /// <summary>
        /// Get-only property allowing access to the list of scenario nodes.
        /// </summary>
        public IList ScenarioNodes
        {
            get { return ScenarioNodeList; }
        }
        
        /// <summary>
        /// Get-only property allowing access to the list of scenario arcs.
        /// </summary>
        public IList ScenarioArcs
        {
            get { return ScenarioArcList; }
        }
        
        /// <summary>
        /// Clear the lists (Nodes and Arcs)
        /// </summary>
        public void Clear()
        {
            ScenarioNodeList.Clear();
            ScenarioArcList.Clear();
        }
        
        #region general properties
        /// <summary>
        /// Read-only property that returns true if Mutiple Executions are needed (for multiple evaluation nodes).
        /// </summary>
        public bool NeedMultipleExecutions
        {
            get
            {
                bool bNeed = false;
                
                foreach (ScenarioNode Node in ScenarioNodeList)
                {
                    if (Node is ScenarioNodeEvaluation)
                    {
                                // The graph needs multiple executions only when some evaluation
                                // node feeds an end node whose generate flag is set. The first
                                // such node found decides the result.
                                foreach (ScenarioArc arc in Node.GetArcsOut)
                                {
                                    ScenarioNode NextNode = arc.EndNode;
                                    if (NextNode.GetGenerate) return true;

                                }
                    }
                }
                return bNeed;
            }
        }
        /// <summary>
        /// This property contains, at read only the maximum Z value of any node in the graph.
        /// This is used to decide what the Z-Order of a new node will be.
        /// </summary>
        public double MaxZ
        {
            get
            {
                // This sentinel is returned unchanged when the list is empty, so the first node
                // added sits just above it.
                double iMaxZ = -9999999999;
                foreach (ScenarioNode Node in ScenarioNodeList)
                    iMaxZ = Math.Max(iMaxZ, Node.Z);
                return iMaxZ;
            }
        }
        
        /// <summary>
        /// Read-only property that returns true if the graph has a base case node.
        /// </summary>
        public bool CaseNodePresent
        {
            get{if (GetCaseNode() != null) return true; else return false;}
        }
        
        /// <summary>
        /// Method that returns the case node (reference) if the graph contains one.
        /// </summary>
        /// <returns>The case node reference.</returns>
        public ScenarioCaseNode GetCaseNode()
        {
            foreach (ScenarioNode Node in ScenarioNodeList)
                if (Node is ScenarioCaseNode) return (ScenarioCaseNode)Node;
            return null;
        }
        #endregion
        
        #region object adding and removing
        /// <summary>
        /// Method that adds a new node to the graph.
        /// The two methods should not be used. Rather, ScenarioNodeFactory.GetNode should be used.
        /// </summary>
        /// <param name="NewNode">The node to add.</param>
        /// <returns>Whether the node was added successfully.</returns>
        public bool AddScenarioNode(ScenarioNode NewNode)
        {
            // Only one starting case is allowed. A second case node is rejected with a message
            // box, so this method shows UI as well as returning false.
            if (NewNode is ScenarioCaseNode && CaseNodePresent)
            {
                System.Windows.Forms.MessageBox.Show(ScenarioGraph.rm.GetString("OnlyOneStartingCaseAllowed"), ScenarioGraph.rm.GetString("ErrorAddingCase"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // A null node or one already in the list is rejected without a message. Because the
            // case-node test above runs first, the type check there is reached even for
            // duplicates.
            if (NewNode == null || ScenarioNodeList.Contains(NewNode))
                return false;
            // Each added node is placed above every existing node in Z order. With nodes at Z 3
            // and 5 and IncrementZ 1, the new node gets Z 6; in an empty graph it gets -9999999999
            // plus the increment.
            NewNode.Z = MaxZ + Utilities.IncrementZ;
            ScenarioNodeList.Add(NewNode);
            return true;
        }
        
        /// <summary>
        /// Method that creates and then adds a new node to the graph.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="z">The z-order.</param>
        /// <returns>Whether the new node was added successfully.</returns>
        public ScenarioNode AddScenarioNode(float x, float y, float z)
        {
            ScenarioNode iNewNode = new ScenarioNode(x, y, z, this);
            if (!AddScenarioNode(iNewNode)) return null;
            return iNewNode;
        }
        
        /// <summary>
        /// Method that adds the new case node to the graph.
        /// Also calls AddScenarioNode.
        /// Deprecated.
        /// </summary>
        /// <param name="NewNode">The node to add.</param>
        /// <param name="CaseNumber">The case number.</param>
        /// <param name="CaseDescription">A description for the case.</param>
        /// <param name="GetData">Callback function used to get XML for a case.</param>
        /// <returns>Whether the node was sucessfully added.</returns>
        public bool AddScenarioCaseNode(ScenarioCaseNode NewNode, int CaseNumber, string CaseDescription, GetDataCallback GetData)
        {
            NewNode.CaseNumber = CaseNumber;
            NewNode.CaseDescription = CaseDescription;
            NewNode.GetDataHandler = GetData;
            GetDataCall = GetData;
            return AddScenarioNode(NewNode);
        }
        
        /// <summary>
        /// Method that adds a new arc to the graph.
        /// Will throw an exception if the arc is circular with a node that is already in the graph, or if the arc contains nodes that are not part of the graph.
        /// The two methods should not be used. Rather, ScenarioArcFactory.GetArc should be used.
        /// </summary>
        /// <param name="NewArc">The arc to add</param>
        /// <returns>Whether the arc was added successfully</returns>
        public bool AddScenarioArc(ScenarioArc NewArc)
        {
            if (NewArc == null || ScenarioArcList.Contains(NewArc))
                return false;
            // The cycle check runs after the arc is linked, so IsCircular sees the graph as it
            // would be with the new arc in place.
            if (NewArc.StartNode.IsCircular())
            {
                // The arc's constructor has evidently already linked it into both nodes' arc
                // lists, so each rejection path unlinks it from both before throwing; otherwise
                // the rejected arc would stay attached to the nodes while missing from the graph's
                // arc list.
                NewArc.StartNode.GetArcsOut.Remove(NewArc);
                NewArc.EndNode.GetArcsIn.Remove(NewArc);
                throw new System.ArgumentException(rm.GetString("CannotAddArcThatWillCreateCircularRelationship"));
            }
            if (!ScenarioNodeList.Contains(NewArc.StartNode) || !ScenarioNodeList.Contains(NewArc.EndNode))
            {
                NewArc.StartNode.GetArcsOut.Remove(NewArc);
                NewArc.EndNode.GetArcsIn.Remove(NewArc);
                throw new System.ArgumentException(rm.GetString("CannotAddArcIfExtremityNodesNotInGraph"));
            }
            if (NewArc.StartNode is ScenarioNodeEvaluation && NewArc.EndNode is ScenarioNodeEvaluation)
            {
                NewArc.StartNode.GetArcsOut.Remove(NewArc);
                NewArc.EndNode.GetArcsIn.Remove(NewArc);
                throw new System.ArgumentException(rm.GetString("CannotAddArcToConnectTwoEvaluationNodes"));
            }
            else if (NewArc.EndNode is ScenarioNodeEvaluation && NewArc.EndNode.DoesAncestorsHaveEvaluationNode(NewArc.StartNode))
            {
                NewArc.StartNode.GetArcsOut.Remove(NewArc);
                NewArc.EndNode.GetArcsIn.Remove(NewArc);
                throw new System.ArgumentException(rm.GetString("CannotAddArcToConnectEvaluationNodesInSameBranch"));
            }
            else
            {
                // The arc is given the graph's current formula check callback when it is added, so
                // arcs added before CheckFormulaCall was set keep whatever handler they already
                // had.
                NewArc.CheckFormulaHandler = CheckFormulaCall;
                ScenarioArcList.Add(NewArc);
                return true;
            }
        }
        
        /// <summary>
        /// Method that creates then adds a new arc to the graph.
        /// Will throw an exception if the arc is circular with a node that is already in the graph, or if the arc contains nodes that are not part of the graph.
        /// </summary>
        /// <param name="StartNode">The beggining node</param>
        /// <param name="EndNode">The ending node</param>
        /// <returns>Whether the addition was successful</returns>
        public ScenarioArc AddScenarioArc(ScenarioNode StartNode, ScenarioNode EndNode)
        {
            ScenarioArc iNewArc = new ScenarioArc(StartNode, EndNode);
            if (!AddScenarioArc(iNewArc)) return null;
            return iNewArc;
        }
        
        /// <summary>
        /// Method that creates then adds a new arc to the graph.
        /// Will throw an exception if the arc is circular with a node that is already in the graph, or if the arc contains nodes that are not part of the graph.
        /// </summary>
        /// <param name="StartNode">The beggining node</param>
        /// <param name="EndNode">The ending node</param>
        /// <param name="ArcType">The type of the arc</param>
        /// <returns>Whether the addition was successful</returns>
        public ScenarioArc AddScenarioArc(ScenarioNode StartNode, ScenarioNode EndNode, ScenarioArcType ArcType)
        {
            ScenarioArc iNewArc = new ScenarioArc(StartNode, EndNode);
            iNewArc.ArcType = ArcType;
            if (!AddScenarioArc(iNewArc)) return null;
            return iNewArc;
        }
        
        /// <summary>
        /// Method that removes a node from the graph. All arcs to and from the node are also removed.
        /// The two methods should not be used. Rather, ScenarioGraph.RemoveScenarioObject should be used.
        /// </summary>
        /// <param name="NodeToRemove">The node to remove.</param>
        /// <returns>Whether the removal was successful</returns>
        public bool RemoveScenarioNode(ScenarioNode NodeToRemove)
        {
            if (NodeToRemove == null) return false;
            try
            {
                // Each attached arc is unlinked from the node at its other end and dropped from
                // the graph's arc list, but it is left in this node's own lists. That does no harm
                // because the node itself is removed next.
                foreach (ScenarioArc Arc in NodeToRemove.GetArcsIn)
                {
                    Arc.StartNode.GetArcsOut.Remove(Arc);
                    ScenarioArcList.Remove(Arc);
                }
                foreach (ScenarioArc Arc in NodeToRemove.GetArcsOut)
                {
                    Arc.EndNode.GetArcsIn.Remove(Arc);
                    ScenarioArcList.Remove(Arc);
                }
                // Any exception thrown while unlinking is caught and reported as false, so a
                // partial removal can leave some arcs already removed.
                ScenarioNodeList.Remove(NodeToRemove);
            }
            catch
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Method that removes an arc from the graph.
        /// The two methods should not be used. Rather, ScenarioGraph.RemoveScenarioObject should be used.
        /// </summary>
        /// <param name="ArcToRemove">The arc to remove.</param>
        /// <returns>Whether the removal was successful</returns>
        public bool RemoveScenarioArc(ScenarioArc ArcToRemove)
        {
            if (ArcToRemove == null) return false;
            try
            {
                ScenarioArcList.Remove(ArcToRemove);
                ArcToRemove.StartNode.GetArcsOut.Remove(ArcToRemove); 
                ArcToRemove.EndNode.GetArcsIn.Remove(ArcToRemove);
                panelParent.Invalidate();
            }
            catch
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Method that removes the current object (node or arc) from the graph.
        /// </summary>
        /// <param name="CurrentObject">The object to remove.</param>
        /// <returns>Whether the removal was successful.</returns>
        public bool RemoveScenarioObject(ISelectableScenarioObject CurrentObject)
        {
            if (CurrentObject == null) return false;
            if (CurrentObject is ScenarioNode)
            {
                
                // The starting case can never be removed through this method; the user is told
                // why.
                if (CurrentObject is ScenarioCaseNode)
                {
                    System.Windows.Forms.MessageBox.Show(ScenarioGraph.rm.GetString("CanNotRemoveBaseCase"));
                    return false;
                }
                return RemoveScenarioNode((ScenarioNode)CurrentObject);
            }
            else if (CurrentObject is ScenarioArc)
                return RemoveScenarioArc((ScenarioArc)CurrentObject);
            return false;
        }
        #endregion
        
        #region object drawing and retrieval
        /// <summary>
        /// Method that draws the graph.
        /// Iterates through nodes and arcs in a sorted list (by Z order) and calls the draw method of each.
        /// </summary>
        /// <param name="g">The graphics to draw in.</param>
        public void DrawGraph(Graphics g)
        {
            foreach (Object obj in GetSortedObjectList())
            {
                if (obj is ScenarioNode) 
                    ((ScenarioNode)obj).DrawNode(g);
                else if (obj is ScenarioArc)
                    ((ScenarioArc)obj).DrawArc(g);
            }
            // The scroll bars are drawn after every node and arc, so they stay above the graph.
            DrawScrollBars(g, panelParent.Size);
        }
        
        /// <summary>
        /// Method that returns a list of both nodes and arcs, sorted by Z-order.
        /// </summary>
        /// <returns>The Sorted ArrayList</returns>
        public ArrayList GetSortedObjectList()
        {
            ArrayList iSortedList = new ArrayList();
            foreach (ScenarioNode Node in ScenarioNodes)
                iSortedList.Add(Node);
            foreach(ScenarioArc Arc in ScenarioArcs)
                iSortedList.Add(Arc);
            // The sort relies on the IComparable implementations of the nodes and arcs, which
            // order nodes and arcs together by Z, so items drawn later appear on top.
            iSortedList.Sort();
            return iSortedList;
        }
        
        /// <summary>
        /// Method that returns the ScenarioObject that is at the (X, Y) coordinates passed.
        /// Goes through objects in reverse sorted order to find the one with the hightest Z order.
        /// </summary>
        /// <param name="X">The X coordinate.</param>
        /// <param name="Y">The Y coordinate.</param>
        /// <returns>The object (or null)</returns>
        public ISelectableScenarioObject GetNodeByPostion(double X, double Y)
        {
            // compensate for magnifying
            X = (X - SETSettings.Singleton.GraphTranslateX) / SETSettings.Singleton.GraphScale;
            // The click position is converted from panel pixels into graph coordinates by undoing
            // the translation and then the scale. For example, with TranslateX 100 and Scale 2, a
            // click at X 300 maps to X 100.
            Y = (Y - SETSettings.Singleton.GraphTranslateY) / SETSettings.Singleton.GraphScale;

            ArrayList alOrdered = GetSortedObjectList();
            // The search walks the list from the highest Z down and returns the first hit.
            for (int i = alOrdered.Count - 1; i >= 0; i--)
            {
                ISelectableScenarioObject OwnObject = (ISelectableScenarioObject)alOrdered[i];
                if (OwnObject.WithinBounds(X, Y))
                    return OwnObject;
            }
            return null;
        }
        
        /// <summary>
        /// Method that returns a node by its ID
        /// </summary>
        /// <param name="ID">The ID of the node.</param>
        /// <returns>The node, or null if not found.</returns>
        public ScenarioNode GetNodeByID(int ID)
        {
            foreach (ScenarioNode Node in ScenarioNodes)
                if (Node.NodeID == ID) return Node;
            return null;
        }

        /// <summary>
        /// Method that returns the next object (in the sorted object list) after the passed object.
        /// Used to select an object by tabbing through the graph.
        /// </summary>
        /// <param name="CurrentObject">The current object.</param>
        /// <returns>The next object.</returns>
        public ISelectableScenarioObject GetNextScenarioObject(ISelectableScenarioObject CurrentObject)
        {
            // Tabbing walks all the nodes in list order, then all the arcs, then wraps round to
            // the start. With nothing selected, it starts at the first node, or at the first arc
            // if there are no nodes.
            if (CurrentObject is ScenarioNode)
            {
                int CurrentIndex = ScenarioNodes.IndexOf(CurrentObject);
                if (CurrentIndex >= 0)
                {
                    if (CurrentIndex >= ScenarioNodes.Count - 1)
                    {
                        if (ScenarioArcs.Count > 0)
                            return (ScenarioArc)ScenarioArcs[0];
                        else
                            return (ScenarioNode)ScenarioNodes[0];
                    }
                    else
                        return (ScenarioNode)ScenarioNodes[CurrentIndex + 1];
                }
            }
            else if (CurrentObject is ScenarioArc)
            {
                int CurrentIndex = ScenarioArcs.IndexOf(CurrentObject);
                if (CurrentIndex >= 0)
                {
                    if (CurrentIndex >= ScenarioArcs.Count - 1)
                    {
                        if (ScenarioNodes.Count > 0)
                            return (ScenarioNode)ScenarioNodes[0];
                        else
                            return (ScenarioArc)ScenarioArcs[0];
                    }
                    else
                        return (ScenarioArc)ScenarioArcs[CurrentIndex + 1];
                }
            }
            else
            {
                if (ScenarioNodes.Count > 0)
                    return (ScenarioNode)ScenarioNodes[0];
                else if (ScenarioArcs.Count > 0)
                    return (ScenarioArc)ScenarioArcs[0];
            }
            return null;
        }

        /// <summary>
        /// Method that returns the previous object (in the sorted object list) before the passed object.
        /// Used to select an object by tabbing through the graph.
        /// </summary>
        /// <param name="CurrentObject">The current object.</param>
        /// <returns>The previous object.</returns>
        public ISelectableScenarioObject GetPreviousScenarioObject(ISelectableScenarioObject CurrentObject)
        {
            // Tabbing backward mirrors GetNextScenarioObject. With nothing selected, it starts at
            // the last arc, or at the last node if there are no arcs.
            if (CurrentObject is ScenarioNode)
            {
                int CurrentIndex = ScenarioNodes.IndexOf(CurrentObject);
                // IndexOf returns -1 when the object is not found, which passes this test. The
                // code then takes the branch that wraps to the last arc or the last node.
                if (CurrentIndex < ScenarioNodes.Count)
                {
                    if (CurrentIndex <= 0)
                    {
                        if (ScenarioArcs.Count > 0)
                            return (ScenarioArc)ScenarioArcs[ScenarioArcs.Count - 1];
                        else
                            return (ScenarioNode)ScenarioNodes[ScenarioNodes.Count - 1];
                    }
                    else
                        return (ScenarioNode)ScenarioNodes[CurrentIndex - 1];
                }
            }
            else if (CurrentObject is ScenarioArc)
            {
                int CurrentIndex = ScenarioArcs.IndexOf(CurrentObject);
                if (CurrentIndex < ScenarioArcs.Count)
                {
                    if (CurrentIndex <= 0)
                    {
                        if (ScenarioNodes.Count > 0)
                            return (ScenarioNode)ScenarioNodes[ScenarioNodes.Count - 1];
                        else
                            return (ScenarioArc)ScenarioArcs[ScenarioArcs.Count - 1];
                    }
                    else
                        return (ScenarioArc)ScenarioArcs[CurrentIndex - 1];
                }
            }
            else
            {
                if (ScenarioArcs.Count > 0)
                    return (ScenarioArc)ScenarioArcs[ScenarioArcs.Count - 1];
                else if (ScenarioNodes.Count > 0)
                    return (ScenarioNode)ScenarioNodes[ScenarioNodes.Count - 1];
            }
            return null;
        }
        #endregion
        
        #region xml conversion

        /// <summary>
        /// Converts the scenario graph to case XML for submitting runs.
        /// </summary>
        /// <returns>The case XML.</returns>
        public string GetCaseXMLForRuns()
        {
            string caseXML = ConvertScenariosToCaseXML();
            if (NeedMultipleExecutions)
            {
                // Stage1 runs only when multiple executions are needed; otherwise the plain case
                // XML is returned as it is.
                caseXML = CaseFileProcessor.Stage1(caseXML);
            }
            return caseXML;
        }

        /// <summary>
        /// The XML used in pims to store a set of independent cases
        /// Convert the current graph to a single XML DOM
        /// </summary>
        /// <returns>The case XML.</returns>
        public string ConvertScenariosToCaseXML()
        {
            // check to see if we need to start at a specific case id
            if (SETSettings.Singleton.CaseStartID > 0)
            {
                SETSettings.Singleton.CurrentCaseID = SETSettings.Singleton.CaseStartID;
            }
            else
            {
                SETSettings.Singleton.CurrentCaseID = 1;
            }

            // The node depth starts at zero for the case node.
            const int ids = 0;
            
            XmlDocument iDoc = new XmlDocument();
            XmlElement iRoot = iDoc.CreateElement(Utilities.XMLElementCases);
            iRoot.SetAttribute(Utilities.XMLElementFileName, SETSettings.Singleton.FileName);
            iDoc.PrependChild(iRoot);
            // The NeedMultipleExecutions flag is recorded on the root element so that later stages
            // can read it from the XML.
            iRoot.SetAttribute(Utilities.XMLElementNeedMultipleExecutions, (NeedMultipleExecutions ? Utilities.BoolTrue : Utilities.BoolFalse));

            ScenarioNode iCaseNode = GetCaseNode();
            // A graph with no case node produces only the empty cases root element.
            if (iCaseNode != null)
            {
                // IDS is passed by value here so that at each use idns equals zero
                iCaseNode.GenerateCaseXMLNode(ids, iRoot, iDoc);
            }
            return iDoc.InnerXml;
        }

        public string UpdateEvaluationNodeCaseXMLWithSolutionActivities(string orgCaseXML, string connectionString)
        {
            string updatedCaseXML = string.Empty;

            // A null or empty input skips Stage2. Any failure is shown in a message box, and in
            // both cases an empty string is returned.
            try
            {
                if (!string.IsNullOrEmpty(orgCaseXML))
                {
                    updatedCaseXML = CaseFileProcessor.Stage2(orgCaseXML, connectionString);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return updatedCaseXML;
        }
        #endregion
        
        #region saving/loading
        /// <summary>
        /// Method to save the graph to a file.
        /// </summary>
        /// <param name="FileName">The name of the file.</param>
        /// <param name="Width">The width of the current window.</param>
        /// <param name="Height">The height of the current window.</param>
        public void SaveScenario(string FileName, int Width, int Height) 
        {
            // make sure we use en-US to prevent internationalization issues
            CultureInfo oldCi = Thread.CurrentThread.CurrentCulture;
            CultureInfo ci = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = ci;

            XmlDocument iDoc = new XmlDocument();
            XmlElement iRoot = iDoc.CreateElement(Utilities.XMLElementSET);
            iRoot.SetAttribute(Utilities.XMLAttributeVersion, SETSettings.Version.ToString() );
            iRoot.SetAttribute(Utilities.XMLAttributeWidth, Width.ToString());
            iRoot.SetAttribute(Utilities.XMLAttributeHeight, Height.ToString());
            iDoc.AppendChild(iRoot);
            // Settings are written before the nodes, and the nodes before the arcs. Loading reads
            // them back in that order, and the arcs refer to their nodes by ID.
            SETSettings.Singleton.SaveXML(iRoot, iDoc);
            foreach (ScenarioNode Node in ScenarioNodeList)
                Node.SaveXML(iRoot, iDoc);
            foreach (ScenarioArc Arc in ScenarioArcList)
                Arc.SaveXML(iRoot, iDoc);
            // The writer is closed and the culture restored even when writing fails.
            try
            {
                using (StreamWriter iSW = new StreamWriter(FileName))
                    iSW.Write(iDoc.InnerXml);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldCi;
            }
        }
        
        /// <summary>
        /// Method to load the information from the file passed as a new graph.
        /// </summary>
        /// <param name="FileName">The name of the file.</param>
        /// <param name="Width">The width of the window from when the scenario was saved.</param>
        /// <param name="Height">The Height of the window from when the scenario was saved.</param>
        public bool LoadScenario(string FileName, out int Width, out int Height)
        {
            // Width and Height stay 0 when their attributes are missing or empty, or when loading
            // fails. Returns false when loading failed.
            Width = Height = 0;
            bool loaded = false;
            // make sure we use en-US to prevent internationalization issues
            CultureInfo oldCi = Thread.CurrentThread.CurrentCulture;
            CultureInfo ci = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = ci;
            // Every failure in this block, including a missing root, a bad attribute or an arc
            // that is rejected, is shown in a message box. The nodes loaded up to that point are
            // kept.
            try
            {
                XmlDocument iDoc = new XmlDocument();
                iDoc.Load(FileName);
                XmlNode RootNode = iDoc.SelectSingleNode(Utilities.XMLElementSET); // SelectSingleNode("Scenario") does not work, the root is named SET
                string Version = Utilities.XmlGetAttribute(RootNode.Attributes[Utilities.XMLAttributeVersion]);
                string WidthString = Utilities.XmlGetAttribute(RootNode.Attributes[Utilities.XMLAttributeWidth]);
                string HeightString = Utilities.XmlGetAttribute(RootNode.Attributes[Utilities.XMLAttributeHeight]);
                if (WidthString != null && WidthString != string.Empty)
                    Width = Convert.ToInt32(WidthString);
                if (HeightString != null && HeightString != string.Empty)
                    Height = Convert.ToInt32(HeightString);
                // Files whose version is exactly "1" have no execution-logic element on their
                // arcs, so that element is read only for other versions.
                string Version1 = "1";

                SETSettings.Singleton.LoadXML(iDoc);
                ScenarioNodes.Clear();
                XmlNodeList NodeList = iDoc.SelectNodes("SET/Node");
                foreach(XmlNode iNode in NodeList)
                {
                    // The rule allowing only one case node still applies here through
                    // AddScenarioNode, so a file with two case nodes shows the error dialog and
                    // keeps only the first.
                    ScenarioNode NewNode = ScenarioNode.CreateScenarioNodeFromXML(iNode, this);
                    if (NewNode is ScenarioCaseNode)
                    {
                        ScenarioCaseNode node = (ScenarioCaseNode)NewNode;
                        // Case nodes loaded from file get the graph's current data callback, so
                        // GetDataCall must be set before loading.
                        node.GetDataHandler = GetDataCall;
                    }
                    AddScenarioNode(NewNode);
                }
                ScenarioArcs.Clear();
                XmlNodeList ArcList = iDoc.SelectNodes("SET/Arc");
                foreach (XmlNode iNode in ArcList)
                {
                    // Arcs refer to their end nodes by saved node ID, so all nodes must be loaded
                    // before any arc is created.
                    ScenarioNode StartNode = GetNodeByID(Convert.ToInt32(Utilities.XmlGetAttribute(iNode.SelectSingleNode(Utilities.XMLElementNodeFrom).Attributes[Utilities.XMLAttributeID])));
                    ScenarioNode EndNode = GetNodeByID(Convert.ToInt32(Utilities.XmlGetAttribute(iNode.SelectSingleNode(Utilities.XMLElementNodeTo).Attributes[Utilities.XMLAttributeID])));
                    ScenarioArcType ArcType = Utilities.GetArcTypeByString(Utilities.XmlGetAttribute(iNode.Attributes[Utilities.XMLAttributeArcType]));
                    ScenarioArc Arc = AddScenarioArc(StartNode, EndNode, ArcType);
                    if (!Version.Equals(Version1))
                    {
                        XmlNode ExecutionLogic = iNode.SelectSingleNode(Utilities.XMLElementExecuteLogic);
                        Arc.UseExecutionLogic = (Utilities.XmlGetAttribute(ExecutionLogic.Attributes[Utilities.XMLAttributeGenerate]) == Utilities.BoolTrue) ? true : false;
                        Arc.ExecutionLogic = Utilities.XmlGetAttribute(ExecutionLogic.Attributes[Utilities.XMLElementFormula]);
                    }
                }
                foreach (ScenarioNode Node in ScenarioNodes)
                {
                    Node.sVersion = Version;
                    // Nodes are refreshed only after every node and arc exists, because the
                    // refresh builds the objects from the whole document.
                    Node.RefreshScenarioNode(iDoc); // after all nodes node and arcs were created in XML then create dot net object from them
                }
                int iMaxID = 0;
                foreach (ScenarioNode Node in ScenarioNodes)
                {
                    Node.IsChanged = true;
                    iMaxID = Math.Max(iMaxID, Node.NodeID);
                }
                // New nodes get IDs above every loaded ID. For example, with loaded IDs 1, 4 and
                // 7, the next ID is 8.
                SETSettings.Singleton.CurrentNodeID = iMaxID + 1;
                loaded = true;
            }
            catch (Exception Ex)
            {
                System.Windows.Forms.MessageBox.Show(Ex.Message);
            }
            Thread.CurrentThread.CurrentCulture = oldCi;
            return loaded;
        }
        #endregion
        
        /// <summary>
        /// Method that removes the alternative tags of all nodes in the graph.
        /// </summary>
        public void RemoveAltTags()
        {
            foreach (ScenarioNode Node in ScenarioNodes)
                Node.RemoveAltTags();
            panelParent.Invalidate();
        }
        
        #region scrolling
        /// <summary>
        /// Method that returns a given bound of all the nodes in the graph.
        /// </summary>
        private int GetBound(BoundPosition Position)
        {
            // In an empty graph the bounds stay at these extremes, with Left at int.MaxValue and
            // Right at int.MinValue, and no scroll bar is reported as needed.
            int NLeft = int.MaxValue;
            int NRight = int.MinValue;
            int NTop = int.MaxValue;
            int NBottom = int.MinValue;
            foreach (ScenarioNode Node in ScenarioNodes)
            {
                NLeft = Math.Min(NLeft, Convert.ToInt32(Node.X));
                // Node coordinates are rounded to int before the bounds are compared, while width
                // and height are added unrounded.
                NRight = Math.Max(NRight, Convert.ToInt32(Node.X) + Node.Width);
                NTop = Math.Min(NTop, Convert.ToInt32(Node.Y));
                NBottom = Math.Max(NBottom, Convert.ToInt32(Node.Y) + Node.Height);
            }
            if (Position == BoundPosition.Left)
                return NLeft;
            else if (Position == BoundPosition.Right)
                return NRight;
            else if (Position == BoundPosition.Top)
                return NTop;
            else
                return NBottom;
        }
        
        /// <summary>
        /// Left bound of all nodes in the graph.
        /// </summary>
        public int Left
        {
            get{return GetBound(BoundPosition.Left);}
        }
        
        /// <summary>
        /// Right bound of all nodes in the graph.
        /// </summary>
        public int Right
        {
            get{return GetBound(BoundPosition.Right);}
        }
        
        /// <summary>
        /// Top bound of all nodes in the graph.
        /// </summary>
        public int Top
        {
            get{return GetBound(BoundPosition.Top);}
        }
        
        /// <summary>
        /// Bottom bound of all nodes in the graph.
        /// </summary>
        public int Bottom
        {
            get{return GetBound(BoundPosition.Bottom);}
        }
        
        /// <summary>
        /// Method that draws the horizontal and vertical scrollbars.
        /// </summary>
        /// <param name="g">The graphics to use.</param>
        /// <param name="PanelSize">The size of the drawing panel.</param>
        private void DrawScrollBars(Graphics g, Size PanelSize)
        {
            bool NeedH, NeedV;
            ScrollBarsNeeded(out NeedH, out NeedV, PanelSize);
            if (NeedH)
                DrawSBHorizontal(g, PanelSize, NeedV);
            if (NeedV)
                DrawSBVertical(g, PanelSize, NeedH);
        }
        
        /// <summary>
        /// Method that returns whether the horizontal and vertical scroll bars are needed.
        /// </summary>
        /// <param name="NeedH">Whether the horizontal is needed.</param>
        /// <param name="NeedV">Whether the vertical is needed.</param>
        /// <param name="PanelSize">The size of the drawing panel.</param>
        private void ScrollBarsNeeded(out bool NeedH, out bool NeedV, Size PanelSize)
        {
            // Each scroll bar takes up room that can make the other one necessary. When the
            // vertical bar is needed, the horizontal test uses a width reduced by ScrollBarWidth,
            // and the other way round.
            bool FirstTime = true;
            bool NotFinished = true;
            NeedH = false;
            NeedV = false;
            
            // As written, FirstTime becomes false during the first pass, so the loop body runs
            // only once. The horizontal test therefore never sees a vertical bar that was found
            // later in the same pass.
            while (FirstTime && NotFinished)
            {
                if (!NeedH)
                {
                    int adjustVert = 0;
                    if (NeedV) adjustVert = Utilities.ScrollBarWidth;
                    if (Left < 0 || Right > PanelSize.Width - adjustVert)
                    {
                        NeedH = true;
                        NotFinished = false;
                    }
                }
                FirstTime = false;
                if (!NeedV)
                {
                    int adjustHorz = 0;
                    if (NeedH) adjustHorz = Utilities.ScrollBarWidth;
                    if (Top < 0 || Bottom > PanelSize.Height - adjustHorz)
                    {
                        NeedV = true;
                        FirstTime = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Method that draws the horizontal scrollbar.
        /// </summary>
        /// <param name="g">The graphics to use.</param>
        /// <param name="PanelSize">The size of the drawing panel.</param>
        /// <param name="NeedVert">Whether it also needs a vertical scrollbar.</param>
        private void DrawSBHorizontal(Graphics g, Size PanelSize, bool NeedVert)
        {
            int XOffset = (int)SETSettings.Singleton.GraphTranslateX;
            int YOffset = (int)SETSettings.Singleton.GraphTranslateY;

            // The bars are drawn in graph coordinates, so the translation is subtracted to keep
            // them fixed to the panel edges. ErrorFactorPanelSize adds an inset of 4 pixels from
            // the edge.
            Point SBStart = new Point(0 - XOffset, PanelSize.Height - Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - YOffset);
            Point SBEnd = new Point(PanelSize.Width - Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - XOffset, PanelSize.Height - Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - YOffset);
            // When both bars are shown, the horizontal bar ends one bar width earlier so that it
            // does not overlap the vertical bar.
            if (NeedVert)
                SBEnd = new Point(PanelSize.Width - 2*Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - XOffset, PanelSize.Height - Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - YOffset);
            
            DrawSBLeftCap(g, SBStart);
            DrawSBRightCap(g, SBEnd);
            DrawSBMiddleH(g, SBStart, SBEnd);
        }
        
        /// <summary>
        /// Method that draws the vertical scrollbar.
        /// </summary>
        /// <param name="g">The graphics to use.</param>
        /// <param name="PanelSize">The size of the drawing panel.</param>
        /// <param name="NeedHorz">Whether it also needs a horizontal scrollbar.</param>
        private void DrawSBVertical(Graphics g, Size PanelSize, bool NeedHorz)
        {
            int XOffset = (int)SETSettings.Singleton.GraphTranslateX;
            int YOffset = (int)SETSettings.Singleton.GraphTranslateY;

            Point SBStart = new Point(PanelSize.Width - Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - XOffset, 0 - YOffset);
            Point SBEnd = new Point(PanelSize.Width - Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - XOffset, PanelSize.Height - Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - YOffset);
            // When both bars are shown, the vertical bar ends one bar width higher so that the
            // bottom-right corner is left empty.
            if (NeedHorz)
                SBEnd = new Point(PanelSize.Width - Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - XOffset, PanelSize.Height - 2*Utilities.ScrollBarWidth - ScenarioGraph.ErrorFactorPanelSize - YOffset);
            
            DrawSBTopCap(g, SBStart);
            DrawSBBottomCap(g, SBEnd);
            DrawSBMiddleV(g, SBStart, SBEnd);
        }
        
        /// <summary>
        /// Method that draws the left cap of the horizontal scrolllbar.
        /// </summary>
        /// <param name="g">The graphics to use.</param>
        /// <param name="Location">The top left corner of the cap.</param>
        private void DrawSBLeftCap(Graphics g, Point Location)
        {
            g.FillRectangle(ScrollBarLightBorderBrush, Location.X, Location.Y, Utilities.ScrollBarWidth, Utilities.ScrollBarWidth);
            // The cap layers are drawn lightest first. The dark fill is offset by 1 pixel, so the
            // light colour shows only along the top and left edges, and the cap fill then leaves
            // the dark colour only along the bottom and right.
            g.FillRectangle(ScrollBarDarkBorderBrush, Location.X + 1, Location.Y + 1, Utilities.ScrollBarWidth - 1, Utilities.ScrollBarWidth - 1);
            g.FillRectangle(ScrollBarCapBrush, Location.X + 1, Location.Y + 1, Utilities.ScrollBarWidth - 2, Utilities.ScrollBarWidth - 2);
            // The arrow lines use integer division, so with ScrollBarWidth 16 the points fall at
            // 10, 4, 5, 8 and 12 pixels into the cap.
            g.DrawLine(ScrollBarArrowPen, Location.X + 2 * Utilities.ScrollBarWidth / 3, Location.Y + Utilities.ScrollBarWidth / 4, Location.X + Utilities.ScrollBarWidth / 3, Location.Y + Utilities.ScrollBarWidth / 2);
            g.DrawLine(ScrollBarArrowPen, Location.X + Utilities.ScrollBarWidth / 3, Location.Y + Utilities.ScrollBarWidth / 2, Location.X + 2 * Utilities.ScrollBarWidth / 3, Location.Y + 3 * Utilities.ScrollBarWidth / 4);
        }
        
        /// <summary>
        /// Method that draws the right cap of the horizontal scrolllbar.
        /// </summary>
        /// <param name="g">The graphics to use.</param>
        /// <param name="Location">The top left corner of the cap.</param>
        private void DrawSBRightCap(Graphics g, Point Location)
        {
            g.FillRectangle(ScrollBarLightBorderBrush, Location.X, Location.Y, Utilities.ScrollBarWidth, Utilities.ScrollBarWidth);
            g.FillRectangle(ScrollBarDarkBorderBrush, Location.X + 1, Location.Y + 1, Utilities.ScrollBarWidth - 1, Utilities.ScrollBarWidth - 1);
            g.FillRectangle(ScrollBarCapBrush, Location.X + 1, Location.Y + 1, Utilities.ScrollBarWidth - 2, Utilities.ScrollBarWidth - 2);
            g.DrawLine(ScrollBarArrowPen, Location.X + Utilities.ScrollBarWidth / 3, Location.Y + Utilities.ScrollBarWidth / 4, Location.X + 2 * Utilities.ScrollBarWidth / 3, Location.Y + Utilities.ScrollBarWidth / 2);
            g.DrawLine(ScrollBarArrowPen, Location.X + 2 * Utilities.ScrollBarWidth / 3, Location.Y + Utilities.ScrollBarWidth / 2, Location.X + Utilities.ScrollBarWidth / 3, Location.Y + 3 * Utilities.ScrollBarWidth / 4);
        }
        
        /// <summary>
        /// Method that draws the middle of the horizontal scrollbar (between two caps).
        /// </summary>
        /// <param name="g">The graphics to use.</param>
        /// <param name="LocationLeft">The top left of the cap on the left.</param>
        /// <param name="LocationRight">The top right of the cap on the right.</param>
        private void DrawSBMiddleH(Graphics g, Point LocationLeft, Point LocationRight)
        {
            // The middle section runs from the end of the start cap to the left edge of the end
            // cap. For example, with caps at X 0 and X 200 and a width of 16, it is 184 pixels
            // long.
            int Length = LocationRight.X - LocationLeft.X - Utilities.ScrollBarWidth;
            g.FillRectangle(ScrollBarMiddleBrush, LocationLeft.X + Utilities.ScrollBarWidth, LocationLeft.Y, Length, Utilities.ScrollBarWidth);
        }
        
        /// <summary>
        /// Method that draws the top cap of the vertical scrolllbar.
        /// </summary>
        /// <param name="g">The graphics to use.</param>
        /// <param name="Location">The top left corner of the cap.</param>
        private void DrawSBTopCap(Graphics g, Point Location)
        {
            g.FillRectangle(ScrollBarLightBorderBrush, Location.X, Location.Y, Utilities.ScrollBarWidth, Utilities.ScrollBarWidth);
            g.FillRectangle(ScrollBarDarkBorderBrush, Location.X + 1, Location.Y + 1, Utilities.ScrollBarWidth - 1, Utilities.ScrollBarWidth - 1);
            g.FillRectangle(ScrollBarCapBrush, Location.X + 1, Location.Y + 1, Utilities.ScrollBarWidth - 2, Utilities.ScrollBarWidth - 2);
            g.DrawLine(ScrollBarArrowPen, Location.X + Utilities.ScrollBarWidth / 4, Location.Y + 2 * Utilities.ScrollBarWidth / 3, Location.X + Utilities.ScrollBarWidth / 2, Location.Y + Utilities.ScrollBarWidth / 3);
            g.DrawLine(ScrollBarArrowPen, Location.X + Utilities.ScrollBarWidth / 2, Location.Y + Utilities.ScrollBarWidth / 3, Location.X + 3 * Utilities.ScrollBarWidth / 4, Location.Y + 2 * Utilities.ScrollBarWidth / 3);
        }
        
        /// <summary>
        /// Method that draws the bottom cap of the vertical scrolllbar.
        /// </summary>
        /// <param name="g">The graphics to use.</param>
        /// <param name="Location">The top left corner of the cap.</param>
        private void DrawSBBottomCap(Graphics g, Point Location)
        {
            g.FillRectangle(ScrollBarLightBorderBrush, Location.X, Location.Y, Utilities.ScrollBarWidth, Utilities.ScrollBarWidth);
            g.FillRectangle(ScrollBarDarkBorderBrush, Location.X + 1, Location.Y + 1, Utilities.ScrollBarWidth - 1, Utilities.ScrollBarWidth - 1);
            g.FillRectangle(ScrollBarCapBrush, Location.X + 1, Location.Y + 1, Utilities.ScrollBarWidth - 2, Utilities.ScrollBarWidth - 2);
            g.DrawLine(ScrollBarArrowPen, Location.X + Utilities.ScrollBarWidth / 4, Location.Y + Utilities.ScrollBarWidth / 3, Location.X + Utilities.ScrollBarWidth / 2, Location.Y + 2 * Utilities.ScrollBarWidth / 3);
            g.DrawLine(ScrollBarArrowPen, Location.X + Utilities.ScrollBarWidth / 2, Location.Y + 2 * Utilities.ScrollBarWidth / 3, Location.X + 3 * Utilities.ScrollBarWidth / 4, Location.Y + Utilities.ScrollBarWidth / 3);
        }
        
        /// <summary>
        /// Method that draws the middle of the vertical scrollbar (between two caps).
        /// </summary>
        /// <param name="g">The graphics to use.</param>
        /// <param name="LocationTop">The top left of the cap on the top.</param>
        /// <param name="LocationBottom">The top right of the cap on the bottom.</param>
        private void DrawSBMiddleV(Graphics g, Point LocationTop, Point LocationBottom)
        {
            int Length = LocationBottom.Y - LocationTop.Y - Utilities.ScrollBarWidth;
            g.FillRectangle(ScrollBarMiddleBrush, LocationTop.X, LocationTop.Y + Utilities.ScrollBarWidth, Utilities.ScrollBarWidth, Length);
        }
        
        /// <summary>
        /// Method that returns where the mouse was clicked.
        /// </summary>
        /// <param name="X">The X coordinate of the mouse.</param>
        /// <param name="Y">The Y coordinate of the mouse.</param>
        /// <returns>The position of the mouse in regards to the scroll bars.</returns>
        public Direction GetScrollBarDir(int X, int Y)
        {
            bool NeedH, NeedV;
            ScrollBarsNeeded(out NeedH, out NeedV, panelParent.Size);
            // The hit tests use raw panel coordinates without translation, scale or the 4-pixel
            // inset used when drawing, so the clickable areas sit slightly apart from the drawn
            // caps.
            if (NeedH)
            {
                if (X >= 0 && X <= Utilities.ScrollBarWidth)
                    if (Y >= panelParent.Size.Height - Utilities.ScrollBarWidth)
                        if (Y <= panelParent.Size.Height)
                            return Direction.Left;
                if (NeedV)
                {
                    // When both bars are shown, the right arrow lies one bar width in from the
                    // right edge, next to the vertical bar.
                    if (X >= panelParent.Size.Width - 2*Utilities.ScrollBarWidth)
                        if (X <= panelParent.Size.Width - Utilities.ScrollBarWidth)
                            if (Y >= panelParent.Size.Height - Utilities.ScrollBarWidth)
                                if (Y <= panelParent.Size.Height)
                                    return Direction.Right;
                }
                else
                    if (X >= panelParent.Size.Width - Utilities.ScrollBarWidth)
                        if (X <= panelParent.Size.Width)
                            if (Y >= panelParent.Size.Height - Utilities.ScrollBarWidth)
                                if (Y <= panelParent.Size.Height)
                                    return Direction.Right;
            }
            if (NeedV)
            {
                if(X >= panelParent.Size.Width - Utilities.ScrollBarWidth)
                    if (X <= panelParent.Size.Width)
                        if (Y >= 0 && Y <= Utilities.ScrollBarWidth)
                            return Direction.Up;
                // When both bars are shown, the down arrow lies one bar width above the bottom,
                // over the horizontal bar.
                if (NeedH)
                {
                    if (X >= panelParent.Size.Width - Utilities.ScrollBarWidth)
                        if (X <= panelParent.Size.Width)
                            if (Y >= panelParent.Size.Height - 2*Utilities.ScrollBarWidth)
                                if (Y <= panelParent.Size.Height - Utilities.ScrollBarWidth)
                                    return Direction.Down;
                }
                else
                    if (X >= panelParent.Size.Width - Utilities.ScrollBarWidth)
                        if (X <= panelParent.Size.Width)
                            if (Y >= panelParent.Size.Height - Utilities.ScrollBarWidth)
                                if (Y <= panelParent.Size.Height)
                                    return Direction.Down;
            }
            return Direction.None;
        }
        #endregion
    }
}
