using System;
using System.Drawing;
using System.Xml;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.PimsSET
{
	/// <summary>
	/// An arc connecting two scenario nodes.
	/// </summary>
    public class ScenarioArc : ISelectableScenarioObject, IComparable
	{
		private ScenarioNode	m_StartNode;				// the node that the arc begins at
		private ScenarioNode	m_EndNode;					// the node that the arc ends at
		private bool			m_IsSelected;				// whether or not the arc is selected
		private Pen				ArcPen;						// the pen with which to draw the arc
		private ScenarioArcType m_ArcType;					// the type of arc, normal or dependency
		private string			m_ExecutionLogic;			// used for model generation
		private bool			m_UseExecutionLogic;		// used for model generation
		private double			Width = 5;					// how far in out click can be and still be within the line		
		private CheckFormulaCallback	CheckFormulaCall;
        private static ResourceManager rm;

		/// <summary>
		/// Constructor, sets the start and end nodes to the passed in nodes
		/// </summary>
		/// <param name="Start">the node that the arc begins at</param>
		/// <param name="End">the node that the arc ends at</param>
		public ScenarioArc(ScenarioNode Start, ScenarioNode End)
		{
            // The UI culture is made to match the current culture before the string resources are
            // loaded, so messages follow the user's regional setting.
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            // Create a resource manager to load state strings
            rm = new ResourceManager("Belnelia.SupplyChain.PIMS.PimsSET.Strings", System.Reflection.Assembly.GetExecutingAssembly());

			
			// Setting through the properties registers the arc with both nodes. After construction
			// the arc is already listed in Start's GetArcsOut and End's GetArcsIn.
			StartNode = Start;
			EndNode = End;		
			m_IsSelected = false;
			m_ArcType = ScenarioArcType.Normal;
			ArcPen = new Pen(Utilities.ArcColorNormal);
			ArcPen.EndCap  = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
		}

		/// <summary>
		/// Gets and sets the node that the arc starts at
		/// </summary>
		public ScenarioNode StartNode
		{
			get
			{
				return m_StartNode;
			}
			set
			{
				if (value == null)
				{
                    throw new ArgumentNullException(rm.GetString("StartNode"));
				}
				// A self-loop is refused. The check runs only once the other end has been set, so
				// the first assignment in the constructor always passes it.
				if ((m_EndNode != null) && (value.Equals(this.EndNode)))
				{
					throw new ArgumentException(rm.GetString("StartNodeCannotBeSameAsEndNode"));
				}
				// The arc is moved out of the old node's outgoing list before being added to the
				// new one, so each node's GetArcsOut holds this arc at most once.
				if (m_StartNode != null)
				{
					m_StartNode.GetArcsOut.Remove(this);
				}
				m_StartNode = value;
				m_StartNode.GetArcsOut.Add(this);
			}
		}
    
		/// <summary>
		/// Gets and sets the node that the arc ends at
		/// </summary>
		public ScenarioNode EndNode
		{
			get
			{
				return m_EndNode;
			}
			set
			{
				if (value == null)
				{
                    throw new ArgumentNullException(rm.GetString("EndNode"));
				}
				if ((m_StartNode != null) && (value.Equals(this.StartNode)))
				{
					throw new ArgumentException(rm.GetString("EndNodeCannotBeSameAsStartNode"));
				}
				// Same rule as StartNode, applied to the incoming list. Re-pointing an arc keeps
				// both nodes' GetArcsIn in step.
				if (m_EndNode != null)
				{
					m_EndNode.GetArcsIn.Remove(this);
				}
				m_EndNode = value;
				m_EndNode.GetArcsIn.Add(this);
			}
		}

		/// <summary>
		/// Gets and sets the execution logic of the node
		/// </summary>
		public string ExecutionLogic
		{
			get
			{
				return m_ExecutionLogic;
			}
			set
			{
				m_ExecutionLogic = value;
			}
		}

		/// <summary>
		/// Get and sets the level that the arc resides on
		/// </summary>
		public double Z
		{
			get
			{
				// An arc sits on the higher of its two nodes' levels, so sorting by Z places it
				// above both. Setting Z moves both nodes to that level.
				return Math.Max(StartNode.Z, EndNode.Z);
			}
			set
			{
				StartNode.Z = value;
				EndNode.Z = value;
			}
		}

		/// <summary>
		/// Gets and sets whether or not the arc is enabled in model generation
		/// </summary>
		public bool UseExecutionLogic
		{
			get
			{
				return m_UseExecutionLogic;
			}
			set
			{
				m_UseExecutionLogic = value;
			}
		}
	
		/// <summary>
		/// Gets and sets wether or not the arc has been selected
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return m_IsSelected;
			}
			set
			{
				m_IsSelected = value;
			}
		}

		/// <summary>
		/// Gets the point where the drawn arc begins (see ArcPoints)
		/// </summary>
		private Point3D StartPoint
		{
			get
			{
				return new Point3D(ArcPoints()[0].X, ArcPoints()[0].Y, StartNode.Z);
			}
		}

		/// <summary>
		/// Gets the position of the end point of the drawn arc (see ArcPoints)
		/// </summary>
		private Point3D EndPoint
		{
			get
			{
				return new Point3D(ArcPoints()[1].X, ArcPoints()[1].Y, EndNode.Z);
			}
		}

		/// <summary>
		/// Gets and sets the type of arc (Normal or Dependency)
		/// </summary>
		public ScenarioArcType ArcType
		{
			get
			{
				return m_ArcType;
			}
			set
			{
				m_ArcType = value;
				// A new pen is built on every type change, and the previous one is disposed.
				// ArcType values not listed keep the previous pen, and only its end cap is reset.
				Pen oldPen = ArcPen;
				if (m_ArcType == ScenarioArcType.Normal)
				{
					ArcPen = new Pen(Utilities.ArcColorNormal);
				}
				else if (m_ArcType == ScenarioArcType.ParametricLink)
				{
					ArcPen = new Pen(Utilities.ArcColorParametricLink);
				}
				else if (m_ArcType == ScenarioArcType.SelectionLink)
				{
					ArcPen = new Pen(Utilities.ArcColorSelectionLink);
				}				
				if (oldPen != ArcPen)
					oldPen.Dispose();
				ArcPen.EndCap  = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
			}
		}
		
		/// <summary>
		/// This method draws the arc in the given graphics display
		/// </summary>
		/// <param name="g">the graphics display to draw to</param>
		public void DrawArc(Graphics g)
		{
			if (IsSelected)
			{	
				ArcPen.Width = Utilities.WidthSelected;
			}
			else
			{
				ArcPen.Width = Utilities.WidthUnselected;
			}
			// Width is set just before drawing, so the shared pen always reflects the current
			// selection state.
			g.DrawLines(ArcPen, ArcPoints());
		}

		/// <summary>
		/// This method describes the points in space that the arc is comprised of
		/// </summary>
		/// <returns>an array of points that the arc consists of</returns>
		private Point[] ArcPoints()
		{
			// the normal points, start is at bottom center, end is at top center
            Point[] points = { new Point((int)(StartNode.X + StartNode.Width/2),
												(int)(StartNode.Y + StartNode.Height)),
							new Point((int)(EndNode.X + EndNode.Width/2),
												 (int)(EndNode.Y))
                            };
			if (this.ArcType == ScenarioArcType.ParametricLink)
			{
				// Parametric links run side to side. If the start is left of or level with the
				// end, the arc goes from the start's right edge to the end's left edge. Otherwise
				// it goes the other way, with both ends at the middle of the node height.
				if (StartNode.X <= EndNode.X)
				{
					points[0] = new Point((int)(StartNode.X + StartNode.Width),(int)(StartNode.Y + StartNode.Height/2));
					points[1] = new Point((int)(EndNode.X) ,(int)(EndNode.Y + EndNode.Height/2));
				}
				else
				{
					points[0] = new Point((int)(StartNode.X),(int)(StartNode.Y + StartNode.Height/2));
					points[1] = new Point((int)(EndNode.X + EndNode.Width) ,(int)(EndNode.Y + EndNode.Height/2));
				}
			}
			return points;
		}

		/// <summary>
		/// This method determines wether a click was within the bounds of this arc
		/// </summary>
		/// <param name="PosX">the x coordinate of the click</param>
		/// <param name="PosY">the y coordinate of the click</param>
		/// <returns>true if the click was within the bounds of the arc, false otherwise</returns>
		public bool WithinBounds(double PosX, double PosY)
		{
            // Hit-testing uses the drawn points, so ParametricLink arcs are tested side to side.
            Double deltaY = EndPoint.Y - StartPoint.Y;
            Double deltaX = EndPoint.X - StartPoint.X;
            Double minX = Math.Min(StartPoint.X, EndPoint.X);
            Double maxX = Math.Max(StartPoint.X, EndPoint.X);
            Double minY = Math.Min(StartPoint.Y, EndPoint.Y);
            Double maxY = Math.Max(StartPoint.Y, EndPoint.Y);

            // an (almost) vertical line
            if (Math.Abs(deltaX) <= Width)
            {
                if ((PosY >= minY) && (PosY <= maxY))
                {
                    Double middleX = (StartPoint.X + EndPoint.X) / 2.0;
                    // The strip is half-open: a click exactly at middleX + Width/2 does not count.
                    if ((PosX >= middleX - Width/2.0) && (PosX < middleX + Width/2.0))
                    {
                        return true;
                    }
                }
                return false;
            }

            // an (almost) horizontal line
            if (Math.Abs(deltaY) <= Width)
            {
                if ((PosX >= minX) && (PosX <= maxX))
                {
                    Double middleY = (StartPoint.Y + EndPoint.Y) / 2.0;
                    if ((PosY >= middleY - Width/2.0) && (PosY < middleY + Width/2.0))
                    {
                        return true;
                    }
                }
                return false;
            }

            // Neither branch above caught it, so deltaX is larger than Width here and the division
            // cannot be by zero.
            Double slope = deltaY / deltaX;
            Double theta = Math.Atan(-1 / slope);			
			// Width is the band measured across the line. Its vertical thickness is
			// Width/|sin(theta)|, where theta is the angle of the perpendicular. For a 45 degree
			// line with Width 5, the vertical band is about 7.1.
			Double height = Math.Abs(Width / Math.Sin(theta));
			// The band is centred on the line through both points and clipped to minX/maxX, so a
			// click on the line's extension beyond either end does not count.
			return (PosX >= minX) && (PosX <= maxX) && ((PosY >= (slope*(PosX - StartPoint.X) + StartPoint.Y - (height/2.0))) && (PosY <= (slope*(PosX - StartPoint.X) + StartPoint.Y + (height/2.0))));
		}
        

		/// <summary>
		/// This method brings up a form for the viewing/editing of the details of the arc
		/// </summary>
		public void ShowDetail()
		{
			FormArcEdit ArcEditForm = new FormArcEdit(this);
			ArcEditForm.ShowDialog();
		}

		/// <summary>
		/// compares this arc to a given arc in case they are to be sorted by level
		/// </summary>
		public int CompareTo(Object obj)
		{			
			if (obj is ISelectableScenarioObject)
			{
				ISelectableScenarioObject o = (ISelectableScenarioObject) obj;
				return this.Z.CompareTo(o.Z);
			}
			// Objects that are not scenario objects compare as equal and keep no defined order.
			return 0;
		}


		/// <summary>
		/// This method saves the arc to an xml document under the given element
		/// </summary>
		/// <param name="ParentElement">the xml element that the arc is to be a child of</param>
		/// <param name="XmlDoc">the xml document to use to create new elements</param>
		/// <returns>a reference to the root element of this nodes saved data</returns>
		public virtual XmlElement SaveXML(XmlElement ParentElement, XmlDocument XmlDoc)
		{
			XmlElement ArcElement = XmlDoc.CreateElement(Utilities.XMLElementArc);
			string type = Utilities.ArcTypeNormal;
			if (this.ArcType == ScenarioArcType.ParametricLink)
			{
				type = Utilities.ArcTypeParametricLink;
			}
			if (this.ArcType == ScenarioArcType.SelectionLink)
			{
				type = Utilities.ArcTypeSelectionLink;
			}

			ArcElement.SetAttribute(Utilities.XMLAttributeArcType, type);

			XmlElement StartNodeElement = XmlDoc.CreateElement(Utilities.XMLElementNodeFrom);
			StartNodeElement.SetAttribute(Utilities.XMLAttributeID, ((StartNode.NodeID).ToString()));

			XmlElement EndNodeElement = XmlDoc.CreateElement(Utilities.XMLElementNodeTo);
			EndNodeElement.SetAttribute(Utilities.XMLAttributeID, ((EndNode.NodeID).ToString()));

			XmlElement ExeLogic = XmlDoc.CreateElement(Utilities.XMLElementExecuteLogic);
			// A null ExecutionLogic is written as an empty attribute value.
			ExeLogic.SetAttribute(Utilities.XMLElementFormula, this.ExecutionLogic);
			ExeLogic.SetAttribute(Utilities.XMLAttributeGenerate, this.UseExecutionLogic?Utilities.BoolTrue:Utilities.BoolFalse);

			ArcElement.AppendChild(StartNodeElement);
			ArcElement.AppendChild(EndNodeElement);
			ArcElement.AppendChild(ExeLogic);

			ParentElement.AppendChild(ArcElement);

			return ArcElement;
		}

		/// <summary>
		/// This method determines whether the given link type is valid for the given arc
		/// </summary>
		/// <param name="ProposedArcType">the link type to check</param>
		/// <returns>true if the link type is allowed between the arc's nodes</returns>
		public bool IsValidType(ScenarioArcType ProposedArcType)
		{
			// the selection link has special considerations
			if (ProposedArcType == ScenarioArcType.SelectionLink)
			{
				// the start node must be a selection node, and the end a parametric node
				if (this.StartNode is ScenarioNodeSelection)
				{
					if (this.EndNode is ScenarioNodeParametric)
						return true;
					else
						return false;
				}
				else
					return false;
			}
			// for the param link the only possible solution is if both nodes are paramtrics
			else if (ProposedArcType == ScenarioArcType.ParametricLink)
			{
				// Both ends must be parametric. A Normal arc is accepted between any pair of node
				// types.
				if (this.StartNode is ScenarioNodeParametric && this.EndNode is ScenarioNodeParametric)
					return true;
				return false;
			}

			// for the Normal Link, there is no constraint to be checked
			return true;

		}

		public CheckFormulaCallback		CheckFormulaHandler
		{
			set{CheckFormulaCall = value;}
			get{return CheckFormulaCall;}
		}
	}
}
